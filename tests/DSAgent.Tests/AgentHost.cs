using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Text;
using System.Threading;
using ClientStub_CSharp;
using D_Interface;
using DSClient.Tests;
using DSShared.com.lanmeno.dsclient.property;
using DSShared.com.lanmeno.dsclient.remote;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.Tests
{
    /// <summary>
    /// A copy of out/ where DSAgent runs as DSUI starts it (README's start line), with its own
    /// ports, host ID and user folder (XDG_CONFIG_HOME), so agents of several tests stay apart.
    /// </summary>
    public class AgentHost : IDisposable
    {
        public const string WebPath = "/DLP/servlet/SecurityFSSafeServlet";

        public readonly Install Install;
        public readonly int ServerPort;
        public readonly int RemotePort = DSClient.Tests.Install.LowPort();
        public readonly int AgentPort = DSClient.Tests.Install.LowPort();
        public readonly int UIRemotePort = DSClient.Tests.Install.LowPort();
        public readonly int DeployPort = DSClient.Tests.Install.LowPort();
        public readonly string HostID = Guid.NewGuid().ToString("D");
        public readonly string Home;
        public Process Agent;
        /// <summary>Further environment variables of the agent's process.</summary>
        public readonly System.Collections.Generic.Dictionary<string, string> ExtraEnvironment = new System.Collections.Generic.Dictionary<string, string>();
        private readonly StringBuilder output = new StringBuilder();

        public AgentHost(int serverPort)
        {
            ServerPort = serverPort;
            Install = new Install(serverPort);
            Install.AddSetting("[DSSetting]\nHostGUID=" + HostID + "\nRemotePort=" + RemotePort + "\nAgentPort=" + AgentPort +
                "\nUIRemotePort=" + UIRemotePort + "\n[Deploy]\nDeployPort=" + DeployPort);
            Home = Path.Combine(Install.Dir, "home");
            Directory.CreateDirectory(Home);
        }

        public string ConfigFile(string name)
        {
            return Path.Combine(Install.Dir, ".config", name);
        }

        public string UserFile(string folder, string name)
        {
            return Path.Combine(Path.Combine(Path.Combine(Path.Combine(Home, "Lanmeno"), "DS"), folder), name);
        }

        /// <summary>Signs the user in on the server as DSUI does before it starts the agent.</summary>
        public void Login(string user)
        {
            CClientInfo ci = new CClientInfo("tester", "TESTHOST", "127.0.0.1", "00-11-22-33-44-55", HostID);
            int ret = ClientStub.UserLogin("127.0.0.1", ServerPort, WebPath, user, user + "pass", ci);
            if (ret != 1024)
                throw new Exception("login failed: " + ret);
        }

        /// <summary>DSAgent.exe "\x01&lt;MAGIC_CMD&gt;" args..., as DSUI's AgentBroker starts it.</summary>
        public void Start(params string[] args)
        {
            StartRaw("\x01" + Global.DSMagicCMD, args);
        }

        public void StartOnline(int uiMode)
        {
            Start("0", "" + uiMode, "127.0.0.1", "" + ServerPort, "tester");
        }

        public void StartRaw(string first, params string[] args)
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono");
            psi.Arguments = "\"" + Path.Combine(Install.Dir, "DSAgent.exe") + "\" \"" + first + "\"";
            foreach (string a in args)
                psi.Arguments += " \"" + a + "\"";
            psi.WorkingDirectory = Install.Dir;
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            psi.RedirectStandardInput = true;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["TMPDIR"] = Install.Tmp;
            psi.EnvironmentVariables["TEMP"] = Install.Tmp;
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = Home;
            foreach (var v in ExtraEnvironment)
                psi.EnvironmentVariables[v.Key] = v.Value;
            Agent = Process.Start(psi);
            Agent.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
            Agent.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
            Agent.BeginOutputReadLine();
            Agent.BeginErrorReadLine();
        }

        public string Output
        {
            get { lock (output) return output.ToString(); }
        }

        /// <summary>The exit code as the system reports it (its low 8 bits on Linux).</summary>
        public static int ExitStatus(int code)
        {
            return code & 0xFF;
        }

        public int WaitForExit(int ms)
        {
            if (!Agent.WaitForExit(ms))
                throw new TimeoutException("DSAgent still runs after " + ms + " ms:\n" + Output);
            return Agent.ExitCode;
        }

        /// <summary>The agent's remote service, as DSUI and the tools reach it (DSShared's DSAgentUtil).</summary>
        public DSAgentInterface Remote()
        {
            DSSettingCtrl ctrl = new DSSettingCtrl(Install.Dir);
            DSAgentUtil.createRemoteChannel(ctrl);
            return DSAgentUtil.getRemoteObj(ctrl);
        }

        /// <summary>Waits until the agent's remote service answers isAlive.</summary>
        public DSAgentInterface WaitForRemote(int ms)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (true)
            {
                if (Agent.HasExited)
                    throw new Exception("DSAgent ended (" + ExitStatus(Agent.ExitCode) + "):\n" + Output);
                try
                {
                    DSAgentInterface remote = Remote();
                    if (remote.isAlive())
                        return remote;
                }
                catch (Exception)
                {
                }
                if (sw.ElapsedMilliseconds > ms)
                    throw new TimeoutException("DSAgent's remote service does not answer:\n" + Output);
                Thread.Sleep(300);
            }
        }

        /// <summary>Runs a tool of the copy (DSAgentUtil.exe, DSDumpCmd.exe) in its folder, as the agent's user, with no input.</summary>
        public int RunTool(string program, out string stdout, params string[] args)
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono");
            psi.Arguments = "\"" + Path.Combine(Install.Dir, program) + "\"";
            foreach (string a in args)
                psi.Arguments += " \"" + a + "\"";
            psi.WorkingDirectory = Install.Dir;
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardInput = true;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["TMPDIR"] = Install.Tmp;
            psi.EnvironmentVariables["TEMP"] = Install.Tmp;
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = Home;
            using (Process p = Process.Start(psi))
            {
                p.StandardInput.Close();
                stdout = p.StandardOutput.ReadToEnd();
                if (!p.WaitForExit(60000))
                    throw new TimeoutException(program + " still runs:\n" + stdout);
                return p.ExitCode;
            }
        }

        /// <summary>
        /// Sends one command to DSCorExt through the agent's socket service, as a hooked process's
        /// DSCore does (CMD_DSCoreCommand 2000: UTF-16 text in an 8192-byte buffer); returns the answer.
        /// </summary>
        public string DSCoreCommand(string cmd, out int retCode)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", AgentPort))
            {
                BinaryReader reader = new BinaryReader(client.GetStream());
                BinaryWriter writer = new BinaryWriter(client.GetStream());
                writer.Write(2000);
                writer.Flush();
                if (reader.ReadInt32() != 0)
                    throw new Exception("the agent does not know command 2000");
                byte[] text = Encoding.Unicode.GetBytes(cmd);
                byte[] buff = new byte[8192];
                Array.Copy(text, buff, text.Length);
                writer.Write(text.Length);
                writer.Write(buff);
                writer.Flush();
                int len = reader.ReadInt32();
                byte[] answer = reader.ReadBytes(8192);
                retCode = reader.ReadInt32();
                return Encoding.Unicode.GetString(answer, 0, len);
            }
        }

        public static bool WaitUntil(Func<bool> condition, int ms)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.ElapsedMilliseconds > ms)
                    return false;
                Thread.Sleep(200);
            }
            return true;
        }

        public void Dispose()
        {
            try
            {
                // Stopped as DSUI stops it, so the agent's named objects go with it; killed if that fails.
                if (Agent != null && !Agent.HasExited)
                {
                    try
                    {
                        Remote().stopDSAgent();
                    }
                    catch (Exception)
                    {
                    }
                    Agent.WaitForExit(5000);
                }
                if (Agent != null && !Agent.HasExited)
                {
                    Agent.Kill();
                    Agent.WaitForExit(5000);
                }
            }
            catch (Exception)
            {
            }
            try
            {
                Directory.Delete(Install.Dir, true);
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>DSUI's remote side as the agent calls it (CysatoDSInterface): records the calls.</summary>
    public class RecordingUI : MarshalByRefObject, CysatoDSInterface, IDisposable
    {
        public readonly System.Collections.Generic.List<string> Calls = new System.Collections.Generic.List<string>();
        private TcpChannel channel;

        /// <summary>Serves this object at tcp://localhost:port/CysatoDSInterface (the agent's UIRemotePort, session 0).</summary>
        public RecordingUI(int port)
        {
            BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
            provider.TypeFilterLevel = TypeFilterLevel.Full;
            Hashtable props = new Hashtable();
            props["name"] = "RecordingUI_" + port;
            props["port"] = port;
            channel = new TcpChannel(props, null, provider);
            ChannelServices.RegisterChannel(channel, false);
            RemotingServices.Marshal(this, "CysatoDSInterface");
        }

        public void Dispose()
        {
            RemotingServices.Disconnect(this);
            ChannelServices.UnregisterChannel(channel);
        }

        public bool Has(string prefix)
        {
            lock (Calls)
                return Calls.Exists(c => c.StartsWith(prefix));
        }

        private void record(string call)
        {
            lock (Calls)
                Calls.Add(call);
        }

        public override object InitializeLifetimeService() { return null; }
        public int addEncryptFiles(string[] path) { return -1; }
        public int addDecryptFiles(string[] path) { return -1; }
        public bool isBelroVioLogin() { return true; }
        public int launchURL(string url) { return -1; }
        public string getUserTokenName(int token) { return null; }
        public string getRoleTokenName(int role) { return null; }
        public string getSecureLevelName(int secureLevel) { return null; }
        public int addAuthorizeFiles(string[] path) { return -1; }
        public void trigger_online_disconnect(long disconnecDuration) { record("disconnect " + disconnecDuration); }
        public void trigger_online_reconnect_success(string ip, int port, bool isSlave) { record("reconnect " + ip + ":" + port + " " + isSlave); }
        public bool isPolicyProcess(string processName) { return false; }
        public bool isFreeViewerProcess(string processName) { return false; }
        public bool canDecryptFile() { return false; }
        public bool canRequestDecryptFile() { return false; }
        public int addRequestDecryptFile(string[] path) { return -1; }
        public string[] listEncryptExt() { return null; }
        public bool canAuthorizeFile() { return false; }
        public bool isExpireArchiveID(string archiveID) { return false; }
        public void trigger_offline_license_update() { record("offline_license_update"); }
        public void trigger_online_setting_change() { record("setting_change"); }
        public void trigger_online_fire_dsevent(CysatoDSEvent[] events)
        {
            foreach (CysatoDSEvent e in events)
                record("dsevent " + e.Type + ";" + e.Message);
        }
        public string trigger_DSUI_command(string cmd, params string[] args) { record("command " + cmd + " " + string.Join(" ", args)); return null; }
        public void fireCustomizeLog(int category, int type, string filename, string description) { }
        public void trigger_do_logout(int type) { record("logout " + type); }
        public int getUIMode() { return 0; }
        public bool canDoCopy() { return false; }
        public bool canDoDelete() { return false; }
        public bool canDoCopy(ref string jsonStr) { return false; }
        public bool canDoDelete(ref string jsonStr) { return false; }
        public bool canChangeKey() { return false; }
        public int addOutofVault(string[] path, int action) { return -1; }
        public bool canOutofVault(string path, int action) { return false; }
        public string[] queryVaultList() { return null; }
        public void sendTaskbarMsg(string msg) { }
        public void triggerSyncLog() { }
    }
}

namespace DSAgent.Tests
{
    /// <summary>
    /// The management-server stand-in on a given port and state folder, so a test can stop it and
    /// start it again where the agent knows it.
    /// </summary>
    public class ServerProcess
    {
        private readonly Process server;

        public ServerProcess(int port, string dataDir, string tempDir)
        {
            server = DLPServerFixture.StartServer(port, dataDir, tempDir, new System.Collections.Generic.List<string>());
        }

        /// <summary>A copy of the stand-in's data folder (out/DLPServerData) to change.</summary>
        public static string CopyData()
        {
            string to = Path.Combine(Path.GetTempPath(), "dlpserver-data-" + Path.GetRandomFileName());
            Install.Copy(Path.Combine(ProgramRunner.OutDir, "DLPServerData"), to);
            return to;
        }

        public void Stop()
        {
            if (!server.HasExited)
            {
                server.Kill();
                server.WaitForExit();
            }
        }
    }
}
