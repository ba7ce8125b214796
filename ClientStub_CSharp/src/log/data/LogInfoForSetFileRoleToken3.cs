/*
 * Holds a log record of a file's new and previous roles and ACLs, optionally with a destination
 * filename, and flattens it into one pipe-delimited line. Before concatenation, intArrayToStr
 * joins each of the four arrays with ';'.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.log.data
{
    public class LogInfoForSetFileRoleToken3
    {
        public CClientInfo CInfo = null;
        public int Type = 0;
        public string Filename = "";
        public int[] Roles = null;
        public int[] Acls = null;
        public int[] Old_Roles = null;
        public int[] Old_Acls = null;
        public long Time = 0;
        public string dstFilename = null;

		public LogInfoForSetFileRoleToken3(CClientInfo clientInfo, int type, string filename, int[] roles, int[] acls, int[] old_roles, int[] old_acls, long time, string dstFilename = null)
		{
            this.CInfo = clientInfo;
            this.Type = type;
            this.Filename = filename;
            this.Roles = roles;
            this.Acls = acls;
			this.Old_Roles = old_roles;
			this.Old_Acls = old_acls;
            this.Time = time;
            this.dstFilename = dstFilename;
		}

		/// <summary>
		/// Puts the separator only between elements, unlike the trailing ';' of the token-2 record.
		/// {1, 2} gives '1;2', {5} gives '5', and null or empty gives ''.
		/// </summary>
		protected String intArrayToStr(int[] ary, String split)
		{
			String str = "";
			if (ary != null && ary.Length != 0)
			{
				for (int i = 0; i < ary.Length; i++)
				{
					if (str.Length != 0)
						str += split;
					str += ary[i];
				}
			}
			return str;
		}

		public string ToString()
		{
			String roleStr = this.intArrayToStr(this.Roles, ";");
			String aclStr = this.intArrayToStr(this.Acls, ";");
			String oldRoleStr = this.intArrayToStr(this.Old_Roles, ";");
			String oldAclStr = this.intArrayToStr(this.Old_Acls, ";");
            string ret = CInfo.ToStringWithSplit("|") + "|" + Type + "|" + Filename + "|"
                + roleStr + "|" + aclStr + "|" + oldRoleStr + "|"
                + oldAclStr + "|" + Time;

            // The destination field is added only when it is non-null, so lines without it end at
            // the time field.
            if (dstFilename != null)
                ret += "|" + dstFilename;

            return ret;

		}
	}
}
