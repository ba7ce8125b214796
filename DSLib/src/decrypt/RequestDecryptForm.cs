/*
 * A Windows Forms dialog that gathers files and a decrypt request (target group, reason, start
 * date), checks them, and hands the work to a DecryptCtrl that runs it on a background thread. The
 * file list is shared: decryptCtrl.requestList is both what the embedded FileSelectPanel fills
 * through IFileSelectOwner and what the list view shows. Callers must call initRequestDecryptForm
 * and setDecryptCtrl before showing the form, because Load uses dsLib and Shown uses decryptCtrl.
 * Shown loads the groups on a worker thread, which marshals back to the UI thread. Closing saves
 * the list view layout to a per-user state file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;
using BrightIdeasSoftware;
using System.Globalization;
using System.Resources;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSLib.com.lanmeno.dslib.form.decrypt.data;
using System.Threading;
using DSLib.com.lanmeno.dslib.util;
using DSLib.com.lanmeno.dslib.form.common.ctrl;
using DSLib.com.lanmeno.dslib.form.common;

namespace DSLib.com.lanmeno.dslib.form.decrypt {
	public partial class RequestDecryptForm : Form, ILanguageForm, IFileSelectOwner, IFileSelectPanel {

		private DSFormLib dsLib;
		private Thread ownerThread;

		private DecryptCtrl decryptCtrl;

		/// <summary>
		/// True while disableDecryptButton is in effect; it stops Escape from closing the form.
		/// </summary>
		private bool isInActionTime = false;

		public RequestDecryptForm() {
			InitializeComponent();

			HighDpiHelper.AdjustControlImagesDpiScale(this);
		}

		/// <summary>
		/// Must run before the form loads, since the Load handler registers the form with dsLib for
		/// language changes.
		/// </summary>
		public void initRequestDecryptForm(DSFormLib lib) {
			dsLib = lib;
			this.TopMost = dsLib.getFormOwner().isAlwaysOnTop();

			this.fileSelectPanel1.initFileSelectPanel(dsLib, this);

			dsLib.RTLComponent(this);
		}

		/// <summary>
		/// ownerThread is captured in Load, so before Load only the resources are reapplied and no
		/// thread culture is changed.
		/// </summary>
		void ILanguageForm.changeLanguage(CultureInfo info) {
			if (ownerThread != null) {
				ownerThread.CurrentCulture = info;
				ownerThread.CurrentUICulture = info;
			}

			ComponentResourceManager manager = new ComponentResourceManager(typeof(RequestDecryptForm));
			manager.ApplyResources(this, "$this");

			dsLib.ApplyResouce(this, manager);
			dsLib.ApplyResouce(this.components, manager);

			fileSelectPanel1.changeLanguage(info);

			dsLib.RTLComponent(this);
		}

		public void setVisible(bool isVisible) {
			this.Visible = isVisible;
		}

		public void setDecryptCtrl(DecryptCtrl dc) {
			this.decryptCtrl = dc;
		}

		/// <summary>
		/// Disables the request and close buttons and the window's close box. enableDecryptButton
		/// reverses this and clears the flag last.
		/// </summary>
		public void disableDecryptButton() {
			isInActionTime = true;
			button1.Enabled = false;
			button2.Enabled = false;

			dsLib.getGUtilCtrl().disableCloseButton(this.Handle.ToInt32());
		}

		public void enableDecryptButton() {
			button1.Enabled = true;
			button2.Enabled = true;

			dsLib.getGUtilCtrl().enableCloseButton(this.Handle.ToInt32());

			isInActionTime = false;
		}


		public String getFormName() {
			return this.Name;
		}

		public IFileSelectOwner getIFileSelectOwner() {
			return (IFileSelectOwner)this;
		}

		public List<IData> getFileList() {
			return this.decryptCtrl.requestList;
		}

		public int getEncryptedFileType(string filename) {
			return this.decryptCtrl.decryptOwner.getEncryptedFileType(filename);
		}

		public string getFileSubIconByEncryptedFileType(string fullname) {
			return this.decryptCtrl.decryptOwner.getFileSubIconByEncryptedFileType(fullname);
		}

		public string getMsg_InfoMsg_EncryptForm_Msg9() {
			return dsLib.getResString("InfoMsg_DecryptForm_Msg9");
		}

		public DSFormLib getDSLib() {
			return dsLib;
		}

		/// <summary>
		/// On success, Close() closes without the pending-job confirmation. On any failed check or
		/// a failed decrypt, the buttons turned off by addSelectFile_OwnerDoing are turned back on.
		/// </summary>
		public void ownerDoing() {
			if (checkDecryptJB() && this.decryptCtrl.online_decryptDo_decrypt()) {
				this.Close();
			} else {
				enableDecryptButton();
			}
		}

		#region IFileSelectOwner 成員

		Form IFileSelectOwner.getOwnerForm() {
			return this;
		}

		void IFileSelectOwner.addRange(List<IData> range) {
			this.decryptCtrl.requestList.AddRange(range);
		}

		/// <summary>
		/// The argument is ignored; the view is simply rebound to the shared request list.
		/// </summary>
		void IFileSelectOwner.buildList(bool isTrue) {
			this.fileSelectPanel1.fileListView.Objects = this.decryptCtrl.requestList;
		}

		IData IFileSelectOwner.createDataInstance(String filename) {
			return new RequestDecryptFile(dsLib, this.decryptCtrl.decryptOwner, filename);
		}

		/// <summary>
		/// True means the file is skipped: already listed (ordinal, case-sensitive path match),
		/// under a ".wnjbk" folder, or filtered by the owner.
		/// </summary>
		bool IFileSelectOwner.checkIsInFileList(IData data, WaitingCancelForm wf) {
			RequestDecryptFile file = (RequestDecryptFile)data;

			foreach (RequestDecryptFile df in this.decryptCtrl.requestList) {
				if (df.fileInfo.FullName.Equals(file.fileInfo.FullName)) {
					return true;
				}
			}

			// Separators on both sides mean only a whole folder named ".wnjbk" matches:
			// C:\a\.wnjbk\f.txt is skipped, but C:\a\x.wnjbk.txt is not.
			if (file.fileInfo.FullName.IndexOf(Path.DirectorySeparatorChar + ".wnjbk" + Path.DirectorySeparatorChar) >= 0) {
				return true;
			}

			//额外过滤
			if (decryptCtrl.decryptOwner.isFilterData_Upload(data)) {
				return true;
			}

			return false;
		}

		#endregion

		#region 事件處理
		private void updateGroupJB_Click(object sender, EventArgs e) {
			this.updateGroupRun();
		}

		/// <summary>
		/// Groups are fetched on the calling thread, which is a worker thread when started from
		/// Shown. The combo box is then rebuilt on the UI thread. groupTable maps ID to name for
		/// checkDecryptJB. An empty array shows a message and clears the box, and null just clears
		/// it. Either way the DataSource is null, so checkDecryptJB will reject the request.
		/// </summary>
		public void updateGroupRun() {
			GroupInfo[] groups = decryptCtrl.decryptOwner.listUserGroup();
			MethodInvoker apply = delegate {
			groupTable = new System.Collections.Hashtable();
			list = new System.Data.DataTable();
			list.Columns.Add(new System.Data.DataColumn("Name", typeof(string)));
			list.Columns.Add(new System.Data.DataColumn("Id", typeof(string)));

			if (groups != null && groups.Length > 0) {
				int i = 0;
				foreach (GroupInfo info in groups) {
					list.Rows.Add(list.NewRow());
					// The display text joins name and ID, for example name "Sales" with ID "12"
					// shows "Sales(12)", while the ID alone is the value. Hashtable.Add throws if
					// two groups share an ID.
					list.Rows[i][0] = info.Name + "(" + info.ID + ")";
					list.Rows[i][1] = info.ID;
					groupTable.Add(info.ID, info.Name);
					i++;
				}
				groupCB.DataSource = list;
				groupCB.DisplayMember = "Name";
				groupCB.ValueMember = "Id";
				
				this.Activate();
				return;
			} else {
				if (groups != null && groups.Length == 0) {
					dsLib.showSystemMsgBox(this, this.dsLib.getResString("InfoMsg_RequestOfflineAgentForm_Msg1"));
					groupCB.DataSource = null;
					groupCB.Focus();
				} else {
					groupCB.DataSource = null;
				}
			}
			};
			// The click handler calls this directly on the UI thread, while Shown calls it from a
			// worker thread.
			if (this.InvokeRequired) {
				try {
					this.Invoke(apply);
				} catch (InvalidOperationException) {
					// The form was closed while the list loaded.
				}
			} else {
				apply();
			}
		}


		private void closeJB_Click(object sender, EventArgs e) {
			this.Close(true);
		}

		/// <summary>
		/// Checks run in order: group, reason, file count, per-request limit, network. The first
		/// failure shows its message and stops the rest. groupID, groupName and startTimeLong are
		/// set once a group is chosen, even if a later check fails.
		/// </summary>
		private bool checkDecryptJB() {
			if (groupCB.DataSource == null) {
				tabControl.SelectTab(requestPage);
				validateTip.Show(dsLib.getResString("InfoMsg_RequestDecryptForm_Msg3"), groupCB, 0, -50, 5000);
				return false;
			} else {
				groupID = (String)groupCB.SelectedValue;
				groupName = (String)groupTable[groupID];
				this.startTimeLong = new GUtilCtrl(dsLib).convertToCLongTime(startDate.Value);
			}

			if (becauseTA.Text.Trim().Length == 0) {
				tabControl.SelectTab(requestPage);
				becauseTA.Focus();
				validateTip.Show(dsLib.getResString("InfoMsg_RequestDecryptForm_Msg4"), becauseTA, 60, -50, 5000);
				return false;
			} else if (becauseTA.Text.Length > 1000) {
				becauseTA.Focus();
				string imsg = string.Format(dsLib.getResString("InfoMsg_RequestOfflineAgentForm_Msg9"), becauseTA.Text.Length);
				validateTip.Show(imsg, becauseTA, 60, -50, 5000);
				return false;
			}

			tabControl.SelectTab(filePage);
			if (decryptCtrl.requestList.Count == 0) {
				dsLib.showSystemMsgBox(this, dsLib.getResString("InfoMsg_RequestDecryptForm_Msg5"));
				return false;
			}


			// -1 means no limit. With a limit of 50, a list of 51 files is rejected.
			if (this.decryptCtrl.decryptOwner.maxOnceRequestDecryptFiles() != -1 && decryptCtrl.requestList.Count > this.decryptCtrl.decryptOwner.maxOnceRequestDecryptFiles()) {
				var msg = string.Format("一次能申請解密檔案的數量限制為 {0} 筆，請確認筆數後再進行申請解密作業。", this.decryptCtrl.decryptOwner.maxOnceRequestDecryptFiles());
				dsLib.showSystemMsgBox(this, msg);				
				return false;
			}

			if (!this.decryptCtrl.decryptOwner.isNetworkAlive()) {
				dsLib.showSystemMsgBox( dsLib.getResString("InfoMsg_DecryptForm_Msg7"));
				return false;
			}

			return true;
		}

		private void requestJB_Click(object sender, EventArgs e) {
			// The upload runs on a new thread only after validation passes and the user confirms.
			if (checkDecryptJB() && dsLib.showSystemCheckMsgBox(this, dsLib.getResString("InfoMsg_RequestDecryptForm_Msg6"))) {
				Thread t = dsLib.newThread(new ThreadStart(this.decryptCtrl.online_decryptRequest_Upload));
				t.Start();
			}
		}

		public void addSelectFile(String[] files) {
			fileSelectPanel1.addSelectFile(files);
		}

		public void addSelectFile_OwnerDoing(String[] files) {
			disableDecryptButton();
			fileSelectPanel1.addSelectFile_OwnerDoing(files);
		}
		#endregion


		private void RequestDecryptForm_Load(object sender, EventArgs e) {
			ownerThread = Thread.CurrentThread;
			dsLib.putToLangUIList(this);
		}

		/// <summary>
		/// The request form reference on the controller is cleared so it no longer points at this
		/// closed form. The list view state goes to "&lt;Name&gt;.state" in the user config folder:
		/// an existing file is truncated, otherwise a new one is created. Any error is logged
		/// instead of thrown.
		/// </summary>
		private void DecryptForm_FormClosed(object sender, FormClosedEventArgs e) {
			dsLib.removeFromLangUIList(this);
			decryptCtrl.requestForm = null;

			try {
				byte[] buffer = fileSelectPanel1.fileListView.SaveState();
				String statepath = dsLib.getFormOwner().getUserConfigPath(this.Name + ".state");
				FileStream stream = null;
				if (System.IO.File.Exists(statepath)) {
					stream = new FileStream(statepath, FileMode.Truncate);
				} else {
					stream = new FileStream(statepath, FileMode.CreateNew);
				}
				stream.Write(buffer, 0, buffer.Length);
				stream.Flush();
				stream.Close();
			} catch (Exception err) {
				dsLib.logException(err);
			}
		}

		/// <summary>
		/// Escape closes with the pending-job confirmation, but is ignored while an action is
		/// running.
		/// </summary>
		private void RequestDecryptForm_KeyDown(object sender, KeyEventArgs e) {
			if (!isInActionTime) {
				if (e.KeyCode == Keys.Escape) {
					this.Close(true);
				}
			}
		}


		/// <summary>
		/// The Close overloads hide Form.Close. Close() turns off the confirmation and Close(true)
		/// keeps it on. A call through a Form reference reaches base Close and leaves this flag as
		/// it was.
		/// </summary>
		private bool isConfirmClose = true;

		public new void Close() {
			isConfirmClose = false;
			base.Close();
		}

		public new void Close(bool iscc) {
			isConfirmClose = iscc;
			base.Close();
		}

		/// <summary>
		/// Asks for confirmation only when it is enabled and the controller reports a pending
		/// request job; declining cancels the close.
		/// </summary>
		private void RequestDecryptForm_FormClosing(object sender, FormClosingEventArgs e) {
			if (isConfirmClose && decryptCtrl.online_decryptRequest_hasJob()) {
				if (!dsLib.showSystemCheckMsgBox(this, dsLib.getResString("InfoMsg_RequestDecryptForm_Msg2"))) {
					e.Cancel = true;
					return;
				}
			}
		}

		/// <summary>
		/// Loading groups on a new thread keeps the shown form responsive while listUserGroup runs.
		/// </summary>
		private void EncryptForm_Shown(object sender, EventArgs e) {
			dsLib.formShown(this);
			Thread t = dsLib.newThread(new ThreadStart(updateGroupRun));
			t.Start();
		}


		private Hashtable groupTable;
		private DataTable list;
		public String groupID;
		public String groupName;
		public long startTimeLong;

		private void becauseTA_KeyDown(object sender, KeyEventArgs e) {
			validateTip.Hide(becauseTA);
		}

		private void tabControl_SelectedIndexChanged(object sender, EventArgs e) {
			validateTip.Hide(becauseTA);
		}

		/// <summary>
		/// Strips every ';' and '|' and moves the caret back by the number removed. For example,
		/// "ab;c|" with the caret at 5 becomes "abc" with the caret at 3. Setting Text fires this
		/// handler again, but nothing is left to remove, so it does not loop.
		/// </summary>
		private void becauseTA_TextChanged(object sender, EventArgs e) {

			int si = becauseTA.SelectionStart;
			int ri = 0;
			bool isf = false;
			int fi = -1;
			String txt = becauseTA.Text;

			while ((fi = txt.IndexOf(';')) != -1) {
				txt = txt.Remove(fi, 1);
				isf = true;
				ri++;
			}
			while ((fi = txt.IndexOf('|')) != -1) {
				txt = txt.Remove(fi, 1);
				isf = true;
				ri++;
			}

			if (isf) {
				validateTip.Show(dsLib.getResString("Validate_Toolip_Msg2"), becauseTA, 60, -50, 5000);
				becauseTA.Text = txt;
				becauseTA.SelectionStart = si - ri;
				becauseTA.ScrollToCaret();
			}
		}

	}
}
