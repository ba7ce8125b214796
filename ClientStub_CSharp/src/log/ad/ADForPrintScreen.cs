/*
 * Holds an audit record about a list of processes and flattens it into one pipe-delimited line,
 * with the entry count written before the entries.
 */
using System.Collections.Generic;

namespace ClientStub_CSharp.com.lanmeno.clientstub.log.ad
{
    public class ADForPrintScreen : ADLog
    {
        public CClientInfo CInfo = null;
        public int logType = 0;
        public List<LogProcessInfo> pInfos = null;
        public long time = 0;

        public ADForPrintScreen(CClientInfo clientInfo, int type, List<LogProcessInfo> infos, long t)
        {
            this.CInfo = clientInfo;
            this.logType = type;
            this.pInfos = infos;
            this.time = t;
        }

        override public string ToString()
        {
            string ret = CInfo.ToStringWithSplit("|") + "|" + logType;

            // 取得有效的 processInfo 個數
            ret += "|" + pInfos.Count;

            // Every list entry is written without filtering. With an empty list the line reads
            // '...|type|0|time', and time still ends the record.
            foreach (LogProcessInfo pInfo in pInfos)
            {
                ret += "|" + pInfo.ToString();
            }
            
            ret += "|" + time;

            return ret;
        }
    }
}
