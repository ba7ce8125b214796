using DSLib.com.lanmeno.dslib.form.decrypt.data;
using DSLib.com.lanmeno.dslib.form.encrypt;

using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.decrypt
{
	/// <summary>
	/// EncryptForm's window and flow, run by DecryptCtrl on decryptCtrl.decryptList with the
	/// decrypt texts (DecryptForm.resx) and resource keys, and the owner's limit on files a run.
	/// The three owner interfaces are listed again, so the members below answer for this form in
	/// place of EncryptForm's; the others stay EncryptForm's.
	/// </summary>
	public class DecryptForm : EncryptForm,
						global::DSLib.com.lanmeno.dslib.form.ctrl.IFileSelectOwner,
						global::DSLib.com.lanmeno.dslib.form.common.ctrl.IFileSelectPanel,
						global::DSLib.com.lanmeno.dslib.form.common.ctrl.IDstPathPanel
	{
		private DSFormLib dsLib;

		private DecryptCtrl decryptCtrl;

		public DecryptForm()
		{
			// Names the saved list layout (DecryptForm.state), read when the panel is set up.
			this.Name = "DecryptForm";
			// The decrypt texts (DecryptForm.resx) over EncryptForm's; a language change reads
			// them again.
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DecryptForm));
			resources.ApplyResources(this, "$this");
			foreach ( Control c in this.Controls )
				resources.ApplyResources(c, c.Name);
		}

		public void initDecryptForm(DSFormLib lib)
		{
			this.dsLib = lib;
			this.initEncryptForm(lib);
		}

		public void setDecryptCtrl(DecryptCtrl dc)
		{
			decryptCtrl = dc;
		}

		string common.ctrl.IDstPathPanel.getMsg_InfoMsg_EncryptForm_Msg4() {
			return "InfoMsg_DecryptForm_Msg4";
		}

		string common.ctrl.IDstPathPanel.getMsg_InfoMsg_EncryptForm_Msg5() {
			return "InfoMsg_DecryptForm_Msg5";
		}

		string common.ctrl.IDstPathPanel.getMsg_InfoMsg_EncryptForm_Msg2() {
			return "InfoMsg_DecryptForm_Msg2";
		}

		string common.ctrl.IDstPathPanel.getMsg_InfoMsg_EncryptForm_Msg3() {
			return "InfoMsg_DecryptForm_Msg3";
		}

		List<ctrl.IData> common.ctrl.IFileSelectPanel.getFileList() {
			return this.decryptCtrl.decryptList;
		}

		int common.ctrl.IFileSelectPanel.getEncryptedFileType(string filename) {
			return this.decryptCtrl.decryptOwner.getEncryptedFileType(filename);
		}

		string common.ctrl.IFileSelectPanel.getFileSubIconByEncryptedFileType(string fullname) {
			return this.decryptCtrl.decryptOwner.getFileSubIconByEncryptedFileType(fullname);
		}

		string common.ctrl.IFileSelectPanel.getMsg_InfoMsg_EncryptForm_Msg9() {
			return this.dsLib.getResString("InfoMsg_DecryptForm_Msg9");
		}

		void ctrl.IFileSelectOwner.ownerDoing() {
			// On success this decrypts on the calling thread and closes without confirmation.
			// Every other path re-enables the buttons that addSelectFile_OwnerDoing disabled.
			if ( this.checkDecryptJB() && this.decryptCtrl.online_decryptDo_decrypt() ) {
				this.Close();
				return;
			}
			this.enableDecryptButton();
		}

		void ctrl.IFileSelectOwner.addRange(List<ctrl.IData> range) {
			this.decryptCtrl.decryptList.AddRange(range);
		}

		void ctrl.IFileSelectOwner.buildList(bool isTrue) {
			// isTrue is ignored; assigning Objects rebuilds the whole list from decryptList.
			this.fileSelectPanel1.fileListView.Objects = decryptCtrl.decryptList;
		}

		ctrl.IData ctrl.IFileSelectOwner.createDataInstance(string filename) {
			return new DecryptFile(this.dsLib, this.decryptCtrl.decryptOwner, filename);
		}

		bool ctrl.IFileSelectOwner.checkIsInFileList(ctrl.IData data, WaitingCancelForm wf) {
			// As in EncryptForm: a path already listed (ordinal, case-sensitive), a path inside a
			// ".wnjbk" folder and filtered data all count as present, so they are not added.
			foreach ( ctrl.IData listed in decryptCtrl.decryptList ) {
				if ( listed.fileInfo.FullName.Equals(data.fileInfo.FullName) )
					return true;
			}
			return data.fileInfo.FullName.IndexOf(System.IO.Path.DirectorySeparatorChar + ".wnjbk" + System.IO.Path.DirectorySeparatorChar) >= 0 || this.decryptCtrl.decryptOwner.isFilterData(data);
		}

		protected override bool checkDecryptJB() {
			// The destination is checked first, then an empty list, then the per-run limit.
			if ( !dstPathPanel1.checkDecryptJB() )
				return false;
			if ( decryptCtrl.decryptList.Count == 0 ) {
				this.dsLib.showSystemMsgBox(this, this.dsLib.getResString("InfoMsg_DecryptForm_Msg6"));
				return false;
			}
			// -1 means no per-run limit.
			int maxOnce = this.decryptCtrl.decryptOwner.maxOnceDecryptFiles();
			if ( maxOnce != -1 && decryptCtrl.decryptList.Count > maxOnce ) {
				this.dsLib.showSystemMsgBox(this, string.Format("一次能解密檔案的數量限制為 {0} 筆，請確認筆數後再進行解密作業。", maxOnce));
				return false;
			}
			return true;
		}

		protected override void decryptJB_Click(object sender, EventArgs e) {
			if ( checkDecryptJB() && this.dsLib.showSystemCheckMsgBox(this, dsLib.getResString("InfoMsg_DecryptForm_Msg8")) ) {
				// Decryption runs on a separate thread, so the form stays responsive while it works.
				this.dsLib.newThread(new System.Threading.ThreadStart(decryptCtrl.online_decryptDo_decrypt_Void)).Start();
			}
		}

		protected override void releaseFromCtrl() {
			this.decryptCtrl.decryptForm = null;
		}

		protected override void DecryptForm_FormClosing(object sender, FormClosingEventArgs e) {
			// Asks only while a job exists; declining cancels the close.
			if ( isConfirmClose && this.decryptCtrl.online_decryptDo_hasJob()
					&& !this.dsLib.showSystemCheckMsgBox(this, dsLib.getResString("InfoMsg_DecryptForm_Msg1")) ) {
				e.Cancel = true;
			}
		}
	}
}
