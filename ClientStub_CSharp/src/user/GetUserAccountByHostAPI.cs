/*
 * Sends hostID as host_id and stores the reply text unchanged in account. No parsing is done, so
 * an empty reply gives an empty account.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.user
{
	public class GetUserAccountByHostAPI : BaseAPI
	{
		String hostID;
		public String account;

		public GetUserAccountByHostAPI(String ip_str, int port_int, String webPath_str, String hostID_str)
			:base(ip_str, port_int, webPath_str, "GetUserAccountByHost")
		{
			this.hostID = hostID_str;
		}

		override public void addParameter(CHttpClient httpClient)
		{
			base.addParameter(httpClient);
			httpClient.PostItems.Add("host_id", this.hostID);
		}

		override public void handleResult(ProtocolVerifier resultPV)
		{
			this.account = resultPV.GetResultMsg();
		}
	}
}
