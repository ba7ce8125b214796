/*
 * Posts a logout carrying only client info; reply handling is left to BaseAPI.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.login
{
    public class LogoutAPI : BaseAPI
    {
		private CClientInfo clientInfo;

		public LogoutAPI(string ip_str, int port_int, string webPath_str, CClientInfo clientInfo_class)
		    : base(ip_str, port_int, webPath_str, "Logout")
		{
			this.clientInfo = clientInfo_class;
		}

        /// <summary>
        /// Passes a CDlpServer to the base instead of an address, port and web path. The posted
        /// fields are the same either way.
        /// </summary>
        public LogoutAPI(CDlpServer server, CClientInfo clientInfo_class) : base(server, "Logout")
		{
			this.clientInfo = clientInfo_class;
		}

		public override void addParameter(CHttpClient httpClient)
		{
			base.addParameter(httpClient);
			httpClient.PostItems.Add("client_info", this.clientInfo.ToString());
		}
    }
}
