/*
 * Holds an audit record covering a list of processes plus a capturing process (PID and name), and
 * flattens it into one pipe-delimited line. The process list has variable length, so its count is
 * written before the entries.
 */
using System.Collections.Generic;

namespace ClientStub_CSharp.com.lanmeno.clientstub.log.ad
{
    public class ADForCaptureSoftware : ADLog
    {
        public CClientInfo CInfo = null;
        public int logType = 0;
        public List<LogProcessInfo> pInfos = null;
        public int capturePID = 0;
        public string captureProcessName = "";
        public long time = 0;

        public ADForCaptureSoftware(CClientInfo clientInfo, int type, List<LogProcessInfo> infos, int capturePID, string captureProcessName, long t)
        {
            this.CInfo = clientInfo;
            this.logType = type;
            this.pInfos = infos;
            this.capturePID = capturePID;
            this.captureProcessName = captureProcessName;
            this.time = t;
        }

        override public string ToString()
        {
            string ret = CInfo.ToStringWithSplit("|") + "|" + logType;

            // 取得有效的 processInfo 個數
            ret += "|" + pInfos.Count;

            // Count is the raw list size, with no filtering. For example, two processes give
            // '...|2|p1|p2|pid|name|time', so a reader finds capturePID after exactly two entries.
            foreach (LogProcessInfo pInfo in pInfos)
            {
                ret += "|" + pInfo.ToString();
            }

            ret += "|" + capturePID + "|" + captureProcessName;
            ret += "|" + time;

            return ret;
        }
    }
}
