/*
 * Slave form of the user login: posts username, password and client info under the UserLoginSlave
 * name and parses the integer reply into retCode.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.login
{
    public class UserLoginSlaveAPI : BaseAPI
    {
		private CClientInfo clientInfo;
		private string username;
		private string passowrd;
		public int retCode;

		public UserLoginSlaveAPI(string ip_str, int port_int, string webPath_str, string username_str,string password_str, CClientInfo clientInfo_class) :base(ip_str,port_int,webPath_str,"UserLoginSlave")
		{
			this.username = username_str;
			this.passowrd = password_str;
			this.clientInfo = clientInfo_class;
		}
		public override void addParameter(CHttpClient httpClient)
		{
			base.addParameter(httpClient);
			httpClient.PostItems.Add("username", this.username);
			httpClient.PostItems.Add("passwd", this.passowrd);
			httpClient.PostItems.Add("client_info", this.clientInfo.ToString());
		}

		public override void handleResult(ProtocolVerifier resultPV)
		{
			// retCode stays 0 until this point. On a non-numeric reply, int.Parse throws
			// FormatException rather than setting a code.
			this.retCode = int.Parse(resultPV.GetResultMsg());
		}
    }
}
