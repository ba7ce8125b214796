/*
 * Holds an audit record for one process and a printer name, flattened by ToString into a single
 * pipe-delimited line.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.log.ad
{
    public class ADForPrint : ADLog
    {

        public CClientInfo CInfo = null;
        public int logType = 0;
        public LogProcessInfo pInfo = null;
        public string printer = "";
        public long time = 0;

        public ADForPrint(CClientInfo clientInfo, int type, LogProcessInfo info, string printer, long t)
        {
            this.CInfo = clientInfo;
            this.logType = type;
            this.pInfo = info;
            this.printer = printer;
            this.time = t;
        }

        override public string ToString()
        {
            // The printer name sits between the process details and the time. An empty printer
            // still leaves its own empty field.
            return CInfo.ToStringWithSplit("|") + "|" + logType + "|" + pInfo.ToString() + "|" + printer + "|" + time;
        }
    }
}
