using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using D_Interface;
using Xunit;

namespace DSUI.Tests
{
    /// <summary>
    /// The alert rules, the update check at login and the logon and logout scripts, on the
    /// logged-in DSUI of the work-job tests.
    /// </summary>
    [Collection("DSUI work jobs")]
    public class DSUIAlertUpdateAndScriptTests
    {
        private readonly WorkFixture dsui;
        private readonly DSUIHost host;
        private readonly LoginServer server;

        public DSUIAlertUpdateAndScriptTests(WorkFixture dsui)
        {
            this.dsui = dsui;
            host = dsui.LoggedIn();
            server = dsui.Server;
        }

        private static void waitFor(Func<bool> condition, int ms, string what)
        {
            DSUILoginTests.waitFor(condition, ms, what);
        }

        /// <summary>A mail file's subject and body, decoded (encoded words, base64, quoted-printable).</summary>
        private static string decodeMail(string raw)
        {
            int split = raw.IndexOf("\n\n", StringComparison.Ordinal);
            string head = Regex.Replace(raw.Substring(0, split), @"\n[ \t]+", " ");
            string body = raw.Substring(split + 2);
            string subject = Regex.Match(head, @"^Subject: (.*)$", RegexOptions.Multiline).Groups[1].Value;
            subject = Regex.Replace(subject, @"=\?[^?]+\?([BbQq])\?([^?]*)\?=\s*", m => m.Groups[1].Value.ToUpper() == "B"
                ? Encoding.UTF8.GetString(Convert.FromBase64String(m.Groups[2].Value))
                : qp(m.Groups[2].Value.Replace('_', ' ')));
            if (Regex.IsMatch(head, @"Content-Transfer-Encoding: base64", RegexOptions.IgnoreCase))
                body = Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Replace(body, @"\s", "")));
            else if (Regex.IsMatch(head, @"Content-Transfer-Encoding: quoted-printable", RegexOptions.IgnoreCase))
                body = qp(body.Replace("=\n", ""));
            return "Subject: " + subject + "\n" + body;
        }

        private static string qp(string s)
        {
            byte[] bytes = Regex.Replace(s, "=([0-9A-Fa-f]{2})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString())
                .Select(c => (byte)c).ToArray();
            return Encoding.UTF8.GetString(bytes);
        }

        // A copy rule of the session ("1 time in 10 minutes") is hit by the second copy the
        // shell asks about: AlertMgr's notify-only lock sends AlertLock and mails the administrator
        // of the server's SMTP setting through the .vm templates; the agent console's "ui alert
        // unlock" unlocks the computer (ComputerUnlock).
        [Fact]
        public void AlertRuleHitLocksMailsTheAdminAndComputerUnlocks()
        {
            string maildir;
            Process smtp = server.StartSmtp(out maildir);
            try
            {
                host.SetAlertRules(3, "3,M,10,1");
                CysatoDSInterface remote = dsui.Install.Remote();
                Assert.True(remote.canDoCopy());
                string json = null;
                Assert.True(remote.canDoCopy(ref json));
                Assert.Contains("\"lockType\":3", json);
                waitFor(() => server.State("logs/alerts.txt").Contains("AlertLock|"), 30000, "AlertLock");
                Assert.Contains("|3|", server.State("logs/alerts.txt"));

                string dir = Path.Combine(maildir, "new");
                waitFor(() => Directory.Exists(dir) && Directory.GetFiles(dir).Length == 1, 30000, "the alert mail");
                string mail = decodeMail(File.ReadAllText(Directory.GetFiles(dir)[0]).Replace("\r\n", "\n"));
                Assert.Contains("admin@localhost", File.ReadAllText(Directory.GetFiles(dir)[0]));
                Assert.Contains("Subject: 用戶端告警通知: 複製", mail);
                Assert.Contains("規則: 10 分鐘內, 不能做超過 1 次數.", mail);
                Assert.Contains("GUID: " + host.Get("GUICtrl", "netCtrl.sessionData.hostID"), mail);
                Assert.DoesNotContain("$", mail);

                remote.trigger_DSUI_command("UICmd_SettingChange", "alert", "unlock");
                waitFor(() => server.State("logs/alerts.txt").Contains("ComputerUnlock|"), 30000, "ComputerUnlock");
            }
            finally
            {
                host.SetAlertRules(3, "3,M,1,10");
                smtp.Kill();
            }
        }

        // A copy rule in hours that a setting change brings ("1 time in 2 hours") keeps its
        // unit: the rule that the second copy hits spans 120 minutes.
        [Fact]
        public void AlertRuleInHoursFromASettingChangeSpansItsHours()
        {
            try
            {
                host.SetAlertRules(3, "3,H,2,1");
                CysatoDSInterface remote = dsui.Install.Remote();
                Assert.True(remote.canDoCopy());
                string json = null;
                Assert.True(remote.canDoCopy(ref json));
                Assert.Contains("\"duration\":120,", json);
            }
            finally
            {
                host.SetAlertRules(3, "3,M,1,10");
            }
        }

        /// <summary>Logs out from the tray menu (the agent ends), then in again by host ID.</summary>
        private void relogin()
        {
            host.Click("logoutMI");
            host.Answer("ConformMsgForm", null, true);
            waitFor(() => host.LoggedIn() == null, 60000, "logout");
            waitFor(() => dsui.Install.Agents().Count == 0, 30000, "the agent ends at logout");
            dsui.LoggedIn();
        }

        // At login, with the same version on the server there is no update; with a newer
        // one (update mode 3), the update client is downloaded into .config as the server hands it out.
        [Fact]
        public void LoginDownloadsTheUpdateClientOnlyForANewerVersion()
        {
            string file = Path.Combine(dsui.Install.Dir, ".config", "wjfs_inst.exe");
            File.Delete(file);
            int versions = server.Count("GetUpdateVersion"), urls = server.Count("GetUpdateClientURL");
            relogin();
            Assert.True(server.Count("GetUpdateVersion") > versions);
            Assert.Equal(urls, server.Count("GetUpdateClientURL"));
            Assert.False(File.Exists(file));

            server.SetData("update.txt", "Version", "5.0.0.0002");
            try
            {
                relogin();
                Assert.True(server.Count("GetUpdateClientURL") > urls);
                Assert.Equal(File.ReadAllBytes(Path.Combine(server.DataDir, "update", "wjfs_inst.exe")), File.ReadAllBytes(file));
            }
            finally
            {
                server.SetData("update.txt", "Version", "5.0.0.0001");
            }
        }

        /// <summary>DSDeployService from the DSUI's install (mono-service), serving at its DeployPort.</summary>
        private Process startDeployService()
        {
            string dir = dsui.Install.Dir;
            ProcessStartInfo psi = new ProcessStartInfo("mono-service", "-l:\"" + Path.Combine(dsui.Install.Tmp, "DSDeployService.lock") + "\" -d:\"" + dir
                + "\" -m:DSDeployService --no-daemon DSDeployService.exe");
            psi.UseShellExecute = false;
            psi.WorkingDirectory = dir;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["TMPDIR"] = dsui.Install.Tmp;
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(dir, "deploy-home");
            Process p = Process.Start(psi);
            int port = int.Parse(dsui.Install.Setting("Deploy", "DeployPort"));
            waitFor(() =>
            {
                try { using (new System.Net.Sockets.TcpClient("127.0.0.1", port)) return true; }
                catch (Exception) { return false; }
            }, 60000, "DSDeployService at " + port);
            return p;
        }

        // At logout and login (EventCtrl): LogoutScript.do and LogonScript.do run their
        // commands, DSFixReg.reg and the Office/Reader/Explorer tweaks reach the user's registry, and
        // the route of RouteSetting.ini for an application of the policies (notepad.exe) goes through
        // the deploy link to DSDeployService, which adds it to the route table at login and deletes
        // it at logout.
        [Fact]
        public void LoginAndLogoutRunScriptsRegistryAndRoutes()
        {
            string cfg = Path.Combine(dsui.Install.Dir, ".config");
            string marks = Path.Combine(dsui.Folder("scripts"), "marks.txt");
            string routes = Path.Combine(dsui.Install.Dir, "routes.txt");
            File.WriteAllText(Path.Combine(cfg, "LogonScript.do"), "// at login\nCALL=/bin/sh=-c \"echo logon >> " + marks + "\"\n");
            File.WriteAllText(Path.Combine(cfg, "LogoutScript.do"), "CALL=/bin/sh=-c \"echo logout >> " + marks + "\"\n");
            File.WriteAllText(Path.Combine(cfg, "DSFixReg.reg"), "Windows Registry Editor Version 5.00\n\n[HKEY_CURRENT_USER\\Software\\DSUIAlertUpdateAndScriptTests]\n\"Fixed\"=\"at login\"\n");
            File.WriteAllText(Path.Combine(cfg, "RouteSetting.ini"), "(Text)\nLanmeno_RouteSetting_1.0\nnotepad.exe=10.1.2.3=127.0.0.1\n");
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\DSUIAlertUpdateAndScriptTests", false);
            Process deploy = startDeployService();
            try
            {
                relogin();
                Assert.Equal("logout\nlogon\n", File.ReadAllText(marks));
                Assert.Equal("1", host.UserRegistry(@"Software\Microsoft\Office\16.0\Word\Security\ProtectedView", "DisableInternetFilesInPV"));
                Assert.Equal("0", host.UserRegistry(@"Software\Adobe\Acrobat Reader\11.0\Privileged", "bProtectedMode"));
                waitFor(() => host.UserRegistry(@"Software\DSUIAlertUpdateAndScriptTests", "Fixed") == "at login", 30000, "DSFixReg.reg imported");
                waitFor(() => File.Exists(routes) && File.ReadAllText(routes).Contains("10.1.2.3 mask 255.255.255.255 127.0.0.1"), 30000, "the route added");

                host.Click("logoutMI");
                host.Answer("ConformMsgForm", null, true);
                waitFor(() => host.LoggedIn() == null, 60000, "logout");
                waitFor(() => !File.ReadAllText(routes).Contains("10.1.2.3"), 30000, "the route deleted");
                Assert.Equal("logout\nlogon\nlogout\n", File.ReadAllText(marks));
            }
            finally
            {
                foreach (string f in new[] { "LogonScript.do", "LogoutScript.do", "DSFixReg.reg", "RouteSetting.ini" })
                    File.Delete(Path.Combine(cfg, f));
                deploy.Kill();
            }
        }
    }
}
