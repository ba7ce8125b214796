using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace DSShared.com.lanmeno.dsclient.sessionfile
{
    /// <summary>
    /// Under Mono a named mutex is seen only inside the process that made it. A session mutex
    /// (Global\DS_&lt;NAME&gt;_S&lt;sid&gt;), by which DSUI and the agent tools know that DSAgent runs
    /// and DSUI waits for it to end, and a per-process mutex (Global\DS_&lt;NAME&gt;_&lt;pid&gt;), by
    /// which the Explorer extension finds DSUI and DSAgent, are therefore also held there as a lock
    /// on the file of that name in the program folder (the folder of DSShared.dll:
    /// DS_&lt;NAME&gt;_S&lt;sid&gt;.mutex, DS_&lt;NAME&gt;_&lt;pid&gt;.mutex), which the other processes of
    /// that installation test and wait for. The kernel drops the lock when the holding process
    /// ends.
    /// </summary>
    public static class MonoSessionMutex
    {
        public static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;

        private static readonly List<FileStream> held = new List<FileStream>();
        private static readonly List<string> heldFiles = new List<string>();

        private static string lockFile(string mutexName)
        {
            return Path.Combine(Path.GetDirectoryName(typeof(MonoSessionMutex).Assembly.Location),
                mutexName.Substring(mutexName.IndexOf('\\') + 1) + ".mutex");
        }

        /// <summary>Holds the lock of the mutex for the rest of this process's life.</summary>
        public static void hold(string mutexName)
        {
            try
            {
                string file = lockFile(mutexName);
                FileStream fs = new FileStream(file, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                fs.Lock(0, 1);
                held.Add(fs);
                heldFiles.Add(file);
            }
            catch (Exception ex)
            {
                util.Logger.getInstance().logException(ex);
            }
        }

        /// <summary>True while a process holds the mutex.</summary>
        public static bool isHeld(string mutexName)
        {
            string file = lockFile(mutexName);
            if (heldFiles.Contains(file))
                return true;
            if (!File.Exists(file))
                return false;
            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                try
                {
                    fs.Lock(0, 1);
                    fs.Unlock(0, 1);
                    return false;
                }
                catch (IOException)
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// As WaitOne on the opened mutex: 0 once no process holds it, 1 when dwMilliseconds (-1:
        /// no limit) pass first. A mutex that was never made can't be opened.
        /// </summary>
        public static int waitFor(string mutexName, int dwMilliseconds)
        {
            if (!File.Exists(lockFile(mutexName)))
                throw new WaitHandleCannotBeOpenedException("Named Mutex handle does not exist: " + mutexName);
            DateTime start = DateTime.Now;
            while (isHeld(mutexName))
            {
                if (dwMilliseconds >= 0 && (DateTime.Now - start).TotalMilliseconds >= dwMilliseconds)
                    return 1;
                Thread.Sleep(200);
            }
            return 0;
        }
    }
}
