/*
 * Queries recover-file log entries for an account within a time range, filtered by filename. All
 * four values arrive as strings and are posted unchanged as startTime, endTime, filenameFilter and
 * recoverAccountID. The reply is stored raw in resultMsg for the caller to decode.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.recover
{
    public class QueryRecoverFileLogAPI : BaseAPI
    {
        /// <summary>
        /// The times are taken as text, so the caller must format them; no conversion or range
        /// check happens here.
        /// </summary>
        private String startTimeLong;
        private String endTimeLong;
        private String filename_filter;
        private String recoverAccountID;

        public String resultMsg;

        public QueryRecoverFileLogAPI(String ip_str, int port_int, String webPath_str, String startTimeLong_str, String endTimeLong_str, String filename_filter_str, String recoverAccountID_str)
            : base(ip_str, port_int, webPath_str, "QueryRecoverFileLog")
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
            // Null until a reply is handled, then overwritten on each one.
            resultMsg = resultPV.GetResultMsg();
        }
    }
}
