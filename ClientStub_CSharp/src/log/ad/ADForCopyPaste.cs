/*
 * Holds an audit record for a transfer between a source process and a target process, each with
 * its own write-token value, and flattens it into one pipe-delimited line.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.log.ad
{
    public class ADForCopyPaste : ADLog
    {
        public CClientInfo CInfo = null;
        public int logType = 0;
        public LogProcessInfo srcInfo = null;
        public int srcWriteToken = 0;
        public LogProcessInfo targetInfo = null;
        public int targetWriteToken = 0;
        public long time = 0;

        public ADForCopyPaste(CClientInfo clientInfo, int type, LogProcessInfo srcInfo, int srcWriteToken, LogProcessInfo targetInfo, int targetWriteToken, long t)
        {
            this.CInfo = clientInfo;
            this.logType = type;
            this.srcInfo = srcInfo;
            this.srcWriteToken = srcWriteToken;
            this.targetInfo = targetInfo;
            this.targetWriteToken = targetWriteToken;
            this.time = t;
        }

        override public string ToString()
        {
            // Order is fixed: client fields, type, source details, source token, target details,
            // target token, time. Each process contributes one field whose parts are '<'-joined.
            return CInfo.ToStringWithSplit("|") + "|" + logType + "|" +
                srcInfo.ToString() + "|" + srcWriteToken + "|" +
                targetInfo.ToString() + "|" + targetWriteToken + "|" +
                time;
        }
    }
}
