using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using D_Interface;
using DSClient.Tests;
using DSShared.com.lanmeno.dsclient.property;
using DSShared.com.lanmeno.dsclient.remote;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.vault;
using Xunit;

namespace DSAgent.Tests
{
    /// <summary>
    /// The agent's work jobs (command service, auto-encryption, triggers, event logs, expire list,
    /// offline licence, vault, screen watermark, idle logout, diagnostics, patcher), each from
    /// DSAgent's start as DSUI starts it (AgentHost), against a
    /// management-server stand-in with a data folder of its own (JobServer).
    /// </summary>
    public class AgentJobsTests
    {
        private const int StartTimeout = 90000;

        private static string AgentLog(AgentHost host)
        {
            string file = host.UserFile("Log", "DS." + DateTime.Now.ToString("yyyy.MM.dd") + ".log");
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        private static bool IsSecuFile(string path)
        {
            try
            {
                return MINOZA.FileFormat.IsSecuFileEx(path);
            }
            catch (Exception)
            {
                return false;
            }
        }

        [Fact]
        public void CommandService_AnswersTheServerPolicyOfARegisteredProcess()
        {
            using (JobServer server = new JobServer().Start())
            using (AgentHost host = new AgentHost(server.Port))
            using (FakeApp notepad = new FakeApp(host, "notepad"))
            using (FakeApp other = new FakeApp(host, "calc"))
            {
                host.Login("user1");
                host.StartOnline(1);
                host.WaitForRemote(StartTimeout);

                using (CommandClient client = new CommandClient(host.AgentPort))
                {
                    Assert.Equal(0, BitConverter.ToInt32(client.Send(Commands.InitProcess, Commands.InitProcessRequest(notepad.Id, "notepad.exe"), 4), 0));
                    byte[] reply = client.Send(Commands.GetProcessPolicy, Commands.PolicyRequest(notepad.Id), Commands.PolicyReplySize);
                    // The server's "*\notepad.exe;*.txt;3": the UI mode, its access flags and extensions.
                    Assert.Equal(1, BitConverter.ToInt32(reply, 0));
                    Assert.Equal(3, BitConverter.ToInt32(reply, 4));
                    Assert.Equal("*.txt", Commands.Ext(reply));
                    reply = client.Send(Commands.GetProcessPolicy2, Commands.Policy2Request(notepad.Id, "", "/usr/bin/notepad"), 12);
                    Assert.Equal(new int[] { 1, 3 }, new int[] { BitConverter.ToInt32(reply, 0), BitConverter.ToInt32(reply, 4) });
                }
                // The same through the file-command transport.
                using (FileCommandClient client = new FileCommandClient(Path.GetDirectoryName(host.UserFile("Cmd", "x")), "notepad.exe", notepad.Id))
                {
                    Assert.Equal(0, BitConverter.ToInt32(client.Send(Commands.InitProcess, Commands.InitProcessRequest(notepad.Id, "notepad.exe"), 4), 0));
                    byte[] reply = client.Send(Commands.GetProcessPolicy, Commands.PolicyRequest(notepad.Id), Commands.PolicyReplySize);
                    Assert.Equal(new int[] { 1, 3 }, new int[] { BitConverter.ToInt32(reply, 0), BitConverter.ToInt32(reply, 4) });
                    Assert.Equal("*.txt", Commands.Ext(reply));
                }
                // And through the shared-memory transport.
                using (SharedMemoryClient client = new SharedMemoryClient(notepad.Id))
                {
                    Assert.Equal(0, BitConverter.ToInt32(client.Send(Commands.InitProcess, Commands.InitProcessRequest(notepad.Id, "notepad.exe"), 4), 0));
                    byte[] reply = client.Send(Commands.GetProcessPolicy2, Commands.Policy2Request(notepad.Id, "", "/usr/bin/notepad"), 12);
                    Assert.Equal(new int[] { 1, 3 }, new int[] { BitConverter.ToInt32(reply, 0), BitConverter.ToInt32(reply, 4) });
                }
                using (CommandClient client = new CommandClient(host.AgentPort))
                {
                    client.Send(Commands.InitProcess, Commands.InitProcessRequest(other.Id, "calc.exe"), 4);
                    Assert.Equal(-1, BitConverter.ToInt32(client.Send(Commands.GetProcessPolicy, Commands.PolicyRequest(other.Id), Commands.PolicyReplySize), 0));
                    Assert.Equal(-1, BitConverter.ToInt32(client.Send(Commands.GetProcessPolicy2, Commands.Policy2Request(other.Id, "", "/usr/bin/calc"), 12), 0));
                    // A process that has already ended is no vault explorer: -1.
                    Process ended = Process.Start(new ProcessStartInfo("true") { UseShellExecute = false });
                    ended.WaitForExit();
                    Assert.Equal(-1, BitConverter.ToInt32(client.Send(Commands.IsVaultExplorer, Commands.PolicyRequest(ended.Id), 4), 0));
                }
            }
        }

        [Fact]
        public void FolderAutoEncryption_AdvanceMode_EncryptsANewFileAndKeepsItsBackup()
        {
            using (JobServer server = new JobServer().Start())
            using (AgentHost host = new AgentHost(server.Port))
            {
                JobSetup.ConfigList(host, server, "IsTriggerClientMonitor=1");
                string folder = Path.Combine(host.Install.Tmp, "watched");
                Directory.CreateDirectory(folder);
                string list = host.UserFile("Setting", "AvailableList.ini");
                Directory.CreateDirectory(Path.GetDirectoryName(list));
                File.WriteAllText(list, folder + "\n");

                host.Login("user1");
                host.StartOnline(3);
                DSAgentInterface remote = host.WaitForRemote(StartTimeout);
                // The folder's watcher is up (the agent's dump lists it as "Monitor") before the file comes.
                string dump = Path.Combine(host.Install.Tmp, "dump.txt");
                Assert.True(AgentHost.WaitUntil(() =>
                {
                    remote.ts_command("dump " + dump);
                    return File.Exists(dump) && Array.Exists(File.ReadAllLines(dump), l => l.Contains("Monitor") && l.EndsWith(folder));
                }, 30000), AgentLog(host));

                string doc = Path.Combine(folder, "report.txt");
                File.WriteAllText(doc, "plain report");
                Assert.True(AgentHost.WaitUntil(() => IsSecuFile(doc), 60000), AgentLog(host));
                Assert.True(AgentHost.WaitUntil(() => File.Exists(Path.Combine(folder, ".wnjbk", "report.txt.wnjbak")), 10000));
            }
        }

        [Fact]
        public void Triggers_EncryptAndBackUpWhenTheProcessEnds_AlsoThroughDSDeployService()
        {
            using (JobServer server = new JobServer().Start())
            using (AgentHost host = new AgentHost(server.Port))
            using (FtpServer ftp = new FtpServer())
            using (FakeApp notepad = new FakeApp(host, "notepad"))
            {
                File.WriteAllText(host.ConfigFile("BackupServer.ini"), ftp.BackupServerIni());
                Process deploy = JobSetup.StartDeployService(host);
                try
                {
                    host.Login("user1");
                    host.StartOnline(1);
                    DSAgentInterface remote = host.WaitForRemote(StartTimeout);

                    string enc = Path.Combine(host.Install.Tmp, "enc.txt");
                    string bak = Path.Combine(host.Install.Tmp, "bak.txt");
                    File.WriteAllText(enc, "to encrypt");
                    File.WriteAllText(bak, "to back up");
                    using (CommandClient client = new CommandClient(host.AgentPort))
                    {
                        client.Send(Commands.InitProcess, Commands.InitProcessRequest(notepad.Id, "notepad.exe"), 4);
                        client.Send(Commands.Trigger, Commands.TriggerRequest(0, notepad.Id, "notepad.exe", enc), 4);
                        client.Send(Commands.Trigger, Commands.TriggerRequest(1, notepad.Id, "notepad.exe", bak), 4);
                    }
                    // The process's connection ended: its triggered files are done.
                    Assert.True(AgentHost.WaitUntil(() => IsSecuFile(enc), 30000), AgentLog(host));
                    Assert.True(AgentHost.WaitUntil(() => File.Exists(Path.Combine(host.Install.Tmp, ".wnjbk", "bak.txt.wnjbak")), 30000), AgentLog(host));
                    Assert.Equal("to back up", File.ReadAllText(Path.Combine(host.Install.Tmp, ".wnjbk", "bak.txt.wnjbak")));
                    // Both went to DSDeployService, which backs them up on its FTP server.
                    Assert.True(AgentHost.WaitUntil(() =>
                    {
                        remote.ts_command("backup now");
                        return File.Exists(ftp.Repo(bak)) && File.Exists(ftp.Repo(enc));
                    }, 60000), AgentLog(host) + File.ReadAllText(Path.Combine(host.Install.Dir, "deploy.out")));
                    Assert.Equal("to back up", File.ReadAllText(ftp.Repo(bak)));
                }
                finally
                {
                    JobSetup.Stop(deploy);
                }
            }
        }

        [Fact]
        public void EventLogs_SendTheQueuedIOAndExplorerLogsThroughTheServerFilter()
        {
            using (JobServer server = new JobServer())
            using (AgentHost host = new AgentHost(server.Port))
            using (FakeApp notepad = new FakeApp(host, "notepad"))
            {
                // Every event type, only files ending in .txt.
                File.WriteAllText(server.DataFile("evtlog.txt"), "Y;Y;Y;Y;Y;Y;Y;Y;Y\n1,.txt\n");
                server.Start();
                // What the Explorer extension queued in the user's log folder.
                string queued = host.UserFile("Log", "ds-explorer.tmp");
                Directory.CreateDirectory(Path.GetDirectoryName(queued));
                string now = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
                File.WriteAllText(queued, "4242|9|/data/explorer-copy.txt|/data/explorer-copy2.txt|" + now + "\n4242|8|/data/explorer-gone.bin|null|" + now + "\n");

                host.Login("user1");
                host.StartOnline(1);
                DSAgentInterface remote = host.WaitForRemote(StartTimeout);
                using (CommandClient client = new CommandClient(host.AgentPort))
                {
                    client.Send(Commands.InitProcess, Commands.InitProcessRequest(notepad.Id, "notepad.exe"), 4);
                    client.Send(Commands.LogIO, Commands.LogIORequest(4, notepad.Id, "notepad.exe", "/data/written.txt"), 4);
                    client.Send(Commands.LogIO, Commands.LogIORequest(4, notepad.Id, "notepad.exe", "/data/written.bin"), 4);
                }
                remote.ui_triggerSyncLogToServer();
                string sent = server.StateFile("logs", "clientio.txt");
                Assert.True(AgentHost.WaitUntil(() => File.Exists(sent) && File.ReadAllText(sent).Contains("explorer-copy"), 30000), AgentLog(host));
                Assert.True(AgentHost.WaitUntil(() => File.ReadAllText(sent).Contains("/data/written.txt"), 30000), AgentLog(host));
                string text = File.ReadAllText(sent);
                Assert.Contains("|9|/data/explorer-copy.txt copy to /data/explorer-copy2.txt|", text);
                Assert.Contains("explorer.exe", text);
                Assert.Contains("|4|/data/written.txt|", text);
                Assert.DoesNotContain(".bin", text);
                Assert.False(File.Exists(queued));
            }
        }

        [Fact]
        public void ExpireList_DownloadedWhenItsMD5Differs_AnswersForListedIDs()
        {
            const string first = "00112233445566778899AABBCCDDEEFF";
            const string second = "0A0B0C0D0E0F00000000000000000001";
            using (JobServer server = new JobServer())
            using (AgentHost host = new AgentHost(server.Port))
            {
                File.WriteAllText(server.DataFile("expirefiles.txt"), first + "\n");
                server.Start();
                host.Login("user1");
                host.StartOnline(1);
                DSAgentInterface remote = host.WaitForRemote(StartTimeout);

                Assert.True(AgentHost.WaitUntil(() => remote.isExpireFileID(first), 30000), AgentLog(host));
                Assert.False(remote.isExpireFileID(second));
                int downloads = server.Count("GetExpireFileListFilename");

                File.AppendAllText(server.DataFile("expirefiles.txt"), second + "\n");
                remote.ts_action_background_expire();
                Assert.True(AgentHost.WaitUntil(() => remote.isExpireFileID(second), 30000), AgentLog(host));
                Assert.True(remote.isExpireFileID(first));
                Assert.Equal(downloads + 1, server.Count("GetExpireFileListFilename"));

                // The same list again: its MD5 is asked, the list is not downloaded.
                int checks = server.Count("GetExpireFileListMD5");
                remote.ts_action_background_expire();
                Assert.True(AgentHost.WaitUntil(() => server.Count("GetExpireFileListMD5") > checks, 30000));
                System.Threading.Thread.Sleep(1000);
                Assert.Equal(downloads + 1, server.Count("GetExpireFileListFilename"));
            }
        }

        [Fact]
        public void OfflineLicenceRefresh_TheServerRefusesTheLicence_NothingIsMonitoredOrMade()
        {
            using (JobServer server = new JobServer().Start())
            using (AgentHost host = new AgentHost(server.Port))
            {
                host.Login("user1");
                // DSUI's request for the offline licence file: the server refuses, no file comes.
                string setting = Path.GetDirectoryName(host.UserFile("Setting", "x"));
                Directory.CreateDirectory(setting);
                ClientStub_CSharp.CClientInfo ci = new ClientStub_CSharp.CClientInfo("tester", "TESTHOST", "127.0.0.1", "00-11-22-33-44-55", host.HostID);
                try
                {
                    ClientStub_CSharp.ClientStub.DownloadOfflineAgentLicFile("127.0.0.1", server.Port, AgentHost.WebPath, ci, host.HostID, setting, Global.BelroVioPolicyFile);
                }
                catch (Exception)
                {
                }
                string plf = host.UserFile("Setting", Global.BelroVioPolicyFile);
                Assert.False(File.Exists(plf));

                // A licence file that the server did not make is not taken either.
                File.WriteAllText(plf, "not a licence");
                host.StartOnline(1);
                DSAgentInterface remote = host.WaitForRemote(StartTimeout);
                int sessionReads = server.Count("GetUserSessionData");
                remote.ts_action_background_plf();
                string dump = Path.Combine(host.Install.Tmp, "dump.txt");
                remote.ts_command("dump " + dump);
                Assert.Contains("(Count:0)", File.ReadAllText(dump));
                Assert.Contains("無法 monitor", AgentLog(host));
                System.Threading.Thread.Sleep(2000);
                Assert.Equal(sessionReads, server.Count("GetUserSessionData"));
                Assert.Equal(0, server.Count("GetOfflineAgentLicense"));
                Assert.Equal("not a licence", File.ReadAllText(plf));
            }
        }

        [Fact]
        public void Vault_PushesThePolicyWritesTheListMountsAndAnswers()
        {
            using (JobServer server = new JobServer().Start())
            using (AgentHost host = new AgentHost(server.Port))
            {
                JobSetup.ConfigList(host, server, "IsSupportVault=1");
                string vault = Path.Combine(host.Install.Tmp, "vault");
                Directory.CreateDirectory(vault);
                File.WriteAllText(host.ConfigFile("VaultList.ini"), "(Text)\r\nLanmeno_VaultList_1.0\r\n" + vault + "\r\n");
                // A vault disk of DSSetting.ini [Disks], made (and left unmounted) by DSAux.
                Dictionary<string, string> env = JobSetup.InstalledEnvironment(host);
                string dsv = Path.Combine(host.Install.Tmp, "v1.dsv");
                List<string> made = new List<string>();
                JobSetup.StartTool(host, env, made, "DSAux.exe", "VDisk", "Create", dsv, "V", "3").WaitForExit();
                File.Delete(Path.Combine(Path.Combine(host.Install.Dir, "vault"), "mounts.ini"));
                host.Install.AddSetting("[Disks]\nV:=" + dsv);
                List<string> service = new List<string>();
                Process updateService = JobSetup.StartTool(host, env, service, "DSUpdateService.exe");
                try
                {
                    host.Login("user1");
                    host.StartOnline(0);
                    DSAgentInterface remote = host.WaitForRemote(StartTimeout);

                    // The vault starts with the UI mode, after the remote service; the list is its last step.
                    string list = host.UserFile("Setting", "AvailableVaultList.ini");
                    Assert.True(AgentHost.WaitUntil(() => File.Exists(list) && File.ReadAllText(list).Contains(vault), 30000), AgentLog(host));
                    string log = AgentLog(host);
                    Assert.Contains("DSVault_SecuAppsAdd(notepad.exe)", log);
                    Assert.Contains("DSVault_ProtectPathAdd(" + vault + ")", log);
                    Assert.Contains(remote.queryVaultList(), v => v.path == vault);
                    Assert.True(remote.isVaultPath(Path.Combine(vault, "plan.docx")));
                    Assert.False(remote.isVaultPath(Path.Combine(host.Install.Tmp, "plan.docx")));
                    Assert.Contains(remote.queryVaultList(), v => v.path == "V:");
                    // DSAux.exe "VDisk MountAll", asked of the DS Update Service, mounts the disk.
                    Assert.True(AgentHost.WaitUntil(() => { lock (service) return service.Exists(l => l.Contains("DSAux.exe VDisk MountAll ended (0)")); }, 30000),
                        String.Join("\n", service) + String.Join("\n", made));
                    Assert.Contains("V=" + dsv, File.ReadAllText(Path.Combine(Path.Combine(host.Install.Dir, "vault"), "mounts.ini")));
                }
                finally
                {
                    JobSetup.Stop(updateService);
                }
            }
        }

        [Fact]
        public void ScreenWatermark_BothEngines_MarkTheApplicationWindowWithTheServersTemplate()
        {
            // ConfigList ScreenWatermarkMode 1: the first engine (watermark); 0: the second (watermark2).
            foreach (int engine in new int[] { 0, 1 })
            {
                using (JobServer server = new JobServer())
                using (AgentHost host = new AgentHost(server.Port))
                using (WindowApp notepad = new WindowApp(host, "notepad", "Report.txt - Notepad"))
                {
                    File.WriteAllText(server.DataFile("screenwatermark.txt"), "True;Arial;28;200;0;0;1;1;30;160;%UN% %HN% %IP% %YYYY%-%MM%-%DD%\n");
                    string screenList = "(Text)\r\nLanmeno_ScreenList_1.0\r\nnotepad.exe=.*\r\n";
                    File.WriteAllText(Path.Combine(Path.Combine(server.Data, "config5"), "ScreenListEx.ini"), screenList);
                    File.WriteAllText(host.ConfigFile("ScreenListEx.ini"), screenList);
                    JobSetup.ConfigList(host, server, "ScreenWatermarkMode=" + engine);
                    server.Start();
                    Assert.Equal(0, notepad.MarkedPixels(true));

                    host.Login("user1");
                    host.StartOnline(1);
                    DSAgentInterface remote = host.WaitForRemote(StartTimeout);
                    using (CommandClient client = new CommandClient(host.AgentPort))
                    {
                        client.Send(Commands.InitProcess, Commands.InitProcessRequest(notepad.Id, "notepad.exe"), 4);
                        // The active file asks for the screen watermark (acl 0x1000).
                        client.Send(Commands.UpdateProcessInfo, Commands.UpdateProcessInfoRequest(3 | 0x1000, "/data/report.txt"), 4);

                        string dump = Path.Combine(host.Install.Tmp, "dump.txt");
                        remote.ts_command("dump " + dump);
                        Assert.Contains("Text:(tester " + GUtilCtrl.getInstance().getComputerName() + " ", File.ReadAllText(dump));
                        Assert.True(AgentHost.WaitUntil(() => notepad.MarkedPixels(true) > 50, 30000), "engine " + engine + ": no mark on the window\n" + AgentLog(host));
                        Assert.Equal(0, notepad.MarkedPixels(false));
                    }
                }
            }
        }

        [Fact]
        public void IdleLogout_StartsDSMessageAndLogsOutOnDSUI()
        {
            using (JobServer server = new JobServer())
            using (AgentHost host = new AgentHost(server.Port))
            using (RecordingUI ui = new RecordingUI(host.UIRemotePort))
            {
                File.WriteAllText(server.DataFile("idletimeout.txt"), "4000\n");
                server.Start();
                host.Login("user1");
                host.StartOnline(1);
                host.WaitForRemote(StartTimeout);

                Assert.True(AgentHost.WaitUntil(() => ui.Has("logout 1"), 30000), host.Output);
                List<int> message = JobSetup.FindProcesses("DSMessage.exe");
                message.RemoveAll(pid => !JobSetup.HasEnvironment(pid, "TMPDIR=" + host.Install.Tmp));
                Assert.NotEmpty(message);
                foreach (int pid in message)
                    JobSetup.Stop(Process.GetProcessById(pid));
            }
        }

        [Fact]
        public void Diagnostics_ConsoleCommandsTracesAndToolDownload()
        {
            using (JobServer server = new JobServer().Start())
            using (AgentHost host = new AgentHost(server.Port))
            using (FakeApp notepad = new FakeApp(host, "notepad"))
            {
                File.WriteAllText(host.ConfigFile("AgentDebugConfig.ini"), "[ts]\nEnable=1\nMsgLevel=400\n");
                host.ExtraEnvironment["MONO_TRACE_LISTENER"] = "Console.Out";
                host.Login("user1");
                host.StartOnline(1);
                DSAgentInterface remote = host.WaitForRemote(StartTimeout);

                // TroubleShootingCtrl's traces of a policy check.
                using (CommandClient client = new CommandClient(host.AgentPort))
                    client.Send(Commands.InitProcess, Commands.InitProcessRequest(notepad.Id, "notepad.exe"), 4);
                Assert.True(AgentHost.WaitUntil(() => host.Output.Contains("$#@(300)(DSAgent)(CheckPolicy)"), 10000), host.Output);

                remote.ts_openConsole();
                host.Agent.StandardInput.WriteLine("help");
                Assert.True(AgentHost.WaitUntil(() => host.Output.Contains("patch [auto|pdb]"), 10000), host.Output);
                // A tool from the server's tools folder, unzipped into .config.
                host.Agent.StandardInput.WriteLine("debug ApiMonitorX86");
                Assert.True(AgentHost.WaitUntil(() => File.Exists(host.ConfigFile(Path.Combine("API_Monitor", "readme.txt"))), 30000), host.Output);
            }
        }

        [Fact]
        public void PlatformAndPatcher_PlatformAnswers_PdbPatchUnpacksTheServersSymbols()
        {
            using (JobServer server = new JobServer().Start())
            using (AgentHost host = new AgentHost(server.Port))
            {
                string version = new DSSettingCtrl(host.Install.Dir).getAgentVersion();
                string pdbs = Path.Combine(server.Data, "fs", "DLPClientConfig5", "pdbs");
                Directory.CreateDirectory(pdbs);
                using (ZipArchive zip = ZipFile.Open(Path.Combine(pdbs, version + ".zip"), ZipArchiveMode.Create))
                using (StreamWriter w = new StreamWriter(zip.CreateEntry("DSAgent.pdb").Open()))
                    w.Write("server symbols");

                host.Login("user1");
                host.StartOnline(1);
                DSAgentInterface remote = host.WaitForRemote(StartTimeout);
                remote.ts_command("patch pdb");
                Assert.True(AgentHost.WaitUntil(() =>
                {
                    try { return File.ReadAllText(Path.Combine(host.Install.Dir, "DSAgent.pdb")) == "server symbols"; }
                    catch (Exception) { return false; }
                }, 60000), host.Output);

                // PlatformCtrl, picked from this machine's OS version, answers the ps flags.
                remote.ts_openConsole();
                host.Agent.StandardInput.WriteLine("ps");
                Assert.True(AgentHost.WaitUntil(() => host.Output.Contains("DWM"), 10000), host.Output);
                Assert.DoesNotContain("TypeInitializationException", AgentLog(host));
            }
        }
    }
}
