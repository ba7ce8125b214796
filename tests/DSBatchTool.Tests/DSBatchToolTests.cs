using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using DSClient.Tests;
using MINOZA;
using MINOZA.Headers;
using Xunit;

namespace DSBatchTool.Tests
{
    /// <summary>
    /// DSBatchTool started from a copy of out/ as README starts it, on folders made here; the
    /// secured inputs are made and the results read through the MINOZA library.
    /// </summary>
    public class DSBatchToolTests : IDisposable
    {
        private const string KEY = "abcdefghijklmnopqrstuvwxyz012345";
        private const string OTHER_KEY = "ZYXWVUTSRQPONMLKJIHGFEDCBA543210";

        private readonly Install install = new Install(0);
        private readonly string dir;

        public DSBatchToolTests()
        {
            dir = Path.Combine(install.Dir, "work");
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            try { Directory.Delete(install.Dir, true); } catch (Exception) { }
        }

        private string MakeFile(string name, string text)
        {
            string path = Path.Combine(dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        private string MakeSecuFile(string name, string text, string key)
        {
            string plain = MakeFile(name + ".plain", text);
            string path = Path.Combine(dir, name);
            Assert.True(FileFormat.EncryptFileEx(key, plain, path));
            File.Delete(plain);
            return path;
        }

        private string WriteIni(string settings, string jobs)
        {
            string ini = Path.Combine(dir, "jobs.ini");
            File.WriteAllText(ini, "[DSBatchTool]\n" + settings + "\n\n" + jobs);
            return ini;
        }

        private string EndValue(string endFile, string section, string key)
        {
            string path = Path.Combine(install.Dir, ".config", "batch-end", endFile);
            if (!File.Exists(path)) return null;
            string current = null;
            foreach (string line in File.ReadAllLines(path))
            {
                if (line.StartsWith("[")) current = line.Trim('[', ']');
                else if (current == section && line.StartsWith(key + "=")) return line.Substring(key.Length + 1);
            }
            return null;
        }

        private Process Start(params string[] args)
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono");
            psi.Arguments = "\"" + Path.Combine(install.Dir, "DSBatchTool.exe") + "\"";
            foreach (string a in args) psi.Arguments += " \"" + a + "\"";
            psi.UseShellExecute = false;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(install.Dir, "home");
            return Process.Start(psi);
        }

        private void Run(params string[] args)
        {
            using (Process p = Start(args))
            {
                Assert.True(p.WaitForExit(120000), "DSBatchTool did not end");
                Assert.Equal(0, p.ExitCode);
            }
        }

        [Fact]
        public void EachJobChangesItsFilesAndMarksItsEnd()
        {
            string encPlain = MakeFile("enc/a.txt", "alpha");
            string encSkipped = MakeFile("enc/b.log", "beta");
            string ss = MakeSecuFile("ss/s.txt", "shift", KEY);
            string ck = MakeSecuFile("ck/k.txt", "change", OTHER_KEY);
            string dec = MakeSecuFile("dec/d.txt", "decrypt", KEY);
            string ctl = MakeSecuFile("dec/control.txt", "control", KEY);
            FileFormat.WJFS5.SetCustomPayload(ctl, DTCustomFileHeaderMgr.GetCustomHeader(DT_PAYLOAD_TYPE.OBJECT_APP_CONTROL));
            string cfg = MakeSecuFile("app/n.cfg", "config", KEY);
            string other = MakeSecuFile("app/o.txt", "other", KEY);
            string appConfig = Path.Combine(install.Dir, "home", "Lanmeno", "DS", "Setting", "AppConfig.ini");
            Directory.CreateDirectory(Path.GetDirectoryName(appConfig));
            File.WriteAllText(appConfig, "(Text)\nLanmeno_AppConfig_1.0\n*\\NOTEPAD.EXE\n+Config=*.cfg\n");

            string ini = WriteIni("UIMode=false",
                "[Enc]\nJobType=Encrypt\nPath=" + dir + "/enc\nIncludePattern=*.txt\nEndFile=end.ini\n\n" +
                "[SS]\nJobType=ShiftSeal3\nPath=" + dir + "/ss\nEndFile=end.ini\n\n" +
                "[ChangeKey_1]\nJobType=ChangeKey\nPath=" + dir + "/ck\nEndFile=end.ini\n\n" +
                "[Dec]\nJobType=Decrypt\nPath=" + dir + "/dec\nEndFile=end.ini\n\n" +
                "[Fix]\nJobType=FixFreeViewerFile\nPath=" + dir + "/dec\nEndFile=end.ini\n\n" +
                "[SAC]\nJobType=ScanAppConfig\nPath=" + dir + "/app\nAppName=notepad.exe\nEndFile=end.ini\n");
            Run(ini, KEY);

            Assert.Equal(KEY, FileFormat.GetHeaderEx(encPlain).PrivateKey);
            Assert.Equal("beta", File.ReadAllText(encSkipped));
            Assert.Equal(3, FileFormat.GetHeaderEx(ss).AlgorithmReserve);
            Assert.Equal(KEY, FileFormat.GetHeaderEx(ck).PrivateKey);
            Assert.Equal("decrypt", File.ReadAllText(dec));
            Assert.Equal("control", File.ReadAllText(ctl));
            Assert.Equal("config", File.ReadAllText(cfg));
            Assert.True(FileFormat.IsSecuFileEx(other));

            Assert.Equal("1", EndValue("end.ini", "Enc", "Completed"));
            Assert.Equal("1", EndValue("end.ini", "Enc", "EncryptSuccess"));
            Assert.Equal("1", EndValue("end.ini", "SS", "ShiftSeal3-Success"));
            Assert.Equal("1", EndValue("end.ini", "ChangeKey_1", "ChangeKeySuccess"));
            Assert.Equal("1", EndValue("end.ini", "Dec", "DecryptSuccess"));
            Assert.Equal("1", EndValue("end.ini", "Fix", "DecryptSuccess"));
            Assert.Equal("1", EndValue("end.ini", "SAC", "ScanAppConfig_DecryptCount"));
        }

        // A job whose end marker says Completed=1 is not run again.
        [Fact]
        public void ACompletedJobIsNotRunAgain()
        {
            string plain = MakeFile("enc/a.txt", "alpha");
            File.WriteAllText(Path.Combine(dir, "enc", "end.ini"), "[Enc]\nCompleted=1\n");
            string ini = WriteIni("UIMode=false", "[Enc]\nJobType=Encrypt\nPath=" + dir + "/enc\nEndFile=end.ini\n");
            Run(ini, KEY);
            Assert.Equal("alpha", File.ReadAllText(plain));
        }

        // A job with no EndFile writes its end to the batch-end folder itself, which is no file: the
        // next job still runs.
        [Fact]
        public void AfterAJobWithNoEndFileTheNextJobRuns()
        {
            string first = MakeFile("a/a.txt", "alpha");
            string second = MakeFile("b/b.txt", "beta");
            string ini = WriteIni("UIMode=false",
                "[A]\nJobType=Encrypt\nPath=" + dir + "/a\n\n" +
                "[B]\nJobType=Encrypt\nPath=" + dir + "/b\nEndFile=end.ini\n");
            Run(ini, KEY);
            Assert.True(FileFormat.IsSecuFileEx(first));
            Assert.True(FileFormat.IsSecuFileEx(second));
            Assert.Equal("1", EndValue("end.ini", "B", "Completed"));
        }

        // A file under another key can't be decrypted: it stays as it is and the job still ends.
        [Fact]
        public void AFileThatFailsIsLeftAndTheJobEnds()
        {
            string secu = MakeSecuFile("dec/d.txt", "decrypt", OTHER_KEY);
            string ini = WriteIni("UIMode=false", "[Dec]\nJobType=Decrypt\nPath=" + dir + "/dec\nEndFile=end.ini\n");
            Run(ini, KEY);
            Assert.Equal(OTHER_KEY, FileFormat.GetHeaderEx(secu).PrivateKey);
            Assert.Equal("1", EndValue("end.ini", "Dec", "Completed"));
            Assert.Equal("0", EndValue("end.ini", "Dec", "DecryptSuccess"));
        }

        // Parentheses in a wildcard pattern stand for themselves.
        [Fact]
        public void AnIncludePatternWithParenthesesPicksItsFiles()
        {
            string copy = MakeSecuFile("dec/d (1).txt", "copy", KEY);
            string ini = WriteIni("UIMode=false", "[Dec]\nJobType=Decrypt\nPath=" + dir + "/dec\nIncludePattern=* (1).txt\nEndFile=end.ini\n");
            Run(ini, KEY);
            Assert.Equal("copy", File.ReadAllText(copy));
        }

        [Fact]
        public void WithOneArgumentItEndsWithoutWork()
        {
            string plain = MakeFile("enc/a.txt", "alpha");
            string ini = WriteIni("UIMode=false", "[Enc]\nJobType=Encrypt\nPath=" + dir + "/enc\nEndFile=end.ini\n");
            Run(ini);
            Assert.Equal("alpha", File.ReadAllText(plain));
            Assert.Null(EndValue("end.ini", "Enc", "Completed"));
        }

        // The scan window shows while the job runs (found by its title under Xvfb), then closes.
        [Fact]
        public void InWindowModeTheScanWindowShowsTheScan()
        {
            byte[] data = new byte[8 * 1024 * 1024];
            new Random(1).NextBytes(data);
            for (int i = 0; i < 6; i++)
            {
                File.WriteAllBytes(MakeFile("ui/f" + i + ".bin", ""), data);
            }
            string ini = WriteIni("UIMode=true\nCanCancel=true", "[EncUI]\nJobType=Encrypt\nPath=" + dir + "/ui\nEndFile=end.ini\n");

            bool seen = false;
            using (Process p = Start(ini, KEY))
            {
                Stopwatch sw = Stopwatch.StartNew();
                while (!p.HasExited && sw.ElapsedMilliseconds < 120000)
                {
                    seen = seen || Xdotool("search", "--name", "D-Security Batch Tool").Trim().Length > 0;
                    System.Threading.Thread.Sleep(100);
                }
                Assert.True(p.WaitForExit(1000), "DSBatchTool did not end");
            }
            Assert.True(seen, "the scan window was not seen");
            Assert.Equal("6", EndValue("end.ini", "EncUI", "EncryptSuccess"));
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
