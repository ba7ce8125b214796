using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using ClientStub_CSharp;
using DSClient.Tests;
using DSShared.com.lanmeno.dsclient.policy;
using Xunit;

namespace DSClientMonitor.Tests
{
    public class DSClientMonitorTests
    {
        /// <summary>
        /// The service started as README says, its custom commands typed to the service-manager
        /// stand-in; the session licence written as DSShared's EnableClientMonitorBroker writes it.
        /// </summary>
        [Fact]
        public void Command150WatchesTheListedFoldersForThePolicyExtensions_151Pauses_152Ends()
        {
            Install install = new Install(0);
            string watch = Path.Combine(install.Dir, "watch");
            Directory.CreateDirectory(Path.Combine(watch, "sub"));
            File.WriteAllText(Path.Combine(watch, "before.txt"), "plain");
            File.WriteAllText(Path.Combine(watch, "~$before.txt"), "an owner file");
            File.WriteAllText(Path.Combine(install.Dir, ".config", "CliMonitorList.ini"), watch + "\n");
            PolicyLicenseFile plf = new PolicyLicenseFile(Path.Combine(install.Dir, ".config", "SessionLicenseFile.plf"));
            plf.hostID = "HOST-1";
            plf.licenseID = "LIC-1";
            plf.privateKey = "0123456789abcdef0123456789abcdef";
            plf.clientInfo = new CClientInfo("alice", "pc-1", "127.0.0.1", "000000000000", "HOST-1");
            plf.userSetting.WMInfo = new WatermarkInfo("Arial", 24, 1, 2, 3, 1, 1, 45, 128, "wm");
            plf.policys.Add(new SecurityPolicy { ApplicationName = "*\\notepad.exe", ExtensionName = "*.txt", AccessFlags = 771 });
            Assert.Equal(0, plf.writeToFile());

            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(install.Dir, "ServiceManager.exe") + "\" \"" + Path.Combine(install.Dir, "DSClientMonitor.exe") + "\"");
            psi.UseShellExecute = false;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            string log = Path.Combine(install.Dir, "log", "DSClientMonitor.log");
            using (Process p = Process.Start(psi))
            {
                try
                {
                    Assert.Equal("Service DSCliMonitorSV started", p.StandardOutput.ReadLine());
                    Assert.False(File.Exists(log) && File.ReadAllText(log).Contains("before.txt"));

                    p.StandardInput.WriteLine("150");
                    Assert.Equal("command 150 sent", p.StandardOutput.ReadLine());
                    // the file there before, and a new one, go to the encryption; an owner file (~$) and the
                    // other extension do not
                    WaitFor(log, "before.txt");
                    File.WriteAllText(Path.Combine(watch, "skip.pdf"), "x");
                    File.WriteAllText(Path.Combine(watch, "sub", "new.txt"), "new");
                    WaitFor(log, "|" + Path.Combine(watch, "sub", "new.txt") + "|");

                    p.StandardInput.WriteLine("151");
                    Assert.Equal("command 151 sent", p.StandardOutput.ReadLine());
                    Thread.Sleep(2000);
                    File.WriteAllText(Path.Combine(watch, "paused.txt"), "p");
                    Thread.Sleep(4000);

                    p.StandardInput.WriteLine("152");
                    Assert.True(p.WaitForExit(15000));
                    Assert.Equal(0, p.ExitCode);
                }
                finally
                {
                    if (!p.HasExited)
                        p.Kill();
                }
            }
            string text = File.ReadAllText(log);
            Assert.Contains("|INFO|enc filter|*.txt|", text);
            Assert.Contains("|ERROR||" + Path.Combine(watch, "before.txt") + "|", text);
            Assert.DoesNotContain("skip.pdf", text);
            Assert.DoesNotContain("~$", text);
            Assert.DoesNotContain("paused.txt", text);
        }

        /// <summary>
        /// EncHelper starts MINOZAEncDec5.exe by its bare name, which Mono finds in the current folder:
        /// there a tool that writes 100 KB, more than the output pipe holds, and fails; its output is
        /// the exception's message.
        /// </summary>
        [Fact]
        public void EncryptFileTakesAToolOutputLargerThanThePipe()
        {
            Exception ex = EncryptWithTool(1);
            Assert.NotNull(ex);
            Assert.Equal(100000, ex.Message.Length);
        }

        /// <summary>The same tool succeeding: its second run, the watermark reset, writes as much.</summary>
        [Fact]
        public void EncryptFileResetsTheWatermarkWithAToolOutputLargerThanThePipe()
        {
            Assert.Null(EncryptWithTool(0));
        }

        private static Exception EncryptWithTool(int exitCode)
        {
            string dir = Path.Combine(Path.GetTempPath(), "dsclimonitor-tool-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string tool = Path.Combine(dir, "MINOZAEncDec5.exe");
            File.WriteAllText(tool, "#!/bin/sh\nyes x | head -c 100000\nexit " + exitCode + "\n");
            Process.Start("chmod", "+x \"" + tool + "\"").WaitForExit();
            File.WriteAllText(Path.Combine(dir, "a.txt"), "plain");
            MethodInfo encryptFile = Assembly.LoadFrom(Path.Combine(ProgramRunner.OutDir, "DSClientMonitor.exe"))
                .GetType("DSClientMonitor.EncHelper").GetMethod("EncryptFile");
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = dir;
            try
            {
                Task<Exception> run = Task.Run<Exception>(() =>
                {
                    try { encryptFile.Invoke(null, new object[] { Path.Combine(dir, "a.txt"), "0123456789abcdef0123456789abcdef", 1 }); return null; }
                    catch (TargetInvocationException e) { return e.InnerException; }
                });
                Assert.True(run.Wait(30000), "EncryptFile did not return");
                return run.Result;
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        private static void WaitFor(string log, string text)
        {
            for (int i = 0; i < 150; i++)
            {
                if (File.Exists(log) && File.ReadAllText(log).Contains(text))
                    return;
                Thread.Sleep(100);
            }
            Assert.Fail(text + " not in " + (File.Exists(log) ? File.ReadAllText(log) : "(no log)"));
        }
    }
}
