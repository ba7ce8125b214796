/*
 * Uploads encrypt-file log records as one newline-terminated text block under log_infos, then
 * reads the server's reply as an integer return code.
 */
using System;
using System.Text;

namespace ClientStub_CSharp.com.lanmeno.clientstub.log
{
    public class LogEncryptFilesAPI : BaseAPI
    {
        private String logInfoStr = "";

        public int retCode;

        public LogEncryptFilesAPI(String ip_str, int port_int, String webPath_str, log.data.LogInfoForEncryptFile[] logInfos)
            : base(ip_str, port_int, webPath_str, "LogEncryptFiles")
        {
            if (logInfos != null && logInfos.Length != 0)
            {
                // Appends every record followed by "\n". The loop is skipped for a null or
                // zero-length array, which leaves the "" initializer in place.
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
            // int.Parse accepts only integer text such as "0" or "-1"; anything else throws.
            retCode = int.Parse(resultPV.GetResultMsg());
        }
    }
}
