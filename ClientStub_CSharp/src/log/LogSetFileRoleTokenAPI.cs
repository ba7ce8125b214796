/*
 * Uploads set-file-role-token log records under the method name "LogSetFileRoleToken(1000)" given
 * to the base class. The constructor flattens the records into newline-terminated text,
 * addParameter posts it, and handleResult parses the reply into retCode.
 */
using System;
using System.Text;

namespace ClientStub_CSharp.com.lanmeno.clientstub.log
{
    public class LogSetFileRoleTokenAPI : BaseAPI
    {
        private String logInfoStr = "";

        public int retCode;

        public LogSetFileRoleTokenAPI(String ip_str, int port_int, String webPath_str, log.data.LogInfoForSetFileRoleToken3[] logInfos)
            : base(ip_str, port_int, webPath_str, "LogSetFileRoleToken(1000)")
        {
            if (logInfos != null && logInfos.Length != 0)
            {
                // For records "a", "b" and "c" the block is "a\nb\nc\n"; with no records it stays
                // "".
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
