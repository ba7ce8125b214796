/*
 * Reports out-of-vault log records. The record text is built once at construction, posted as
 * log_infos, and the reply is parsed into retCode.
 */
using System;
using System.Text;

namespace ClientStub_CSharp.com.lanmeno.clientstub.log
{
    public class LogOutOfVaultAPI : BaseAPI
    {
        /// <summary>
        /// Stays "" when the constructor receives a null or empty array, so the post item is still
        /// sent, only empty.
        /// </summary>
        private String logInfoStr = "";

        public int retCode;

        public LogOutOfVaultAPI(String ip_str, int port_int, String webPath_str, log.data.LogInfoForOutOfVault[] logInfos)
            : base(ip_str, port_int, webPath_str, "LogOutOfVault")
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
            // The reply must be integer text; otherwise int.Parse throws.
            retCode = int.Parse(resultPV.GetResultMsg());
        }
    }
}
