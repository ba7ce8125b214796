using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib;
using DSLib.com.lanmeno.dslib.config;
using DSLib.com.lanmeno.dslib.form;
using DSLib.com.lanmeno.dslib.form.authorize;
using DSLib.com.lanmeno.dslib.form.authorize.data;
using DSLib.com.lanmeno.dslib.form.common.data;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSLib.com.lanmeno.dslib.form.decrypt.data;
using DSLib.com.lanmeno.dslib.form.encrypt.data;
using DSLib.com.lanmeno.dslib.form.exchange.data;
using DSLib.com.lanmeno.dslib.form.include.data;
using DSLib.com.lanmeno.dslib.form.retry;
using DSLib.com.lanmeno.dslib.form.retry.data;
using DSLib.com.lanmeno.dslib.form.sysinfo.data;
using DSLib.com.lanmeno.dslib.form.vault.outofvault.data;
using DSLibHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DSLib.Tests
{
    public class DSLibTests : IDisposable
    {
        private readonly string dir;
        private readonly HostOwner owner;
        private readonly DSFormLib dsLib;

        public DSLibTests()
        {
            dir = Path.Combine(Path.GetTempPath(), "dslibtests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "user"));
            owner = new HostOwner(dir);
            dsLib = new DSFormLib(owner);
        }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// Runs a modal flow on this thread and, once a form of type T is up, lets press act on it
        /// from inside the dialog's own message loop.
        /// </summary>
        private static R answer<T, R>(Func<R> show, Action<T> press) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (f is T && f.Visible)
                    {
                        timer.Stop();
                        press((T)f);
                        return;
                    }
                }
            };
            timer.Start();
            try { return show(); } finally { timer.Dispose(); }
        }

        private static void click(Form f, string button)
        {
            ((Button)f.GetType().GetField(button, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f)).PerformClick();
        }

        [Fact]
        public void MessageBoxFlowsReturnTheButtonPressed()
        {
            Assert.True(answer<ConformMsgForm, bool>(() => dsLib.showSystemCheckMsgBox("ok?"), f => click(f, "okJB")));
            Assert.False(answer<ConformMsgForm, bool>(() => dsLib.showSystemCheckMsgBox("ok?"), f => click(f, "button1")));
            Assert.Equal(2, answer<ConformMsgForm3, int>(() => dsLib.showSystemCheckMsgBox3(null, "which?", "a", "b", "c"), f => click(f, "actionJB2")));
            Assert.True(answer<InfoMsgForm2, bool>(() => dsLib.showSystemMsgBox2("note"), f => { f.dontShowCB.Checked = true; click(f, "okJB"); }));
            Assert.Equal("abc", answer<ConformTextForm, string>(() => dsLib.showConfirmTextBox("name?", 20), f => { setText(f, "abc"); click(f, "okJB"); }));
            // A text holding a denied part is refused and the box stays open until cancelled.
            Assert.Null(answer<ConformTextForm, string>(() => dsLib.showConfirmTextBox("name?", 20, new[] { ";" }), f => { setText(f, "a;b"); click(f, "okJB"); Assert.True(f.Visible); click(f, "button1"); }));
        }

        private static void setText(Form f, string text)
        {
            ((TextBox)f.GetType().GetField("inputMsgTB", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f)).Text = text;
        }

        [Fact]
        public void EachDialogOpensWithItsOwner()
        {
            string file = Path.Combine(dir, "a.txt");
            File.WriteAllText(file, "x");

            EncryptCtrl encrypt = new EncryptCtrl(dsLib, owner);
            encrypt.online_encryptDo();
            DecryptCtrl decrypt = new DecryptCtrl(dsLib, owner);
            decrypt.online_decryptDo();
            decrypt.online_decryptRequest(new[] { file });
            AuthorizeCtrl authorize = new AuthorizeCtrl(dsLib, owner);
            authorize.online_authorizeDo();
            ExchangeCtrl exchange = new ExchangeCtrl(dsLib, owner);
            exchange.online_exchangeDo();
            exchange.online_exchangeRequest();
            OutOfVaultCtrl vault = new OutOfVaultCtrl(dsLib, owner, 1);
            vault.online_outofVaultDo();
            IncludeListCtrl include = new IncludeListCtrl(dsLib, owner);
            include.online_Do(true);
            SystemInfoCtrl sysinfo = new SystemInfoCtrl(dsLib, owner);
            sysinfo.ui_Do();
            CheckTimeOutForm timeout = new CheckTimeOutForm();
            timeout.initForm(dsLib, owner);
            timeout.Show();
            Application.DoEvents();

            Form[] forms = { encrypt.encryptForm, decrypt.decryptForm, decrypt.requestForm, authorize.authorizeForm,
                exchange.exchangeForm, exchange.requestForm, vault.oovForm, include.includeListForm, sysinfo.sysInfoForm, timeout };
            foreach (Form f in forms)
            {
                Assert.True(f.Visible, f.Name);
                Assert.True(f.Controls.Count > 0 && f.ClientSize.Width > 300, f.Name);
            }
            // The request form lists the file handed in, as its owner passes them from the shell.
            Assert.Single(decrypt.requestList);
            Assert.Equal("取出成密文", vault.oovForm.Text);
            foreach (Form f in forms)
                f.Dispose();
        }

        private class LogoutOwner : IEnforceLogoutFormOwner
        {
            public string reason;
            public void userLogout() { }
            public void enforceLogout(string r) { reason = r; }
        }

        [Fact]
        public void EnforceLogoutCountsDownAndLogsOutAtTheEnd()
        {
            LogoutOwner logout = new LogoutOwner();
            EnforceLogoutCtrl ctrl = new EnforceLogoutCtrl(dsLib, logout);
            ctrl.enforceLogout(1);
            Application.DoEvents();
            Assert.True(ctrl.isAlreadyWork());
            Assert.Null(logout.reason);
            // Brought to its last second, the count ends: the window goes and the owner logs out.
            ctrl.exitTime = ctrl.timer + 1000;
            for (int i = 0; i < 30 && logout.reason == null; i++) { Application.DoEvents(); Thread.Sleep(100); }
            Assert.False(ctrl.isAlreadyWork());
            Assert.Equal(ctrl.getEnforceReason(), logout.reason);
        }

        [Fact]
        public void AuthorizeSelectWithNothingChosenKeepsTheList()
        {
            AuthorizeCtrl authorize = new AuthorizeCtrl(dsLib, owner);
            authorize.online_authorizeDo();
            Application.DoEvents();
            AuthorizeAdvanceInfoPanel panel = (AuthorizeAdvanceInfoPanel)authorize.authorizeForm.GetType()
                .GetField("authorizeAdvanceInfoPanel1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(authorize.authorizeForm);
            // The search list's Select menu item with no row chosen hands over an empty list.
            panel.OnSearchListViewSelectItem(new System.Collections.ArrayList());
            authorize.authorizeForm.Dispose();
        }

        [Fact]
        public void ExchangeWithAnIdFileCopiesIntoTheFolderNamedAfterIt()
        {
            string src = Path.Combine(dir, "r.txt");
            File.WriteAllText(src, "x");
            string sid = Path.Combine(dir, "adis.sid");
            File.WriteAllText(sid, "k");
            string dst = Path.Combine(dir, "dst") + Path.DirectorySeparatorChar;
            // The owner makes the folder of the ID file before it copies, as DSUI does.
            Directory.CreateDirectory(Path.Combine(dst, "adis"));
            ExchangeFile file = new ExchangeFile(dsLib, owner, src);
            bool forAll = false, overwrite = false, cancel = false;
            Assert.True(file.exchangeFile(0, 0, 0, "", "", true, new System.Collections.Generic.List<IData> { new SecuIDFile(dsLib, null, sid) },
                dst, "", 0, "", null, ref forAll, ref overwrite, ref cancel));
            Assert.True(File.Exists(Path.Combine(dst, "adis", "r.txt")));
        }

        [Fact]
        public void WaitingFormShowsOnItsThreadAndCloses()
        {
            WaitingCancelForm wf = dsLib.showWaitingCancelForm("busy");
            wf.TriggerShowNow();
            Assert.True(wf.isShown);
            dsLib.closeWaitingCancelForm(wf);
            Assert.False(wf.showDialogThread.IsAlive && wf.showDialogThread.Join(3000) == false);
        }

        [Fact]
        public void WaitingFormTakesProgressFromTheWorkerThread()
        {
            WaitingForm wf = dsLib.showWaitingForm("step 1");
            wf.TriggerShowNow();
            Label msgTF = (Label)typeof(WaitingForm).GetField("msgTF", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wf);
            bool check = Control.CheckForIllegalCrossThreadCalls;
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                wf.setMsg("step 2");
                string text = null;
                for (int i = 0; i < 30 && text != "step 2"; i++)
                {
                    Thread.Sleep(100);
                    text = (string)wf.Invoke(new Func<string>(() => msgTF.Text));
                }
                Assert.Equal("step 2", text);
            }
            finally
            {
                Control.CheckForIllegalCrossThreadCalls = check;
                dsLib.closeWaitingForm(wf);
            }
        }

        [Fact]
        public void EncryptAndDecryptButtonsRunTheBatchOffTheFormThread()
        {
            string file = Path.Combine(dir, "a.txt");
            File.WriteAllText(file, "x");
            EncryptCtrl encrypt = new EncryptCtrl(dsLib, owner);
            encrypt.online_encryptDo();
            encrypt.encryptForm.addSelectFile(new[] { file });
            Assert.Null(runOnWorker(encrypt.online_encryptDo_encrypt_Void));
            Assert.Equal(EncryptFile.State_Encrypt_Success, ((EncryptFile)encrypt.encryptList[0]).state);
            encrypt.encryptForm.Dispose();

            DecryptCtrl decrypt = new DecryptCtrl(dsLib, owner);
            decrypt.online_decryptDo();
            decrypt.decryptForm.addSelectFile(new[] { file });
            Assert.Null(runOnWorker(decrypt.online_decryptDo_decrypt_Void));
            Assert.Equal(DecryptFile.State_Decrypt_Success, ((DecryptFile)decrypt.decryptList[0]).state);
            decrypt.decryptForm.Dispose();
        }

        /// <summary>
        /// Runs a form's batch on a worker thread, as its button does, with cross-thread control
        /// access checked; this thread pumps the form's messages and closes the summary box.
        /// </summary>
        private static Exception runOnWorker(ThreadStart work)
        {
            Exception error = null;
            Thread worker = new Thread(() => { try { work(); } catch (Exception e) { error = e; } });
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                    if (f is InfoMsgForm && f.Visible)
                        f.BeginInvoke(new MethodInvoker(f.Close));
            };
            bool check = Control.CheckForIllegalCrossThreadCalls;
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                timer.Start();
                worker.Start();
                for (int i = 0; i < 300 && worker.IsAlive; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                }
            }
            finally
            {
                Control.CheckForIllegalCrossThreadCalls = check;
                timer.Dispose();
            }
            Assert.False(worker.IsAlive);
            return error;
        }

        [Fact]
        public void ConfigFilesAreReadFromTheProgramConfigPath()
        {
            File.WriteAllText(Path.Combine(dir, "tokens.xml"), "<Tokens><Token id=\"1025\">General</Token></Tokens>");
            File.WriteAllText(Path.Combine(dir, "seculvls.xml"), "<SecuLvls><SecuLvl id=\"2\">Secret</SecuLvl></SecuLvls>");
            File.WriteAllText(Path.Combine(dir, "orgtree.json"),
                "{\"Groups\":[{\"type\":\"Group\",\"roleID\":\"2001\",\"name\":\"HQ\",\"id\":\"hq\",\"children\":[" +
                "{\"type\":\"Group\",\"roleID\":\"2002\",\"name\":\"Sales\",\"id\":\"sales\",\"children\":[" +
                "{\"type\":\"User\",\"roleID\":\"3001\",\"name\":\"Ann\",\"id\":\"ann\",\"email\":\"a@x\"}]}]}]," +
                "\"UserList\":[{\"type\":\"User\",\"roleID\":\"3002\",\"name\":\"Bob\",\"id\":\"bob\",\"email\":\"b@x\"}," +
                "{\"type\":\"User\",\"roleID\":\"3001\",\"name\":\"Ann\",\"id\":\"ann\",\"email\":\"a@x\"}]}");

            TokenXML tokens = new TokenXML(dsLib);
            tokens.loadXML();
            Assert.Equal("General", tokens.getTokenName(1025));
            Assert.Null(tokens.getTokenName(1026));
            SecureLevelXML levels = new SecureLevelXML(dsLib);
            levels.loadXML();
            Assert.Equal("Secret", levels.getSecureLevelName(2));

            OrgTreeXML org = new OrgTreeXML(dsLib);
            org.loadXML();
            Assert.Equal("Sales", org.getRoleName(2002));
            Assert.Equal("Ann", org.getRoleName(3001));
            Assert.Equal("Bob", org.getRoleName(3002));
            Assert.Equal("HQ \\ Sales", org.getGroupRoleFullName(2002));
            Assert.Equal("", org.getRoleName(9999));
            Assert.Equal(new[] { "ann", "bob" }, org.listUserList().ConvertAll(u => u.id).ToArray());
            Assert.Equal("ann", org.getPreUserByAccount("BOB").id);
        }

        [Fact]
        public void CheckOverwriteAsksOnlyWhenTheTargetExists()
        {
            string src = Path.Combine(dir, "src");
            string dst = Path.Combine(dir, "dst") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(src);
            Directory.CreateDirectory(dst);
            File.WriteAllText(Path.Combine(src, "r.txt"), "new");
            IData data = new IData(dsLib);
            data.fileInfo = new FileInfo(Path.Combine(src, "r.txt"));
            bool forAll = false, overwrite = false, cancel = false;

            // No file of that name in the destination: go ahead without a dialog.
            Assert.True(data.checkOverwrite(null, dst, ref forAll, ref overwrite, ref cancel));

            File.WriteAllText(Path.Combine(dst, "r.txt"), "old");
            // An earlier "for all" answer decides without asking.
            forAll = true;
            overwrite = false;
            Assert.False(data.checkOverwrite(null, dst, ref forAll, ref overwrite, ref cancel));

            // Otherwise the dialog asks; its answer and "for all" box come back to the batch.
            forAll = false;
            WaitingCancelForm wf = dsLib.showWaitingCancelForm("");
            Thread presser = new Thread(() => pressOverwrite("targetPanel_MouseClick", true));
            presser.Start();
            Assert.True(data.checkOverwrite(wf, dst, ref forAll, ref overwrite, ref cancel));
            Assert.True(forAll && overwrite && !cancel);

            // Cancel in the dialog stops the batch.
            forAll = false;
            presser = new Thread(() => pressOverwrite("cancelJB_Click", false));
            presser.Start();
            Assert.False(data.checkOverwrite(wf, dst, ref forAll, ref overwrite, ref cancel));
            Assert.True(cancel);

            // A cancel already pressed on the waiting form is honoured before asking.
            cancel = false;
            wf.isCancel = true;
            Assert.False(data.checkOverwrite(wf, dst, ref forAll, ref overwrite, ref cancel));
            Assert.True(cancel);
            dsLib.closeWaitingCancelForm(wf);
        }

        /// <summary>
        /// Waits for the overwrite dialog and presses one of its choices on the dialog's thread.
        /// </summary>
        private static void pressOverwrite(string handler, bool forAll)
        {
            for (int i = 0; i < 100; i++)
            {
                Thread.Sleep(100);
                OverWriteCheckForm f = null;
                foreach (Form open in Application.OpenForms)
                    if (open is OverWriteCheckForm && open.Visible)
                        f = (OverWriteCheckForm)open;
                if (f == null)
                    continue;
                f.BeginInvoke(new MethodInvoker(delegate
                {
                    f.checkForAllJCB.Checked = forAll;
                    MethodInfo m = typeof(OverWriteCheckForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance);
                    object arg = handler.EndsWith("MouseClick") ? (object)new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) : EventArgs.Empty;
                    m.Invoke(f, new object[] { null, arg });
                }));
                return;
            }
        }
    }
}
