/*
 * Uploads monitor event records through the "LogClientEvents" method, with the log category fixed
 * at 9.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.monitor
{
    public class LogDSMonitorEventsAPI : BaseAPI
    {
        private String logInfoStr;
        
        public LogDSMonitorEventsAPI(String ip_str, int port_int, String webPath_str, LogInfoForDSMonitor[] logInfos)
            : base(ip_str, port_int, webPath_str, "LogClientEvents")
        {
            if (logInfos != null && logInfos.Length != 0)
            {
                // Records are separated by "\n" with no newline after the last, so "a" and "b"
                // give "a\nb". Appending to the null start value acts as appending to "". With a
                // null or empty array the field stays null.
                for (int i = 0; i < logInfos.Length; i++)
                {
                    logInfoStr += logInfos[i].ToString();
                    if (i != logInfos.Length - 1)
                    {
                        logInfoStr += "\n";
                    }
                }
            }
        }
        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("log_category", "" + 9);
            httpClient.PostItems.Add("log_infos", logInfoStr);
        }
    }
}
