/*
 * Sends client_info and builds a new UserSetting from the reply on every successful post,
 * replacing any earlier one; how the text is split is left to UserSetting.Parse.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.user
{
	public class GetUserSettingAPI : BaseAPI
	{
        CClientInfo clientInfo;
        public UserSetting setting;

        public GetUserSettingAPI(String ip_str, int port_int, String webPath_str, CClientInfo clientInfo_class)
            : base(ip_str, port_int, webPath_str, "GetUserSetting")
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
			this.setting = new UserSetting();
			this.setting.Parse(resultPV.GetResultMsg());
		}
	}
}
