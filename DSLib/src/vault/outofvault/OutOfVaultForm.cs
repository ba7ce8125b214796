/*
 * A WinForms dialog that gathers files to take out of a vault and then runs the take-out job
 * through an OutOfVaultCtrl. After construction, initOutOfVaultForm and setOutOfVaultCtrl must
 * both be called before the form is used, because nearly every handler goes through dsLib or the
 * controller. The controller's outofList is the one shared list: the file panel adds to it through
 * IFileSelectOwner and displays it, and the job reads it. The take-out runs either on a worker
 * thread from the button or synchronously through ownerDoing, with disable/enableDecryptButton
 * locking the UI meanwhile. Closing asks for confirmation only through the isConfirmClose flag,
 * and on close the list view state is saved.
 */
using DSLib.com.lanmeno.dslib.form.common;
using DSLib.com.lanmeno.dslib.form.common.ctrl;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSLib.com.lanmeno.dslib.form.vault.outofvault.data;
using DSLib.com.lanmeno.dslib.util;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.vault.outofvault
{
    public partial class OutOfVaultForm : Form, ILanguageForm, IFileSelectOwner, IFileSelectPanel, IDstPathPanel
    {
        /// <summary>
        /// Action 0 selects one title and any other value the other; the value is also passed to
        /// every OutOfVaultFile this form creates.
        /// </summary>
        private int formAction;
        private DSFormLib dsLib;
        /// <summary>
        /// Captured in Load; until then changeLanguage skips setting the thread cultures.
        /// </summary>
        private Thread ownerThread;
        private OutOfVaultCtrl outofVaultCtrl;
        /// <summary>
        /// True between disableDecryptButton and enableDecryptButton; while set, Escape does not
        /// close the form.
        /// </summary>
        private bool isInActionTime = false;
        /// <summary>
        /// Read by FormClosing. Each Close overload sets it just before closing; its default of
        /// true means a close not routed through them still asks for confirmation.
        /// </summary>
        private bool isConfirmClose = true;
        public OutOfVaultForm()
        {
            InitializeComponent();

            HighDpiHelper.AdjustControlImagesDpiScale(this);
        }

        public void initOutOfVaultForm(DSFormLib lib, int action)
        {
            dsLib = lib;
            formAction = action;

            this.TopMost = dsLib.getFormOwner().isAlwaysOnTop();

            switch (formAction)
            {
                case 0: this.Text = "取出成明文"; break;
                default: this.Text = "取出成密文"; break;
            }

            // Both panels get this form as their owner, so they call back through IFileSelectOwner
            // and IDstPathPanel.
            fileSelectPanel1.initFileSelectPanel(dsLib, this);
            dstPathPanel21.initPanel(dsLib, this);

            dsLib.RTLComponent(this);
        }

        void ILanguageForm.changeLanguage(CultureInfo info)
        {
            if (ownerThread != null)
            {
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }

            var resources = new System.ComponentModel.ComponentResourceManager(typeof(OutOfVaultForm));

            // Reapplying the "$this" resources may overwrite Text, so the action-based title is
            // set again below.
            resources.ApplyResources(this, "$this");
            dsLib.ApplyResouce(this, resources);
            dsLib.ApplyResouce(components, resources);

            switch (formAction)
            {
                case 0: this.Text = "取出成明文"; break;
                default: this.Text = "取出成密文"; break;
            }

            fileSelectPanel1.changeLanguage(info);
            dstPathPanel21.changeLanguage(info);

            dsLib.RTLComponent(this);
        }

        public void setVisible(bool isVisible)
        {
            this.Visible = isVisible;
        }
        public void setOutOfVaultCtrl(OutOfVaultCtrl dc)
        {
            outofVaultCtrl = dc;
        }
        public void disableDecryptButton()
        {
            // The flag is raised first so Escape is ignored at once; the window's own close button
            // is disabled along with both buttons.
            isInActionTime = true;
            decryptJB.Enabled = false;
            closeJB.Enabled = false;
            dsLib.getGUtilCtrl().disableCloseButton(this.Handle.ToInt32());
        }

        public void enableDecryptButton()
        {
            decryptJB.Enabled = true;
            closeJB.Enabled = true;
            dsLib.getGUtilCtrl().enableCloseButton(this.Handle.ToInt32());
            isInActionTime = false;
        }

        /// <summary>
        /// These return resource keys, unlike getMsg_InfoMsg_EncryptForm_Msg9, which returns the
        /// resolved text.
        /// </summary>
        public string getMsg_InfoMsg_EncryptForm_Msg4()
        { return "InfoMsg_EncryptForm_Msg4"; }
        public string getMsg_InfoMsg_EncryptForm_Msg5()
        { return "InfoMsg_EncryptForm_Msg5"; }
        public string getMsg_InfoMsg_EncryptForm_Msg2()
        { return "InfoMsg_EncryptForm_Msg2"; }
        public string getMsg_InfoMsg_EncryptForm_Msg3()
        { return "InfoMsg_EncryptForm_Msg3"; }

        public string getFormName()
        {
            return this.Name;
        }

        public IFileSelectOwner getIFileSelectOwner()
        {
            return this;
        }

        public List<IData> getFileList()
        {
            // Returns the controller's list itself, not a copy, so panel edits change the job's
            // input.
            return outofVaultCtrl.outofList;
        }

        public int getEncryptedFileType(string filename)
        {
            return outofVaultCtrl.outOfVaultOwner.getEncryptedFileType(filename);
        }

        public string getFileSubIconByEncryptedFileType(string fullname)
        {
            return outofVaultCtrl.outOfVaultOwner.getFileSubIconByEncryptedFileType(fullname);
        }

        public string getMsg_InfoMsg_EncryptForm_Msg9()
        {
            return dsLib.getResString("InfoMsg_EncryptForm_Msg9");
        }

        public DSFormLib getDSLib()
        {
            return dsLib;
        }

        /// <summary>
        /// Runs the job on the calling thread. If validation fails, the job is not started; if the
        /// job returns true, the form closes without confirmation; otherwise the buttons disabled
        /// by addSelectFile_OwnerDoing are re-enabled.
        /// </summary>
        public void ownerDoing()
        {
            if (checkDecryptJB() && outofVaultCtrl.online_outofVaultDo_outof())
            {
                Close();
            }
            else
            {
                enableDecryptButton();
            }
        }


        Form IFileSelectOwner.getOwnerForm()
        {
            return this;
        }

        void IFileSelectOwner.addRange(List<IData> range)
        {
            outofVaultCtrl.outofList.AddRange(range);
        }

        void IFileSelectOwner.buildList(bool isTrue)
        {
            // isTrue is ignored; the list view is simply rebound to the whole shared list.
            fileSelectPanel1.fileListView.Objects = outofVaultCtrl.outofList;
        }

        IData IFileSelectOwner.createDataInstance(string filename)
        {
            return new OutOfVaultFile(dsLib, outofVaultCtrl.outOfVaultOwner, filename, formAction);
        }

        /// <summary>
        /// Returning true rejects the file: a full-path duplicate, any path containing a ".wnjbk"
        /// directory segment (e.g. "C:\a\.wnjbk\x.txt" matches, but "C:\a\.wnjbkx.txt" does not),
        /// or whatever the owner filters out.
        /// </summary>
        bool IFileSelectOwner.checkIsInFileList(IData data, WaitingCancelForm wf)
        {
            // The casts rely on every list item having come from createDataInstance.
            OutOfVaultFile tf = (OutOfVaultFile)data;
            //
            //判斷是不是重覆檔案?
            //
            foreach (var pf in outofVaultCtrl.outofList)
            {
                OutOfVaultFile f2 = (OutOfVaultFile)pf;

                if (f2.fileInfo.FullName.Equals(tf.fileInfo.FullName))
                {
                    return true;
                }
            }

            //
            //判斷是不是系統檔案?
            //
            if (tf.fileInfo.FullName.IndexOf(Path.DirectorySeparatorChar + ".wnjbk" + Path.DirectorySeparatorChar) >= 0)
            {
                return true;
            }

            // 過濾檔案
            if (outofVaultCtrl.outOfVaultOwner.isFilterData(data))
            {
                return true;
            }

            return false;
        }



        private void closeJB_Click(object sender, EventArgs e)
        {
            // Keeps confirmation on, so a pending job still prompts the user.
            Close(true);
        }

        private bool checkDecryptJB()
        {
            // The destination is checked before the empty-list check, so an empty list with a bad
            // destination gets no empty-list message.
            if (!dstPathPanel21.checkDecryptJB())
            {
                return false;
            }
            //
            //結尾檢查
            //
            if (outofVaultCtrl.outofList.Count == 0)
            {
                dsLib.showSystemMsgBox(this, "尚未選取所要取出的檔案，所以無法進行取出作業。");
                return false;
            }

            return true;
        }

        private void decryptJB_Click(object sender, EventArgs e)
        {
            // Short-circuit order means the confirmation box appears only after validation passes.
            if (checkDecryptJB() && dsLib.showSystemCheckMsgBox(this, "是否開始執行取出作業？"))
            {
                Thread thread = dsLib.newThread(outofVaultCtrl.online_outofVaultDo_outof_Void);
                thread.Start();
            }
        }

        public void addSelectFile(string[] files)
        {
            fileSelectPanel1.addSelectFile(files);
        }

        public void addSelectFile_OwnerDoing(string[] files)
        {
            // Buttons stay disabled until ownerDoing finishes.
            disableDecryptButton();
            fileSelectPanel1.addSelectFile_OwnerDoing(files);
        }

        private void DecryptForm_Load(object sender, EventArgs e)
        {
            // Load runs on the UI thread, so this is the thread whose culture changeLanguage later
            // updates; the form is also registered for language changes.
            ownerThread = System.Threading.Thread.CurrentThread;
            dsLib.putToLangUIList(this);
        }

        private void DecryptForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            dsLib.removeFromLangUIList(this);
            // Drops the controller's back-reference to this closed form.
            outofVaultCtrl.oovForm = null;


            try
            {
                // List view state goes to "<Name>.state" in the user config path, truncated if
                // present, created otherwise; any failure is only logged so closing always
                // completes.
                byte[] array = fileSelectPanel1.fileListView.SaveState();
                string fpath = dsLib.getFormOwner().getUserConfigPath(Name + ".state");
                FileStream fs = null;
                if (File.Exists(fpath))
                {
                    fs = new FileStream(fpath, FileMode.Truncate);
                }
                else
                {
                    fs = new FileStream(fpath, FileMode.CreateNew);
                }
                fs.Write(array, 0, array.Length);
                fs.Flush();
                fs.Close();
            }
            catch (Exception ex)
            {
                dsLib.logException(ex);
            }
        }

        private void DecryptForm_Move(object sender, EventArgs e)
        {
        }

        private void DecryptForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (!isInActionTime)
            {
                if (e.KeyCode == Keys.Escape)
                {
                    Close(true);
                }
            }
        }

        /// <summary>
        /// Because this hides rather than overrides Form.Close, calls made through a Form reference
        /// bypass it and keep whatever isConfirmClose already holds.
        /// </summary>
        public new void Close()
        {
            isConfirmClose = false;
            base.Close();
        }

        public void Close(bool iscc)
        {
            isConfirmClose = iscc;
            base.Close();
        }

        private void DecryptForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (isConfirmClose)
            {
                // The prompt appears only when confirmation is wanted and the controller still
                // reports a job; answering no cancels the close.
                if (outofVaultCtrl.online_outofVaultDo_hasJob())
                {
                    if (!dsLib.showSystemCheckMsgBox(this, dsLib.getResString("InfoMsg_EncryptForm_Msg1")))
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        private void EncryptForm_Shown(object sender, EventArgs e)
        {
            dsLib.formShown(this);
        }

    }

}
