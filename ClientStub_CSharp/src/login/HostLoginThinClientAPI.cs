/*
 * Posts a thin-client host login carrying HostID, client info and a session ID, and parses the
 * integer reply into retCode.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.login
{
    public class HostLoginThinClientAPI : BaseAPI
    {
        private CClientInfo clientInfo;
        private string sessionId;
        public int retCode;

        public HostLoginThinClientAPI(string ip_str, int port_int, string webPath_str,CClientInfo clientInfo_class
            , string sessionId_Str)
            : base(ip_str, port_int, webPath_str, "HostLoginThinClient")
        {
            this.clientInfo = clientInfo_class;
            this.sessionId = sessionId_Str;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("hostID", this.clientInfo.HostID);
            httpClient.PostItems.Add("client_info", this.clientInfo.ToString());
            // The key here is lowercase 'sessionid', unlike the 'sessionID' key used by the
            // keep-alive and Logout2 requests. The spelling must match what the server reads.
            httpClient.PostItems.Add("sessionid", this.sessionId);
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            this.retCode = int.Parse(resultPV.GetResultMsg());
        }
    }
}
