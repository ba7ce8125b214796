/*
 * Requests "GetReadOnlyClientVersion" with only the base parameters. The reply text is stored
 * unchanged in version, which is null before any reply.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetReadOnlyClientVersionAPI : BaseAPI
    {

        public string version;

        public GetReadOnlyClientVersionAPI(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "GetReadOnlyClientVersion")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            version = resultPV.GetResultMsg();
        }
    }
} // end of com.lanmeno.clientstub.client
