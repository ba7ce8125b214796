/*
 * Sends access-denied log records to the server under a category chosen by the caller. The
 * constructor flattens the records into one text block, addParameter posts that block with the
 * category, and handleResult reads back an integer return code.
 */
using System;
using System.Text;

namespace ClientStub_CSharp.com.lanmeno.clientstub.log
{
    public class LogAccessDenyAPI : BaseAPI
    {
        private int logCategory;
        private String logInfoStr = "";
        
        public int retCode;

        public LogAccessDenyAPI(String ip_str, int port_int, String webPath_str, int log_category, log.ad.ADLog[] logInfos)
            : base(ip_str, port_int, webPath_str, "LogAccessDeny")
        {
            this.logCategory = log_category;
            if (logInfos != null && logInfos.Length != 0)
            {
                // Each record becomes its ToString text plus "\n", so records "a" and "b" give
                // "a\nb\n". A null or empty array leaves logInfoStr as "". The 1024 bytes per
                // record is only the builder's starting capacity.
                StringBuilder logBuffer = new StringBuilder(1024 * logInfos.Length);
                for (int i = 0; i < logInfos.Length; i++)
                {
                    logBuffer.Append(logInfos[i].ToString() + "\n");
                }
                logInfoStr = logBuffer.ToString();
            }
        }
        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("log_category", "" + logCategory);
            httpClient.PostItems.Add("log_infos", logInfoStr);
        }
        public override void handleResult(ProtocolVerifier resultPV)
        {
            // int.Parse throws FormatException if the reply is not plain integer text, so retCode
            // is not changed.
            retCode = int.Parse(resultPV.GetResultMsg());
        }
    }
}
