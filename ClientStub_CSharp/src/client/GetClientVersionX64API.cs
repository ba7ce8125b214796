/*
 * Works like the plain version request but is sent as "GetClientVersionX64". The reply text goes
 * unchanged into version.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetClientVersionX64API : BaseAPI
    {

        public string version;

        public GetClientVersionX64API(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "GetClientVersionX64")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            version = resultPV.GetResultMsg();
        }
    }
} // end of com.lanmeno.clientstub.client
