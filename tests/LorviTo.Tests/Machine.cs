using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using DSClient.Tests;
using MINOZA;
using MINOZA.Headers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorviTo.Tests
{
    /// <summary>
    /// A copy of out/ installed as DSHome (%ProgramFiles%\D-Security, a link to the copy), with the
    /// environment Windows gives the programs (USERPROFILE, windir with the fltmc stand-in), and
    /// test files under work/. The programs start as README starts them, under the Xvfb of the test
    /// run; their windows are answered through xdotool.
    /// </summary>
    public class Machine : IDisposable
    {
        public const string Key = "0123456789abcdef0123456789abcdef";
        public const string ClientKey = "fedcba9876543210fedcba9876543210";
        /// <summary>The port of the management server that DSSetting.ini names.</summary>
        public readonly int ServerPort = Install.FreePort();
        public readonly Install Install;
        public readonly string Home, Work, ProgramFiles;
        private readonly System.Collections.Generic.List<Process> started = new System.Collections.Generic.List<Process>();

        public Machine()
        {
            Install = new Install(ServerPort);
            Home = Path.Combine(Install.Dir, "home");
            Work = Path.Combine(Install.Dir, "work");
            ProgramFiles = Path.Combine(Install.Dir, "pf");
            Directory.CreateDirectory(Path.Combine(Home, ".dsclient", "log"));
            Directory.CreateDirectory(Work);
            Directory.CreateDirectory(ProgramFiles);
            Run("ln", "-s", Install.Dir, Path.Combine(ProgramFiles, "D-Security")).WaitForExit();
            Install.AddSetting("[ALMP]\nALMP01=" + Convert.ToBase64String(Encoding.ASCII.GetBytes(ClientKey)));
        }

        public void Dispose()
        {
            foreach (Process p in Process.GetProcesses())
            {
                try
                {
                    if (System.IO.File.ReadAllText("/proc/" + p.Id + "/cmdline").Contains(Install.Dir))
                        p.Kill();
                }
                catch (Exception) { }
            }
            started.ForEach(p => p.Dispose());
            try { Directory.Delete(Install.Dir, true); } catch (Exception) { }
        }

        /// <summary>A path as Windows writes it; MONO_IOMAP=all reads \\x\y as //x/y, which is /x/y.</summary>
        public static string Win(string path)
        {
            return "\\\\" + path.TrimStart('/').Replace('/', '\\');
        }

        public string File(string name, string text)
        {
            string path = Path.Combine(Work, name);
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        /// <summary>A secured file (WJFS5, no payload) with a write token, two roles and a watermark.</summary>
        public string DSFile(string name)
        {
            string src = File(name + ".src", "secret of " + name);
            string path = Path.Combine(Work, name);
            FileFormat.EncryptFileEx(Key, src, path, 0x03000410);
            FileFormat.Default.SetWatermark(path, new WaterMarkHeader { FontName = "Arial", FontSize = 20, ColorR = 255, HAlign = 1, VAlign = 2, Opacity = 128, Angle = 30, Text = "Secret %UN%" });
            return path;
        }

        /// <summary>A free-view file with rights (FreeView with ACL: write and print).</summary>
        public string FVFile(string name)
        {
            string src = File(name + ".src", "view of " + name);
            string path = Path.Combine(Work, name);
            FileFormat.Default.EncryptFile(new EncryptInfo { PrivateKey = Key, Source = src, Target = path, Header = new FreeViewHeaderACL { ACL = 0x4200, MaxOpenTimes = 5 } });
            return path;
        }

        public Process Run(string program, params string[] args)
        {
            ProcessStartInfo psi = new ProcessStartInfo(program);
            foreach (string a in args)
                psi.Arguments += " \"" + a.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.WorkingDirectory = Install.Dir;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["ProgramFiles"] = ProgramFiles;
            psi.EnvironmentVariables["HOME"] = Home;
            psi.EnvironmentVariables["USERPROFILE"] = Home;
            psi.EnvironmentVariables["TMPDIR"] = Install.Tmp;
            psi.EnvironmentVariables["windir"] = Path.Combine(Install.Dir, "Windows");
            psi.EnvironmentVariables["LD_LIBRARY_PATH"] = Install.Dir;
            return Process.Start(psi);
        }

        /// <summary>Runs a program of DSHome to its end: its exit code and output.</summary>
        public int Mono(out string output, string program, params string[] args)
        {
            string[] all = new string[args.Length + 1];
            all[0] = Path.Combine(Install.Dir, program);
            Array.Copy(args, 0, all, 1, args.Length);
            StringBuilder text = new StringBuilder();
            // Read as it comes, and kept open to the end of the test: the programs the host
            // starts write to its output after it ends.
            Process p = Run("mono", all);
            started.Add(p);
            p.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (text) text.AppendLine(e.Data); };
            p.BeginOutputReadLine();
            Assert.True(p.WaitForExit(120000), program + " did not end");
            Thread.Sleep(500);
            lock (text) output = text.ToString();
            return p.ExitCode;
        }

        /// <summary>The example host (Explorer) with the extension: what it printed.</summary>
        public string Explorer(params string[] args)
        {
            string output;
            Assert.Equal(0, Mono(out output, "explorer.exe", args));
            return output;
        }

        public static string Xdotool(params string[] args)
        {
            ProcessStartInfo psi = new ProcessStartInfo("xdotool", string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")));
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

        /// <summary>The first window with the title, waiting up to a minute for it; null when none comes.</summary>
        public static string WaitWindow(string title)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < 60000)
            {
                string[] ids = Xdotool("search", "--name", title).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                if (ids.Length > 0)
                    return ids[0];
                Thread.Sleep(200);
            }
            return null;
        }

        /// <summary>Waits up to a minute for the condition.</summary>
        public static bool Eventually(Func<bool> condition)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!condition() && sw.ElapsedMilliseconds < 60000)
                Thread.Sleep(200);
            return condition();
        }
    }
}
