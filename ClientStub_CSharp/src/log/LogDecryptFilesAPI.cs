/*
 * Uploads decrypt-file log records to the server. The records are joined once in the constructor,
 * so changes made to them after construction are not sent. addParameter posts the text, and
 * handleResult keeps the integer reply.
 */
using System;
using System.Text;

namespace ClientStub_CSharp.com.lanmeno.clientstub.log
{
    public class LogDecryptFilesAPI : BaseAPI
    {
        private String logInfoStr = "";

        public int retCode;

        public LogDecryptFilesAPI(String ip_str, int port_int, String webPath_str, log.data.LogInfoForDecryptFile2[] logInfos)
            : base(ip_str, port_int, webPath_str, "LogDecryptFiles")
        {
            if (logInfos != null && logInfos.Length != 0)
            {
                // Each record's text ends with "\n", so records "x" and "y" give "x\ny\n". With no
                // records, log_infos is posted as "".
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
