/*
 * Posts a username and password login with client info, and parses the server's integer reply into
 * retCode. It can target either an address, port and web path or a CDlpServer.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.login
{
    public class UserLoginAPI : BaseAPI
    {
		private CClientInfo clientInfo;
		private string username;
		private string passowrd;
		public int retCode;

        public UserLoginAPI(string ip_str, int port_int, string webPath_str, string username_str, string password_str, CClientInfo clientInfo_class) : base(ip_str, port_int, webPath_str, "UserLogin")
		{
			this.username = username_str;
			this.passowrd = password_str;
			this.clientInfo = clientInfo_class;
		}

        public UserLoginAPI(CDlpServer server, string username_str, string password_str, CClientInfo clientInfo_class) : base(server, "UserLogin")
		{
			this.username = username_str;
			this.passowrd = password_str;
			this.clientInfo = clientInfo_class;
		}

		public override void addParameter(CHttpClient httpClient)
		{
			base.addParameter(httpClient);
			httpClient.PostItems.Add("username", this.username);
			// The passowrd field is sent under the key 'passwd' exactly as given, with no
			// transformation in this class.
			httpClient.PostItems.Add("passwd", this.passowrd);
			httpClient.PostItems.Add("client_info", this.clientInfo.ToString());
		}

		public override void handleResult(ProtocolVerifier resultPV)
		{
            // Non-numeric replies throw FormatException from int.Parse, so retCode is set only for
            // integer text.
            this.retCode = int.Parse(resultPV.GetResultMsg());
		}
    }
}
