/*
 * Sends client_info and reads the role token count as an integer.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.user
{
	public class GetUserRoleTokenCountAPI : BaseAPI
	{
		CClientInfo clientInfo;
        public int count;

        public GetUserRoleTokenCountAPI(String ip_str, int port_int, String webPath_str, CClientInfo clientInfo_class)
            : base(ip_str, port_int, webPath_str, "GetUserRoleTokenCount")
        {
            this.clientInfo = clientInfo_class;
        }

		override public void addParameter(CHttpClient httpClient)
		{
			base.addParameter(httpClient);
			httpClient.PostItems.Add("client_info", this.clientInfo.ToString());
		}

		override public void handleResult(ProtocolVerifier resultPV)
		{
			// A null reply becomes 0 through Convert.ToInt32; text that is not an integer throws
			// FormatException out of doPost.
			this.count = Convert.ToInt32(resultPV.GetResultMsg());
		}
	}
}
