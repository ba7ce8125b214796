using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DSClient.Tests;
using MINOZA;
using Xunit;

namespace LorviTo.Tests
{
    /// <summary>
    /// A Machine where the user is logged in: the management-server stand-in on the port of
    /// DSSetting.ini, with its data as shipped but for ConfigList's EnableRequestDecrypt=1 (user1
    /// may decrypt, and may then request decryption only so), and DSUI started as README starts
    /// it, logging in by host ID at start and starting DSAgent.
    /// </summary>
    public class LoggedInMachine : Machine
    {
        public readonly string ServerTmp;

        public LoggedInMachine()
        {
            Install.AddSetting("[DSSetting]\nUIRemotePort=" + Install.FreePort() + "\nRemotePort=" + Install.LowPort() + "\nAgentPort=" + Install.LowPort()
                + "\n[Deploy]\nDeployPort=" + Install.FreePort() + "\n[UISetting]\nAutoLogin=1");
            string data = Path.Combine(Install.Dir, "serverdata");
            Install.Copy(Path.Combine(ProgramRunner.OutDir, "DLPServerData"), data);
            System.IO.File.AppendAllText(Path.Combine(data, "config5", "ConfigList.ini"), "EnableRequestDecrypt=1\r\n");
            ServerTmp = Path.Combine(Install.Dir, "servertmp");
            DLPServerFixture.StartServer(ServerPort, data, ServerTmp, new List<string>());
            // Mono's HKLM of this copy (the default, /etc/mono/registry, is the machine's)
            Process dsui = Run("env", "MONO_REGISTRY_PATH=" + Path.Combine(Install.Dir, "registry"), "mono", Path.Combine(Install.Dir, "DSUI.exe"));
            dsui.OutputDataReceived += delegate { };
            dsui.BeginOutputReadLine();

            // Logged in as the extension sees it: the menu of a plain file offers encrypt.
            string plain = File("login-check.txt", "plain");
            Stopwatch sw = Stopwatch.StartNew();
            while (!Explorer("menu", Win(plain)).Contains(" verb encrypt "))
                Assert.True(sw.ElapsedMilliseconds < 180000 && !dsui.HasExited, "the extension does not see the login");
        }
    }

    /// <summary>
    /// LorviTo in the example host (explorer.exe) with DSUI and DSAgent running: the logged-in
    /// menu, its verbs that DSUI carries out, and the mass copy/delete limits of the session.
    /// </summary>
    public class LoggedInTests : IClassFixture<LoggedInMachine>
    {
        private readonly LoggedInMachine m;

        public LoggedInTests(LoggedInMachine m)
        {
            this.m = m;
        }

        private string[] verbs(string path)
        {
            return m.Explorer("menu", Machine.Win(path)).Split('\n').Where(l => l.StartsWith("item ") && l.Contains(" verb ")).Select(l => l.Split(' ')[5]).ToArray();
        }

        private static string[] windowNames()
        {
            return Machine.Xdotool("search", "--name", ".", "getwindowname", "%@").Split('\n');
        }

        /// <summary>The window of the title (xdotool's search matches no title beyond ASCII).</summary>
        private static string window(string title)
        {
            return Machine.Xdotool("search", "--name", ".").Split('\n').First(w => w != "" && Machine.Xdotool("getwindowname", w) == title + "\n");
        }

        [Fact]
        public void MenuOffersTheLoggedInVerbs()
        {
            string dir = Path.Combine(m.Work, "menu");
            Directory.CreateDirectory(dir);

            Assert.Contains("encrypt", verbs(m.File("menu-plain.txt", "plain")));
            string[] secured = verbs(m.DSFile("menu-secured.doc"));
            foreach (string verb in new[] { "decrypt", "authorize", "restore", "compress", "property" })
                Assert.Contains(verb, secured);
            string[] folder = verbs(dir);
            Assert.Contains("encrypt", folder);
            Assert.Contains("decrypt", folder);
        }

        [Fact]
        public void EncryptAuthorizeThenDecryptAFolderOfTwoFiles()
        {
            string dir = Path.Combine(m.Work, "folder"), a = Path.Combine(dir, "a.txt"), bak = Path.Combine(dir, ".wnjbk");
            Directory.CreateDirectory(dir);
            File.WriteAllText(a, "first plain text");
            File.WriteAllText(Path.Combine(dir, "b.txt"), "second plain text");
            byte[] plainA = File.ReadAllBytes(a);

            m.Explorer("-wait", "2", "invoke", "encrypt", Machine.Win(dir));
            Assert.NotNull(Machine.WaitWindow("Encryption finished: 2 succeeded"));
            Assert.True(FileFormat.IsSecuFileEx(a));
            // The backups the encryption wrote stay as written: the folder's decryption skips .wnjbk.
            Func<string> backups = () => string.Join("|", Directory.GetFiles(bak).OrderBy(f => f).Select(f => f + " " + Convert.ToBase64String(File.ReadAllBytes(f))));
            string written = backups();

            // Authorized to EveryOne, the two files only (not their backups in .wnjbk), into a folder
            // of its own so that they stay the user's to decrypt: its box (27,505) and path (368,502)
            // in the form, then Authorize (631,560) asks whom first and shows that tab, where
            // EveryOne's node (122,152) is double-clicked.
            string authorized = Path.Combine(m.Work, "authorized");
            Directory.CreateDirectory(authorized);
            m.Explorer("-wait", "3", "invoke", "authorize", Machine.Win(dir));
            Assert.True(Machine.Eventually(() => windowNames().Contains(" 檔案授權 ")));
            string form = window(" 檔案授權 ");
            Machine.Xdotool("mousemove", "--window", form, "27", "505", "click", "1", "mousemove", "--window", form, "368", "502", "click", "1", "type", authorized);
            Machine.Xdotool("mousemove", "--window", form, "631", "560", "click", "1");
            Machine.Xdotool("key", "--window", Machine.WaitWindow("Select whom to authorize first."), "Return");
            Machine.Xdotool("mousemove", "--window", form, "122", "152", "click", "--repeat", "2", "1", "mousemove", "--window", form, "631", "560", "click", "1");
            Machine.Xdotool("key", "--window", Machine.WaitWindow("Authorize these files?"), "Return");
            Assert.NotNull(Machine.WaitWindow("Authorization finished: 2 succeeded"));
            Assert.Equal(written, backups());

            m.Explorer("-wait", "2", "invoke", "decrypt", Machine.Win(dir));
            Assert.NotNull(Machine.WaitWindow("Decryption finished: 2 succeeded"));
            Assert.Equal(plainA, File.ReadAllBytes(a));
            Assert.Equal(written, backups());
        }

        [Fact]
        public void RequestDecryptAndAuthorizeOpenTheirWindows()
        {
            string f = m.DSFile("request.doc");

            m.Explorer("-wait", "3", "invoke", "requestdecrypt", Machine.Win(f));
            m.Explorer("-wait", "3", "invoke", "authorize", Machine.Win(f));
            Assert.True(Machine.Eventually(() => windowNames().Contains(" 申請解密 ") && windowNames().Contains(" 檔案授權 ")), string.Join("|", windowNames()));
            // The authorize window closes again (Close at 716,560, then its question), so that a later
            // authorization opens its own.
            Machine.Xdotool("mousemove", "--window", window(" 檔案授權 "), "716", "560", "click", "1");
            Machine.Xdotool("key", "--window", Machine.WaitWindow("Some files are not encrypted yet"), "Return");
        }

        [Fact]
        public void MassCopyAndDeleteLimitsApplyToTheFileOperation()
        {
            string src = Path.Combine(m.Work, "mass"), dst = Path.Combine(src, "dst");
            Directory.CreateDirectory(dst);
            // The shipped session allows 10 copies and 10 deletes a minute: the 11th raises the alert.
            string[] files = Enumerable.Range(1, 11).Select(i => Path.Combine(src, "f" + i + ".txt")).ToArray();
            foreach (string f in files)
                File.WriteAllText(f, f);
            string alerts = Path.Combine(m.ServerTmp, "DLPServer-" + m.ServerPort, "logs", "alerts.txt");
            string log = Path.Combine(m.Home, ".dsclient", "log", "ds-explorer.tmp");

            m.Explorer(new[] { "-wait", "7", "copy", Machine.Win(dst) }.Concat(files.Select(Machine.Win)).ToArray());
            Assert.True(Machine.Eventually(() => File.Exists(alerts) && File.ReadAllText(alerts).Contains("|3|{")));
            Assert.Contains("\"lockRule\":{\"type\":3", File.ReadAllText(log));

            m.Explorer(new[] { "-wait", "7", "delete" }.Concat(files.Select(f => Machine.Win(Path.Combine(dst, Path.GetFileName(f))))).ToArray());
            Assert.True(Machine.Eventually(() => File.ReadAllText(alerts).Contains("|2|{")));
            Assert.Contains("\"lockRule\":{\"type\":2", File.ReadAllText(log));
        }
    }
}
