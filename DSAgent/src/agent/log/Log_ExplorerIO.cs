using System;
using System.Globalization;
using DSAgent.com.lanmeno.dsclient.agent.session;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.log
{
    /// <summary>
    /// A file I/O entry of Explorer (ExplorerIO_LogCtrl's files), in the line form the Explorer
    /// extension (LorviTo FileLog) queues in ds-explorer.tmp:
    /// &lt;PID&gt;|&lt;IO Type&gt;|&lt;Filename&gt;|&lt;Filename2 or "null"&gt;|&lt;local time yyyy-MM-dd-HH-mm-ss&gt;.
    /// The client of the entry is this session's.
    /// </summary>
    public class Log_ExplorerIO : Log_IO
    {
        public const string TimeFormat = "yyyy-MM-dd-HH-mm-ss";

        public Log_ExplorerIO()
        {
            processName = "explorer.exe";
        }

        public override string buildLogStr()
        {
            return pid + SplitFlag1_Str
                + logType + SplitFlag1_Str
                + filename + SplitFlag1_Str
                + (String.IsNullOrEmpty(filename2) ? "null" : filename2) + SplitFlag1_Str
                + GUtilCtrl.getInstance().convertCToDateTime(currentTime).ToString(TimeFormat, CultureInfo.InvariantCulture);
        }

        public override int parseLogStr(string logStr)
        {
            if (logStr == null || logStr.Length == 0)
            {
                return -1;
            }
            try
            {
                string[] data = logStr.Split(SplitFlag1);
                pid = Convert.ToInt32(data[0]);
                logType = Convert.ToInt32(data[1]);
                filename = data[2];
                filename2 = (data[3] == "null") ? "" : data[3];
                currentTime = GUtilCtrl.getInstance().convertToCLongTime(
                    DateTime.ParseExact(data[4], TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal));
                clientInfo = SessionMgr.getInstance().getClientInfo();
                return 0;
            }
            catch (Exception e)
            {
                Logger.getInstance().logMsg("LogMgr.parseLogStr error.(Log_ExplorerIO:[" + logStr + "])");
                Logger.getInstance().logException(e);
                return -1;
            }
        }
    }
}
