/*
 * Sends an administrator login carrying username, password, client info and a tool-type code, and
 * stores the server's integer reply in retCode. It can be built from an address, port and web path
 * or from a CDlpServer. addParameter fills the POST form and handleResult parses the reply.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.login
{
    // APIID = 1000
    public class AdminLoginAPI : BaseAPI
    {
        // tooltype
        public const int ToolType_Common = 0;
        public const int ToolType_DSMonitor = 1;
        public const int ToolType_RecoverTool = 2;
        public const int ToolType_DeployTool = 3;
        public const int ToolType_Converter = 4; 

        // retCode
        public const int RetCode_NotYetCheck = -2;
        public const int RetCode_Success = 1;
        public const int RetCode_Exception = -1;
        public const int RetCode_Failed = 0;
        public const int RetCode_Disable = 2;
        public const int RetCode_AccessDeny = 3;

        /// <summary>
        /// Starts at RetCode_NotYetCheck (-2), so reading it before handleResult has run yields -2
        /// rather than any of the other codes.
        /// </summary>
        public int retCode = RetCode_NotYetCheck;
        private string userName;
		private string password;
		private CClientInfo clientInfo;
        private int toolType;

        public AdminLoginAPI(string ip_str, int port_int, string webPath_str, string userName_Str, string password_Str, CClientInfo clientInfo_class, int toolType_int)
            :base(ip_str, port_int, webPath_str, "AdminLogin(1000)")
		{
			this.userName = userName_Str;
			this.password = password_Str;
			this.clientInfo = clientInfo_class;
            this.toolType = toolType_int;
		}

        public AdminLoginAPI(CDlpServer server, string userName_Str, string password_Str, CClientInfo clientInfo_class, int toolType_int)
            : base(server, "AdminLogin(1000)")
		{
			this.userName = userName_Str;
			this.password = password_Str;
			this.clientInfo = clientInfo_class;
            this.toolType = toolType_int;
		}

		public override void addParameter(CHttpClient httpClient)
		{
			// Base parameters go in first, then the four login fields. tool_type is sent as
			// decimal text, so ToolType_Converter gives '4'.
			base.addParameter(httpClient);
			httpClient.PostItems.Add("username", this.userName);
			httpClient.PostItems.Add("passwd", this.password);
			httpClient.PostItems.Add("client_info", this.clientInfo.ToString());
            httpClient.PostItems.Add("tool_type", "" + this.toolType);
		}

		public override void handleResult(ProtocolVerifier resultPV)
		{
            // On a non-numeric reply, int.Parse throws FormatException and retCode keeps its
            // previous value.
            retCode = int.Parse(resultPV.GetResultMsg());
		}
    }
}
