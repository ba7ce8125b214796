/*
 * Drives the authorize window. It opens at most one AuthorizeAdvanceForm and binds its file list
 * view to authorizeList. When a run starts, it checks the destination folder and resets each
 * listed file. It then passes each file to AuthorizeFile.authorizeFile under a cancellable waiting
 * form and reports the ok, error and skipped counts. The form and the list are created together in
 * online_authorizeDo and dropped together in setLogoutSuccessUI.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;

using BrightIdeasSoftware;

using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using DSLib.com.lanmeno.dslib.form.ctrl;

namespace DSLib.com.lanmeno.dslib.form.authorize.data
{
	/***
	 * This AuthorizeCtrl is logic ctrl for AuthorizeForm
	 * 
	 * form: AuthorizeForm
	 * form-DM: AuthorizeDataModel
	 * : authorizeList 
	 * <= authorizeOwner.authorizeFile_UserMode
	 */
	public class AuthorizeCtrl
	{
		/// <summary>
		/// Status code passed to logClientSetFileRoleToken after a file's role token has been set
		/// successfully.
		/// </summary>
		public const int LOG_SETFILEROLETOKEN_COMPLETE = 1;
	
		private DSFormLib dsLib;
		
		public IAuthorizeFormOwner authorizeOwner;
		/// <summary>
		/// Non-null only while the window is open; online_authorizeDo uses it to keep a single
		/// instance.
		/// </summary>
		public AuthorizeAdvanceForm authorizeForm;
		/// <summary>
		/// Created empty each time the window opens and bound to its list view; the loops cast
		/// every entry to AuthorizeFile, so only AuthorizeFile objects may be added.
		/// </summary>
		public List<IData> authorizeList;
		
		public AuthorizeCtrl (DSFormLib lib, IAuthorizeFormOwner owner)
		{
			dsLib = lib;
			authorizeOwner = owner;
		}
		
		/// <summary>
		/// Closes the window and drops the list, so the next online_authorizeDo builds both anew.
		/// </summary>
		public void setLogoutSuccessUI() {
			if (authorizeForm != null) {
				authorizeForm.Close ();
				authorizeForm = null;
			}
			if (authorizeList != null) {
				authorizeList = null;
			}
		}
		
		public bool online_authorizeDo_hasWorkingForm() {
			if (authorizeForm != null) {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// True when at least one file is still in State_Init, meaning it is waiting to be
		/// processed; false for a null or empty list.
		/// </summary>
		public bool online_authorizeDo_hasJob() {
			if (authorizeList == null || authorizeList.Count == 0) {
				return false;
			}
			foreach (AuthorizeFile af in authorizeList) {
				if (af.state == AuthorizeFile.State_Init) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// If a window already exists it is only brought to the front, and its list and entries are
		/// kept.
		/// </summary>
		public void online_authorizeDo() {
			if (authorizeForm != null) {
				authorizeForm.Activate ();
				return;
			}
			// The new list must exist before SetObjects binds it to the view below.
			authorizeList = new List<IData> ();
			authorizeOwner.initBeforeShowForm ();
			
			authorizeForm = new AuthorizeAdvanceForm ();
			authorizeForm.initAuthorizeForm (dsLib);
			authorizeForm.setAuthorizeCtrl (this);
			authorizeForm.fileSelectPanel1.fileListView.SetObjects (authorizeList);
			authorizeForm.fileSelectPanel1.fileListView.BuildList (true);
			
			dsLib.showForm (authorizeForm, null);
		}
		
		public void online_authorizeDo(string[] selectFiles) {
			online_authorizeDo ();
			if (authorizeForm == null) { // current don't has authorizeForm;
				return;
			}
			authorizeForm.addSelectFile (selectFiles);
		}

		/// <summary>
		/// Disables the decrypt button for the length of the run; the bool result of the run is
		/// discarded here.
		/// </summary>
		public void online_authorizeDo_authorize_Void() {
			authorizeForm.disableDecryptButton ();
			online_authorizeDo_authorize ();
			authorizeForm.enableDecryptButton();
		}
		
		/// <summary>
		/// Returns true only when every listed file succeeded. It returns false on a failed check,
		/// on any error, or when a cancel leaves files unprocessed.
		/// </summary>
		public bool online_authorizeDo_authorize() {
			AuthorizeAdvanceForm aaf = this.authorizeForm;
			// In source-decrypt mode no destination folder is used, so dstPath stays empty and the
			// folder checks are skipped.
			bool decryptDS55 = aaf.dstPathPanel1.isSourceDecrypt ();
			
			string dstPath = "";
			if (!decryptDS55) {
				dstPath = aaf.dstPathPanel1.getDstPath ();
				if (dstPath.Length == 0) {
					dsLib.showSystemMsgBox (dsLib.getResString ("AuthorizeForm_Msg6"));
					return false;
				}
				DirectoryInfo di = new DirectoryInfo (dstPath);
				if (!di.Exists) {
					dsLib.showSystemMsgBox (dsLib.getResString ("AuthorizeForm_Msg7"));
					return false;
				}
				// Normalised to the full path with a trailing backslash, e.g. "D:\out" becomes
				// "D:\out\", so isInVault and the file step see one form.
				dstPath = di.FullName;
				if (!dstPath.EndsWith ("\\")) {
					dstPath += "\\";
				}
				
				if (authorizeOwner.isInVault (dstPath)) {
					dsLib.showSystemMsgBox (dsLib.getResString ("AuthorizeForm_Msg14"));
					return false;
				}
			}
			
			if (authorizeList.Count == 0) {
				dsLib.showSystemMsgBox (dsLib.getResString ("AuthorizeForm_Msg8"));
				return false;
			}
			// Filtered files keep State_Filter, because resetToInit skips them, and so they are
			// counted as errors in the loop below.
			foreach (AuthorizeFile af in authorizeList) {
				af.resetToInit ();
			}
			aaf.fileSelectPanel1.fileListView.BuildList (true);
			
			WaitingCancelForm wcForm = dsLib.showWaitingCancelForm(aaf, "");
			int processOk = 0, processError = 0, processCount = 0;
			
			string privateKey = authorizeOwner.getPrivateKey ();
			int[] roleIDAry = aaf.getAuthorizeDM().getAuthorizeRoleIDAry ();
			int[] aclAry = aaf.getAuthorizeDM().getAuthorizeRoleAclAry ();
			bool checkForAll = false;
			bool isOverwrite = false;
			bool isCancel = false;
			// Because of the short-circuit, files not in State_Init never reach authorizeFile and
			// are counted in processError.
			foreach (AuthorizeFile af in authorizeList) {
				if (wcForm.isCancel) {
					break;
				}
				
				String txt = String.Format(dsLib.getResString("AuthorizeForm_Msg10"), ++processCount, aaf.fileSelectPanel1.fileListView.Items.Count, af.fileInfo.FullName);
				wcForm.setMsg (
					txt);
				af.setAuthorizeForm(aaf);
				if (af.state == AuthorizeFile.State_Init
					&& af.authorizeFile(decryptDS55,
					                dstPath,
					                privateKey,
					                roleIDAry,
					                aclAry,
					                wcForm,
					                ref isOverwrite,
					                ref checkForAll,
					                ref isCancel)
				) {
					++processOk;
				} else {
					++processError;
				}
				// authorizeFile can set isCancel, for example from the overwrite prompt; copying
				// it into wcForm makes the summary below use the cancel message.
				if (isCancel) {
					wcForm.isCancel = true;
					break;
				}
			}
			aaf.fileSelectPanel1.fileListView.BuildList (true);
			// The flag is read before the waiting form is closed.
			bool cancel = wcForm.isCancel;
			dsLib.closeWaitingCancelForm (wcForm);
			
			if (cancel) {
				// The third number is the count left unprocessed: with 10 items, 3 ok and 2
				// errors, 5 are reported as skipped.
				string msg = String.Format (
					dsLib.getResString ("AuthorizeForm_Msg11"),
					processOk, processError, aaf.fileSelectPanel1.fileListView.Items.Count - processOk - processError);
				authorizeOwner.debug (
					msg + " [" + (long) wcForm.workTime.TotalMilliseconds + " ms]");
				dsLib.showSystemMsgBox (aaf, msg, MessageBoxIcon.Information);
			} else {
				string msg = String.Format (dsLib.getResString ("AuthorizeForm_Msg12"), processOk, processError);
				authorizeOwner.debug (
					msg + " [" + (long) wcForm.workTime.TotalMilliseconds + " ms]");
				dsLib.showSystemMsgBox (aaf, msg, MessageBoxIcon.Information);
			}
			// Any error or any unprocessed item makes the run count as failed.
			if (processError > 0 || aaf.fileSelectPanel1.fileListView.Items.Count - processOk - processError > 0) {
				return false;
			}
			return true;
		}
		
	}
	
}
