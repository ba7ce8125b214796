using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using D_Interface;
using Xunit;

namespace DInterface.Tests
{
    /// <summary>The DSUI side of the contract, as far as these tests call it: records what reaches it.</summary>
    public class RecordingDSInterface : MarshalByRefObject, CysatoDSInterface
    {
        public string[] EncryptFiles;
        public CysatoDSEvent[] Events;
        public override object InitializeLifetimeService() { return null; }
        public int addEncryptFiles(string[] path) { EncryptFiles = path; return path.Length; }
        public int addDecryptFiles(string[] path) { return -1; }
        public bool isBelroVioLogin() { return true; }
        public int launchURL(string url) { return -1; }
        public string getUserTokenName(int token) { return null; }
        public string getRoleTokenName(int role) { return null; }
        public string getSecureLevelName(int secureLevel) { return null; }
        public int addAuthorizeFiles(string[] path) { return -1; }
        public void trigger_online_disconnect(long disconnecDuration) { }
        public void trigger_online_reconnect_success(string ip, int port, bool isSlave) { }
        public bool isPolicyProcess(string processName) { return false; }
        public bool isFreeViewerProcess(string processName) { return false; }
        public bool canDecryptFile() { return false; }
        public bool canRequestDecryptFile() { return false; }
        public int addRequestDecryptFile(string[] path) { return -1; }
        public string[] listEncryptExt() { return null; }
        public bool canAuthorizeFile() { return false; }
        public bool isExpireArchiveID(string archiveID) { return false; }
        public void trigger_offline_license_update() { }
        public void trigger_online_setting_change() { }
        public void trigger_online_fire_dsevent(CysatoDSEvent[] events) { Events = events; }
        public string trigger_DSUI_command(string cmd, params string[] args) { return cmd + ":" + string.Join(",", args); }
        public void fireCustomizeLog(int category, int type, string filename, string description) { }
        public void trigger_do_logout(int type) { }
        public int getUIMode() { return 0; }
        public bool canDoCopy() { return false; }
        public bool canDoDelete() { return false; }
        public bool canDoCopy(ref string jsonStr) { jsonStr = "{\"checked\":" + jsonStr + "}"; return true; }
        public bool canDoDelete(ref string jsonStr) { return false; }
        public bool canChangeKey() { return false; }
        public int addOutofVault(string[] path, int action) { return -1; }
        public bool canOutofVault(string path, int action) { return false; }
        public string[] queryVaultList() { return null; }
        public void sendTaskbarMsg(string msg) { }
        public void triggerSyncLog() { }
    }

    public class DInterfaceTests
    {
        static readonly int SessionId = Process.GetCurrentProcess().SessionId;

        static BinaryServerFormatterSinkProvider ServerProvider()
        {
            BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
            provider.TypeFilterLevel = TypeFilterLevel.Full;
            return provider;
        }

        static RecordingDSInterface Publish(IChannel channel)
        {
            ChannelServices.RegisterChannel(channel, false);
            RecordingDSInterface server = new RecordingDSInterface();
            RemotingServices.Marshal(server, "CysatoDSInterface");
            return server;
        }

        static void CallAndCheck(CysatoDSClient client, RecordingDSInterface server)
        {
            Assert.Equal(2, client.addEncryptFiles(new[] { "/data/a.docx", "/data/b.xlsx" }));
            Assert.Equal(new[] { "/data/a.docx", "/data/b.xlsx" }, server.EncryptFiles);
            Assert.Equal("show:x,y", client.trigger_DSUI_command("show", "x", "y"));
            client.trigger_online_fire_dsevent(new[] { new CysatoDSEvent { Type = 7, Message = "policy" } });
            Assert.Equal("policy", server.Events[0].Message);
            string json = "1";
            Assert.True(client.remoteObject.canDoCopy(ref json));
            Assert.Equal("{\"checked\":1}", json);
        }

        [Fact]
        public void ClientAndServerAnswerOverTcpAndIpc()
        {
            // TCP: the client connects to localhost:<port + session id>, the server listens on 127.0.0.1.
            int basePort = 29527;
            Hashtable tcp = new Hashtable();
            tcp["name"] = "TestServer_Tcp";
            tcp["port"] = basePort + SessionId;
            tcp["bindTo"] = "127.0.0.1";
            RecordingDSInterface tcpServer = Publish(new TcpChannel(tcp, null, ServerProvider()));
            CallAndCheck(new CysatoDSClient(basePort.ToString()), tcpServer);

            // IPC: a port name that is not a number selects ipc://<name>_<session id>.
            RemotingServices.Disconnect(tcpServer);
            Hashtable ipc = new Hashtable();
            ipc["name"] = "TestServer_Ipc";
            ipc["portName"] = "DInterfaceTest_" + SessionId;
            RecordingDSInterface ipcServer = Publish(new IpcChannel(ipc, null, ServerProvider()));
            CallAndCheck(CysatoDSClient.getInstance("DInterfaceTest"), ipcServer);
        }
    }
}
