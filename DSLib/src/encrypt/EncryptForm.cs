/*
 * Shows a window where the user collects files into a list and starts encrypting them, passing the
 * work to an EncryptCtrl. initEncryptForm must be called with the library object before the form
 * loads. After that, the file-select and destination-path panels call back through the implemented
 * interfaces to read and extend encryptCtrl.encryptList. The encryption run starts on a separate
 * thread. disableDecryptButton and enableDecryptButton move to the form's thread before they lock
 * or unlock the buttons, the window's close button and the Escape key. Closing asks for
 * confirmation while a job is pending, unless the plain Close() overload was used. On close, the
 * list view layout is saved to a per-user state file.
 */
using DSLib.com.lanmeno.dslib.form.encrypt.data;

using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using BrightIdeasSoftware;

namespace DSLib.com.lanmeno.dslib.form.encrypt
{
	public partial class EncryptForm : System.Windows.Forms.Form, ILanguageForm,
						global::DSLib.com.lanmeno.dslib.form.ctrl.IFileSelectOwner,
						global::DSLib.com.lanmeno.dslib.form.common.ctrl.IFileSelectPanel,
                                                   global::DSLib.com.lanmeno.dslib.form.common.ctrl.IDstPathPanel
	{
		/// <summary>
		/// Set by initEncryptForm. Load, Shown and most other members use it, so initialisation has
		/// to come first.
		/// </summary>
		private DSFormLib dsLib;
		/// <summary>
		/// Holds the thread that ran Load. changeLanguage sets its cultures, and skips that step
		/// while this is still null before the first Load.
		/// </summary>
		private System.Threading.Thread ownerThread;
		
		/// <summary>
		/// Supplied through setEncryptCtrl. It holds the file list that both panels edit, and
		/// releaseFromCtrl clears its back-reference to this form on close.
		/// </summary>
		private EncryptCtrl encryptCtrl;
		/// <summary>
		/// True from disableDecryptButton until enableDecryptButton. While it is set, Escape does
		/// not close the form.
		/// </summary>
		private bool isInActionTime;


		public EncryptForm()
		{
			InitializeComponent();
            // Runs after InitializeComponent, because the controls whose images are rescaled must
            // already exist.
            global::DSLib.com.lanmeno.dslib.util.HighDpiHelper.AdjustControlImagesDpiScale(this);
        }
		
		/// <summary>
		/// Copies the owner's always-on-top setting once. Each panel receives this form as its
		/// owner, so the panels' callbacks reach the interface methods below. Right-to-left
		/// handling runs last, after both panels are initialised.
		/// </summary>
		public void initEncryptForm(DSFormLib lib) 
		{
			this.dsLib = lib;
    		this.TopMost = this.dsLib.getFormOwner().isAlwaysOnTop();

            this.fileSelectPanel1.initFileSelectPanel(this.dsLib, this);
            this.dstPathPanel1.initPanel(this.dsLib, this);

            this.dsLib.RTLComponent((Control)this);
		}
		
		#region implements ILanguageForm
		
		/// <summary>
		/// Sets the owning thread's cultures before reading resources, so the lookups that follow
		/// resolve in the new language. It then reapplies text to the form, its components and both
		/// panels. GetType() makes the resources match the runtime type, including a derived form.
		/// </summary>
		void ILanguageForm.changeLanguage(System.Globalization.CultureInfo info) 
		{
			if ( this.ownerThread != null ) {
				this.ownerThread.CurrentCulture = info;
				this.ownerThread.CurrentUICulture = info;
			}
			
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(GetType());
			
			resources.ApplyResources(this, "$this");
			
			this.dsLib.ApplyResouce(this, resources);
			this.dsLib.ApplyResouce(this.components, resources);
			
            this.fileSelectPanel1.changeLanguage(info);
            this.dstPathPanel1.changeLanguage(info);

            dsLib.RTLComponent((Control)this);
		}
		#endregion
		
		public void setVisible(bool isVisible)
		{
			this.Visible = isVisible;
		}
		
		public void setEncryptCtrl(EncryptCtrl dc)
		{
			encryptCtrl = dc;
		}
		
		public void disableDecryptButton()
		{
			// The batch calls this from its worker thread; the buttons and Handle belong to the
			// form's thread.
			if ( this.InvokeRequired ) {
				this.Invoke(new MethodInvoker(disableDecryptButton));
				return;
			}
			// The flag is raised before the buttons are locked and cleared only after they are
			// unlocked in enableDecryptButton.
			isInActionTime = true;
			
			this.decryptJB.Enabled = false;
			this.closeJB.Enabled = false;
			this.dsLib.getGUtilCtrl().disableCloseButton(this.Handle.ToInt32());
		}
		
		/// <summary>
		/// Mirrors disableDecryptButton and marshals to the form's thread in the same way.
		/// </summary>
		public void enableDecryptButton()
		{
			if ( this.InvokeRequired ) {
				this.Invoke(new MethodInvoker(enableDecryptButton));
				return;
			}
			this.decryptJB.Enabled = true;
			this.closeJB.Enabled = true;
			this.dsLib.getGUtilCtrl().enableCloseButton(this.Handle.ToInt32());
			
			isInActionTime = false;
		}

        /// <summary>
        /// These four return the resource key itself and do not resolve it.
        /// getMsg_InfoMsg_EncryptForm_Msg9 below resolves its key through getResString instead.
        /// </summary>
        public string getMsg_InfoMsg_EncryptForm_Msg4() {
            return  "InfoMsg_EncryptForm_Msg4";
        }
     
        public string getMsg_InfoMsg_EncryptForm_Msg5() {
            return  "InfoMsg_EncryptForm_Msg5";
        }
     
        public string getMsg_InfoMsg_EncryptForm_Msg2() {
            return  "InfoMsg_EncryptForm_Msg2";
        }
     
        public string getMsg_InfoMsg_EncryptForm_Msg3() {
            return  "InfoMsg_EncryptForm_Msg3";
        }

        #region implements IFileSelectPanel
        public string getFormName() {
            return this.Name;
        }
        #endregion

        #region implements IFileSelectOwner
        public ctrl.IFileSelectOwner getIFileSelectOwner() {
            return this;
        }

        /// <summary>
        /// Returns the controller's own list object, so anything a caller adds or removes changes
        /// the set of files that will be encrypted.
        /// </summary>
        public List<ctrl.IData> getFileList() {
            return this.encryptCtrl.encryptList;
        }

        public int getEncryptedFileType(string filename) {
            return this.encryptCtrl.encryptOwner.getEncryptedFileType(filename);
        }

        public string getFileSubIconByEncryptedFileType(string fullname) {
            return this.encryptCtrl.encryptOwner.getFileSubIconByEncryptedFileType(fullname);
        }

        public string getMsg_InfoMsg_EncryptForm_Msg9() {
            return this.dsLib.getResString("InfoMsg_EncryptForm_Msg9");
        }
        #endregion

        #region implements IDstPathPanel

        public DSFormLib getDSLib() {
            return this.dsLib;
        }

        /// <summary>
        /// If validation passes and the encryption returns true, the form closes through Close(),
        /// which skips the pending-job prompt. On every other path the buttons are unlocked again.
        /// </summary>
        public void ownerDoing() {
            if ( this.checkDecryptJB() ) {
                if (this.encryptCtrl.online_encryptDo_encrypt())
                    this.Close();
                else
                  this.enableDecryptButton();
                return;
            }
            this.enableDecryptButton();
        }

        Form ctrl.IFileSelectOwner.getOwnerForm() {
            return this;
        }

        /// <summary>
        /// Appends without checking for duplicates; that test is done in checkIsInFileList.
        /// </summary>
        void ctrl.IFileSelectOwner.addRange(List<ctrl.IData> range) {
           this.encryptCtrl.encryptList.AddRange(range);
        }

        /// <summary>
        /// Ignores its argument and rebinds the whole controller list to the view.
        /// </summary>
        void ctrl.IFileSelectOwner.buildList(bool isTrue) {
            this.fileSelectPanel1.fileListView.Objects = encryptCtrl.encryptList;
        }

        ctrl.IData ctrl.IFileSelectOwner.createDataInstance(string filename) {
            return new EncryptFile(this.dsLib, this.encryptCtrl.encryptOwner, filename);
        }
    
        /// <summary>
        /// A file counts as already listed when its full path equals an entry's path. Equals
        /// compares case-sensitively, so "C:\a.txt" and "c:\A.txt" are treated as different files.
        /// </summary>
        bool ctrl.IFileSelectOwner.checkIsInFileList(ctrl.IData data, WaitingCancelForm wf) {
            EncryptFile   loadData = (EncryptFile)data;
            foreach ( ctrl.IData edata in encryptCtrl.encryptList ) {
                if ( ((EncryptFile)edata).fileInfo.FullName.Equals(loadData.fileInfo.FullName) ) {
                    return true;
                }
            }
            // Paths inside a ".wnjbk" folder and filtered data are reported as already present,
            // so they are never added.
            if ( loadData.fileInfo.FullName.IndexOf(Path.DirectorySeparatorChar + ".wnjbk" + Path.DirectorySeparatorChar)>=0 ) {
                return true;
            }
            if ( this.encryptCtrl.encryptOwner.isFilterData(data) )
                return true;
            return false;
        }
        #endregion

        void closeJB_Click(object sender, EventArgs e)
        {
            // Passes true, so a pending job still triggers the confirmation prompt in FormClosing.
            this.Close(true);
        }
        
        /// <summary>
        /// The destination panel is checked first. Only if it passes does an empty file list show
        /// Msg6 and return false.
        /// </summary>
        protected virtual bool checkDecryptJB() {
            if ( !dstPathPanel1.checkDecryptJB() )
                return false;
            
            if ( encryptCtrl.encryptList.Count == 0 ) {
            	this.dsLib.showSystemMsgBox(this, this.dsLib.getResString("InfoMsg_EncryptForm_Msg6"));
            	return false;
            }
            return true;
        }

        /// <summary>
        /// The confirmation prompt appears only after validation succeeds. The encryption then runs
        /// on a new thread so the form's thread stays free.
        /// </summary>
        protected virtual void decryptJB_Click(object sender, EventArgs e)
        {
            if ( checkDecryptJB() && this.dsLib.showSystemCheckMsgBox(this, dsLib.getResString("InfoMsg_EncryptForm_Msg8")) ) {
                this.dsLib.newThread(new System.Threading.ThreadStart(encryptCtrl.online_encryptDo_encrypt_Void)).Start();
            }
        }

        public void addSelectFile(string[] files)
        {
           this.fileSelectPanel1.addSelectFile(files);
        }

        /// <summary>
        /// The buttons are locked before the panel receives the files. ownerDoing unlocks them
        /// again unless it closes the form.
        /// </summary>
        public void addSelectFile_OwnerDoing(string[] files)
        {
            this.disableDecryptButton();
            this.fileSelectPanel1.addSelectFile_OwnerDoing(files);
        }

        void DecryptForm_Load(object sender, EventArgs e)
        {
            // Records the UI thread for changeLanguage and registers the form for language
            // updates.
            this.ownerThread = System.Threading.Thread.CurrentThread;
            this.dsLib.putToLangUIList(this);
        }

        /// <summary>
        /// Unregisters the form and detaches it from the controller before saving the list view
        /// layout to "&lt;Name&gt;.state". An existing file is truncated and a missing one is
        /// created. Any failure is only logged.
        /// </summary>
        void DecryptForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.dsLib.removeFromLangUIList(this);
            this.releaseFromCtrl();

            try {
                byte[] sss = this.fileSelectPanel1.fileListView.SaveState();

                string stateFile = this.dsLib.getFormOwner().getUserConfigPath(this.Name + ".state");
                FileStream fos = null;
                if (File.Exists(stateFile))
                {
                    fos = new FileStream(stateFile, FileMode.Truncate);
                }
                else
                {
                    fos = new FileStream(stateFile, FileMode.CreateNew);
                }
                fos.Write(sss, 0, sss.Length);
                fos.Flush();
                fos.Close();
            }
            catch ( Exception ex ) {
                this.dsLib.logException(ex);
            }
        }

        /// <summary>
        /// The controller lets go of the closed form, so its next open builds a new one.
        /// </summary>
        protected virtual void releaseFromCtrl()
        {
            this.encryptCtrl.encryptForm = null;
        }

        void DecryptForm_Move(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Relies on KeyPreview, set in InitializeComponent, so the form sees Escape before its
        /// child controls do. Escape uses Close(true), so the job confirmation still applies.
        /// </summary>
        void DecryptForm_KeyDown(object sender, KeyEventArgs e)
        {
        	if ( !isInActionTime ) {
				if ( e.KeyCode == Keys.Escape ) {
					this.Close(true);
				}
			}
        }

        /// <summary>
        /// Read by FormClosing: Close() clears it and Close(bool) sets it. Because Close is hidden
        /// with new, a call made through a plain Form reference reaches base Close and leaves this
        /// flag at its last value.
        /// </summary>
        protected bool isConfirmClose = true;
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

        /// <summary>
        /// Asks only when the flag is set and the controller reports a job. If the user declines,
        /// the close is cancelled.
        /// </summary>
        protected virtual void DecryptForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if ( isConfirmClose ) {
                if ( this.encryptCtrl.online_encryptDo_hasJob() ) {
                    if ( !this.dsLib.showSystemCheckMsgBox(this, dsLib.getResString("InfoMsg_EncryptForm_Msg1")) ) {
                        e.Cancel = true;
                    }
                }
            }
        }

        void EncryptForm_Shown(object sender, EventArgs e)
        {
            dsLib.formShown(this);
        }


	}
	
}
