using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using D_Interface;
using DSClient.Tests;
using Xunit;

namespace DSUI.Tests
{
    /// <summary>
    /// The login jobs of the in-process DSUI (DSUIFixture): the tray menu's login, logout, relogin,
    /// retry, password change and offline-licence import, the setting sync and server events
    /// that DSAgent hands on, and the agent's exit code. Each test starts and ends logged out.
    /// </summary>
    [Collection("DSUI in-process")]
    public class DSUILoginTests
    {
        private const int LoginTimeout = 120000;
        private readonly DSUIFixture dsui;
        private readonly DSUIHost host;
        private readonly LoginServer server;

        public DSUILoginTests(DSUIFixture dsui)
        {
            this.dsui = dsui;
            host = dsui.Host;
            server = dsui.Server;
            // The system config test changes the server's port: the login goes to this server.
            if (dsui.Install.Setting("PolicyServer", "PORT0") != "" + server.Port)
                host.SysConfigSave("127.0.0.1", "" + server.Port);
            // A test that failed logged in is not the next one's failure.
            host.CloseDialogs();
            logout();
            Assert.Null(host.LoggedIn());
        }

        internal static void waitFor(Func<bool> condition, int ms, string what)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.ElapsedMilliseconds > ms)
                    throw new TimeoutException(what);
                Thread.Sleep(300);
            }
        }

        private void loginByHost()
        {
            server.SetLoginMethod(2);
            host.Click("loginMI");
            waitFor(() => host.LoggedIn() != null, LoginTimeout, "host login; dialogs: " + string.Join("; ", host.Dialogs()));
        }

        private void logout()
        {
            if (host.LoggedIn() == null)
                return;
            host.Click("logoutMI");
            Assert.Contains(host.Res("InfoMsg_GUICtrl_Msg2"), host.Answer("ConformMsgForm", null, true));
            waitFor(() => host.LoggedIn() == null, 60000, "logout");
            waitFor(() => dsui.Install.Agents().Count == 0, 30000, "the agent ends at logout");
        }

        internal static bool running(int pid)
        {
            try
            {
                return !File.ReadAllText("/proc/" + pid + "/stat").Contains(") Z ");
            }
            catch (Exception)
            {
                return false;
            }
        }

        // Login by host ID: the online icon, DSAgent started with the online argument line
        // and reached by DSUI's AgentBroker, the user's session data held by DSUI.
        [Fact]
        public void LoginByHost_StartsTheOnlineAgentAndHoldsTheSession()
        {
            loginByHost();
            try
            {
                Assert.StartsWith("OnlineHostMC|", host.LoggedIn());
                Assert.Equal("OnlineIcon", host.TrayIcon("InitIcon", "OnlineIcon", "OfflineIcon"));
                Assert.Equal(0, host.AgentClientMode());
                string agent = dsui.Install.Agents().Values.Single();
                Assert.Contains("DSAgent.exe \x01<MAGIC_CMD> 0 0 127.0.0.1 " + server.Port + " user1", agent);
                string[] session = host.SessionData();
                Assert.Equal(new[] { "1", "1,2" }, session.Take(2));
                Assert.Contains("*\\notepad.exe", session[2].Split(','));
                Assert.Equal("user1", session[3]);
                Assert.True(server.Count("HostLogin") > 0 && server.Count("GetUserSessionData") > 0);
            }
            finally
            {
                logout();
            }
        }

        // Login method 1: the account form; an empty account and a wrong password are
        // refused with the server's answer (the form checks nothing itself), the right password
        // logs in. The NT domain login, tried first when the computer is in a domain.
        [Fact]
        public void LoginByAccountAndByNtDomain()
        {
            server.SetLoginMethod(1);
            foreach (string[] refused in new[] { new[] { "", "" }, new[] { "user1", "wrong" } })
            {
                host.Click("loginMI");
                Assert.NotNull(host.Answer("AccountLoginForm", refused, true));
                Assert.Contains(host.Res("ErrorMsg_ModeCtrl_Msg2"), host.Answer("InfoMsgForm", null, true));
                Assert.Null(host.LoggedIn());
                Assert.Empty(dsui.Install.Agents());
            }

            host.Click("loginMI");
            host.Answer("AccountLoginForm", new[] { "user1", "user1pass" }, true);
            waitFor(() => host.LoggedIn() != null, LoginTimeout, "account login");
            Assert.Equal("OnlineAccountMC|user1", host.LoggedIn());
            Assert.True(host.Shown("modifyPasswordMI"));
            logout();

            // The domain user logs in as the server's account of the Windows user's name.
            if (!server.Users.Contains("\n" + Environment.UserName + "|"))
                server.AddAccountLike(Environment.UserName, "-");
            Assert.Equal(0, host.NtDomainLogin());
            try
            {
                Assert.StartsWith("OnlineNtDomainMC|", host.LoggedIn());
                Assert.True(server.Count("NTDomainLogin") > 0);
            }
            finally
            {
                logout();
            }
        }

        // Logout stops the agent and returns the menu to its logged-out state; relogin
        // logs in again with a new agent.
        [Fact]
        public void LogoutStopsTheAgent_ReloginStartsANewOne()
        {
            loginByHost();
            int agent = dsui.Install.Agents().Keys.Single();
            host.Click("reLoginMI");
            Assert.Contains(host.Res("InfoMsg_GUICtrl_Msg4"), host.Answer("ConformMsgForm", null, true));
            waitFor(() => host.LoggedIn() != null && !running(agent) && dsui.Install.Agents().Count == 1, LoginTimeout, "relogin");
            int second = dsui.Install.Agents().Keys.Single();
            Assert.NotEqual(agent, second);

            int logouts = server.Count("Logout2");
            logout();
            Assert.False(running(second));
            Assert.Equal(logouts + 1, server.Count("Logout2"));
            string[] menu = host.MenuState();
            Assert.Contains("loginMI:shown,enabled", menu);
            foreach (string hidden in new[] { "logoutMI", "reLoginMI", "retryConnectMI", "modifyPasswordMI", "systemEventMI", "encryptDoMI", "decryptDoMI",
                "exchangeDoMI", "authroizeDoMI", "offlineWorkMI", "reviewMI" })
                Assert.Contains(menu, m => m.StartsWith(hidden + ":hidden"));
            Assert.Equal("InitIcon", host.TrayIcon("InitIcon", "OnlineIcon", "OfflineIcon"));
        }

        // Log Out then Log In at once: the logout has waited for its agent's end, and
        // the new agent takes the remote port the old one listened on and answers.
        [Fact]
        public void LoginRightAfterLogoutStartsItsAgent()
        {
            loginByHost();
            int agent = dsui.Install.Agents().Keys.Single();
            host.Click("logoutMI");
            host.Answer("ConformMsgForm", null, true);
            waitFor(() => host.LoggedIn() == null, 60000, "logout");
            Assert.False(running(agent));
            loginByHost();
            Assert.Equal(0, host.AgentClientMode());
            logout();
        }

        // With the server gone the agent reports the broken connection (retry shown); with
        // the server back, retry connects again.
        [Fact]
        public void RetryConnectsAgainOnceTheServerIsBack()
        {
            loginByHost();
            try
            {
                Assert.False(host.Shown("retryConnectMI"));
                server.Stop();
                waitFor(() => host.Shown("retryConnectMI") && host.ConnectState() == 3, 60000, "disconnect");
                server.Start();
                host.Click("retryConnectMI");
                waitFor(() => !host.Shown("retryConnectMI") && host.ConnectState() == 2, 60000, "reconnect");
            }
            finally
            {
                logout();
            }
        }

        // The password change goes to the server; a wrong current password is refused.
        [Fact]
        public void ChangePassword_WrongCurrentPasswordRefused()
        {
            if (!server.Users.Contains("\nuser3|"))
                server.AddAccountLike("user3", "user3pass");
            server.SetLoginMethod(1);
            host.Click("loginMI");
            host.Answer("AccountLoginForm", new[] { "user3", "user3pass" }, true);
            waitFor(() => host.LoggedIn() != null, LoginTimeout, "account login");
            try
            {
                host.Click("modifyPasswordMI");
                host.Answer("ConformTextForm", new[] { "wrong" }, true);
                host.Answer("ConformTextForm", new[] { "user3new" }, true);
                host.Answer("ConformTextForm", new[] { "user3new" }, true);
                Assert.Contains(string.Format(host.Res("InfoMsg_OnlineAccountMC_Msg10"), 2), host.Answer("InfoMsgForm", null, true));
                Assert.Contains("\nuser3|user3pass|", server.Users);

                string before = host.SettingChange();
                host.Click("modifyPasswordMI");
                foreach (string pw in new[] { "user3pass", "user3new", "user3new" })
                    host.Answer("ConformTextForm", new[] { pw }, true);
                waitFor(() => server.Users.Contains("\nuser3|user3new|"), 10000, "password changed");
                // The account's data changed on the server: the agent has DSUI sync with it.
                waitFor(() => host.SettingChange() != before && host.SettingChange().EndsWith("|更新成功"), 30000, "setting change after the password change");
            }
            finally
            {
                logout();
            }
        }

        // A file that is no licence is refused by the import's own check; nothing is installed.
        [Fact]
        public void OfflineLicenceImportRefusesAFileThatIsNoLicence()
        {
            string plf = Path.Combine(dsui.Install.Tmp, "junk.plf");
            File.WriteAllBytes(plf, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 });
            host.Click("importOfflineMI");
            // The file dialog (Mono's) has the focus: the file's name typed, then Enter.
            waitFor(() => host.Dialogs().Any(d => d.StartsWith("DialogForm|")), 30000, "the file dialog");
            Thread.Sleep(1000);
            DSUIProgramTests.Xdotool("type \"" + plf + "\"", 30000);
            DSUIProgramTests.Xdotool("key Return", 10000);
            Assert.Contains(string.Format(host.Res("InfoMsg_ModeCtrl_Msg2"), plf), host.Answer("InfoMsgForm", null, true));
            Assert.False(File.Exists(Path.Combine(dsui.Install.Dir, "home", "Lanmeno", "DS", "Setting", "PolicyLicenseFile.plf")));
            Assert.Null(host.LoggedIn());
        }

        // A policy and an application's config file added on the server reach DSUI
        // (settingChange: session data and /ap/ file into .config) and DSUI tells the agent.
        [Fact]
        public void SettingChangeOnTheServerReachesDSUIAndTheAgent()
        {
            loginByHost();
            try
            {
                string app = "app" + Install.FreePort() + ".exe";
                server.PutConfig5(app + ".ini", "(Text)\nrobot config of " + app + "\n");
                server.AddPolicy("*\\" + app + ";*.rtf;3");
                string local = Path.Combine(dsui.Install.Dir, ".config", "ap", app + ".ini");
                waitFor(() => File.Exists(local) && host.SessionData()[2].Contains(app), 60000, "setting change");
                Assert.Contains("robot config of " + app, File.ReadAllText(local));
                waitFor(() => host.SettingChange().EndsWith("|更新成功"), 30000, "setting change result");
                string dump = Path.Combine(dsui.Install.Tmp, "agent-" + app + ".txt");
                waitFor(() => { host.AgentDump(dump); return File.Exists(dump) && File.ReadAllText(dump).Contains(app); }, 30000, "the agent's policies");
            }
            finally
            {
                logout();
            }
        }

        // An event the server hands out at keep-alive reaches DSUI through the agent, runs
        // (its taskbar pop-up) and is listed in the event history window, also after a relogin.
        [Fact]
        public void ServerEventReachesTheHistory()
        {
            loginByHost();
            try
            {
                string msg = "message " + Guid.NewGuid();
                server.QueueEvent(0, msg);
                string[] rows = null;
                waitFor(() => host.EventHistory(out rows).Contains("0|" + msg + "|2") && rows != null && rows.Length == 1, 60000, "server event");
                host.Click("systemEventMI");
                host.EventHistory(out rows);
                Assert.Equal(new[] { msg }, rows);
                // The window stays open: after a relogin it lists the new session's events.
                logout();
                loginByHost();
                string msg2 = "message " + Guid.NewGuid();
                server.QueueEvent(0, msg2);
                waitFor(() => { host.EventHistory(out rows); return rows != null && rows.SequenceEqual(new[] { msg2 }); }, 60000, "event after relogin in the open window");
                host.CloseHistory();
            }
            finally
            {
                logout();
            }
        }

        // An agent that ends while DSUI waits for it to start gives the message of its
        // exit code (its remote service's port taken: -1011).
        [Fact]
        public void AgentExitCodeGivesItsMessage()
        {
            int remotePort = int.Parse(dsui.Install.Setting("DSSetting", "RemotePort"));
            TcpListener taken = new TcpListener(IPAddress.Any, remotePort);
            // The earlier agents' connections to the port may still linger (TIME_WAIT).
            taken.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            taken.Start();
            Thread closer = new Thread(() =>
            {
                try
                {
                    while (true)
                        taken.AcceptTcpClient().Close();
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true };
            closer.Start();
            try
            {
                server.SetLoginMethod(2);
                host.ClickNoWait("loginMI");
                // The agent tells of the port in a message box of its own (a second window of its
                // name beside its hidden main form) before it ends.
                string[] windows = new string[0];
                waitFor(() => (windows = DSUIProgramTests.Xdotool("search --onlyvisible --name \"^DSAgent$\"", 10000)
                    .Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)).Length >= 2, 120000, "the agent's message");
                foreach (string w in windows)
                    DSUIProgramTests.Xdotool("key --window " + w + " Return", 10000);
                string msg = host.Answer("InfoMsgForm", null, true);
                Assert.Contains(host.Res("ErrorMsg_StartDSAgent_Fail_Msg1"), msg);
                Assert.Contains("(DSAgent 啟動 TCP Channel 失敗, DSAgent 已自動結束)", msg);
                Assert.Null(host.LoggedIn());
            }
            finally
            {
                taken.Stop();
            }
        }
    }

    /// <summary>DSUI.exe from a copy of out/ in its own process, logging in at start (AutoLogin=1) by host ID.</summary>
    public class DSUILoginProgramTests : IClassFixture<LoginServer>
    {
        private readonly LoginServer server;

        public DSUILoginProgramTests(LoginServer server)
        {
            this.server = server;
        }

        /// <summary>DSUI started as README starts it, once its start-up login is done and its agent runs.</summary>
        private Process startLoggedIn(DSUIInstall install, out int agent)
        {
            int done = server.Count("GetUpdateMode");
            Process dsui = install.StartDSUI();
            DSUILoginTests.waitFor(() => server.Count("GetUpdateMode") > done && install.Agents().Count == 1 || dsui.HasExited, 120000, "start-up login");
            Assert.False(dsui.HasExited);
            Thread.Sleep(2000);
            agent = install.Agents().Keys.Single();
            return dsui;
        }

        private static void stop(DSUIInstall install, Process dsui)
        {
            DSUIInstall.Stop(dsui);
            foreach (int pid in install.Agents().Keys)
                DSUIInstall.Stop(Process.GetProcessById(pid));
        }

        // Exit while logged in logs out (the agent stopped, the server told) and ends DSUI.
        [Fact]
        public void ExitLogsOutStopsTheAgentAndEndsDSUI()
        {
            DSUIInstall install = new DSUIInstall(server.Port, autoLogin: true);
            int agent;
            Process dsui = startLoggedIn(install, out agent);
            try
            {
                int logouts = server.Count("Logout2");
                // The exit without asking, as DSAgent's idle logout asks for it (the menu's Exit asks first).
                install.Remote().trigger_do_logout(1);
                Assert.True(dsui.WaitForExit(60000));
                Assert.Equal(0, dsui.ExitCode);
                DSUILoginTests.waitFor(() => !DSUILoginTests.running(agent), 30000, "the agent ends");
                Assert.Equal(logouts + 1, server.Count("Logout2"));
            }
            finally
            {
                stop(install, dsui);
            }
        }

        // When the agent ends, DSUI's watcher logs out and ends DSUI (menuExit(false, true)).
        [Fact]
        public void AgentEndEndsDSUI()
        {
            DSUIInstall install = new DSUIInstall(server.Port, autoLogin: true);
            int agent;
            Process dsui = startLoggedIn(install, out agent);
            try
            {
                int logouts = server.Count("Logout2");
                Process.GetProcessById(agent).Kill();
                Assert.True(dsui.WaitForExit(60000));
                Assert.Equal(0, dsui.ExitCode);
                Assert.Equal(logouts + 1, server.Count("Logout2"));
            }
            finally
            {
                stop(install, dsui);
            }
        }
    }
}
