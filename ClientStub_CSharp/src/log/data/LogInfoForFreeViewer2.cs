/*
 * Holds a log record with a start and end time, a host limit, an open-count limit, a signature and
 * a filename, and flattens it into one pipe-delimited line.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.log.data
{
    public class LogInfoForFreeViewer2
    {
        public string ToString()
        {
            string lmtHostIDsStr = "";
            // HostIDsLmt is a single string. A non-empty value gets a trailing ';' (for example,
            // 'H1' becomes 'H1;'). Null or empty is written as '@NULL@', so the field is never
            // blank.
            if (HostIDsLmt != null && HostIDsLmt.Length > 0)
            {
                lmtHostIDsStr = HostIDsLmt + ";";
            }
            if (lmtHostIDsStr.Equals(""))
                lmtHostIDsStr = "@NULL@";

            string ret = CInfo.ToStringWithSplit("|") + "|" + Type + "|" +
                StartTime + "|" + EndTime + "|" + lmtHostIDsStr + "|" + OpenTimesLmt + "|" +
                FileSignature + "|" + Filename + "|" + Time;

            if (dstFilename != null)
                ret += "|" + dstFilename;

            return ret;
        }

        public CClientInfo CInfo = null;
        public int Type = 0;
        public long StartTime = 0;
        public long EndTime = 0;
        public string HostIDsLmt = "";
        public int OpenTimesLmt = 0;
        public string FileSignature = "";
        public string Filename = "";
        public long Time = 0;

        public string dstFilename = null;
    }
}
