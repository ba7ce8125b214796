/*
 * Uploads customized log records. Each record carries its own category inside its text rather than
 * as a separate post item. The records are flattened in the constructor and posted as log_infos,
 * and the integer reply is stored in retCode.
 */
using System;
using System.Text;

namespace ClientStub_CSharp.com.lanmeno.clientstub.log
{
    public class LogCustomizeAPI : BaseAPI
    {
        private String logInfoStr = "";

        public int retCode;

        public LogCustomizeAPI(String ip_str, int port_int, String webPath_str, data.LogInfoForCustomize[] logInfos)
            : base(ip_str, port_int, webPath_str, "LogCustomize")
        {
            if (logInfos != null && logInfos.Length != 0)
            {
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
            // Reply text that is not numeric makes int.Parse throw FormatException, so retCode is
            // set only when the reply is a clean integer.
            retCode = int.Parse(resultPV.GetResultMsg());
        }
    }
}
