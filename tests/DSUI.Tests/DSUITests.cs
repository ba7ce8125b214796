using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using D_Interface;
using DSClient.Tests;
using Xunit;

namespace DSUI.Tests
{
    /// <summary>
    /// DSUI started in-process from a copy of out/ (see DSUIHost), as README starts it (from its
    /// folder, here with a user folder of its own); one for all menu tests, with the
    /// management-server stand-in on a copy of its data.
    /// </summary>
    public class DSUIFixture : IDisposable
    {
        public readonly LoginServer Server = new LoginServer();
        public readonly DSUIInstall Install;
        public readonly DSUIHost Host;
        private readonly AppDomain domain;

        public DSUIFixture()
        {
            Install = new DSUIInstall(Server.Port, "zh-TW", 3000);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Install.Dir, "home"));
            Directory.SetCurrentDirectory(Install.Dir);
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = Install.Dir;
            setup.ConfigurationFile = Path.Combine(Install.Dir, "DSUI.exe.config");
            domain = AppDomain.CreateDomain("DSUI", null, setup);
            Host = (DSUIHost)domain.CreateInstanceFromAndUnwrap(typeof(DSUIHost).Assembly.Location, typeof(DSUIHost).FullName);
            Host.Start();
        }

        public void Dispose()
        {
            // DSUI's threads and windows end with the test process.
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

        // Job 1: the splash, the tray icon and the menu as GUICtrl sets it before login.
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

        // Job 3: the form shows the server of DSSetting.ini; a good address is saved, a bad port is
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

        // Job 4: each language item sets and remembers its language; zh-TW and en-US menus differ.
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

        // Job 5: About and System info open the system information window with version, mode, server.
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
        // Job 1: a required file missing: DSMessage.exe tells which, DSUI ends with 0.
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

        // Job 2: a second DSUI of the session stops. Under Mono neither its process-name check nor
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
                Process second = install.StartDSUI();
                try
                {
                    string window = Xdotool("search --sync --onlyvisible --name ^DSUI$", 60000).Trim().Split('\n').Last();
                    Xdotool("key --window " + window + " Return", 10000);
                    Assert.True(second.WaitForExit(30000));
                    Assert.Equal(1, second.ExitCode);
                    Assert.Equal(-1, install.Remote().getUIMode());
                }
                finally
                {
                    DSUIInstall.Stop(second);
                }
            }
            finally
            {
                DSUIInstall.Stop(first);
            }
        }

        // Job 6: exit ends DSUI (its exit path, as DSAgent asks it), exit code 0, service gone.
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

        // Job 7: CysatoDSInterface at UIRemotePort+session (TCP) and by name (IPC), before login.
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
