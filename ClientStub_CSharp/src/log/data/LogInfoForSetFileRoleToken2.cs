/*
 * Holds a log record about the roles set on a file and renders it as one pipe-delimited line, with
 * the roles ';'-joined.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.log.data
{
    public class LogInfoForSetFileRoleToken2
    {
        public CClientInfo CInfo = null;
        public int Type = 0;
        public string Filename = "";
        public int[] Roles = null;
        public long Time = 0;

		public LogInfoForSetFileRoleToken2(CClientInfo clientInfo, int type, string filename, int[] roles, long time)
		{
            this.CInfo = clientInfo;
            this.Type = type;
            this.Filename = filename;
            this.Roles = roles;
            this.Time = time;
		}

		public string ToString()
		{
            string roleStr = "";
			// Each role gets its own trailing ';', so {1, 2} gives '1;2;'. A null or empty array
			// leaves an empty field between the pipes.
			if (Roles != null && Roles.Length != 0)
			{
                for (int i = 0; i < Roles.Length; i++)
                {
                    roleStr += Roles[i] + ";";
                }
			}
            return CInfo.ToStringWithSplit("|") + "|" + Type + "|" + Filename + "|" + roleStr + "|" + Time;
		}
	}
}
