/*
 * Sends free-viewer log records to the server. The constructor turns the record array into
 * newline-terminated text, addParameter adds it after the base parameters, and handleResult stores
 * the numeric reply.
 */
using System;
using System.Text;

namespace ClientStub_CSharp.com.lanmeno.clientstub.log
{
    public class LogFreeViewerAPI : BaseAPI
    {
        private String logInfoStr = "";

        public int retCode;

        public LogFreeViewerAPI(String ip_str, int port_int, String webPath_str, log.data.LogInfoForFreeViewer2[] logInfos)
            : base(ip_str, port_int, webPath_str, "LogFreeViewer")
        {
            if (logInfos != null && logInfos.Length != 0)
            {
                // Three records produce three lines, each ending in "\n". A null entry inside the
                // array throws NullReferenceException at its ToString call.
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
