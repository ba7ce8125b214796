/*
 * Looks up one recoverable file through the "QueryRecoverFileByFileID" command: the file ID is
 * posted as "fileID" after the base fields, and the raw reply is kept in resultMsg for the caller
 * to parse.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.recover
{
	public class QueryRecoverFileByFileIDAPI : BaseAPI
	{
		private String fileID;
		
		//return
		public String resultMsg;
		
		public QueryRecoverFileByFileIDAPI(String ip_str, int port_int, String webPath_str
			, String fileID_str) 
			: base(ip_str, port_int, webPath_str, "QueryRecoverFileByFileID")
		{
			this.fileID = fileID_str;
		}
		
		public override void addParameter(CHttpClient httpClient) 
		{
			base.addParameter(httpClient);
			httpClient.PostItems.Add("fileID", fileID);
		}

		public override void handleResult(ProtocolVerifier resultPV) 
		{
			this.resultMsg = resultPV.GetResultMsg();
		}


	}
}
