/*
 * Queries recoverable files with the "QueryRecoverFile" command, filtered by a start time, an end
 * time and a filename filter, all passed as strings. addParameter posts them after the base fields
 * under startTime, endTime and filenameFilter, and handleResult stores the reply text unparsed.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.recover
{
	public class QueryRecoverFileAPI : BaseAPI
	{
		private String startTimeLong;
		private String endTimeLong;
		private String filename_filter;
		
		//return
		public String resultMsg;
		
		public QueryRecoverFileAPI(String ip_str, int port_int, String webPath_str
			, String startTimeLong_str, String endTimeLong_str, String filename_filter_str) 
			: base(ip_str, port_int, webPath_str, "QueryRecoverFile")
		{
			this.startTimeLong = startTimeLong_str;
			this.endTimeLong = endTimeLong_str;
			this.filename_filter = filename_filter_str;
		}
		
		public override void addParameter(CHttpClient httpClient) 
		{
			base.addParameter(httpClient);
			httpClient.PostItems.Add("startTime", startTimeLong);
			httpClient.PostItems.Add("endTime", endTimeLong);
			httpClient.PostItems.Add("filenameFilter", filename_filter);
		}

		public override void handleResult(ProtocolVerifier resultPV) 
		{
			this.resultMsg = resultPV.GetResultMsg();
		}


	}
}
