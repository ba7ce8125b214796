/*
 * Wraps the server command "CancelRecoverFile": the constructor stores a file ID and an account
 * ID, addParameter posts them after the base fields, and handleResult keeps the server's reply
 * text unparsed in resultMsg.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.recover
{
	public class CancelRecoverFileAPI : BaseAPI
	{

		private String fileID;
		private String cancelAccountID;
		
		//return
		public String resultMsg;
		
		public CancelRecoverFileAPI(String ip_str, int port_int, String webPath_str, String fileID_str, String cancelAccountID_str) : base(ip_str, port_int, webPath_str, "CancelRecoverFile")
		{
			this.fileID = fileID_str;
			this.cancelAccountID = cancelAccountID_str;
		}
		
		public override void addParameter(CHttpClient httpClient) 
		{
			// The base call runs first, so its common post items come before this command's two.
			base.addParameter(httpClient);
			httpClient.PostItems.Add("fileID", fileID);
			httpClient.PostItems.Add("cancelAccountID", cancelAccountID);
		}

		public override void handleResult(ProtocolVerifier resultPV) 
		{
			this.resultMsg = resultPV.GetResultMsg();
		}


	}
}
