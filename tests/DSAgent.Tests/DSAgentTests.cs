using System;
using System.IO;
using DSClient.Tests;
using DSShared.com.lanmeno.dsclient.remote;
using DSShared.com.lanmeno.dsclient.util;
using Xunit;

namespace DSAgent.Tests
{
    /// <summary>
    /// The agent's start, remote service, keep-alive, config sync and licence modes, and the tools
    /// that reach it, each from DSAgent's start as DSUI starts it (AgentHost), against the
    /// management-server stand-in.
    /// </summary>
    public class DSAgentTests : IClassFixture<DLPServerFixture>
    {
        private const int StartTimeout = 90000;
        private readonly DLPServerFixture server;

        public DSAgentTests(DLPServerFixture server)
        {
            this.server = server;
        }

        private bool serverCalled(string method)
        {
            lock (server.Calls)
                return server.Calls.Exists(c => c.Contains(method));
        }

        [Fact]
        public void Start_RefusesWithoutMagic_ReadsSessionAndPolicies_ExitsWithoutSession()
        {
            using (AgentHost host = new AgentHost(server.Port))
            {
                host.StartRaw("start", "0", "1", "127.0.0.1", "" + server.Port, "user1");
                Assert.Equal(AgentHost.ExitStatus(Global.DSAgent_Exit_Code_Parameter_Error), host.WaitForExit(StartTimeout));
            }
            using (AgentHost host = new AgentHost(server.Port))
            {
                // Not signed in: the server has no session data for this host.
                host.StartOnline(1);
                Assert.Equal(AgentHost.ExitStatus(-1014), host.WaitForExit(StartTimeout));
            }
            using (AgentHost host = new AgentHost(server.Port))
            {
                host.Login("user1");
                host.StartOnline(1);
                DSAgentInterface remote = host.WaitForRemote(StartTimeout);
                Assert.True(serverCalled("GetUserSessionData"));
                // The policies came with the session: the server's notepad policy is the agent's.
                string dump = Path.Combine(host.Install.Tmp, "policy.txt");
                remote.ts_command("dump " + dump);
                Assert.Contains("notepad.exe", File.ReadAllText(dump));
                Assert.False(host.Agent.HasExited);
            }
        }

        [Fact]
        public void RemoteService_AnswersFromTheRunningAgent_AndStopsIt()
        {
            using (AgentHost host = new AgentHost(server.Port))
            {
                host.Login("user1");
                host.StartOnline(1);
                DSAgentInterface remote = host.WaitForRemote(StartTimeout);
                Assert.Equal(0, remote.getClientMode());
                Assert.Equal(1, remote.getUIMode());
                remote.setUILanguage("zh-TW");
                Assert.Equal("zh-TW", remote.getUILanguage());
                try
                {
                    remote.stopDSAgent();
                }
                catch (Exception)
                {
                    // The agent ends inside the call, before it answers.
                }
                Assert.Equal(AgentHost.ExitStatus(-1012), host.WaitForExit(30000));
            }
        }

        [Fact]
        public void KeepAlive_HandsServerEventsToDSUI_GoesOfflineAndComesBack()
        {
            int port = Install.FreePort();
            string data = ServerProcess.CopyData();
            string tmp = Path.Combine(Path.GetTempPath(), "dlpserver-" + Path.GetRandomFileName());
            string fastCheck = "(Text)\r\nLanmeno_ConfigList_1.0\r\nDSFileCheckServiceIP=127.0.0.1\r\nCheckNetworkAliveInterval=1000\r\n";
            File.WriteAllText(Path.Combine(Path.Combine(data, "config5"), "ConfigList.ini"), fastCheck);
            ServerProcess dlp = new ServerProcess(port, data, tmp);
            try
            {
                using (AgentHost host = new AgentHost(port))
                using (RecordingUI ui = new RecordingUI(host.UIRemotePort))
                {
                    File.WriteAllText(host.ConfigFile("ConfigList.ini"), fastCheck);
                    host.Login("user1");
                    host.StartOnline(1);
                    host.WaitForRemote(StartTimeout);

                    string stateDir = Path.Combine(tmp, "DLPServer-" + port);
                    Directory.CreateDirectory(stateDir);
                    File.WriteAllText(Path.Combine(stateDir, "events.txt"), "3;message from the server\n");
                    Assert.True(AgentHost.WaitUntil(() => ui.Has("dsevent 3;message from the server"), 20000), host.Output);

                    dlp.Stop();
                    Assert.True(AgentHost.WaitUntil(() => ui.Has("disconnect"), 30000), host.Output);
                    Assert.False(ui.Has("reconnect"));

                    dlp = new ServerProcess(port, data, tmp);
                    Assert.True(AgentHost.WaitUntil(() => ui.Has("reconnect 127.0.0.1:" + port), 30000), host.Output);
                    Assert.False(host.Agent.HasExited);
                }
            }
            finally
            {
                dlp.Stop();
                Directory.Delete(data, true);
                Directory.Delete(tmp, true);
            }
        }

        [Fact]
        public void ConfigSync_DownloadsAConfigFileThatDiffersOnTheServer()
        {
            using (AgentHost host = new AgentHost(server.Port))
            {
                File.WriteAllText(host.ConfigFile("ProcessList.ini"), "(Text)\r\nLanmeno_ProcessList_1.0\r\nold.exe\r\n");
                host.Login("user1");
                host.StartOnline(1);
                host.WaitForRemote(StartTimeout);
                string serverCopy = Path.Combine(Path.Combine(Path.Combine(ProgramRunner.OutDir, "DLPServerData"), "config5"), "ProcessList.ini");
                Assert.Equal(File.ReadAllBytes(serverCopy), File.ReadAllBytes(host.ConfigFile("ProcessList.ini")));
            }
        }

        [Fact]
        public void OfflineAndLicenceModes_StopWithoutAValidLicenceFile()
        {
            using (AgentHost host = new AgentHost(server.Port))
            {
                string plf = Path.Combine(host.Install.Tmp, "user1.plf");
                File.WriteAllText(plf, "not a licence");
                foreach (string mode in new string[] { "2", "5" })
                {
                    host.Start(mode, "1", plf);
                    Assert.Equal(AgentHost.ExitStatus(Global.DSAgent_Exit_Code_Parameter_Error), host.WaitForExit(StartTimeout));
                }
                host.Start("2", "1", Path.Combine(host.Install.Tmp, "missing.plf"));
                Assert.Equal(AgentHost.ExitStatus(Global.DSAgent_Exit_Code_Parameter_Error), host.WaitForExit(StartTimeout));
            }
        }

        [Fact]
        public void DSAgentUtil_HelpWaitAndTheConsoleItOpens()
        {
            using (AgentHost host = new AgentHost(server.Port))
            {
                string stdout;
                Assert.Equal(1, host.RunTool("DSAgentUtil.exe", out stdout, "-help"));
                Assert.Contains("-agentCmd [command]", stdout);

                host.Login("user1");
                host.StartOnline(1);
                host.WaitForRemote(StartTimeout);
                Assert.Equal(0, host.RunTool("DSAgentUtil.exe", out stdout, "-waitForAgentStart", "3000"));
                string dump = Path.Combine(host.Install.Tmp, "agent-dump.txt");
                host.RunTool("DSAgentUtil.exe", out stdout, "-agentCmd", "dump " + dump);
                Assert.Contains("Client-Mode:", File.ReadAllText(dump));
                host.RunTool("DSAgentUtil.exe", out stdout, "-openConsole");
                Assert.True(AgentHost.WaitUntil(() => host.Output.Contains("==== Open Online DSAgent Debug Console ===="), 10000), host.Output);
                host.Agent.StandardInput.WriteLine("state");
                Assert.True(AgentHost.WaitUntil(() => host.Output.Contains("Network-Information:"), 10000), host.Output);

                // Once the agent has ended: -1.
                host.Agent.Kill();
                host.WaitForExit(StartTimeout);
                Assert.Equal(AgentHost.ExitStatus(-1), host.RunTool("DSAgentUtil.exe", out stdout, "-waitForAgentStart", "3000"));
            }
        }

        [Fact]
        public void DSDumpCmd_DumpWritesTheAgentStateFile()
        {
            using (AgentHost host = new AgentHost(server.Port))
            {
                host.Login("user1");
                host.StartOnline(1);
                host.WaitForRemote(StartTimeout);

                string stdout, dump = Path.Combine(host.Install.Tmp, "dump.txt");
                host.RunTool("DSDumpCmd.exe", out stdout, dump);
                Assert.Contains(host.Install.Dir, stdout);
                Assert.Contains("Client-Mode:", File.ReadAllText(dump));
            }
        }

        [Fact]
        public void DSCorExt_AnswersTheCommandAHookedProcessSends()
        {
            using (AgentHost host = new AgentHost(server.Port))
            {
                host.Login("user1");
                host.StartOnline(1);
                host.WaitForRemote(StartTimeout);
                string plain = Path.Combine(host.Install.Tmp, "plain.txt");
                File.WriteAllText(plain, "not protected");

                int ret;
                Assert.Equal(plain, host.DSCoreCommand("redirect|" + host.Agent.Id + "|" + plain, out ret));
                Assert.Equal(0, ret);
                host.DSCoreCommand("unknown", out ret);
                Assert.Equal(-2, ret);
            }
        }
    }
}
