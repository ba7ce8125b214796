using System;
using System.IO;
using System.Linq;
using System.Threading;
using MINOZA;
using MINOZA.Headers;
using Xunit;

namespace LorviTo.Tests
{
    /// <summary>
    /// LorviTo in the example host (explorer.exe): the overlay icons, the context menu, the
    /// property page and the file operations. There is no DSUI and no DSAgent here, so it answers
    /// as when logged out.
    /// </summary>
    public class ExplorerTests : IDisposable
    {
        private readonly Machine m = new Machine();

        public void Dispose()
        {
            m.Dispose();
        }

        private static string W(string path)
        {
            return Machine.Win(path);
        }

        [Fact]
        public void OverlayMarksSecuredFilesByTheirProtection()
        {
            string ds = m.DSFile("a.doc"), fv = m.FVFile("b.doc"), plain = m.File("c.doc", "plain"), exe = m.DSFile("d.exe");
            // The extension leaves files younger than two seconds for later.
            Thread.Sleep(2100);
            string o = m.Explorer("overlay", W(ds), W(fv), W(plain), W(exe));

            Assert.Contains("IsMemberOf WjfsIcon1 " + W(ds) + " = 0", o);
            Assert.Contains("IsMemberOf WjfsIcon1 " + W(fv) + " = 1", o);
            Assert.Contains("IsMemberOf WjfsIcon2 " + W(fv) + " = 0", o);
            Assert.Contains("IsMemberOf WjfsIcon2 " + W(ds) + " = 1", o);
            foreach (string id in new string[] { "WjfsIcon1", "WjfsIcon2" })
            {
                Assert.Contains("IsMemberOf " + id + " " + W(plain) + " = 1", o);
                // an executable is skipped, secured or not
                Assert.Contains("IsMemberOf " + id + " " + W(exe) + " = 1", o);
            }
            Assert.Contains("GetOverlayInfo WjfsIcon2 = 0 " + m.ProgramFiles + "\\D-Security\\key2.ico", o);
        }

        [Fact]
        public void MenuShowsTheLoggedOutItems()
        {
            string ds = m.DSFile("a.doc"), plain = m.File("b.txt", "plain");

            string[] items = m.Explorer("menu", W(ds)).Split('\n').Where(l => l.StartsWith("item ") && l.Contains(" verb ")).ToArray();
            Assert.Equal(new string[] { "open", "property" }, items.Select(l => l.Split(' ')[5]).ToArray());

            Assert.Contains("QueryContextMenu = 0x0", m.Explorer("menu", W(plain)));
        }

        [Fact]
        public void MenuVerbsStartTheirPrograms()
        {
            string ds = m.DSFile("a.doc"), plain = m.File("b.txt", "plain");

            // compress: the list of files, then DSZip on it
            string o = m.Explorer("invoke", "compress", W(plain));
            Assert.Contains("InvokeCommand compress = 0x0", o);
            string list = Directory.GetFiles(Path.Combine(m.Install.Dir, ".config", "temp"), "belrovio_compress_list_*").Single();
            Assert.Equal(new string[] { W(plain) }, File.ReadAllLines(list));
            Assert.True(Machine.WaitWindow("DSZip - Pack") != null, o);

            // change key: DSBatchTool moves the file to the client's key
            Assert.Contains("InvokeCommand changekey = 0x0", m.Explorer("invoke", "changekey", W(ds)));
            Assert.True(Machine.Eventually(() => FileFormat.GetHeaderEx(ds).PrivateKey == Machine.ClientKey));

            // restore: DSRestore with the file (its title, "還原版本 - a.doc", is looked for by its
            // ASCII part: xdotool matches no other)
            o = m.Explorer("invoke", "restore", W(ds));
            Assert.Contains("InvokeCommand restore = 0x0", o);
            Assert.True(Machine.WaitWindow(" - a.doc") != null, o);

            // open, logged out, a plain file: DSExec opens it (Mono shell-opens an executable file)
            string script = m.File("run.sh", "#!/bin/sh\n");
            m.Run("chmod", "+x", script).WaitForExit();
            Assert.Contains("ShellExecuteOK", m.Explorer("invoke", "open", W(script)));
        }

        [Fact]
        public void ChangeKeyHandsOnAKeyWithASpaceWhole()
        {
            string key = "fedcba9876543210 edcba9876543210";
            string ini = Path.Combine(m.Install.Dir, "DSSetting.ini");
            File.WriteAllText(ini, File.ReadAllText(ini).Replace(Base64(Machine.ClientKey), Base64(key)));
            string ds = m.DSFile("a.doc");

            Assert.Contains("InvokeCommand changekey = 0x0", m.Explorer("invoke", "changekey", W(ds)));
            Assert.True(Machine.Eventually(() => FileFormat.GetHeaderEx(ds).PrivateKey == key));
        }

        private static string Base64(string text)
        {
            return Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(text));
        }

        [Fact]
        public void OpeningASecuredFileLoggedOutAsksWithoutHoldingTheShell()
        {
            string ds = m.DSFile("a.doc");

            // The login prompt stays open while the host's own thread goes on and ends the run.
            string o = m.Explorer("-wait", "3", "invoke", "open", W(ds));
            Assert.Contains("InvokeCommand open = 0x0", o);
            Assert.Contains("window D-Security", o);
        }

        [Fact]
        public void PropertyPageShowsTheHeader()
        {
            string ds = m.DSFile("a.doc"), fv = m.FVFile("b.doc");
            Directory.CreateDirectory(Path.Combine(m.Home, ".dsclient", "config"));
            File.WriteAllText(Path.Combine(m.Home, ".dsclient", "config", "DSUI.ini"), "Language=en\n");

            string o = m.Explorer("-wait", "8", "invoke", "property", W(ds), W(fv));

            Assert.Contains("window a.doc - Property", o);
            Assert.Contains("row propList | Type | Standard", o);
            Assert.Contains("row propList | TokenId | 16", o);
            Assert.Contains("row propList | Original Size | 15 Bytes", o);
            Assert.Contains("row watermarkList | Font Name | Arial", o);
            Assert.Contains("row watermarkList | Text | Secret DSAccount", o);
            Assert.Contains("window b.doc - Property", o);
            Assert.Contains("row propList | Type | FreeView", o);
            Assert.Contains("row propList | ACL | Read Write Print", o);
            Assert.Contains("row propList | Max. Open Times | 5", o);
        }

        [Fact]
        public void CopyAndDeleteThroughTheProxyAreLogged()
        {
            string ds = m.DSFile("a.doc"), plain = m.File("b.txt", "plain");
            string dst = Path.Combine(m.Work, "dst");
            Directory.CreateDirectory(dst);
            string log = Path.Combine(m.Home, ".dsclient", "log", "ds-explorer.tmp");

            string o = m.Explorer("-wait", "7", "copy", W(dst), W(plain), W(ds));
            Assert.Contains("PostCopyItem " + W(plain) + " -> " + W(dst) + "\\b.txt = 0x0", o);
            Assert.Equal("secret of a.doc", ReadPlain(Path.Combine(dst, "a.doc")));
            string[] lines = File.ReadAllLines(log);
            // type 9 is a copy; +0x100 marks a file that is not secured
            Assert.Contains(lines, l => l.Contains("|265|" + W(plain) + "|" + W(dst) + "\\b.txt|"));
            Assert.Contains(lines, l => l.Contains("|9|" + W(ds) + "|" + W(dst) + "\\a.doc|"));

            m.Explorer("-wait", "7", "delete", W(dst) + "\\b.txt");
            Assert.False(File.Exists(Path.Combine(dst, "b.txt")));
            Assert.Contains(File.ReadAllLines(log), l => l.Contains("|264|" + W(dst) + "\\b.txt|null|"));
        }

        private static string ReadPlain(string secured)
        {
            string plain = secured + ".plain";
            FileFormat.DecryptFileEx(Machine.Key, secured, plain);
            return File.ReadAllText(plain);
        }
    }
}
