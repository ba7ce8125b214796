using System;
using System.Diagnostics;

namespace DSShared.com.lanmeno.dsclient.util
{
    /// <summary>
    /// Starts a program for a user session from a service.
    /// </summary>
    public class ProcessUtil
    {
        /// <summary>
        /// Starts exe with args in dir (null: the exe's folder), its window hidden when hide is set,
        /// in the desktop session sid. Under Mono every process runs in the one session there is.
        /// </summary>
        public static Process StartProcessWithSession(int sid, string exe, string args, string dir, bool hide)
        {
            ProcessStartInfo info = new ProcessStartInfo(exe, args ?? "");
            info.UseShellExecute = false;
            info.WorkingDirectory = dir ?? System.IO.Path.GetDirectoryName(exe);
            info.CreateNoWindow = hide;
            if (hide)
            {
                info.WindowStyle = ProcessWindowStyle.Hidden;
            }
            return Process.Start(info);
        }
    }
}
