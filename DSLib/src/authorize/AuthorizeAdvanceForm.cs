/*
 * A dialog that gathers files, a destination path and role choices, then hands them to an
 * AuthorizeCtrl that does the authorization job. Files chosen through fileSelectPanel1 come back
 * through the IFileSelectOwner callbacks and are stored in authorizeCtrl.authorizeList, the same
 * list the controller reads and the list view is bound to. initAuthorizeForm and setAuthorizeCtrl
 * must both run before these callbacks, since they use dsLib and authorizeCtrl directly. The OK
 * button validates, asks for confirmation and starts the job on a new thread, while ownerDoing
 * runs it on the calling thread and closes on success. While the controller reports a job, closing
 * asks first, and on close the list view layout is saved to a per-user file.
 */
using DSLib.com.lanmeno.dslib.form.authorize.data;
using DSLib.com.lanmeno.dslib.form.common.ctrl;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSLib.com.lanmeno.dslib.util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.authorize
{
    public partial class AuthorizeAdvanceForm : Form, ILanguageForm, IFileSelectOwner, IFileSelectPanel, IDstPathPanel
    {
        private AuthorizeDataModel authorizeDM;
        private DSFormLib dsLib;
        /// <summary>
        /// Captured in the Load handler so changeLanguage can also switch the culture of the UI
        /// thread; while it is still null, only the resources are reapplied.
        /// </summary>
        private Thread ownerThread = null;
        private AuthorizeCtrl authorizeCtrl;
        /// <summary>
        /// Set by disableDecryptButton and cleared by enableDecryptButton; while it is true, Escape
        /// does not close the form.
        /// </summary>
        private bool isInActionTime;

        public AuthorizeDataModel getAuthorizeDM() {
            return authorizeDM;
        }

        /// <summary>
        /// When true, FormClosing asks the user before closing if a job is still pending; Close()
        /// sets it to false and Close(bool) sets it to the given value.
        /// </summary>
        private bool isConfirmClose = true;
        public AuthorizeAdvanceForm() {
            InitializeComponent();
            HighDpiHelper.AdjustControlImagesDpiScale(this);
        }

        /// <summary>
        /// Builds a new AuthorizeDataModel on every call and gives that same instance to the info
        /// panel, so getAuthorizeDM and the role tab share one model.
        /// </summary>
        public void initAuthorizeForm(DSFormLib lib) {
            this.dsLib = lib;
            TopMost = dsLib.getFormOwner().isAlwaysOnTop();

            //封装表格数据
            authorizeDM = new AuthorizeDataModel(dsLib);

            fileSelectPanel1.initFileSelectPanel(dsLib, this);
            dstPathPanel1.initPanel(dsLib, this);
            authorizeAdvanceInfoPanel1.initAuthorizePanel(dsLib, authorizeDM);

            dsLib.RTLComponent(this);
        }

        /// <summary>
        /// Reapplies the form's resources first, then has each child panel reload its own text, and
        /// applies right-to-left layout last.
        /// </summary>
        void ILanguageForm.changeLanguage(System.Globalization.CultureInfo info) {
            if (ownerThread != null) {
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AuthorizeAdvanceForm));
            resources.ApplyResources(this, "$this");
            dsLib.ApplyResouce(this, resources);
            dsLib.ApplyResouce(components, resources);

            fileSelectPanel1.changeLanguage(info);
            dstPathPanel1.changeLanguage(info);
            authorizeAdvanceInfoPanel1.changeLanguage(info);
            dsLib.RTLComponent(this);
        }

        public void setVisible(bool isVisible) {
            this.Visible = isVisible;
        }

        public void setAuthorizeCtrl(AuthorizeCtrl dc) {
            this.authorizeCtrl = dc;
        }

        #region --IFileSelectOwner--
        public string getFormName() {
            return Name;
        }

        public IFileSelectOwner getIFileSelectOwner() {
            return this;
        }

        /// <summary>
        /// Returns the controller's list object itself, so changes made through it are seen by the
        /// controller and the list view.
        /// </summary>
        public List<IData> getFileList() {
            return authorizeCtrl.authorizeList;
        }
        public int getEncryptedFileType(string filename) {
            return authorizeCtrl.authorizeOwner.getEncryptedFileType(filename);
        }

        public string getFileSubIconByEncryptedFileType(string fullname) {
            return authorizeCtrl.authorizeOwner.getFileSubIconByEncryptedFileType(fullname);
        }

        public string getMsg_InfoMsg_EncryptForm_Msg9() {
            return dsLib.getResString("InfoMsg_EncryptForm_Msg9");
        }

        public DSFormLib getDSLib() {
            return dsLib;
        }

        /// <summary>
        /// On success the job runs synchronously and the form closes without a prompt, since
        /// Close() clears isConfirmClose; if validation or the job fails, the buttons disabled by
        /// addSelectFile_OwnerDoing are enabled again.
        /// </summary>
        public void ownerDoing() {
            if (checkDecryptJB()) {
                if (authorizeCtrl.online_authorizeDo_authorize()) {
                    Close();
                } else {
                    enableDecryptButton();
                }
            } else {
                enableDecryptButton();
            }
        }

        #endregion --IFileSelectOwner--

        Form IFileSelectOwner.getOwnerForm() {
            return this;
        }

        /// <summary>
        /// Every item is cast before any is added, so a non-AuthorizeFile item throws and leaves
        /// authorizeList unchanged.
        /// </summary>
        void IFileSelectOwner.addRange(List<IData> range) {
            List<IData> DLData = new List<IData>();
            foreach (IData dInfo in range) {
                DLData.Add(((AuthorizeFile)dInfo));
            }
            authorizeCtrl.authorizeList.AddRange(DLData);
        }

        /// <summary>
        /// Rebinds the list view to the shared list; the argument is not used.
        /// </summary>
        void IFileSelectOwner.buildList(bool isTrue) {
            this.fileSelectPanel1.fileListView.Objects = this.authorizeCtrl.authorizeList;
        }

        IData IFileSelectOwner.createDataInstance(string filename) {
            return new AuthorizeFile(dsLib, authorizeCtrl.authorizeOwner, filename);
        }
        /// <summary>
        /// Returning true means the file is rejected: it is already listed by full path, it lies
        /// inside a .wnjbk folder, or the owner filters it.
        /// </summary>
        bool IFileSelectOwner.checkIsInFileList(IData data, WaitingCancelForm wf) {
            AuthorizeFile decryptFile = (AuthorizeFile)data;

            foreach (IData d in authorizeCtrl.authorizeList) {
                if (((AuthorizeFile)d).fileInfo.FullName.Equals(decryptFile.fileInfo.FullName)) {
                    return true;
                }
            }
            //不能加密加密包
            if (decryptFile.fileInfo.FullName.IndexOf(Path.DirectorySeparatorChar + ".wnjbk" + Path.DirectorySeparatorChar) >= 0) {
                return true;
            }

            if (authorizeCtrl.authorizeOwner.isFilterData(data)) {
                return true;
            }

            return false;
        }

        private void closeJB_Click(object sender, EventArgs e) {
            Close(true);
        }

        /// <summary>
        /// Selects the first tab so path and file messages show beside their fields, then checks
        /// the destination path, a non-empty file list, and a non-null role array; only the role
        /// failure switches to the second tab.
        /// </summary>
        private bool checkDecryptJB() {
            tabControl1.SelectTab(tabPage1);
            if (!dstPathPanel1.checkDecryptJB()) {
                return false;
            }
            if (authorizeCtrl.authorizeList.Count == 0) {
                dsLib.showSystemMsgBox(this, dsLib.getResString("AuthorizeForm_Msg3"));
                return false;
            }
            if (authorizeDM.getAuthorizeRoleIDAry() == null) {
                tabControl1.SelectTab(tabPage2);
                dsLib.showSystemMsgBox(this, dsLib.getResString("AuthorizeForm_Msg13"));
                return false;
            }

            return true;
        }

        #region --加解密按钮--
        /// <summary>
        /// The job runs on a worker thread after the user confirms; this handler does not disable
        /// the buttons itself.
        /// </summary>
        private void decryptJB_Click(object sender, EventArgs e) {
            if (checkDecryptJB()) {
                if (dsLib.showSystemCheckMsgBox(this, dsLib.getResString("AuthorizeForm_Msg5"))) {
                    dsLib.newThread(new ThreadStart(this.authorizeCtrl.online_authorizeDo_authorize_Void)).Start();
                }
            }
        }
        #endregion --加解密按钮--

        #region --窗体初始化--
        public void addSelectFile(string[] files) {
            this.fileSelectPanel1.addSelectFile(files);
        }
        /// <summary>
        /// Blocks OK, Cancel, the window close button and the Escape key while an action is
        /// running.
        /// </summary>
        public void disableDecryptButton() {
            isInActionTime = true;
            okJB.Enabled = false;
            cancelJB.Enabled = false;
            dsLib.getGUtilCtrl().disableCloseButton(this.Handle.ToInt32());
        }
        public void enableDecryptButton() {
            okJB.Enabled = true;
            cancelJB.Enabled = true;
            dsLib.getGUtilCtrl().enableCloseButton(this.Handle.ToInt32());
            isInActionTime = false;
        }

        /// <summary>
        /// Disables the buttons before adding so the user cannot act while the files load; they are
        /// enabled again in ownerDoing.
        /// </summary>
        public void addSelectFile_OwnerDoing(string[] files) {
            disableDecryptButton();
            this.addSelectFile(files);
        }

        private void DecryptForm_Load(object sender, EventArgs e) {
            ownerThread = Thread.CurrentThread;
            dsLib.putToLangUIList(this);
        }

        /// <summary>
        /// Returns the resource key rather than the resolved text, unlike
        /// getMsg_InfoMsg_EncryptForm_Msg9, which resolves it through getResString.
        /// </summary>
        public string getMsg_InfoMsg_EncryptForm_Msg4()
        {
            return "InfoMsg_EncryptForm_Msg4";
        }

        public string getMsg_InfoMsg_EncryptForm_Msg5()
        {
            return "InfoMsg_EncryptForm_Msg5";
        }

        public string getMsg_InfoMsg_EncryptForm_Msg2()
        {
            return "InfoMsg_EncryptForm_Msg2";
        }

        public string getMsg_InfoMsg_EncryptForm_Msg3()
        {
            return "InfoMsg_EncryptForm_Msg3";
        }

        #endregion --窗体初始化--

        #region --窗体关闭--

        /// <summary>
        /// Unregisters from language updates and clears the controller's link back to this form
        /// before saving the list view state.
        /// </summary>
        private void DecryptForm_FormClosed(object sender, FormClosedEventArgs e) {
            dsLib.removeFromLangUIList(this);
            this.authorizeCtrl.authorizeForm = null;

            try {
                byte[] objectListViewState = this.fileSelectPanel1.fileListView.SaveState();
                string filename = dsLib.getFormOwner().getUserConfigPath(this.Name + ".state");
                FileStream fitreeConfigFile = null;
                // An existing state file is truncated and overwritten, and a missing one is
                // created; any error is logged and does not stop the form from closing.
                if (File.Exists(filename)) {
                    fitreeConfigFile = new FileStream(filename, FileMode.Truncate);
                } else {
                    fitreeConfigFile = new FileStream(filename, FileMode.CreateNew);
                }
                fitreeConfigFile.Write(objectListViewState, 0, objectListViewState.Length);
                fitreeConfigFile.Flush();
                fitreeConfigFile.Close();
            } catch (Exception exception) {
                dsLib.logException(exception);
            }
        }

        private void DecryptForm_Move(object sender, EventArgs e) {
        }

        /// <summary>
        /// Escape closes with the confirmation prompt, and only when no action is running.
        /// </summary>
        private void DecryptForm_KeyDown(object sender, KeyEventArgs e) {
            if (!isInActionTime) {
                if (Keys.Escape == e.KeyCode) {
                    Close(true);
                }
            }
        }

        public void Close() {
            isConfirmClose = false;
            base.Close();
        }

        public void Close(bool iscc) {
            isConfirmClose = iscc;
            base.Close();
        }
        
        /// <summary>
        /// Cancels the close only when confirmation is on, the controller reports a pending job,
        /// and the user declines the prompt.
        /// </summary>
        private void DecryptForm_FormClosing(object sender, FormClosingEventArgs e) {
            if (isConfirmClose) {
                if (authorizeCtrl.online_authorizeDo_hasJob()) {
                    if (!dsLib.showSystemCheckMsgBox(this, dsLib.getResString("InfoMsg_EncryptForm_Msg1"))) {
                        e.Cancel = true;
                    }
                }
            }
        }

        private void EncryptForm_Shown(object sender, EventArgs e)
        {
            dsLib.formShown(this);
        }
        #endregion --窗体关闭-- 

    }
}
