using System.Diagnostics;
using DSShared.com.lanmeno.dsclient.sessionfile;

namespace LorviTo.Tools
{
    /// <summary>
    /// Whether a process is one of the client's own, by the mutex it holds: DSShared's
    /// SessionMutexUtil does the check.
    /// </summary>
    public class ProcessMutex
    {
        public static bool checkProcessMutex(Process p)
        {
            return SessionMutexUtil.getInstance().checkProcessMutex(p);
        }
    }
}
