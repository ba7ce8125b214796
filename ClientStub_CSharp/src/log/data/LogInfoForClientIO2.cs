/*
 * Holds one client I/O log record and renders it as a single '|'-delimited line for
 * LogClientIOAPI.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.log.data
{
    public class LogInfoForClientIO2
    {
        public CClientInfo CInfo;
        public int Type;
        public String Filename = "";
        public long Time;
        public String ProcessName;

        public LogInfoForClientIO2(CClientInfo clientInfo, int type, String filename, long time, String processName)
        {
            this.CInfo = clientInfo;
            this.Type = type;
            this.Filename = filename;
            this.Time = time;
            this.ProcessName = processName;
        }
        /// <summary>
        /// Declared without override, so it is chosen only where the static type is this class, as
        /// in LogClientIOAPI's loop. The output is client info, type, filename, time and process
        /// name, for example "...|2|a.txt|123|app".
        /// </summary>
        public String ToString()
        {
            return CInfo.ToStringWithSplit("|") + "|" + Type + "|" + Filename + "|" + Time + "|" + ProcessName;
        }
    }
}
