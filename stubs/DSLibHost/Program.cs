/*
 * Example host of DSLib.dll, standing in for DSUI, DSAgent and the tools until they are built:
 * `DSLibHost <dialog> [files...]` opens one dialog through DSFormLib and its *Ctrl class as its
 * owner would, and prints what the dialog returned.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib;
using DSLib.com.lanmeno.dslib.form;
using DSLib.com.lanmeno.dslib.form.authorize.data;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSLib.com.lanmeno.dslib.form.decrypt.data;
using DSLib.com.lanmeno.dslib.form.encrypt.data;
using DSLib.com.lanmeno.dslib.form.exchange.data;
using DSLib.com.lanmeno.dslib.form.include.data;
using DSLib.com.lanmeno.dslib.form.retry;
using DSLib.com.lanmeno.dslib.form.retry.data;
using DSLib.com.lanmeno.dslib.form.sysinfo.data;
using DSLib.com.lanmeno.dslib.form.vault.outofvault.data;

namespace DSLibHost
{
    public static class Program
    {
        private const string Usage = "DSLibHost conform|conform2|conform3|confirmtext|info|info2|exception|exception2|text|"
            + "waiting|waitingcancel|taskbar|version|overwrite|encrypt|decrypt|requestdecrypt|authorize|exchange|"
            + "requestexchange|outofvault|include|sysinfo|enforcelogout|enforcerelogin|checktimeout [files...]";

        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine(Usage);
                return 1;
            }
            string dataDir = Environment.GetEnvironmentVariable("DSLIBHOST_DATA");
            if (string.IsNullOrEmpty(dataDir))
                dataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DSLibHostData");
            Directory.CreateDirectory(Path.Combine(dataDir, "user"));

            HostOwner owner = new HostOwner(dataDir);
            DSFormLib dsLib = new DSFormLib(owner);
            string[] files = new string[args.Length - 1];
            Array.Copy(args, 1, files, 0, files.Length);
            const string msg = "這是 DSLib 對話框的範例訊息。";

            switch (args[0])
            {
                case "conform":
                    Console.WriteLine(dsLib.showSystemCheckMsgBox(msg) ? "OK" : "Cancel");
                    break;
                case "conform2":
                    {
                        ConformMsgForm2 f = dsLib.showSystemCheckMsgBox2(msg);
                        Console.WriteLine((f.isOK ? "OK" : "Cancel") + " dontShowAgain=" + f.dontShowAgain);
                        f.Dispose();
                        break;
                    }
                case "conform3":
                    Console.WriteLine("action " + dsLib.showSystemCheckMsgBox3(null, msg, "覆蓋", "略過", "取消"));
                    break;
                case "confirmtext":
                    {
                        string text = dsLib.showConfirmTextBox("請輸入名稱:", "", 20, new string[] { ";", "|" });
                        Console.WriteLine(text == null ? "Cancel" : "text: " + text);
                        break;
                    }
                case "info":
                    dsLib.showSystemMsgBox(msg);
                    Console.WriteLine("closed");
                    break;
                case "info2":
                    Console.WriteLine("dontShowAgain=" + dsLib.showSystemMsgBox2(msg));
                    break;
                case "exception":
                    dsLib.showExceptionMsgBox("無法開啟檔案。", new IOException("The file is in use."));
                    Console.WriteLine("closed");
                    break;
                case "exception2":
                    Console.WriteLine(dsLib.showExceptionMsgBox2(new IOException("The file is in use.")) ? "OK" : "Cancel");
                    break;
                case "text":
                    dsLib.showTextMsgBox(msg, "第一行\r\n第二行");
                    Console.WriteLine("closed");
                    break;
                case "waiting":
                    {
                        WaitingForm wf = dsLib.showWaitingForm("正在處理中...");
                        Thread.Sleep(4000);
                        dsLib.closeWaitingForm(wf);
                        Console.WriteLine("closed");
                        break;
                    }
                case "waitingcancel":
                    {
                        WaitingCancelForm wf = dsLib.showWaitingCancelForm("正在處理中...");
                        for (int i = 0; i < 40 && !wf.isCancel; i++)
                            Thread.Sleep(100);
                        bool cancel = wf.isCancel;
                        dsLib.closeWaitingCancelForm(wf);
                        Console.WriteLine(cancel ? "Cancel" : "done");
                        break;
                    }
                case "taskbar":
                    dsLib.showTaskbarMsg("D-Security", msg);
                    // The pop-up paints through this thread's message loop: run it for the 6 s.
                    System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 6000, Enabled = true };
                    timer.Tick += delegate { Application.ExitThread(); };
                    Application.Run();
                    dsLib.hideTaskbarMsg();
                    Environment.Exit(0);
                    break;
                case "version":
                    {
                        VersionCheckForm f = new VersionCheckForm();
                        f.initForm(dsLib);
                        f.setVerInfo(owner.getServerHttpUrl(), "download/setup.exe", "5.2.0", "5.1.0");
                        f.ShowDialog();
                        Console.WriteLine(f.isOK ? "OK" : "Cancel");
                        break;
                    }
                case "overwrite":
                    return overwrite(dsLib, dataDir);
                case "encrypt":
                    {
                        EncryptCtrl ctrl = new EncryptCtrl(dsLib, owner);
                        if (files.Length > 0) ctrl.online_encryptDo(files); else ctrl.online_encryptDo();
                        run(ctrl.encryptForm);
                        break;
                    }
                case "decrypt":
                    {
                        DecryptCtrl ctrl = new DecryptCtrl(dsLib, owner);
                        if (files.Length > 0) ctrl.online_decryptDo(files); else ctrl.online_decryptDo();
                        run(ctrl.decryptForm);
                        break;
                    }
                case "requestdecrypt":
                    {
                        DecryptCtrl ctrl = new DecryptCtrl(dsLib, owner);
                        if (files.Length > 0) ctrl.online_decryptRequest(files); else ctrl.online_decryptRequest();
                        run(ctrl.requestForm);
                        break;
                    }
                case "authorize":
                    {
                        AuthorizeCtrl ctrl = new AuthorizeCtrl(dsLib, owner);
                        if (files.Length > 0) ctrl.online_authorizeDo(files); else ctrl.online_authorizeDo();
                        run(ctrl.authorizeForm);
                        break;
                    }
                case "exchange":
                    {
                        ExchangeCtrl ctrl = new ExchangeCtrl(dsLib, owner);
                        ctrl.online_exchangeDo();
                        if (files.Length > 0) ctrl.exchangeForm.fileSelectPanel1.addSelectFile(files);
                        run(ctrl.exchangeForm);
                        break;
                    }
                case "requestexchange":
                    {
                        ExchangeCtrl ctrl = new ExchangeCtrl(dsLib, owner);
                        ctrl.online_exchangeRequest();
                        if (files.Length > 0) ctrl.requestForm.fileSelectPanel1.addSelectFile(files);
                        run(ctrl.requestForm);
                        break;
                    }
                case "outofvault":
                    {
                        OutOfVaultCtrl ctrl = new OutOfVaultCtrl(dsLib, owner, 0);
                        if (files.Length > 0) ctrl.online_outofVaultDo(files); else ctrl.online_outofVaultDo();
                        run(ctrl.oovForm);
                        break;
                    }
                case "include":
                    {
                        IncludeListCtrl ctrl = new IncludeListCtrl(dsLib, owner);
                        ctrl.online_Do(false);
                        run(ctrl.includeListForm);
                        break;
                    }
                case "sysinfo":
                    {
                        SystemInfoCtrl ctrl = new SystemInfoCtrl(dsLib, owner);
                        ctrl.ui_Do();
                        run(ctrl.sysInfoForm);
                        break;
                    }
                case "enforcelogout":
                    new EnforceLogoutCtrl(dsLib, owner).enforceLogout(1);
                    Application.Run();
                    break;
                case "enforcerelogin":
                    new EnforceReloginCtrl(dsLib, owner).enforceRelogin(1);
                    Application.Run();
                    break;
                case "checktimeout":
                    {
                        CheckTimeOutForm f = new CheckTimeOutForm();
                        f.initForm(dsLib, owner);
                        f.Show();
                        f.Activate();
                        run(f);
                        break;
                    }
                default:
                    Console.WriteLine(Usage);
                    return 1;
            }
            return 0;
        }

        private static void run(Form form)
        {
            if (form != null && !form.IsDisposed)
                Application.Run(form);
        }

        /// <summary>
        /// A row whose output file already exists in the destination asks through the overwrite
        /// dialog, as DecryptFile and EncryptFile do.
        /// </summary>
        private static int overwrite(DSFormLib dsLib, string dataDir)
        {
            string src = Path.Combine(dataDir, "user", "src");
            string dst = Path.Combine(dataDir, "user", "dst");
            Directory.CreateDirectory(src);
            Directory.CreateDirectory(dst);
            File.WriteAllText(Path.Combine(src, "report.txt"), "new");
            File.WriteAllText(Path.Combine(dst, "report.txt"), "old");
            IData data = new IData(dsLib);
            data.fileInfo = new FileInfo(Path.Combine(src, "report.txt"));
            WaitingCancelForm wf = dsLib.showWaitingCancelForm("");
            bool checkForAll = false, isOverwrite = false, isCancel = false;
            bool go = data.checkOverwrite(wf, dst + Path.DirectorySeparatorChar, ref checkForAll, ref isOverwrite, ref isCancel);
            dsLib.closeWaitingCancelForm(wf);
            Console.WriteLine("write=" + go + " forAll=" + checkForAll + " cancel=" + isCancel);
            return 0;
        }
    }
}
