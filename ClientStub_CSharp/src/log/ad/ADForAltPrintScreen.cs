/*
 * Holds one audit record about a single process (client info, log type, process details, time) and
 * flattens it into one pipe-delimited line.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.log.ad
{
    public class ADForAltPrintScreen : ADLog
    {
        public CClientInfo CInfo = null;
        public int logType = 0;
        public LogProcessInfo pInfo = null;
        public long time = 0;

        public ADForAltPrintScreen(CClientInfo clientInfo, int type, LogProcessInfo info, long t)
        {
            this.CInfo = clientInfo;
            this.logType = type;
            this.pInfo = info;
            this.time = t;
        }

        override public string ToString()
        {
            // Field order is the format: client fields, type, the process's '<'-joined details,
            // then time.
            return CInfo.ToStringWithSplit("|") + "|" + logType + "|" + pInfo.ToString() + "|" + time;
        }
    }
}
