/*
 * Posts a host login with the client's HostID and client info, then parses the integer reply into
 * retCode.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.login
{
    public class HostLoginAPI : BaseAPI
    {
        private CClientInfo clientInfo;
        public int retCode;

        public HostLoginAPI(string ip_str, int port_int, string webPath_str, CClientInfo clientInfo_class)
            : base(ip_str, port_int, webPath_str, "HostLogin")
        {
            this.clientInfo = clientInfo_class;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("hostID", this.clientInfo.HostID);
            httpClient.PostItems.Add("client_info", this.clientInfo.ToString());
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // A non-integer reply makes int.Parse throw FormatException, and retCode keeps its
            // prior value (0 if never set).
            this.retCode = int.Parse(resultPV.GetResultMsg());
        }
    }
}
