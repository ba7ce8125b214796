/*
 * Thin-client form of the user login: posts username, password, client info and a session ID, and
 * parses the integer reply into retCode.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.login
{
    public class UserLoginThinClientAPI : BaseAPI
    {
        private CClientInfo clientInfo;
        private string username;
        private string passowrd;
        private string sessionId;
        public int retCode;

        public UserLoginThinClientAPI(string ip_str, int port_int, string webPath_str,
            string username_str, string password_str, CClientInfo clientInfo_class
            , string sessionId_str) : base(ip_str, port_int, webPath_str, "UserLoginThinClient")
        {
            this.username = username_str;
            this.passowrd = password_str;
            this.clientInfo = clientInfo_class;
            this.sessionId = sessionId_str;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            // After the base parameters, the fields follow in the order username, passwd,
            // client_info, sessionid. The lowercase 'sessionid' key matches the other thin-client
            // logins.
            base.addParameter(httpClient);
            httpClient.PostItems.Add("username", this.username);
            httpClient.PostItems.Add("passwd", this.passowrd);
            httpClient.PostItems.Add("client_info", this.clientInfo.ToString());
            httpClient.PostItems.Add("sessionid", this.sessionId);
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // A non-numeric reply makes int.Parse throw FormatException, leaving retCode at 0 if
            // it was never set.
            this.retCode = int.Parse(resultPV.GetResultMsg());
        }
    }
}
