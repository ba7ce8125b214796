using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.debug.tools
{
    /// <summary>
    /// After the agent started AnyDesk for remote support: waits for it to run and shows its
    /// AnyDesk ID (from its system.conf) on the debug console, for the user to give the support.
    /// </summary>
    public class AnyDesk_Helper
    {
        public String exePath;
        public int waitSeconds = 60;

        public AnyDesk_Helper(String exe)
        {
            this.exePath = exe;
        }

        public void startCheckRun()
        {
            Thread t = new Thread(new ThreadStart(checkRun));
            t.IsBackground = true;
            t.Start();
        }

        protected void checkRun()
        {
            for (int i = 0; i < waitSeconds; i++)
            {
                if (Process.GetProcessesByName("AnyDesk").Length > 0)
                {
                    String id = readAnyDeskID();
                    DebugConsole.debug(DebugConsole.debugColor, "AnyDesk 己經啟動. (AnyDesk ID: {0})", id == null ? "未知" : id);
                    return;
                }
                Thread.Sleep(1000);
            }
            DebugConsole.debug(DebugConsole.debugColor, "[錯誤] AnyDesk 未能啟動. ({0})", exePath);
        }

        protected String readAnyDeskID()
        {
            String conf = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "AnyDesk" + Path.DirectorySeparatorChar + "system.conf");
            try
            {
                if (!File.Exists(conf))
                {
                    return null;
                }
                foreach (String line in File.ReadAllLines(conf))
                {
                    if (line.StartsWith("ad.anynet.id="))
                    {
                        return line.Substring("ad.anynet.id=".Length).Trim();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            return null;
        }
    }

    /// <summary>
    /// Before the agent starts the portable TeamViewer for remote support: a fresh one-time
    /// password is put in its TeamViewer.ini and shown on the debug console.
    /// </summary>
    public class TeamViewer_Helper
    {
        public String exePath;

        public TeamViewer_Helper(String exe)
        {
            this.exePath = exe;
        }

        public void setTeamViewerPassword()
        {
            try
            {
                byte[] rnd = new byte[4];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(rnd);
                }
                String password = (BitConverter.ToUInt32(rnd, 0) % 100000000).ToString("D8");
                String ini = Path.Combine(Path.GetDirectoryName(exePath), "TeamViewer.ini");
                NativeMethods.writePrivateProfileString("Settings", "Password", password, ini);
                DebugConsole.debug(DebugConsole.debugColor, "TeamViewer 密碼: {0}", password);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                DebugConsole.writeException(e);
            }
        }
    }
}
