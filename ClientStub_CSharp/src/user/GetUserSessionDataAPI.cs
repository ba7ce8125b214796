/*
 * Requests GetUserSessionData(1004) for a client and reads a return code, plus a web root and file
 * name when the code is zero.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.user
{
	public class GetUserSessionDataAPI : BaseAPI
	{
		private CClientInfo clientInfo;

		public int retCode = 0;
		public String webRoot = null;
		public String filename = null;

		public GetUserSessionDataAPI(String ip_str, int port_int, String webPath_str, CClientInfo clientInfo_class)
			: base(ip_str, port_int, webPath_str, "GetUserSessionData(1004)")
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
			String result_message = resultPV.GetResultMsg();
			
			// Expects a non-empty reply. A leading '0' means success with three comma-separated
			// parts, so "0,root,f" gives retCode 0, webRoot "root" and filename "f". Otherwise the
			// whole reply is the code.
			if (result_message.ToCharArray()[0] == '0')
			{
				String[] ss = result_message.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
				this.retCode = Convert.ToInt32(ss[0]);
				this.webRoot = ss[1];
				this.filename = ss[2];
			}
			else
				this.retCode = Convert.ToInt32(result_message);
		}
	}
}
