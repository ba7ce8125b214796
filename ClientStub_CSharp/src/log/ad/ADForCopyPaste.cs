namespace ClientStub_CSharp.com.lanmeno.clientstub.log.ad
{
    /// <summary>
    /// Copy-paste audit line, with the source and target processes and their write tokens.
    /// </summary>
    public class ADForCopyPaste : ADLog
    {
        public CClientInfo CInfo = null;
        public int logType = 0;
        public LogProcessInfo srcInfo = null;
        public int srcWriteToken = 0;
        public LogProcessInfo targetInfo = null;
        public int targetWriteToken = 0;
        public long time = 0;

        public ADForCopyPaste(CClientInfo clientInfo, int type, LogProcessInfo sInfo, int sWT, LogProcessInfo tInfo, int tWT, long t)
        {
            this.CInfo = clientInfo;
            this.logType = type;
            this.srcInfo = sInfo;
            this.srcWriteToken = sWT;
            this.targetInfo = tInfo;
            this.targetWriteToken = tWT;
            this.time = t;
        }

        override public string ToString()
        {
            // Order: client info, type, source info, source token, target info, target token,
            // time. Both infos must be non-null.
            return CInfo.ToStringWithSplit("|") + "|" + logType + "|" +
                srcInfo.ToString() + "|" + srcWriteToken + "|" +
                targetInfo.ToString() + "|" + targetWriteToken + "|" +
                time;
        }
    }
}
