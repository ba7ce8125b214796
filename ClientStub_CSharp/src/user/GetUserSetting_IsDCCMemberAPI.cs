/*
 * Sends client_info and sets isDccMember from an integer reply.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.user
{
	public class GetUserSetting_IsDCCMemberAPI : BaseAPI
	{
		CClientInfo clientInfo;

		public Boolean isDccMember;

        public GetUserSetting_IsDCCMemberAPI(String ip_str, int port_int, String webPath_str, CClientInfo clientInfo_class)
            : base(ip_str, port_int, webPath_str, "GetUserSetting_IsDCCMember")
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
            // Only 1 counts as membership. Any other integer gives false, and a null reply
            // converts to 0 and so also gives false.
            this.isDccMember = Convert.ToInt32(resultPV.GetResultMsg()) == 1;
		}
	}
}
