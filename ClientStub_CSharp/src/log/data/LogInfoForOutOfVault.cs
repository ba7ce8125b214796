/*
 * Holds a log record naming a source file and an output file, flattened by ToString into one
 * pipe-delimited line.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.log.data
{
    public class LogInfoForOutOfVault
	{
        public CClientInfo CInfo = null;
        public int Type = 0;
        public string VaultFilename = "";
        public string OutFilename = "";
        public long Time = 0;

		public LogInfoForOutOfVault(CClientInfo clientInfo, int type, string vfile, string ofile, long time)
		{
            this.CInfo = clientInfo;
            this.Type = type;
            this.VaultFilename = vfile;
            this.OutFilename = ofile;
            this.Time = time;
		}

		public string ToString()
		{
            // After the client info the fields follow in fixed order: type, VaultFilename,
            // OutFilename, time.
            return CInfo.ToStringWithSplit("|") + "|" + Type + "|" + VaultFilename + "|" + OutFilename + "|" + Time;
		}
	}
}
