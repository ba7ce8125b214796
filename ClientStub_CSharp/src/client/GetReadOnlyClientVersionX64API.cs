/*
 * Sends "GetReadOnlyClientVersionX64" with no extra parameters and keeps the reply text, unparsed,
 * in version, which is null before a reply.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetReadOnlyClientVersionX64API : BaseAPI
    {

        public string version;

        public GetReadOnlyClientVersionX64API(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "GetReadOnlyClientVersionX64")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            version = resultPV.GetResultMsg();
        }
    }
} // end of com.lanmeno.clientstub.client
