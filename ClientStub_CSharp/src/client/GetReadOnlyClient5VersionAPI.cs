/*
 * Sends "GetReadOnlyClient5Version" with no extra parameters and stores the reply text unchanged
 * in version, which stays null until a reply is handled.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetReadOnlyClient5VersionAPI : BaseAPI
    {

        public string version;

        public GetReadOnlyClient5VersionAPI(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "GetReadOnlyClient5Version")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            version = resultPV.GetResultMsg();
        }

    }
} // end of com.lanmeno.clientstub.client
