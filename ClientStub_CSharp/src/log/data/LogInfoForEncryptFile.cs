/*
 * Holds a file-operation log record for one client and renders it as a pipe-delimited line,
 * optionally ending with a destination filename.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.log.data
{
    public class LogInfoForEncryptFile
    {
        public CClientInfo CInfo = null;
        public int Type = 0;
        public string Filename = "";
        public long Time = 0;

        public string dstFilename = null;
	
		public LogInfoForEncryptFile(CClientInfo clientInfo, int type, string filename, long time, string dstFilename = null)
		{
            this.CInfo = clientInfo;
            this.Type = type;
            this.Filename = filename;
            this.Time = time;

            this.dstFilename = dstFilename;
		}

		public string ToString()
		{
            string ret = CInfo.ToStringWithSplit("|") + "|" + Type + "|" + Filename + "|" + Time;

            // The destination field is appended only when it is non-null, so records without it
            // have one field fewer. An empty string still adds a trailing '|'.
            if (dstFilename != null)
                ret += "|" + dstFilename;

            return ret;
		}
	}
}
