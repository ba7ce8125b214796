using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using D_Interface;
using DSClient.Tests;

namespace DSUI.Tests
{
    /// <summary>
    /// A copy of out/ set up for DSUI: its own remote ports, no login at start, the language and the
    /// splash time given. DSAgent.exe is one of the files DSUI's start requires: until
    /// out/ holds it, the copy gets an empty file of that name.
    /// </summary>
    public class DSUIInstall : Install
    {
        public readonly int UIRemotePort = FreePort();
        public readonly int ServerPort;

        public DSUIInstall(int serverPort, string language = "zh-TW", int showLogoTime = 500, string uiRemotePort = null, bool autoLogin = false)
            : base(serverPort)
        {
            ServerPort = serverPort;
            if (!File.Exists(Path.Combine(Dir, "DSAgent.exe")))
                File.WriteAllText(Path.Combine(Dir, "DSAgent.exe"), "");
            AddSetting("[DSSetting]\nUIRemotePort=" + (uiRemotePort ?? "" + UIRemotePort) + "\nRemotePort=" + FreePort()
                + "\nAgentPort=" + FreePort() + "\nShowLogoTime=" + showLogoTime);
            AddSetting("[Deploy]\nDeployPort=" + FreePort());
            AddSetting("[UISetting]\nAutoLogin=" + (autoLogin ? 1 : 0) + "\nDefaultLanguage=" + language);
        }

        public string Setting(string section, string key)
        {
            string current = null;
            foreach (string raw in File.ReadAllLines(Path.Combine(Dir, "DSSetting.ini")))
            {
                string line = raw.Trim();
                if (line.StartsWith("["))
                    current = line.Trim('[', ']');
                else if (current == section && line.StartsWith(key + "="))
                    return line.Substring(key.Length + 1);
            }
            return null;
        }

        /// <summary>
        /// DSUI.exe from the copy, as README starts it, in its own process. Mono's IPC channel is a
        /// socket in the temp folder: a DSUI reached by IPC shares this process's temp folder.
        /// </summary>
        public Process StartDSUI(string tmp = null)
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(Dir, "DSUI.exe") + "\"");
            psi.UseShellExecute = false;
            psi.WorkingDirectory = Dir;
            psi.RedirectStandardOutput = true;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["TMPDIR"] = tmp ?? Tmp;
            psi.EnvironmentVariables["TEMP"] = tmp ?? Tmp;
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(Dir, "home");
            Process p = Process.Start(psi);
            p.OutputDataReceived += delegate { };
            p.BeginOutputReadLine();
            return p;
        }

        /// <summary>The remote service of the DSUI of this copy, as DSAgent and LorviTo reach it.</summary>
        public CysatoDSInterface Remote(string basePort = null)
        {
            return new CysatoDSClient(basePort ?? "" + UIRemotePort).remoteObject;
        }

        /// <summary>Waits until the DSUI of this copy answers on its remote service.</summary>
        public CysatoDSInterface WaitForRemote(Process dsui, string basePort = null)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    CysatoDSInterface r = Remote(basePort);
                    r.getUIMode();
                    return r;
                }
                catch (Exception)
                {
                    if (dsui.HasExited || sw.ElapsedMilliseconds > 60000)
                        throw new Exception("DSUI does not serve its remote interface (exited: " + dsui.HasExited + ")");
                    Thread.Sleep(300);
                }
            }
        }

        [System.Runtime.InteropServices.DllImport("libc")]
        private static extern int readlink(string path, byte[] buf, int size);

        /// <summary>The DSAgent processes running from this copy: pid and command line.</summary>
        public Dictionary<int, string> Agents()
        {
            Dictionary<int, string> agents = new Dictionary<int, string>();
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                int pid;
                if (!int.TryParse(Path.GetFileName(dir), out pid))
                    continue;
                try
                {
                    string cmd = File.ReadAllText(Path.Combine(dir, "cmdline")).Replace('\0', ' ');
                    byte[] buf = new byte[4096];
                    int n = readlink(Path.Combine(dir, "cwd"), buf, buf.Length);
                    string cwd = n > 0 ? System.Text.Encoding.UTF8.GetString(buf, 0, n) : "";
                    if (cmd.Contains("DSAgent.exe") && cwd.TrimEnd('/') == Dir.TrimEnd('/'))
                        agents[pid] = cmd;
                }
                catch (Exception)
                {
                }
            }
            return agents;
        }

        public static void Stop(Process p)
        {
            try
            {
                if (!p.HasExited)
                    p.Kill();
                p.WaitForExit();
            }
            catch (Exception)
            {
            }
        }
    }
}
