/*
 * Holds one decrypt-file log record. Its text form has four fields after the client info, or five
 * when a destination filename is given.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.log.data
{
    public class LogInfoForDecryptFile2
    {
        public CClientInfo CInfo;
        public int Type;
        public String Filename = "";
        public String dstFilename;
        public long Time;

        public LogInfoForDecryptFile2(CClientInfo clientInfo, int type, String filename, long time, String dstFilename = null)
        {
            this.CInfo = clientInfo;
            this.Type = type;
            this.Filename = filename;
            this.Time = time;
            this.dstFilename = dstFilename;
        }

        public String ToString()
        {
            String str = CInfo.ToStringWithSplit("|") + "|" + Type + "|" + Filename + "|" + Time;
            // Only null leaves the field out. An empty string still adds a trailing "|", so
            // "c|1|a|9" becomes "c|1|a|9|".
            if (dstFilename != null)
            {
                str += "|" + dstFilename;
            }
            return str;
        }
    }
}
