/*
 * Thin-client form of the domain login: posts username, domain server name, client info and a
 * session ID, then parses the integer reply into retCode.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.login
{
    public class NTDomainLoginThinClientAPI : BaseAPI
    {
        private CClientInfo clientInfo;
        private string username;
        private string domainSvrName;
        private string sessionId;
        public int retCode;

        public NTDomainLoginThinClientAPI(string ip_str, int port_int, string webPath_str,
            string username_str, string domainSvrName_str, CClientInfo clientInfo_class,
            string sessionId_str)
            : base(ip_str, port_int, webPath_str, "NTDomainLoginThinClient")
        {
            this.username = username_str;
            this.domainSvrName = domainSvrName_str;
            this.clientInfo = clientInfo_class;
            this.sessionId = sessionId_str;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("username", this.username);
            httpClient.PostItems.Add("domain_svr_name", this.domainSvrName);
            httpClient.PostItems.Add("client_info", this.clientInfo.ToString());
            // The session ID goes under lowercase 'sessionid', matching the other thin-client
            // logins rather than the 'sessionID' key of the keep-alive and Logout2 requests.
            httpClient.PostItems.Add("sessionid", this.sessionId);
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // retCode remains 0 until a numeric reply is parsed. A non-numeric reply throws
            // FormatException.
            this.retCode = int.Parse(resultPV.GetResultMsg());
        }
    }
}
