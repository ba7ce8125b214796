using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using DSClient.Tests;
using Xunit;

namespace DSUI.Tests
{
    /// <summary>
    /// A DSUI of its own (DSUIFixture), logged in by host ID once and kept logged in for the
    /// work-job tests, whose jobs don't disturb each other.
    /// </summary>
    public class WorkFixture : DSUIFixture
    {
        /// <summary>
        /// The logged-in DSUI: logged in again when a new one had to be started or a test left it
        /// logged out (the dialogs left open closed first).
        /// </summary>
        public DSUIHost LoggedIn()
        {
            DSUIHost host = Host;
            if (host.LoggedIn() == null)
            {
                host.CloseDialogs();
                Server.SetLoginMethod(2);
                host.Click("loginMI");
                DSUILoginTests.waitFor(() => host.LoggedIn() != null, 120000, "host login; dialogs: " + string.Join("; ", host.Dialogs()));
            }
            return host;
        }

        /// <summary>A folder of its own under the install for a test's files.</summary>
        public string Folder(string name)
        {
            string dir = Path.Combine(Install.Dir, "work", name);
            Directory.CreateDirectory(dir);
            return dir;
        }
    }

    [CollectionDefinition("DSUI work jobs")]
    public class WorkCollection : ICollectionFixture<WorkFixture> { }

    /// <summary>
    /// The work jobs (encrypt, decrypt, decryption request, authorize, free-view copy), each from
    /// its item of DSUI's tray menu once logged in.
    /// </summary>
    [Collection("DSUI work jobs")]
    public class DSUIWorkTests
    {
        private readonly WorkFixture dsui;
        private readonly DSUIHost host;
        private readonly LoginServer server;

        public DSUIWorkTests(WorkFixture dsui)
        {
            this.dsui = dsui;
            host = dsui.LoggedIn();
            server = dsui.Server;
        }

        /// <summary>Waits for the condition; when it doesn't come, DSUI's thread stacks go to dsui-host.log.</summary>
        private void waitFor(Func<bool> condition, int ms, string what)
        {
            try
            {
                DSUILoginTests.waitFor(condition, ms, what);
            }
            catch (TimeoutException)
            {
                host.Dump();
                throw new TimeoutException(what + "; dialogs: " + string.Join("; ", host.Dialogs()) + " (thread stacks in " + dsui.Install.Dir + "/dsui-host.log)");
            }
        }

        private string res(string key, params object[] args)
        {
            return string.Format(host.Res(key), args);
        }

        private bool secu(string file)
        {
            return host.Static("MINOZA.FileFormat, MINOZA", "IsSecuFileEx", file) == "True";
        }

        /// <summary>The hint a decryption with a success ends with (OK, without "don't show again").</summary>
        private void afterDecryptHint()
        {
            string product = host.Call("GUICtrl", "getProductName");
            Assert.Contains(res("InfoMsg_DecryptCtrl_Msg20", product, product), host.Answer("InfoMsgForm2", null, true));
        }

        /// <summary>Plain files of the given texts in a folder of the test's own.</summary>
        private string[] files(string folder, params string[] texts)
        {
            string dir = dsui.Folder(folder);
            return texts.Select((t, i) => { string f = Path.Combine(dir, "f" + i + ".txt"); File.WriteAllText(f, t); return f; }).ToArray();
        }

        /// <summary>Files encrypted through DSUI's own MINOZA interface, as the encrypt job makes them.</summary>
        private string[] encrypted(string folder, params string[] texts)
        {
            string[] f = files(folder, texts);
            foreach (string file in f)
                Assert.Equal("True", host.Call("GUICtrl", "minozaInterface.encryptFileEx", host.Get("GUICtrl", "netCtrl.sessionData.privateKey"), file, file, null));
            return f;
        }

        // Two files chosen in the encrypt window become MINOZA files in place; the log of
        // the action reaches the server.
        [Fact]
        public void EncryptMakesMinozaFilesAndLogsThem()
        {
            string[] f = files("encrypt", "plain a", "plain b");
            host.Click("encryptDoMI");
            Assert.True(host.WaitFor("EncryptForm", 30000));
            host.Do("EncryptForm", "fileSelectPanel1.addSelectFile", (object)f);
            waitFor(() => host.Get("EncryptForm", "encryptCtrl.encryptList.Count") == "2", 30000, "files listed");
            host.Set("EncryptForm", "dstPathPanel1.sourceJC.Checked", "True");
            host.Do("EncryptForm", "decryptJB.PerformClick");
            Assert.Contains(host.Res("InfoMsg_EncryptForm_Msg8"), host.Answer("ConformMsgForm", null, true));
            Assert.Contains(res("InfoMsg_EncryptCtrl_Msg7", 2, 0), host.Answer("InfoMsgForm", null, true));
            Assert.True(secu(f[0]) && secu(f[1]));
            waitFor(() => f.All(x => server.State("logs/encryptfiles.txt").Contains("|1|" + x + "|")), 30000, "LogEncryptFiles");
            host.Do("EncryptForm", "closeJB.PerformClick");
        }

        // An encrypted file of the user's write token is decrypted to a folder, identical
        // to its plain text; one of another write token (another user's) is refused with the
        // filter's message and stays encrypted.
        [Fact]
        public void DecryptRestoresTheUsersFileAndRefusesAnotherTokensFile()
        {
            string[] mine = encrypted("decrypt", "the user's text");
            string other = Path.Combine(dsui.Folder("decrypt"), "other.txt");
            File.WriteAllText(other, "another user's text");
            int token = int.Parse(host.Call("GUICtrl", "minozaInterface.getUserWriteToken"));
            Assert.Equal("True", host.Static("MINOZA.FileFormat, MINOZA", "EncryptFileEx", host.Get("GUICtrl", "netCtrl.sessionData.privateKey"), other, other, token + 1));
            string dst = dsui.Folder("decrypt-out");

            host.Click("decryptDoMI");
            Assert.True(host.WaitFor("DecryptForm", 30000));
            host.Do("DecryptForm", "fileSelectPanel1.addSelectFile", (object)new[] { mine[0], other });
            waitFor(() => host.Get("DecryptForm", "decryptCtrl.decryptList.Count") == "2", 30000, "files listed");
            string[] rows = host.Items("DecryptForm", "decryptCtrl.decryptList", "fileInfo.Name", "state", "getState()", "tooltip");
            // The filter's state text and its tooltip naming the file's token and the user's.
            Assert.Contains(rows, r => r.StartsWith("other.txt|-1|" + host.Res("Filter_Msg3") + "|" + res("FilterCtrl_Msg1", "", token + 1 - 1024)));
            host.Set("DecryptForm", "dstPathPanel1.isSelectDstJC.Checked", "True");
            host.Set("DecryptForm", "dstPathPanel1.dstPathTA.Text", dst);
            host.Do("DecryptForm", "decryptJB.PerformClick");
            host.Answer("ConformMsgForm", null, true);
            Assert.Contains(res("InfoMsg_DecryptCtrl_Msg7", 1, 1), host.Answer("InfoMsgForm", null, true));
            afterDecryptHint();
            Assert.Equal("the user's text", File.ReadAllText(Path.Combine(dst, "f0.txt")));
            Assert.False(File.Exists(Path.Combine(dst, "other.txt")));
            Assert.True(secu(other));
            host.Do("DecryptForm", "closeJB.PerformClick");
        }

        // A decryption request uploads the file and is listed by the query window; once the
        // administrator approves it, the query shows it approved and decrypts it.
        [Fact]
        public void RequestDecryptIsListedApprovedAndDecrypted()
        {
            string[] f = encrypted("request-decrypt", "asked for");
            host.Click("decryptRequestMI");
            Assert.True(host.WaitFor("RequestDecryptForm", 30000));
            waitFor(() => host.Get("RequestDecryptForm", "groupCB.DataSource") != null, 30000, "the groups");
            host.Do("RequestDecryptForm", "fileSelectPanel1.addSelectFile", (object)f);
            waitFor(() => host.Get("RequestDecryptForm", "decryptCtrl.requestList.Count") == "1", 30000, "file listed");
            host.Set("RequestDecryptForm", "becauseTA.Text", "to send it out");
            int uploads = server.Count("UploadFiles");
            host.Do("RequestDecryptForm", "button1.PerformClick");
            host.Answer("ConformMsgForm", null, true);
            waitFor(() => !host.IsOpen("RequestDecryptForm"), 60000, "request sent");
            string request = server.State("requests.txt").Split('\n').Single(l => l.Contains("|decrypt|user1|G1|"));
            string task = request.Split('|')[0];

            host.Click("decryptQueryMI");
            Assert.True(host.WaitFor("QueryDecryptForm", 30000));
            host.Do("QueryDecryptForm", "reloadJB.PerformClick");
            waitFor(() => host.Items("QueryDecryptForm", "decryptCtrl.queryList", "taskID").Contains(task), 30000, "the request listed");
            Assert.Equal("0\n1", server.Post("AdminReview", "task_id", task, "action", "approve"));
            host.Do("QueryDecryptForm", "reloadJB.PerformClick");
            waitFor(() => host.Items("QueryDecryptForm", "decryptCtrl.queryList", "taskID", "state").Contains(task + "|2"), 30000, "approved");
            host.Do("QueryDecryptForm", "fileListView.SelectAll");
            host.Do("QueryDecryptForm", "decryptJB.PerformClick");
            Assert.Contains(host.Res("InfoMsg_QueryDecryptForm_Msg4"), host.Answer("ConformMsgForm", null, true));
            Assert.Contains(res("InfoMsg_DecryptCtrl_Msg16", 1, 0), host.Answer("InfoMsgForm", null, true));
            afterDecryptHint();
            Assert.Equal("asked for", File.ReadAllText(f[0]));
            // closed without its question, as the form's own Close() does (Do by name may pick Form.Close)
            host.Set("QueryDecryptForm", "isConfirmClose", "False");
            host.Do("QueryDecryptForm", "Close");
        }

        // EveryOne (the organisation tree's own node) chosen in the authorize window with
        // its print box ticked: the file's header then holds the user's first role and EveryOne
        // with that right, read back through MINOZA.
        [Fact]
        public void AuthorizeWritesTheChosenRolesAndRightsIntoTheHeader()
        {
            string[] f = encrypted("authorize", "to share");
            const string panel = "authorizeAdvanceInfoPanel1.";
            host.Click("authroizeDoMI");
            Assert.True(host.WaitFor("AuthorizeAdvanceForm", 30000));
            host.Do("AuthorizeAdvanceForm", "addSelectFile", (object)f);
            waitFor(() => host.Get("AuthorizeAdvanceForm", "authorizeCtrl.authorizeList.Count") == "1", 30000, "file listed");
            // The tree's roots: Groups and UserList of the server's orgtree.json, then EveryOne (loadSpeicalNode adds it last).
            host.Do("AuthorizeAdvanceForm", panel + "OnOrgTreeViewDoubleClick", new DSUIHost.At(panel + "rolePanel1.orgTreeView.Nodes.2"));
            host.Do("AuthorizeAdvanceForm", panel + "acl_p_Col.AspectPutter.Invoke", new DSUIHost.At(panel + "authorizeDM.authorizeList.0"), true);
            Assert.Equal(new[] { "EveryOne|1|512" }, host.Items("AuthorizeAdvanceForm", panel + "authorizeDM.authorizeList", "name", "roleID", "acl"));
            host.Do("AuthorizeAdvanceForm", "okJB.PerformClick");
            Assert.Contains(host.Res("AuthorizeForm_Msg5"), host.Answer("ConformMsgForm", null, true));
            Assert.Contains(res("AuthorizeForm_Msg12", 1, 0), host.Answer("InfoMsgForm", null, true));
            string firstRole = host.Call("GUICtrl", "modeCtrl.authorizeCtrl.getUserFirstRole");
            Assert.Equal(firstRole + "\n1", host.Call("GUICtrl", "minozaInterface.getFileRoleList", f[0]));
            Assert.Equal("0\n" + (int.MinValue | 512), host.Call("GUICtrl", "minozaInterface.getFileAclList", f[0]));
            host.Do("AuthorizeAdvanceForm", "cancelJB.PerformClick");
        }

        // A free-view copy made in the exchange window with an open count and a password:
        // its header holds those limits and the rights without print; the action is logged.
        [Fact]
        public void ExchangeMakesAFreeViewFileWithTheFormsLimits()
        {
            string[] f = encrypted("exchange", "for a partner");
            string dst = dsui.Folder("exchange-out");
            host.Click("exchangeDoMI");
            Assert.True(host.WaitFor("ExchangeForm", 30000));
            host.Do("ExchangeForm", "fileSelectPanel1.addSelectFile", (object)f);
            waitFor(() => host.Get("ExchangeForm", "exchangeCtrl.exchangeList.Count") == "1", 30000, "file listed");
            host.Set("ExchangeForm", "exchangeLimitPanel1.isOpenTimesCB.Checked", "True");
            host.Set("ExchangeForm", "exchangeLimitPanel1.openTimesNum.Value", "3");
            host.Set("ExchangeForm", "exchangeLimitPanel1.isSetPassword.Checked", "True");
            host.Set("ExchangeForm", "exchangeLimitPanel1.setPasswordTA.Text", "open sesame");
            host.Set("ExchangeForm", "dstPathPanel21.dstPathTA.Text", dst);
            host.Do("ExchangeForm", "okJB.PerformClick");
            Assert.Contains(host.Res("InfoMsg_ExchangeForm_Msg10"), host.Answer("ConformMsgForm", null, true));
            Assert.Contains(res("InfoMsg_ExchangeCtrl_Msg3", 1, 0), host.Answer("InfoMsgForm", null, true));
            Assert.Equal(new[] { "3", "True", "True", "4096" }, host.Payload(Path.Combine(dst, "f0.txt"), "MaxOpenTimes", "CheckOpenCount", "CheckOpenPasswd", "ACL"));
            waitFor(() => server.State("logs/freeviewer.txt").Contains(f[0]), 30000, "LogFreeViewer");
            host.Do("ExchangeForm", "cancelJB.PerformClick");
        }

        // Once the server takes the user's free-viewer right away (the setting change
        // shows the request items), a free-viewer request is uploaded and listed by the query
        // window; after the administrator approves it, the query makes the free-view copy.
        [Fact]
        public void RequestExchangeIsListedApprovedAndMade()
        {
            string[] f = encrypted("request-exchange", "asked to share");
            string dst = dsui.Folder("request-exchange-out");
            server.SetUserFlag("user1", 1, false);
            try
            {
                waitFor(() => host.Shown("exchangeWorkMI") && !host.Shown("exchangeDoMI"), 60000, "the request items");
                host.Click("exchangeRequestMI");
                Assert.True(host.WaitFor("RequestExchangeForm", 30000));
                waitFor(() => host.Get("RequestExchangeForm", "groupCB.DataSource") != null, 30000, "the groups");
                host.Do("RequestExchangeForm", "fileSelectPanel1.addSelectFile", (object)f);
                waitFor(() => host.Get("RequestExchangeForm", "exchangeCtrl.requestList.Count") == "1", 30000, "file listed");
                host.Set("RequestExchangeForm", "becauseTA.Text", "for a partner");
                host.Do("RequestExchangeForm", "okJB.PerformClick");
                Assert.Contains(host.Res("InfoMsg_RequestExchangeForm_Msg3"), host.Answer("ConformMsgForm", null, true));
                waitFor(() => !host.IsOpen("RequestExchangeForm"), 60000, "request sent");
                string task = server.State("requests.txt").Split('\n').Single(l => l.Contains("|freeviewer|user1|G1|")).Split('|')[0];

                host.Click("exchangeQueryMI");
                Assert.True(host.WaitFor("QueryExchangeForm", 30000));
                waitFor(() => host.Items("QueryExchangeForm", "exchangeCtrl.queryList", "taskID").Contains(task), 30000, "the request listed");
                Assert.Equal("0\n1", server.Post("AdminReview", "task_id", task, "action", "approve"));
                host.Do("QueryExchangeForm", "reloadJB.PerformClick");
                waitFor(() => host.Items("QueryExchangeForm", "exchangeCtrl.queryList", "taskID", "state").Contains(task + "|3"), 30000, "approved");
                host.Do("QueryExchangeForm", "fileListView.SelectAll");
                host.Set("QueryExchangeForm", "browseDirDialog.SelectedPath", dst);
                host.Do("QueryExchangeForm", "decryptJB.PerformClick");
                Assert.True(host.Accept("DialogForm"), "folder dialog; dialogs: " + string.Join("; ", host.Dialogs()));
                Assert.Contains(res("InfoMsg_ExchangeCtrl_Msg16", 1, 0), host.Answer("InfoMsgForm", null, true));
                Assert.Equal("True", host.Static("MINOZA.FVTool, MINOZA", "IsFreeViewFile", Path.Combine(dst, "f0.txt")));
                // closed without its question, as the form's own Close() does (Do by name may pick Form.Close)
                host.Set("QueryExchangeForm", "isConfirmClose", "False");
                host.Do("QueryExchangeForm", "Close");
            }
            finally
            {
                server.SetUserFlag("user1", 1, true);
                waitFor(() => host.Shown("exchangeDoMI"), 60000, "the exchange item back");
            }
        }
    }

    /// <summary>
    /// A logged-in DSUI whose server supports vaults (ConfigList IsSupportVault=1) with a vault
    /// folder of the install's own (.config/VaultList.ini, read by the agent at its start), for
    /// the out-of-vault jobs; a DSUI of its own so that the other work jobs run without a vault.
    /// </summary>
    public class VaultFixture : WorkFixture
    {
        public readonly string Vault;

        public VaultFixture()
        {
            Vault = Folder("vault");
            File.AppendAllText(Path.Combine(Server.DataDir, "config5", "ConfigList.ini"), "IsSupportVault=1\n");
            File.WriteAllText(Path.Combine(Install.Dir, ".config", "VaultList.ini"), "(Text)\r\nLanmeno_VaultList_1.0\r\n" + Vault + "\r\n");
        }
    }

    [CollectionDefinition("DSUI vault jobs")]
    public class VaultCollection : ICollectionFixture<VaultFixture> { }

    [Collection("DSUI vault jobs")]
    public class DSUIVaultTests
    {
        private readonly VaultFixture dsui;
        private readonly DSUIHost host;
        private readonly LoginServer server;

        public DSUIVaultTests(VaultFixture dsui)
        {
            this.dsui = dsui;
            host = dsui.LoggedIn();
            server = dsui.Server;
        }

        /// <summary>Takes the vault's file out through the out-of-vault window of the menu item into dst.</summary>
        private void takeOut(string item, string file, string dst)
        {
            host.Click(item);
            Assert.True(host.WaitFor("OutOfVaultForm", 30000));
            host.Do("OutOfVaultForm", "fileSelectPanel1.addSelectFile", (object)new[] { file });
            DSUILoginTests.waitFor(() => host.Get("OutOfVaultForm", "outofVaultCtrl.outofList.Count") == "1", 30000, "file listed");
            host.Set("OutOfVaultForm", "dstPathPanel21.dstPathTA.Text", dst);
            host.Do("OutOfVaultForm", "decryptJB.PerformClick");
            Assert.NotNull(host.Answer("ConformMsgForm", null, true));
            Assert.Contains(string.Format(host.Res("InfoMsg_OutOfVaultCtrl_Msg7"), 1, 0), host.Answer("InfoMsgForm", null, true));
            host.Do("OutOfVaultForm", "closeJB.PerformClick");
        }

        // A file of the vault taken out encrypted becomes a MINOZA file outside the vault,
        // taken out plain it is copied as it is; both are logged (LogOutOfVault).
        [Fact]
        public void OutOfVaultEncryptsOrCopiesTheVaultsFileOut()
        {
            string file = Path.Combine(dsui.Vault, "kept.txt");
            File.WriteAllText(file, "kept in the vault");
            string encrypted = dsui.Folder("out-encrypted"), plain = dsui.Folder("out-plain");
            takeOut("outofVaultMI", file, encrypted);
            Assert.Equal("True", host.Static("MINOZA.FileFormat, MINOZA", "IsSecuFileEx", Path.Combine(encrypted, "kept.txt")));
            takeOut("outofVaultDecryptMI", file, plain);
            Assert.Equal("kept in the vault", File.ReadAllText(Path.Combine(plain, "kept.txt")));
            DSUILoginTests.waitFor(() => server.State("logs/outofvault.txt").Split('\n').Count(l => l.Contains(file)) == 2, 30000, "LogOutOfVault");
        }
    }

    /// <summary>
    /// A DSUI in exchange mode ([UISetting] UI_Mode=1). Its login needs the config files that an
    /// online login leaves in .config (ConfigCtrl.checkAllConfigExist): here the server's.
    /// </summary>
    public class ExchangeFixture : DSUIFixture
    {
        public ExchangeFixture() : base(install =>
        {
            string ini = Path.Combine(install.Dir, "DSSetting.ini");
            File.WriteAllText(ini, File.ReadAllText(ini).Replace("[UISetting]\n", "[UISetting]\nUI_Mode=1\n"));
            foreach (string f in Directory.GetFiles(Path.Combine(ProgramRunner.OutDir, "DLPServerData", "config5")))
                File.Copy(f, Path.Combine(install.Dir, ".config", Path.GetFileName(f)), true);
        })
        {
        }
    }

    [CollectionDefinition("DSUI exchange mode")]
    public class ExchangeCollection : ICollectionFixture<ExchangeFixture> { }

    [Collection("DSUI exchange mode")]
    public class DSUIExchangeModeTests
    {
        private readonly ExchangeFixture dsui;

        public DSUIExchangeModeTests(ExchangeFixture dsui)
        {
            this.dsui = dsui;
        }

        /// <summary>Build Client ID from the menu, the key file's name typed into the save dialog.</summary>
        private void buildClientID(DSUIHost host, string key)
        {
            host.ClickNoWait("buildClientIDMI");
            Assert.True(host.WaitFor("DialogForm", 30000));
            host.Set("DialogForm", "owner.fileNameComboBox.Text", key);
            Assert.True(host.Accept("DialogForm"));
        }

        // Logged in in exchange mode (DSUI starts DSAgent as client mode 1), Build Client ID
        // saves the key file that ClientIDGenerator makes from this machine's free-viewer ID; without
        // that ID no file is made and DSUI says so.
        [Fact]
        public void BuildClientIDSavesTheMachinesKeyFile()
        {
            DSUIHost host = dsui.Host;
            host.Click("loginMI");
            DSUILoginTests.waitFor(() => host.LoggedIn() != null, 120000, "exchange login");
            Assert.StartsWith("ExchangeMC|", host.LoggedIn());
            Assert.Equal(1, host.AgentClientMode());

            string key = Path.Combine(dsui.Install.Tmp, "client.key");
            buildClientID(host, key);
            Assert.Contains(string.Format(host.Res("InfoMsg_CurrentMC_Msg8"), key), host.Answer("InfoMsgForm", null, true));
            Assert.False(File.Exists(key));

            host.Static("Microsoft.Win32.Registry", "SetValue", "HKEY_LOCAL_MACHINE\\SOFTWARE\\BelroVio", "FreeViewerMID", "0123456789ABCDEF");
            // Mono writes a changed key to its file (values.xml) a few seconds later.
            string registry = Path.Combine(dsui.Install.Dir, "registry");
            DSUILoginTests.waitFor(() => Directory.GetFiles(registry, "values.xml", SearchOption.AllDirectories).Any(f => File.ReadAllText(f).Contains("FreeViewerMID")), 30000, "the registry written");
            buildClientID(host, key);
            DSUILoginTests.waitFor(() => File.Exists(key), 30000, "the key file");
            Assert.Equal("0123456789ABCDEF", File.ReadAllText(key).Trim());
        }
    }
}
