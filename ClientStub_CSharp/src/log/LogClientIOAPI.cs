/*
 * Uploads client file-I/O log records. The constructor builds one newline-terminated text block
 * from the records, addParameter posts it as log_infos after the base parameters, and handleResult
 * parses the reply as an integer into retCode.
 */
using System;
using System.Text;

namespace ClientStub_CSharp.com.lanmeno.clientstub.log
{
    public class LogClientIOAPI : BaseAPI
    {
        private String logInfoStr = "";

        public int retCode;

        public LogClientIOAPI(String ip_str, int port_int, String webPath_str, log.data.LogInfoForClientIO2[] logInfos)
            : base(ip_str, port_int, webPath_str, "LogClientIO")
        {
            if (logInfos != null && logInfos.Length != 0)
            {
                // A null or empty array skips this loop, and "" is posted. Otherwise two records
                // give "r1\nr2\n", with a newline after the last record too.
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
            httpClient.PostItems.Add("log_infos", logInfoStr);
        }
        public override void handleResult(ProtocolVerifier resultPV)
        {
            retCode = int.Parse(resultPV.GetResultMsg());
        }
    }
}
