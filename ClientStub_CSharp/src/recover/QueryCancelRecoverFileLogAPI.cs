/*
 * Queries the server's log of cancelled recoveries with the "QueryCancelRecoverFileLog" command.
 * The constructor takes seven filter strings, addParameter posts each under its wire key after the
 * base fields, and handleResult keeps the raw reply in resultMsg.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.recover
{
	public class QueryCancelRecoverFileLogAPI : BaseAPI
	{
		private String cancelStartTimeLong;
		private String cancelEndTimeLong;
		private String cancelRecoverAccountID;
		private String startTimeLong;
		private String endTimeLong;
		private String filename_filter;
		private String recoverAccountID;
		
		//return
		public String resultMsg;
		
		/// <summary>
		/// recoverAccountID_str comes before filename_filter_str in the argument list, the reverse
		/// of the field order; each is assigned by name, so the order matters only to callers.
		/// </summary>
		public QueryCancelRecoverFileLogAPI(String ip_str, int port_int, String webPath_str
			, String cancelStartTimeLong_str, String cancelEndTimeLong_str, String cancelRecoverAccountID_str
			, String startTimeLong_str, String endTimeLong_str, String recoverAccountID_str, String filename_filter_str) 
			: base(ip_str, port_int, webPath_str, "QueryCancelRecoverFileLog")
		{
			this.cancelStartTimeLong = cancelStartTimeLong_str;
			this.cancelEndTimeLong = cancelEndTimeLong_str;
			this.cancelRecoverAccountID = cancelRecoverAccountID_str;
			this.startTimeLong = startTimeLong_str;
			this.endTimeLong = endTimeLong_str;
			this.filename_filter = filename_filter_str;
			this.recoverAccountID = recoverAccountID_str;
		}
		
		public override void addParameter(CHttpClient httpClient) 
		{
			base.addParameter(httpClient);
			// Wire keys drop the Long suffix of the fields, so cancelStartTimeLong is sent as
			// "cancelStartTime"; values are posted as given, with no null check.
			httpClient.PostItems.Add("cancelStartTime", cancelStartTimeLong);
			httpClient.PostItems.Add("cancelEndTime", cancelEndTimeLong);
			httpClient.PostItems.Add("cancelRecoverAccountID", cancelRecoverAccountID);
			httpClient.PostItems.Add("startTime", startTimeLong);
			httpClient.PostItems.Add("endTime", endTimeLong);
			httpClient.PostItems.Add("recoverAccountID", recoverAccountID);
			httpClient.PostItems.Add("filenameFilter", filename_filter);
		}

		public override void handleResult(ProtocolVerifier resultPV) 
		{
			this.resultMsg = resultPV.GetResultMsg();
		}


	}
}
