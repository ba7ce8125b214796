using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using D_Interface;
using DSClient.Tests;
using Xunit;

namespace DSUI.Tests
{
    /// <summary>
    /// DSUI started by its own Program.Main from a copy of out/, as README starts it (from its
    /// folder, here with a user folder of its own), in a process of its own (DSUITestHost) that
    /// serves the DSUIHost driving it; one for all menu tests, with the management-server
    /// stand-in on a copy of its data. A DSUI that ends its process fails the test that was
    /// running; the next test gets a new one.
    /// </summary>
    public class DSUIFixture : IDisposable
    {
        public readonly LoginServer Server = new LoginServer();
        public readonly DSUIInstall Install;
        private Process process;
        private DSUIHost host;

        public DSUIFixture() : this(null)
        {
        }

        /// <param name="setUp">what the copy needs before DSUI starts (settings, files)</param>
        protected DSUIFixture(Action<DSUIInstall> setUp)
        {
            Install = new DSUIInstall(Server.Port, "zh-TW", 3000);
            if (setUp != null)
                setUp(Install);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DSUITestHost.exe"), Path.Combine(Install.Dir, "DSUITestHost.exe"));
            File.Copy(Path.Combine(Install.Dir, "DSUI.exe.config"), Path.Combine(Install.Dir, "DSUITestHost.exe.config"));
            // A call to a DSUI whose process ended fails (after at most 5 minutes) instead of hanging.
            System.Collections.Hashtable props = new System.Collections.Hashtable();
            props["name"] = "dsui-tests";
            props["timeout"] = 300000;
            if (ChannelServices.GetChannel("dsui-tests") == null)
                ChannelServices.RegisterChannel(new TcpClientChannel(props, null), false);
            start();
        }

        private void start()
        {
            int port = DSClient.Tests.Install.FreePort();
            ProcessStartInfo psi = new ProcessStartInfo("mono", "--debug DSUITestHost.exe \"" + typeof(DSUIHost).Assembly.Location + "\" " + typeof(DSUIHost).FullName + " " + port);
            psi.UseShellExecute = false;
            psi.WorkingDirectory = Install.Dir;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["TMPDIR"] = Install.Tmp;
            psi.EnvironmentVariables["TEMP"] = Install.Tmp;
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(Install.Dir, "home");
            // Mono's HKLM of this copy (the default, /etc/mono/registry, is the machine's)
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Install.Dir, "registry");
            process = Process.Start(psi);
            StreamWriter log = new StreamWriter(Path.Combine(Install.Dir, "dsui-host.log"), true) { AutoFlush = true };
            Process exited = process;
            process.EnableRaisingEvents = true;
            process.Exited += delegate { lock (log) log.WriteLine("[DSUI's test host ended with " + exited.ExitCode + " at " + DateTime.Now.ToString("HH:mm:ss.fff") + "]"); };
            process.ErrorDataReceived += (s, e) => { lock (log) log.WriteLine(e.Data); };
            process.BeginErrorReadLine();
            string ready = process.StandardOutput.ReadLine();
            if (ready != "ready")
                throw new Exception("DSUI's test host did not start: " + ready + " " + process.StandardOutput.ReadToEnd());
            Process p = process;
            new Thread(() =>
            {
                string line;
                while ((line = p.StandardOutput.ReadLine()) != null)
                    lock (log) log.WriteLine(line);
            }) { IsBackground = true }.Start();
            host = (DSUIHost)Activator.GetObject(typeof(DSUIHost), "tcp://127.0.0.1:" + port + "/DSUIHost");
            host.Start();
        }

        /// <summary>The DSUI of the tests; a new one when the last one ended.</summary>
        public DSUIHost Host
        {
            get
            {
                if (process.HasExited)
                {
                    foreach (int pid in Install.Agents().Keys)
                        DSUIInstall.Stop(Process.GetProcessById(pid));
                    start();
                }
                return host;
            }
        }

        public void Dispose()
        {
            // The agents first: they hold DSUI's output, which the wait for DSUI's end reads to its end.
            foreach (int pid in Install.Agents().Keys)
                DSUIInstall.Stop(Process.GetProcessById(pid));
            DSUIInstall.Stop(process);
            Server.Dispose();
        }
    }

    [CollectionDefinition("DSUI in-process")]
    public class DSUICollection : ICollectionFixture<DSUIFixture> { }

    [Collection("DSUI in-process")]
    public class DSUIMenuTests
    {
        private readonly DSUIFixture dsui;

        public DSUIMenuTests(DSUIFixture dsui)
        {
            this.dsui = dsui;
        }

        // The splash, the tray icon and the menu as GUICtrl sets it before login.
        [Fact]
        public void StartShowsSplashThenTrayMenuBeforeLogin()
        {
            Assert.True(dsui.Host.splashShown);
            Assert.True(dsui.Host.TrayIconShown());
            string[] menu = dsui.Host.MenuState();
            Assert.Equal(49, menu.Length);
            foreach (string shown in new[] { "aboutMI", "changeLangMI", "langTWMI", "settingMI", "systemInfoMI", "systemConfigMI", "importOfflineMI", "loginMI", "exitMI" })
                Assert.Contains(shown + ":shown,enabled", menu);
            foreach (string hidden in new[] { "logoutMI", "reLoginMI", "retryConnectMI", "modifyPasswordMI", "systemEventMI", "encryptDoMI", "decryptDoMI", "decryptWorkMI",
                "exchangeDoMI", "exchangeWorkMI", "authroizeDoMI", "vaultMI", "offlineWorkMI", "reviewMI", "buildClientIDMI", "emailOfflineMI" })
                Assert.Contains(menu, m => m.StartsWith(hidden + ":hidden"));
        }

        // The form shows the server of DSSetting.ini; a good address is saved, a bad port is
        // refused; an empty port passes the form's check and is saved as 80.
        [Fact]
        public void SystemConfigSavesTheServerAndRefusesABadPort()
        {
            dsui.Host.Click("systemConfigMI");
            Assert.True(dsui.Host.SysConfigOpen());
            Assert.Equal(new[] { "127.0.0.1", "" + dsui.Install.ServerPort }, dsui.Host.SysConfigFields());

            foreach (string bad in new[] { "80x", "70000", "-1" })
            {
                dsui.Host.SysConfigSave("127.0.0.1", bad);
                Assert.True(dsui.Host.SysConfigOpen(), bad);
                Assert.Equal("" + dsui.Install.ServerPort, dsui.Install.Setting("PolicyServer", "PORT0"));
            }

            dsui.Host.SysConfigSave("127.0.0.1", "20123");
            Assert.False(dsui.Host.SysConfigOpen());
            Assert.Equal("20123", dsui.Install.Setting("PolicyServer", "PORT0"));

            dsui.Host.Click("systemConfigMI");
            Assert.Equal(new[] { "127.0.0.1", "20123" }, dsui.Host.SysConfigFields());
            dsui.Host.SysConfigSave("127.0.0.1", "");
            Assert.Equal("80", dsui.Install.Setting("PolicyServer", "PORT0"));
        }

        // Each language item sets and remembers its language; zh-TW and en-US menus differ.
        [Fact]
        public void LanguageItemsSwitchAndRememberTheLanguage()
        {
            foreach (var lang in new[] { Tuple.Create("langCNMI", "zh-CN"), Tuple.Create("langJAMI", "ja-JP"), Tuple.Create("langFAMI", "fa-IR"),
                Tuple.Create("langENMI", "en-US") })
            {
                dsui.Host.Click(lang.Item1);
                Assert.True(dsui.Host.Checked(lang.Item1));
                Assert.Equal(lang.Item2, dsui.Install.Setting("UISetting", "DefaultLanguage"));
            }
            Assert.Equal("Exit", dsui.Host.Text("exitMI"));
            Assert.Equal("System Configuration", dsui.Host.Text("systemConfigMI"));

            dsui.Host.Click("langTWMI");
            Assert.False(dsui.Host.Checked("langENMI"));
            Assert.Equal("zh-TW", dsui.Install.Setting("UISetting", "DefaultLanguage"));
            Assert.Equal("結束", dsui.Host.Text("exitMI"));
            Assert.Equal("系統設定", dsui.Host.Text("systemConfigMI"));
        }

        // About and System info open the system information window with version, mode, server.
        [Fact]
        public void AboutAndSystemInfoShowVersionModeAndServer()
        {
            foreach (string mi in new[] { "aboutMI", "systemInfoMI" })
            {
                dsui.Host.Click(mi);
                string[] rows = dsui.Host.SysInfoRows();
                Assert.NotNull(rows);
                Assert.Contains(rows, r => r.EndsWith("|5.0.0.0001"));
                Assert.Contains(rows, r => r.EndsWith("|一般模式 (0)"));
                Assert.Contains(rows, r => r.EndsWith("|http://127.0.0.1:" + dsui.Install.Setting("PolicyServer", "PORT0")));
                Assert.Contains(rows, r => r.EndsWith("|尚未登入"));
                dsui.Host.SysInfoClose();
            }
        }
    }

    /// <summary>DSUI.exe started from a copy of out/ in its own process, as README starts it.</summary>
    public class DSUIProgramTests
    {
        // A required file missing: DSMessage.exe tells which, DSUI ends with 0.
        [Fact]
        public void MissingRequiredFileStartsDSMessageAndExits()
        {
            DSUIInstall install = new DSUIInstall(Install.FreePort());
            File.Delete(Path.Combine(install.Dir, "DSDriver32.sys"));
            Process dsui = install.StartDSUI();
            Assert.True(dsui.WaitForExit(60000));
            Assert.Equal(0, dsui.ExitCode);

            int msg = -1;
            for (int i = 0; i < 100 && msg < 0; i++, Thread.Sleep(200))
                foreach (string dir in Directory.GetDirectories("/proc"))
                {
                    string cmd;
                    try { cmd = File.ReadAllText(Path.Combine(dir, "cmdline")).Replace('\0', ' '); } catch (Exception) { continue; }
                    if (cmd.Contains("DSMessage.exe Msg ") && cmd.Contains(install.Dir) && cmd.Contains("DSDriver32.sys"))
                        msg = int.Parse(Path.GetFileName(dir));
                }
            Assert.True(msg > 0, "DSMessage.exe was not started with the message");
            DSUIInstall.Stop(Process.GetProcessById(msg));
        }

        // A second DSUI of the session stops. Under Mono neither its process-name check nor
        // its named mutexes see the first one; the clash on the remote service's port stops it with
        // "Unable to start the RemoteService" and exit code 1, the first DSUI serving on.
        [Fact]
        public void SecondDSUIStops()
        {
            DSUIInstall install = new DSUIInstall(Install.FreePort());
            Process first = install.StartDSUI();
            try
            {
                install.WaitForRemote(first);
                // A second DSUI that Mono aborts (a signal: exit code over 128, seen once in CI
                // under load) is started once more.
                for (int attempt = 0; attempt < 2; attempt++)
                {
                    Process second = install.StartDSUI();
                    try
                    {
                        string window = Xdotool("search --sync --onlyvisible --name ^DSUI$", 60000).Trim().Split('\n').Last();
                        Xdotool("key --window " + window + " Return", 10000);
                        Assert.True(second.WaitForExit(30000));
                        if (second.ExitCode > 128 && attempt == 0)
                            continue;
                        Assert.Equal(1, second.ExitCode);
                        Assert.Equal(-1, install.Remote().getUIMode());
                        break;
                    }
                    finally
                    {
                        DSUIInstall.Stop(second);
                    }
                }
            }
            finally
            {
                DSUIInstall.Stop(first);
            }
        }

        // Exit ends DSUI (its exit path, as DSAgent asks it), exit code 0, service gone.
        [Fact]
        public void ExitEndsDSUI()
        {
            DSUIInstall install = new DSUIInstall(Install.FreePort());
            Process dsui = install.StartDSUI();
            try
            {
                install.WaitForRemote(dsui).trigger_do_logout(1);
                Assert.True(dsui.WaitForExit(30000));
                Assert.Equal(0, dsui.ExitCode);
                Assert.ThrowsAny<Exception>(() => install.Remote().getUIMode());
            }
            finally
            {
                DSUIInstall.Stop(dsui);
            }
        }

        // CysatoDSInterface at UIRemotePort+session (TCP) and by name (IPC), before login.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RemoteServiceAnswers(bool ipc)
        {
            string portName = ipc ? "dsuitest" + Install.FreePort() : null;
            DSUIInstall install = new DSUIInstall(Install.FreePort(), uiRemotePort: portName);
            Process dsui = install.StartDSUI(ipc ? Path.GetTempPath() : null);
            try
            {
                CysatoDSInterface remote = install.WaitForRemote(dsui, portName);
                Assert.Equal(-1, remote.getUIMode());
                Assert.False(remote.isBelroVioLogin());
                Assert.Null(remote.trigger_DSUI_command("UICmd_Set_Flag", "net_Debug", "1"));
                Assert.True(remote.canDoCopy());
            }
            finally
            {
                DSUIInstall.Stop(dsui);
            }
        }

        internal static string Xdotool(string args, int timeoutMs)
        {
            ProcessStartInfo psi = new ProcessStartInfo("xdotool", args);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            using (Process p = Process.Start(psi))
            {
                System.Threading.Tasks.Task<string> output = p.StandardOutput.ReadToEndAsync();
                if (!p.WaitForExit(timeoutMs))
                    p.Kill();
                return output.Result;
            }
        }
    }
}
