using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using DSClient.Tests;
using Xunit;

namespace DSZip.Tests
{
    /// <summary>
    /// DSZip started from a copy of out/ as README starts it, under Xvfb; its windows are answered
    /// with the keyboard through xdotool, as a user would.
    /// </summary>
    public class DSZipTests : IDisposable
    {
        private readonly Install install = new Install(0);
        private readonly string dir;

        public DSZipTests()
        {
            dir = Path.Combine(install.Dir, "work");
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            try { Directory.Delete(install.Dir, true); } catch (Exception) { }
        }

        private string Log
        {
            get
            {
                string log = Path.Combine(install.Dir, "home", "Lanmeno", "DS", "Log", "DSZip.log");
                return File.Exists(log) ? File.ReadAllText(log) : "";
            }
        }

        private Process Start(params string[] args)
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono");
            psi.Arguments = "\"" + Path.Combine(install.Dir, "DSZip.exe") + "\"";
            foreach (string a in args) psi.Arguments += " \"" + a + "\"";
            psi.UseShellExecute = false;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(install.Dir, "home");
            return Process.Start(psi);
        }

        /// <summary>
        /// The id of the first window with the title, waiting for it; null when it doesn't come.
        /// </summary>
        private static string WaitWindow(Process p, string title)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!p.HasExited && sw.ElapsedMilliseconds < 60000)
            {
                string[] ids = Xdotool("search", "--name", title).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                if (ids.Length > 0) return ids[0];
                Thread.Sleep(100);
            }
            return null;
        }

        /// <summary>
        /// Presses Return in the window with the title until the program ends (a window that
        /// doesn't take it yet gets it again).
        /// </summary>
        private static void ConfirmUntilExit(Process p, string title)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!p.WaitForExit(300) && sw.ElapsedMilliseconds < 60000)
            {
                string window = WaitWindow(p, title);
                if (window == null) continue;
                Xdotool("windowfocus", window);
                Xdotool("key", "Return");
            }
            Assert.True(p.HasExited, "DSZip did not end");
        }

        [Fact]
        public void PackedFilesAndFoldersUnpackIdentical()
        {
            string src = Path.Combine(dir, "src");
            Directory.CreateDirectory(Path.Combine(src, "folder", "sub"));
            File.WriteAllText(Path.Combine(src, "folder", "a.txt"), "alpha");
            byte[] data = new byte[300000];
            new Random(1).NextBytes(data);
            File.WriteAllBytes(Path.Combine(src, "folder", "sub", "b.bin"), data);
            File.WriteAllText(Path.Combine(src, "x.txt"), "one");
            File.WriteAllText(Path.Combine(src, "left-out.txt"), "not chosen");
            string list = Path.Combine(dir, "list.txt");
            File.WriteAllLines(list, new string[] { Path.Combine(src, "folder"), Path.Combine(src, "x.txt") }, Encoding.UTF8);

            // The archive is proposed beside the chosen files, named after their folder; the
            // archive is unpacked into the folder proposed beside it. Return takes the proposed
            // values, and then the progress window's Close button once the action is done.
            using (Process p = Start("z", list))
            {
                ConfirmUntilExit(p, "DSZip - Pack");
            }
            string dsz = Path.Combine(src, "src.dsz");
            Assert.True(File.Exists(dsz), "no archive; log: " + Log);

            using (Process p = Start("u", dsz))
            {
                ConfirmUntilExit(p, "DSZip - Unpack");
            }
            string outDir = Path.Combine(src, "src");
            Assert.Equal("alpha", File.ReadAllText(Path.Combine(outDir, "folder", "a.txt")));
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(outDir, "folder", "sub", "b.bin")));
            Assert.Equal("one", File.ReadAllText(Path.Combine(outDir, "x.txt")));
            Assert.False(File.Exists(Path.Combine(outDir, "left-out.txt")));
        }

        [Fact]
        public void AWrongArgumentCountShowsTheErrorBox()
        {
            using (Process p = Start("z"))
            {
                Assert.NotNull(WaitWindow(p, "System Message"));
                ConfirmUntilExit(p, "System Message");
            }
            Assert.Contains("參數錯誤", Log);
        }

        private static string Xdotool(params string[] args)
        {
            ProcessStartInfo psi = new ProcessStartInfo("xdotool", String.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")));
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            using (Process p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }
    }
}
