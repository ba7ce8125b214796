/*
 * Sends "GetAdvanceClient5Version" with no extra parameters and keeps the reply text unchanged in
 * version. version stays null until a reply is handled.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class GetAdvanceClient5VersionAPI : BaseAPI
    {

        public string version;

        public GetAdvanceClient5VersionAPI(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "GetAdvanceClient5Version")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            this.version = resultPV.GetResultMsg();
        }
    }    
} // end of com.lanmeno.clientstub.client
