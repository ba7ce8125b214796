/*
 * Sends client_info and asks whether the user may authorize files.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.user
{
	public class GetUserSetting_CanAuthorizeFilesAPI : BaseAPI
	{
		CClientInfo clientInfo;

		public Boolean canAuthorizeFiles;

        public GetUserSetting_CanAuthorizeFilesAPI(String ip_str, int port_int, String webPath_str, CClientInfo clientInfo_class)
            : base(ip_str, port_int, webPath_str, "GetUserSetting_CanAuthorizeFiles")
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
            // True only for the integer 1: "1" gives true, "0" or "2" give false, and non-numeric
            // text throws FormatException.
            this.canAuthorizeFiles = Convert.ToInt32(resultPV.GetResultMsg()) == 1;
		}
	}
}
