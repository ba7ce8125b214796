using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using DSClient.Tests;
using DSDeployShared.com.lanmeno.dsdeploy.backup;
using DSDeployShared.com.lanmeno.dsdeploy.deploy;
using FluentFTP;
using MINOZA;
using Microsoft.Win32;
using Xunit;

namespace DSDeploy.Tests
{
    [Collection("deploy")]
    public class DSDeployServiceTests
    {
        [Fact]
        public void ServesFilesPlugInsAndKillAtDeployPort()
        {
            using (DeployService svc = new DeployService())
            {
                Assert.True(svc.Iface.isAlive());

                // 2.5 MiB: three buffers each way.
                byte[] data = new byte[2621440];
                new Random(7).NextBytes(data);
                string src = Path.Combine(svc.Install.Tmp, "big.bin");
                File.WriteAllBytes(src, data);
                DSDeployFile f = new DSDeployFile();
                f.tool_fullname = src;
                f.tool_filename = "big.bin";
                Assert.Equal(0, DSDeployUtil.sendFile(svc.Iface, f));
                Assert.Equal(data, File.ReadAllBytes(Path.Combine(svc.Install.Dir, ".config", "deploy", "tmp", "big.bin")));
                string back = Path.Combine(svc.Install.Tmp, "back.bin");
                Assert.Equal(0, DSDeployUtil.receiveFile(svc.Iface, "big.bin", back));
                Assert.Equal(data, File.ReadAllBytes(back));
                Assert.Throws<DSDeployException>(() => DSDeployUtil.receiveFile(svc.Iface, "none.bin", Path.Combine(svc.Install.Tmp, "none.bin")));

                string plugin = Hosts.Compile(
                    "using DSDeployShared.com.lanmeno.dsdeploy.deploy;\n" +
                    "public class EchoPlugIn : DSPlugInBase {\n" +
                    "  public override string PlugInName { get { return \"Echo\"; } }\n" +
                    "  public override DSPlugInResult runPlugIn(params object[] args) {\n" +
                    "    DSPlugInResult r = new DSPlugInResult(0);\n" +
                    "    r.setErrorMsg(\"{0} in {1}\", args[0], System.AppDomain.CurrentDomain.FriendlyName);\n" +
                    "    return r; } }\n",
                    Path.Combine(svc.Install.Tmp, "EchoPlugIn.dll"), Path.Combine(svc.Install.Dir, "DSDeployShared.dll"));
                DSPlugInResult result = DSDeployUtil.runPlugIn(svc.Iface, plugin, "EchoPlugIn.dll", "hello");
                Assert.Equal(0, result.result);
                Assert.StartsWith("hello in DSPlugIn_", result.getErrorMsg());

                Process sleep = Process.Start("sleep", "60");
                Assert.Equal(1, svc.Iface.killProcess("" + sleep.Id, 5000));
                Assert.True(sleep.WaitForExit(5000));
            }
        }

        // DSDeployShared's alive check answers the service's object while DSDeployService runs,
        // null once it has ended.
        [Fact]
        public void TheAliveCheckAnswersWhileTheServiceRuns()
        {
            int port;
            using (DeployService svc = new DeployService())
            {
                port = svc.Port;
                Assert.NotNull(DSDeployUtil.getRemoteAliveObjWithTimeOut("127.0.0.1", "" + port, 10));
            }
            Assert.Null(DSDeployUtil.getRemoteAliveObjWithTimeOut("127.0.0.1", "" + port, 10));
        }

        [Fact]
        public void KeepsOneMarkerFilePerProcessAndRemovesOrphans()
        {
            using (DeployService svc = new DeployService())
            {
                string session = Path.Combine(svc.Install.Dir, ".config", "session");
                string orphan = Path.Combine(session, "gone.exe_0_999999");
                File.WriteAllText(orphan, "");
                Process sleep = Process.Start("sleep", "60");
                string marker = Path.Combine(session, "sleep.exe_0_" + sleep.Id);
                Assert.True(Hosts.WaitFor(() => File.Exists(marker), 20), svc.Log());
                Assert.True(Hosts.WaitFor(() => !File.Exists(orphan), 10));
                sleep.Kill();
                sleep.WaitForExit();
                Assert.True(Hosts.WaitFor(() => !File.Exists(marker), 10));
            }
        }

        [Fact]
        public void BacksUpVersionsZippedAndEncryptedAndPrunesThem()
        {
            using (FtpHost ftp = new FtpHost())
            using (DeployService svc = new DeployService("BackupServer.ini",
                ftp.BackupServerIni("EnableMetaFile=true\nEnableMetaZip=true\nEnableMetaCrypto=true\nVersionSize=1\nBackupThreadCheckInterval=600000\n")))
            {
                string docs = Path.Combine(svc.Install.Dir, "docs");
                Directory.CreateDirectory(docs);
                string doc = Path.Combine(docs, "report.txt");
                string ftpPath = ("/repo" + doc).ToLower();
                string metaDir = ftp.Dir + "/backup/meta" + doc.ToLower();
                Func<MetaFile> meta = () => File.Exists(metaDir + "/meta") ? MetaFile.toMetaFile(File.ReadAllText(metaDir + "/meta")) : null;

                for (int ver = 1; ver <= 3; ver++)
                {
                    File.WriteAllText(doc, "version " + ver + " of the report");
                    File.SetLastWriteTime(doc, DateTime.Now.AddMinutes(ver));
                    svc.Iface.triggerBackupFile(doc);
                    svc.Iface.doBackupNow();
                    int v = ver;
                    Assert.True(Hosts.WaitFor(() => { try { MetaFile m = meta(); return m != null && m.currentVer.ver == v; } catch (Exception) { return false; } }, 30), svc.Log());
                }

                MetaFile last = meta();
                Assert.Equal(new int[] { 2, 3 }, last.versions.Select(x => x.ver).ToArray());
                Assert.False(File.Exists(metaDir + "/file.1"));
                Assert.True(File.Exists(metaDir + "/file.2"));
                string repo = ftp.Dir + "/backup" + ftpPath;
                Assert.DoesNotContain("version 3", Encoding.UTF8.GetString(File.ReadAllBytes(repo)));

                BackupFtpCtrl ctrl = new BackupFtpCtrl();
                ctrl.ftpPort = ftp.Port;
                ctrl.ftpUser = FtpHost.User;
                ctrl.ftpPassword = FtpHost.Password;
                using (FtpClient client = ctrl.connectFtpClient())
                {
                    string outDir = Path.Combine(svc.Install.Tmp, "restore");
                    Directory.CreateDirectory(outDir);
                    ctrl.downloadFile(client, "/backup" + ftpPath, last.currentVer, "report.txt", outDir);
                    Assert.Equal("version 3 of the report", File.ReadAllText(Path.Combine(outDir, "report.txt")));
                    ctrl.downloadFile(client, "/backup/meta" + doc.ToLower() + "/file.2", last.getVersion(2), "report.txt", outDir);
                    Assert.Equal("version 2 of the report", File.ReadAllText(Path.Combine(outDir, "file.2")));
                }
            }
        }

        [Fact]
        public void ChangesTheSecurityLevelTheWJIPServerGives()
        {
            const string KEY = "abcdefghijklmnopqrstuvwxyz123456";
            int wjipPort = Install.FreePort();
            Process wjip = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(ProgramRunner.OutDir, "WJIPServer.exe") + "\" " + wjipPort) { UseShellExecute = false, RedirectStandardOutput = true });
            try
            {
                wjip.StandardOutput.ReadLine();
                using (DeployService svc = new DeployService(
                    "WJIP.ini", "(Text)\nLanmeno_WJIP_1.0\nEnableWJIP=true\nTrace=true\nWJIPUrl=http://127.0.0.1:" + wjipPort + "/WJIP\nWJIPThreadCheckInterval=1000\nCheckWJIPLabelTimeout=5000\n",
                    "seculvls.xml", "<SecuLvls><SecuLvl id=\"5\">Confidential</SecuLvl><SecuLvl id=\"7\">Secret</SecuLvl></SecuLvls>"))
                {
                    string docs = Path.Combine(svc.Install.Dir, "docs");
                    Directory.CreateDirectory(docs);
                    string doc = Path.Combine(docs, "plan.txt");
                    File.WriteAllText(doc, "CONFIDENTIAL: the plan");
                    string plain = Path.Combine(docs, "notes.txt");
                    File.WriteAllText(plain, "nothing to hide");

                    svc.Iface.setAgentPrivateKey(KEY);
                    svc.Iface.triggerBackupFile(doc);
                    svc.Iface.triggerBackupFile(plain);
                    Assert.True(Hosts.WaitFor(() => FileFormat.IsSecuFileEx(doc), 60), svc.Log());
                    Assert.Equal(5, FileFormat.GetHeaderEx(doc).TokenId >> 24);
                    Assert.False(FileFormat.IsSecuFileEx(plain));
                }
            }
            finally
            {
                wjip.Kill();
                wjip.WaitForExit();
            }
        }

        [Fact]
        public void CustomCommandsRunRegImportAndAdminScripts()
        {
            using (DeployService svc = new DeployService())
            {
                string key = "Software\\DSDeployTests\\" + Path.GetRandomFileName().Replace(".", "");
                File.WriteAllText(svc.ConfigFile("DSFixReg_Admin.reg.tmp"), "[HKEY_CURRENT_USER\\" + key + "]\n\"Imported\"=\"yes\"\n");
                string logon = Path.Combine(svc.Install.Tmp, "logon.txt");
                string logout = Path.Combine(svc.Install.Tmp, "logout.txt");
                File.WriteAllText(svc.ConfigFile("LogonScript_Admin.do"), "CALL=/bin/sh=-c \"echo logon > " + logon + "\"\n");
                File.WriteAllText(svc.ConfigFile("LogoutScript_Admin.do"), "CALL=/bin/sh=-c \"echo logout > " + logout + "\"\n");

                // Mono can't send a service its custom commands: a small program calls
                // Service1.OnCustomCommand in the service's folder, after the start's directory setup.
                string runner = Hosts.Compile(
                    "using System; using System.Reflection;\n" +
                    "public static class Run { public static void Main(string[] a) {\n" +
                    "  DSShared.com.lanmeno.dsclient.util.Global.checkAndMakeDefaultDirectory(false);\n" +
                    "  object s = Assembly.LoadFrom(a[0]).CreateInstance(\"DSDeployService.Service1\");\n" +
                    "  s.GetType().GetMethod(\"OnCustomCommand\", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(s, new object[] { int.Parse(a[1]) }); } }\n",
                    Path.Combine(svc.Install.Dir, "CustomCommand.exe"), Path.Combine(svc.Install.Dir, "DSShared.dll"));
                string stdout;
                foreach (string cmd in new string[] { "200", "201", "202" })
                    Assert.Equal(0, svc.Install.Run("CustomCommand.exe", out stdout, Path.Combine(svc.Install.Dir, "DSDeployService.exe"), cmd));

                Assert.Equal("logon", File.ReadAllText(logon).Trim());
                Assert.Equal("logout", File.ReadAllText(logout).Trim());
                Assert.True(Hosts.WaitFor(() => { using (RegistryKey k = Registry.CurrentUser.OpenSubKey(key)) return k != null && (string)k.GetValue("Imported") == "yes"; }, 20));
                Registry.CurrentUser.DeleteSubKeyTree(key);
            }
        }
    }
}
