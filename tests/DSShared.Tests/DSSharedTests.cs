using System;
using System.Globalization;
using System.IO;
using System.Threading;
using ClientStub_CSharp;
using DSShared.com.lanmeno.dsclient.policy;
using DSShared.com.lanmeno.dsclient.property;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.property.ini;
using DSShared.com.lanmeno.dsclient.util;
using Xunit;

namespace DSShared.Tests
{
    public class DSSharedTests
    {
        private static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dsshared-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void SettingsComeFromDSSettingIniOrTheirDefaults()
        {
            string dir = NewDir();
            File.WriteAllText(Path.Combine(dir, "DSSetting.ini"),
                "[PolicyServer]\nIP0=10.0.0.1\nPORT0=8443\nIP1=10.0.0.2\nIP3=10.0.0.4\n" +
                "[DSSetting]\nDebug=1\nRemotePort=ipc_port\n[UISetting]\nDefaultLanguage=ja-JP\n");

            DSSettingCtrl s = new DSSettingCtrl(dir);

            // the list ends at the first missing IPn; a missing PORTn is 80
            Assert.Equal(2, s.servers.Count);
            Assert.True(s.isMasterDLPServer("10.0.0.1", 8443));
            Assert.Equal(80, ((ServerIP)s.servers[1]).port);
            Assert.Equal(16480, s.init_DeployPort);
            Assert.Equal(8345, s.init_AgentPort);
            Assert.Equal("ipc_port", s.init_RemotePortStr);
            Assert.Equal("/DLP/servlet/SecurityFSSafeServlet", s.getWebPath());
            Assert.False(s.isDebug()); // only Debug=1024 turns it on
            Assert.Equal("ja-JP", s.init_DefaultLanguage);

            File.WriteAllText(Path.Combine(dir, "DSSetting.ini"), "[DSSetting]\nBatchTestMode=1\n");
            Assert.Throws<FormatException>(() => new DSSettingCtrl(dir));
        }

        [Fact]
        public void WithoutALanguageTheCultureIsKeptOnlyIfTheClientHasIt()
        {
            CultureInfo before = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("zh-CN");
                Assert.Equal("zh-CN", new DSSettingCtrl(NewDir()).init_DefaultLanguage);
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal("en-US", new DSSettingCtrl(NewDir()).init_DefaultLanguage);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = before;
            }
        }

        [Fact]
        public void ProfileWritesAreReadBackAndNullsDelete()
        {
            string dir = NewDir();
            string ini = Path.Combine(dir, "DSSetting.ini");
            DSSettingCtrl s = new DSSettingCtrl(dir);
            s.servers.Add(new ServerIP { name = "ServerIP0", ip = "127.0.0.1", port = 8080 });
            s.init_AgentPort = 9000;
            s.writeIni();
            s.write_DSLoaderDebug(true);

            DSSettingCtrl r = new DSSettingCtrl(dir);
            Assert.Single(r.servers);
            Assert.Equal(9000, r.init_AgentPort);
            Assert.Equal(1, r.init_DSLoader_Debug);

            // a null value deletes the key
            s.write_DSLoaderDebug(false);
            Assert.DoesNotContain("DSLoaderDebug", File.ReadAllText(ini));

            // the [Disks] section through the callers of getPrivateProfileSection
            NativeIniCtrl iniCtrl = NativeIniCtrl.getInstance();
            iniCtrl.writePrivateProfileString("Disks", "R", "/vaults/r.dsv", ini);
            iniCtrl.writePrivateProfileString("Disks", "S", "/vaults/s.dsv", ini);
            Assert.Equal(new[] { "R=/vaults/r.dsv", "S=/vaults/s.dsv" }, iniCtrl.getPrivateProfileSection("Disks", ini));
            Assert.Contains("Disks", iniCtrl.getPrivateProfileSectionNames(ini));
            VDiskCtrl vdisk = new VDiskCtrl(dir);
            Assert.Equal(2, vdisk.vdiskList.Count);
            Assert.Equal("/vaults/s.dsv", vdisk.vdiskList[1].vhdFile);

            // names whose bytes fill whole words, as DSBatchTool reads them
            File.AppendAllText(ini, "[DSBatchTool]\nScanWithCUPIdle_Interval=77\n");
            Assert.Equal("77", NativeIniCtrl.getInstance("utf-8").getPrivateProfileString("DSBatchTool", "ScanWithCUPIdle_Interval", "0", ini));

            // a null key deletes the section
            iniCtrl.writePrivateProfileString("Disks", null, null, ini);
            Assert.Null(iniCtrl.getPrivateProfileSection("Disks", ini));
            Assert.DoesNotContain("Disks", iniCtrl.getPrivateProfileSectionNames(ini));
            Assert.Equal(9000, new DSSettingCtrl(dir).init_AgentPort);
        }

        [Fact]
        public void TextAndEncodeConfigListsAreReadBack()
        {
            string dir = NewDir();
            string text = Path.Combine(dir, "Text.ini");
            File.WriteAllText(text, "(Text)\r\nLanmeno_ConfigList_1.0\r\n// comment\r\nDSUILauncherTimeout=1234\r\n");
            ConfigListCtrl t = ConfigListCtrl.createInstance(text);
            Assert.Equal(ConfigCtrl.Text_Data, t.fileType);
            Assert.Equal(1234, t.DSUILauncherTimeout);

            ConfigListCtrl w = new ConfigListCtrl();
            w.iniFileName = Path.Combine(dir, "Encode.ini");
            w.setConfigValue("DSUILauncherTimeout", "4321");
            w.setConfigValue("Note", "中文");
            w.writeIni(new DESFileCtrl());
            Assert.StartsWith("(Encode)", File.ReadAllText(w.iniFileName));
            Assert.DoesNotContain("4321", File.ReadAllText(w.iniFileName));

            ConfigListCtrl e = ConfigListCtrl.createInstance(w.iniFileName);
            Assert.Equal(ConfigCtrl.Encode_Data, e.fileType);
            Assert.Equal(4321, e.DSUILauncherTimeout);
            Assert.Equal("中文", e.getConfigValue_String("Note", null));

            // another version line: nothing is read
            File.WriteAllText(text, "(Text)\r\nLanmeno_AppConfig_1.0\r\nDSUILauncherTimeout=1234\r\n");
            Assert.Equal(60000, ConfigListCtrl.createInstance(text).DSUILauncherTimeout);
        }

        // a stored value cut short or damaged: its last block fails and Decrypt answers null
        [Fact]
        public void StoredValuesDecryptAndADamagedOneAnswersNull()
        {
            string stored = DESCrypt.Encrypt("ftp-password");
            Assert.Equal("ftp-password", DESCrypt.Decrypt(stored));
            Assert.Null(DESCrypt.Decrypt(stored.Substring(0, 8)));
            Assert.Null(DESCrypt.Decrypt(Convert.ToBase64String(new byte[16])));
        }

        [Fact]
        public void AVariableThatHoldsItsOwnNameIsExpandedOnce()
        {
            // a user variable that extends itself, as PATH-like variables do
            Environment.SetEnvironmentVariable("DSTEST_TOOLS", "/opt/tools;%DSTEST_TOOLS%");
            AppConfigCtrl c = new AppConfigCtrl();
            c.iniFileName = Path.Combine(NewDir(), "AppConfig.ini");
            File.WriteAllText(c.iniFileName, "(Text)\r\nLanmeno_AppConfig_1.0\r\n*\\notepad.exe\r\n+Config=%DSTEST_TOOLS%\\*.cfg\r\n");

            Thread read = new Thread(() => c.readIni(new FileCtrl())) { IsBackground = true };
            read.Start();
            Assert.True(read.Join(30000), "reading AppConfig.ini never ended");
            PathTable config = (PathTable)c.pathTable[AppConfigCtrl.PathType_Config];
            PathRow row = (PathRow)((System.Collections.ArrayList)config.hashTable["*\\NOTEPAD.EXE"])[0];
            Assert.Equal("/opt/tools;%DSTEST_TOOLS%\\*.cfg", row.longPath);
        }

        [Fact]
        public void OfflineLicenceFileIsReadBackOnlyForItsHost()
        {
            string file = Path.Combine(NewDir(), "PolicyLicenseFile.plf");
            PolicyLicenseFile p = new PolicyLicenseFile(file);
            p.hostID = "HOST-1";
            p.privateKey = "PK-1";
            p.startTime = 1000;
            p.endTime = 2000;
            p.licenseID = "LIC-1";
            p.clientInfo = new CClientInfo("alice", "pc-1", "10.0.0.5", "0A0B0C0D0E0F", "HOST-1");
            p.userSetting.WMInfo = new WatermarkInfo("Arial", 24, 1, 2, 3, 1, 1, 45, 128, "wm");
            p.userTokens.WriteToken = 0x05123456;
            p.policys.Add(new SecurityPolicy { ApplicationName = "*\\notepad.exe", ExtensionName = "*.txt", AccessFlags = 771 });
            Assert.Equal(0, p.writeToFile());
            Assert.DoesNotContain("notepad", File.ReadAllText(file));

            PolicyLicenseFile r = new PolicyLicenseFile(file);
            Assert.Equal(0, r.readFromFile("HOST-1", "pc-1"));
            Assert.Equal("PK-1", r.privateKey);
            Assert.Equal(2000, r.endTime);
            Assert.Equal("LIC-1", r.licenseID);
            Assert.Equal(771, r.policys[0].AccessFlags);
            Assert.Equal(0x123456, r.getWriteToken());
            Assert.Equal(5, r.getSecurityLevel());

            // another host ID, and this machine lacks the licence's network card
            Assert.Equal(-1, new PolicyLicenseFile(file).readFromFile("HOST-2", "pc-1"));
        }
    }
}
