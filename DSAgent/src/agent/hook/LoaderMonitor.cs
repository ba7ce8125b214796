using System;
using System.Collections.Generic;
using System.Diagnostics;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.hook
{
    /// <summary>
    /// The global hook's loaders (DS_x86.exe, and DS_x64.exe on a 64-bit system): while the
    /// monitor runs they are started and started again when one ends.
    /// </summary>
    public class LoaderMonitor
    {
        public const String Loader_x86 = "DS_x86.exe";
        public const String Loader_x64 = "DS_x64.exe";

        private bool isWork = false;
        private Dictionary<String, Process> loaders = new Dictionary<String, Process>();

        public void startMonitor()
        {
            if (isWork)
            {
                return;
            }
            isWork = true;
            startLoader(Loader_x86);
            if (GUtilCtrl.getInstance().isX64System())
            {
                startLoader(Loader_x64);
            }
        }

        public void stopMonitor()
        {
            isWork = false;
            lock (loaders)
            {
                foreach (Process p in loaders.Values)
                {
                    try
                    {
                        if (!p.HasExited)
                        {
                            p.Kill();
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.getInstance().logException(e);
                    }
                }
                loaders.Clear();
            }
        }

        protected void startLoader(String exe)
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo(Global.getWorkingDirFile(exe));
                psi.WorkingDirectory = Global.CurrentDirectory;
                psi.UseShellExecute = false;
                Process p = Process.Start(psi);
                p.EnableRaisingEvents = true;
                p.Exited += delegate
                {
                    lock (loaders)
                    {
                        loaders.Remove(exe);
                    }
                    if (isWork)
                    {
                        Logger.getInstance().logMsg("[LoaderMonitor] " + exe + " 己結束, 重新啟動.");
                        startLoader(exe);
                    }
                };
                lock (loaders)
                {
                    loaders[exe] = p;
                }
            }
            catch (Exception e)
            {
                Logger.getInstance().logMsg("[LoaderMonitor] 無法啟動 " + exe + ".");
                Logger.getInstance().logException(e);
            }
        }
    }
}
