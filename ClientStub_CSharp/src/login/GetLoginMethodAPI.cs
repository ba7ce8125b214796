/*
 * Posts client info and parses the server's reply as a 64-bit number into loginMethod.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.login
{
    public class GetLoginMethodAPI : BaseAPI
    {
		private CClientInfo clientInfo;
		public long loginMethod;

		public GetLoginMethodAPI(string ip_str, int port_int, string webPath_str, CClientInfo clientInfo_class)
            : base(ip_str, port_int, webPath_str, "GetLoginMethod")
		{
            this.clientInfo = clientInfo_class;
		}

		public override void addParameter(CHttpClient httpClient)
		{
			base.addParameter(httpClient);
			httpClient.PostItems.Add("client_info", this.clientInfo.ToString());
		}

		public override void handleResult(ProtocolVerifier resultPV)
		{
            // The reply is parsed as long, so values beyond int range are kept. A non-numeric
            // reply throws FormatException.
            this.loginMethod = long.Parse(resultPV.GetResultMsg());
        }
    }
}
