using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using ClientStub_CSharp;
using ClientStub_CSharp.com.lanmeno.clientstub;
using ClientStub_CSharp.com.lanmeno.clientstub.client;
using ClientStub_CSharp.com.lanmeno.clientstub.offline;
using DSClient.Tests;
using Xunit;
using CS = ClientStub_CSharp.ClientStub;

namespace ClientStub.Tests
{
    /// <summary>The shared management-server fixture, with the client's view of it.</summary>
    public class DLPServerFixture : DSClient.Tests.DLPServerFixture
    {
        public readonly string Ip = "127.0.0.1";
        public readonly string WebPath = "/DLP/servlet/SecurityFSSafeServlet";
        public readonly string UploadPath = "/DLP/servlet/UploadFileServlet";

        public DLPServerFixture()
        {
            CS.HttpProtocolStr = "http";
        }

        public CClientInfo ClientInfo(string hostID)
        {
            return new CClientInfo("tester", "TESTHOST", "127.0.0.1", "00-11-22-33-44-55", hostID);
        }
    }

    public class ClientStubTests : IClassFixture<DLPServerFixture>
    {
        private readonly DLPServerFixture s;

        public ClientStubTests(DLPServerFixture fixture)
        {
            s = fixture;
        }

        [Fact]
        public void LoginOpensASessionAndAWrongPasswordIsRefused()
        {
            CClientInfo ci = s.ClientInfo("HOST-LOGIN");
            Assert.Equal(CS.LOGIN_AUTHENTICATION_FAIL, CS.UserLogin(s.Ip, s.Port, s.WebPath, "user1", "wrong", ci));
            Assert.Equal(CS.LOGIN_OK, CS.UserLogin(s.Ip, s.Port, s.WebPath, "user1", "user1pass", ci));

            CS.KeepAlive(s.Ip, s.Port, s.WebPath, ci);
            UserSetting setting = CS.GetUserSetting(s.Ip, s.Port, s.WebPath, ci);
            Assert.True(setting.CanLogout);
            Assert.False(setting.LogoutProtection);
            Assert.Equal("Arial", setting.WMInfo.FontName);
            Assert.Equal("user1", setting.WMInfo.Text);
            UserTokens tokens = CS.GetUserTokens(s.Ip, s.Port, s.WebPath, ci);
            Assert.Equal(1, tokens.WriteToken);
            Assert.Equal(new[] { 1, 2 }, tokens.ReadTokens);
            SecurityPolicys policys = CS.ListPolicys(s.Ip, s.Port, s.WebPath, ci);
            Assert.Equal(CS.GetPolicyCount(s.Ip, s.Port, s.WebPath, ci), policys.Policys.Length);
            Assert.Equal("*\\notepad.exe", policys.Policys[0].ApplicationName);

            CS.Logout(s.Ip, s.Port, s.WebPath, ci);
            Exception ex = Assert.Throws<Exception>(() => CS.KeepAlive(s.Ip, s.Port, s.WebPath, ci));
            Assert.Equal("Server no response!", ex.Message);
        }

        [Fact]
        public void ProtocolVersionAndEnvironment()
        {
            Assert.Equal(CS.ClientStubProtocolVersion,
                CS.GetClientStubProtocolVersion(s.Ip, s.Port, s.WebPath));
            GetClientStubProtocolVersionAPI v = new GetClientStubProtocolVersionAPI(s.Ip, s.Port, s.WebPath, "1001");
            v.doPost();
            Assert.Equal(CS.ComponentProtocolVersion, v.componentProtocolVersion);

            GetBelroVioEnvAPI env = new GetBelroVioEnvAPI(s.Ip, s.Port, s.WebPath);
            env.doPost();
            Assert.Equal(CS.ClientStubProtocolVersion, env.protocolVersion);
            Assert.True(Math.Abs((env.serverTime - DateTime.Now).TotalMinutes) < 1);
            Assert.NotEqual("", env.dbSchemaVersion);
        }

        [Fact]
        public void ConfigFileSignatureMatchesTheDownloadedFile()
        {
            string dir = Path.Combine(s.TempDir, "config");
            Directory.CreateDirectory(dir);
            string sig = CS.GetClientConfig5FileSignature(s.Ip, s.Port, s.WebPath, "ConfigList.ini");
            CS.DownloadDSConfig5File(s.Ip, s.Port, s.WebPath, dir, "ConfigList.ini");

            byte[] local = File.ReadAllBytes(Path.Combine(dir, "ConfigList.ini"));
            Assert.Equal(File.ReadAllBytes(Path.Combine(ProgramRunner.OutDir, "DLPServerData", "config5", "ConfigList.ini")), local);
            Assert.Equal(BitConverter.ToString(MD5.Create().ComputeHash(local)).Replace("-", "").ToLower(), sig);
            Assert.Equal("", CS.GetClientConfig5FileSignature(s.Ip, s.Port, s.WebPath, "NoSuch.ini"));
        }

        [Fact]
        public void UploadByUploadIdKeepsTheFilesUnderThatId()
        {
            string a = Path.Combine(s.TempDir, "a.bin");
            string b = Path.Combine(s.TempDir, "b.txt");
            File.WriteAllBytes(a, new byte[] { 0, 1, 2, 13, 10, 255 });
            File.WriteAllText(b, "second file\n");

            string id = CS.UploadFilesByUploadID(s.Ip, s.Port, s.UploadPath, new[] { a, b }, "UP-1");
            Assert.Equal("UP-1", id);
            string kept = Path.Combine(s.TempDir, "DLPServer-" + s.Port, "uploads", "UP-1");
            Assert.Equal(File.ReadAllBytes(a), File.ReadAllBytes(Path.Combine(kept, "a.bin")));
            Assert.Equal("second file\n", File.ReadAllText(Path.Combine(kept, "b.txt")));

            // Without an id the server gives one; the uploads leave the connections free for later calls.
            Assert.False(string.IsNullOrEmpty(CS.UploadFiles(s.Ip, s.Port, s.UploadPath, new[] { b })));
            CS.IsAlive(s.Ip, s.Port, s.WebPath);
        }

        [Fact]
        public void UploadWithTheDialogToAPathTheServerRefusesReturnsMinusOne()
        {
            string a = Path.Combine(s.TempDir, "refused.txt");
            File.WriteAllText(a, "refused\n");

            // The server answers 404 for this path; the dialog closes after the failure.
            int ret = 0;
            System.Threading.Thread t = new System.Threading.Thread(() => ret = ClientStub_CSharp.com.lanmeno.clientstub.server.FSUploadFileAPI.UploadFilesToDirWithUI(
                s.Ip, s.Port, s.WebPath, "/DLP/servlet/NoSuchUpload", new[] { a }, "/dir", null)) { IsBackground = true };
            t.Start();
            Assert.True(t.Join(TimeSpan.FromSeconds(60)), "the upload dialog did not close");
            Assert.Equal(-1, ret);
        }

        [Fact]
        public void ErrorRepliesBecomeTheExceptionsTheCodeThrows()
        {
            // A handler that fails on the server: its message comes back as ServerSiteException.
            ServerSiteException sse = Assert.Throws<ServerSiteException>(
                () => CS.GetUserSetting(s.Ip, s.Port, s.WebPath, s.ClientInfo("HOST-NOSESSION")));
            Assert.Equal("No login session for host HOST-NOSESSION", sse.Message);

            // A method the server refuses: a non-zero status code.
            Exception ex = Assert.Throws<Exception>(() => CS.GetAppCount(s.Ip, s.Port, s.WebPath));
            Assert.Equal("Parse DS protocol error!", ex.Message);
        }

        [Fact]
        public void OfflineAgentLicencesAreRefused()
        {
            CClientInfo ci = s.ClientInfo("HOST-OFFLINE");
            RequestOfflineAgentAPI req = new RequestOfflineAgentAPI(s.Ip, s.Port, s.WebPath, ci, "g;G", "0;0;@NULL@");
            req.doPost();
            Assert.Equal(CS.REQUESTFORM_SEND_FAIL, req.retCode);

            DownloadOfflineAgentLicFileAPI dl = new DownloadOfflineAgentLicFileAPI(s.Ip, s.Port, s.WebPath, ci, ci.HostID, s.TempDir, "offline.lic");
            Assert.Throws<Exception>(() => dl.doPost());
            Assert.Equal(DownloadOfflineAgentLicFileAPI.ErrorCode_LicenseCountOver, dl.downloadStateCode);
            Assert.False(File.Exists(Path.Combine(s.TempDir, "offline.lic")));
        }
    }
}
