/*
 * Queries trace recover-file log entries using the same four post items as QueryRecoverFileLogAPI
 * but a different method name. The start time, end time, filename filter and account ID pass
 * through as given strings, and the reply text is kept unparsed in resultMsg.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.recover
{
    public class QueryTraceRecoverFileLogAPI : BaseAPI
    {
        /// <summary>
        /// All four inputs are stored as strings and posted verbatim, so any time format is fixed
        /// by the caller.
        /// </summary>
        private String startTimeLong;
        private String endTimeLong;
        private String filename_filter;
        private String recoverAccountID;

        public String resultMsg;

        public QueryTraceRecoverFileLogAPI(String ip_str, int port_int, String webPath_str, String startTimeLong_str, String endTimeLong_str, String filename_filter_str, String recoverAccountID_str)
            : base(ip_str, port_int, webPath_str, "QueryTraceRecoverFileLog")
        {
            this.startTimeLong = startTimeLong_str;
            this.endTimeLong = endTimeLong_str;
            this.filename_filter = filename_filter_str;
            this.recoverAccountID = recoverAccountID_str;
        }
        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("startTime", startTimeLong);
            httpClient.PostItems.Add("endTime", endTimeLong);
            httpClient.PostItems.Add("filenameFilter", filename_filter);
            httpClient.PostItems.Add("recoverAccountID", recoverAccountID);
        }
        public override void handleResult(ProtocolVerifier resultPV)
        {
            // No parsing happens here; any text the server returns, including "", is stored as is.
            resultMsg = resultPV.GetResultMsg();
        }
    }
}
