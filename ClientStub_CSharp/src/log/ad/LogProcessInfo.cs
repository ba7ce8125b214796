/*
 * Describes one process for audit records; ToString packs its fields into one '<'-joined string.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.log.ad
{
    public class LogProcessInfo
	{
        public int pid = 0;
        public string processName;
        public string filename;
        public long acl = 0;
        public long policy_acl = 0;

        public override string ToString()
        {
            // For example, pid 12, name a.exe, file x.doc, acl 3 and policy 1 give
            // '12<a.exe<x.doc<3<1'.
            return pid + "<" +
                   processName + "<" +
                   filename + "<" +
                   acl + "<" +
                   policy_acl;
        }
	}
}
