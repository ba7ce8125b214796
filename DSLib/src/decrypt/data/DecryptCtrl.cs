/*
 * Drives two file workflows, each behind its own form: local decryption of DecryptFile entries,
 * and a decryption request that uploads RequestDecryptFile entries and then submits them through
 * the owner. Each workflow keeps its form and list in public fields. Opening a workflow while its
 * form exists only activates that form, and logout closes both forms and drops both lists. The
 * decrypt and upload passes reset every entry, process entries one by one under a cancellable
 * waiting form, and report counts. The owner supplies the private key, vault check, settings and
 * server request.
 */
using BrightIdeasSoftware;
using DSLib;
using DSLib.com.lanmeno.dslib.form.ctrl;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.decrypt.data
{
	public class DecryptCtrl
	{
		private DSFormLib dsLib;

		public IDecryptFormOwner decryptOwner;

		public DecryptForm decryptForm;

		public List<IData> decryptList;

		/// <summary>
		/// Reset to null each time a new request form opens and passed unchanged to
		/// requestDecryptFiles; nothing in this class sets it otherwise.
		/// </summary>
		public string uploadID;

		public RequestDecryptForm requestForm;

		public List<IData> requestList;

		public DecryptCtrl(DSFormLib lib, IDecryptFormOwner owner)
		{
			dsLib = lib;
			decryptOwner = owner;
		}

		public void setLogoutSuccessUI()
		{
			if (decryptForm != null)
			{
				decryptForm.Close();
				decryptForm = null;
			}
			if (decryptList != null)
			{
				decryptList = null;
			}
			if (requestForm != null)
			{
				requestForm.Close();
				requestForm = null;
			}
			if (requestList != null)
			{
				requestList = null;
			}
		}

		/// <summary>
		/// Within this class the field is cleared only by setLogoutSuccessUI.
		/// </summary>
		public bool online_decryptDo_hasWorkingForm()
		{
			if (decryptForm != null)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// True when at least one entry is still in State_Init; an IData that is not a DecryptFile
		/// makes the foreach cast throw.
		/// </summary>
		public bool online_decryptDo_hasJob()
		{
			if (decryptList == null || decryptList.Count == 0)
			{
				return false;
			}
			foreach (DecryptFile decrypt in decryptList)
			{
				if (decrypt.state == DecryptFile.State_Init)
				{
					return true;
				}
			}
			return false;
		}

		public void online_decryptDo()
		{
			if (decryptForm != null)
			{
				decryptForm.Activate();
				return;
			}
			// A fresh, empty list for each new form, which becomes the list view's model through
			// SetObjects below.
			decryptList = new List<IData>();
			decryptOwner.initBeforeShowForm();
			decryptForm = new DecryptForm();
			decryptForm.initDecryptForm(dsLib);
			decryptForm.setDecryptCtrl(this);
			decryptForm.fileSelectPanel1.fileListView.SetObjects(decryptList);
			decryptForm.fileSelectPanel1.fileListView.BuildList();
			dsLib.showForm(decryptForm, null);
		}

		public void online_decryptDo(string[] selectFiles)
		{
			online_decryptDo();
			// Files are added whether the form was just created or already open and only
			// activated.
			if (decryptForm != null)
			{
				decryptForm.addSelectFile_OwnerDoing(selectFiles);
			}
		}

		/// <summary>
		/// The decrypt button stays disabled for the whole pass; the pass's boolean result is
		/// discarded.
		/// </summary>
		public void online_decryptDo_decrypt_Void()
		{
			decryptForm.disableDecryptButton();
			online_decryptDo_decrypt();
			decryptForm.enableDecryptButton();
		}

		public bool online_decryptDo_decrypt()
		{
			// Held in a local so the rest of the pass, lambdas included, keeps using this form
			// even if the field changes meanwhile.
			DecryptForm decryptForm = this.decryptForm;
			bool isSourceDecrypt = decryptForm.dstPathPanel1.isSourceDecrypt();
			string dst = "";
			if (!isSourceDecrypt)
			{
				// Read through Invoke so the path is fetched on the form's thread, as the other
				// list reads and message boxes below are.
				dst = (string)decryptForm.Invoke(new Func<string>(decryptForm.dstPathPanel1.getDstPath));
				if (dst.Length == 0)
				{
					dsLib.showSystemMsgBox(dsLib.getResString("InfoMsg_DecryptCtrl_Msg1"));
					return false;
				}
				DirectoryInfo directoryInfo = new DirectoryInfo(dst);
				if (!directoryInfo.Exists)
				{
					dsLib.showSystemMsgBox(dsLib.getResString("InfoMsg_DecryptCtrl_Msg2"));
					return false;
				}
				// Normalized to a full path with a trailing backslash, e.g. D:\out becomes
				// D:\out\, before the vault check and before it reaches every decryptFile call.
				dst = directoryInfo.FullName;
				if (!dst.EndsWith("\\"))
				{
					dst += "\\";
				}
				if (decryptOwner.isInVault(dst))
				{
					dsLib.showSystemMsgBox(dsLib.getResString("InfoMsg_DecryptCtrl_Msg21"));
					return false;
				}
			}
			if (decryptList.Count == 0)
			{
				dsLib.showSystemMsgBox(dsLib.getResString("InfoMsg_DecryptCtrl_Msg3"));
				return false;
			}
			// Every entry is reset first, so a repeated run processes entries again whatever state
			// the last run left them in.
			foreach (DecryptFile decrypt in decryptList)
			{
				decrypt.resetToInit();
			}
			decryptForm.Invoke(new MethodInvoker(delegate { decryptForm.fileSelectPanel1.fileListView.BuildList(); }));
			WaitingCancelForm waitingCancelForm = dsLib.showWaitingCancelForm(decryptForm, "");
			int successCount = 0;
			int errorCount = 0;
			int currentIndex = 0;
			string privateKey = decryptOwner.getPrivateKey();
			// Passed by ref to every decryptFile call, so choices one file records carry over to
			// the files after it; isCancel set by a file ends the loop.
			bool checkForAll = false;
			bool isOverwrite = false;
			bool isCancel = false;
			foreach (DecryptFile decrypt in decryptList)
			{
				if (waitingCancelForm.isCancel)
				{
					break;
				}
				// Message uses a 1-based index, the list view's item count read on the UI thread,
				// and the file's full path.
				string msg = string.Format(dsLib.getResString("InfoMsg_DecryptCtrl_Msg5"), ++currentIndex, (int)decryptForm.Invoke(new Func<int>(() => decryptForm.fileSelectPanel1.fileListView.Items.Count)), decrypt.fileInfo.FullName);
				waitingCancelForm.setMsg(msg);
				decrypt.setDecryptForm(decryptForm);
				// decryptFile runs only for entries in State_Init; any other entry, or a false
				// return, counts as an error.
				if (decrypt.state == DecryptFile.State_Init && decrypt.decryptFile(isSourceDecrypt, dst, privateKey, waitingCancelForm, ref isOverwrite, ref checkForAll, ref isCancel))
				{
					successCount++;
				}
				else
				{
					errorCount++;
				}
				if (isCancel)
				{
					// Also set on the waiting form, so isWorkCancel below reports the run as
					// cancelled.
					waitingCancelForm.isCancel = true;
					break;
				}
			}
			decryptForm.Invoke(new MethodInvoker(delegate { decryptForm.fileSelectPanel1.fileListView.BuildList(); }));
			bool isWorkCancel = waitingCancelForm.isCancel;
			dsLib.closeWaitingCancelForm(waitingCancelForm);
			// Log sync is triggered whether or not the run was cancelled.
			decryptOwner.triggerSyncLogToServer();
			if (isWorkCancel)
			{
				// Unprocessed count is items minus successes minus errors, e.g. 10 items, 4
				// successes and 1 error give 5.
				string info = string.Format(dsLib.getResString("InfoMsg_DecryptCtrl_Msg6"), successCount, errorCount, (int)decryptForm.Invoke(new Func<int>(() => decryptForm.fileSelectPanel1.fileListView.Items.Count)) - successCount - errorCount);
				decryptOwner.debug(info + " [" + (long)waitingCancelForm.workTime.TotalMilliseconds + " ms]");
				decryptForm.Invoke(new MethodInvoker(delegate { dsLib.showSystemMsgBox(decryptForm, info, MessageBoxIcon.Asterisk); }));
			}
			else
			{
				string info = string.Format(dsLib.getResString("InfoMsg_DecryptCtrl_Msg7"), successCount, errorCount);
				decryptOwner.debug(info + " [" + (long)waitingCancelForm.workTime.TotalMilliseconds + " ms]");
				decryptForm.Invoke(new MethodInvoker(delegate { dsLib.showSystemMsgBox(decryptForm, info, MessageBoxIcon.Asterisk); }));
				// The follow-up message appears only if something was decrypted, the user has not
				// hidden it and the UI mode asks for it; a true answer stores the hide setting as
				// 1.
				if ((successCount > 0) && decryptOwner.UISetting_isDontShowDecryptMsg() == false && decryptOwner.UIMode_isShowAfterDecryptMsg())
				{
					info = string.Format(dsLib.getResString("InfoMsg_DecryptCtrl_Msg20"), dsLib.getOwner().getProductName(), dsLib.getOwner().getProductName());
					if ((bool)decryptForm.Invoke(new Func<bool>(() => dsLib.showSystemMsgBox2(decryptForm, info, MessageBoxIcon.Asterisk))))
					{
						decryptOwner.UISetting_setDontShowDecryptMsg(1);
					}
				}
			}
			// True only with no errors and nothing left unprocessed, e.g. 10 items with 9
			// successes and 0 errors still returns false.
			return !(errorCount > 0 || (int)decryptForm.Invoke(new Func<int>(() => decryptForm.fileSelectPanel1.fileListView.Items.Count)) - successCount - errorCount > 0);
		}

		public bool online_decryptRequest_hasWorkingForm()
		{
			if (requestForm != null)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Same rule as the decrypt check: true when any entry is still in State_Init.
		/// </summary>
		public bool online_decryptRequest_hasJob()
		{
			if (requestList == null || requestList.Count == 0)
			{
				return false;
			}
			foreach (RequestDecryptFile request in requestList)
			{
				if (request.state == RequestDecryptFile.State_Init)
				{
					return true;
				}
			}
			return false;
		}

		public void online_decryptRequest()
		{
			if (requestForm != null)
			{
				requestForm.Activate();
				return;
			}
			uploadID = null;
			requestList = new List<IData>();
			decryptOwner.initBeforeShowForm();
			requestForm = new RequestDecryptForm();
			requestForm.initRequestDecryptForm(dsLib);
			requestForm.setDecryptCtrl(this);
			// Start date defaults to the moment the form opens and cannot be set earlier.
			DateTime now = DateTime.Now;
			requestForm.startDate.Value = now;
			requestForm.startDate.MinDate = now;
			requestForm.fileSelectPanel1.fileListView.SetObjects(requestList);
			requestForm.fileSelectPanel1.fileListView.BuildList();
			dsLib.showForm(requestForm, null);
		}

		public void online_decryptRequest(string[] files)
		{
			online_decryptRequest();
			if (requestForm != null)
			{
				requestForm.addSelectFile(files);
			}
		}

		/// <summary>
		/// Uploads every entry, then submits the request only if all uploads succeeded; the button
		/// is re-enabled in finally.
		/// </summary>
		public void online_decryptRequest_Upload()
		{
			RequestDecryptForm requestForm = this.requestForm;
			this.requestForm.disableDecryptButton();
			try
			{
				foreach (RequestDecryptFile request in requestList)
				{
					request.resetToInit();
				}
				requestForm.fileSelectPanel1.fileListView.BuildList();
				WaitingCancelForm waitingCancelForm = dsLib.showWaitingCancelForm(requestForm, "");
				int currentIndex = 0;
				// Cancel is checked before each entry, and entries not in State_Init are skipped
				// without upload.
				foreach (RequestDecryptFile request in requestList)
				{
					if (waitingCancelForm.isCancel)
					{
						break;
					}
					string msg = string.Format(dsLib.getResString("InfoMsg_DecryptCtrl_Msg8"), ++currentIndex, requestForm.fileSelectPanel1.fileListView.Items.Count, request.fileInfo.FullName);
					waitingCancelForm.setMsg(msg);
					request.setRequestDecryptForm(requestForm, this);
					if (request.state == RequestDecryptFile.State_Init)
					{
						request.uploadFile(waitingCancelForm);
					}
				}
				requestForm.fileSelectPanel1.fileListView.BuildList();
				bool isCancel = waitingCancelForm.isCancel;
				dsLib.closeWaitingCancelForm(waitingCancelForm);
				decryptOwner.debug("Upload for Decrypt. (Count: " + requestList.Count + ") [" + (long)waitingCancelForm.workTime.TotalMilliseconds + " ms]");
				// A single entry whose isUploadOK is false blocks submission and shows a message
				// instead.
				bool isAllUploaded = true;
				foreach (RequestDecryptFile request in requestList)
				{
					if (!request.isUploadOK())
					{
						isAllUploaded = false;
						break;
					}
				}
				if (!isAllUploaded)
				{
					dsLib.showSystemMsgBox(requestForm, dsLib.getResString("InfoMsg_DecryptCtrl_Msg9"));
				}
				else
				{
					online_decryptRequest_Do();
				}
			}
			finally
			{
				// Uses the local copy; the null-conditional and empty catch keep a failure to
				// re-enable the button from leaving finally.
				try
				{
					requestForm?.enableDecryptButton();
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Submits the uploaded request through the owner with the form's group, start time and
		/// reason text plus uploadID.
		/// </summary>
		public void online_decryptRequest_Do()
		{
			RequestDecryptForm requestForm = this.requestForm;
			// The form is hidden while the request runs and shown again unless the request
			// returned 0. Hidden and shown on its own thread, as Windows does it for a window of
			// another thread (Mono's X11 driver would wait on this thread for an unmap that only
			// the form's thread receives).
			requestForm.Invoke(new MethodInvoker(requestForm.Hide));
			try
			{
				int result = decryptOwner.requestDecryptFiles(requestList, requestForm.groupID, requestForm.groupName, requestForm.startTimeLong, requestForm.becauseTA.Text, uploadID);
				// 0 means success: the form closes for good and a balloon tip reports it.
				if (result == 0)
				{
					requestForm.Close();
					decryptOwner.setNotifyIconBalloonTip(dsLib.getResString("InfoMsg_DecryptCtrl_Msg10"));
					return;
				}
				// General error codes show no message here; 1 shows the exception text and any
				// other code the request message with the code inserted.
				if (!decryptOwner.isGeneralErrorCode(result))
				{
					if (result == 1)
					{
						string msg = string.Format(dsLib.getResString("ErrorMsg_Exception_Msg5"), result);
						dsLib.showSystemMsgBox(msg);
					}
					else
					{
						string msg2 = string.Format(dsLib.getResString("InfoMsg_DecryptCtrl_Msg11"), result);
						dsLib.showSystemMsgBox(msg2);
					}
				}
				requestForm.Invoke(new MethodInvoker(requestForm.Show));
			}
			catch (Exception ex)
			{
				// Any exception shows an error box and brings the hidden form back.
				string msg3 = string.Format(dsLib.getResString("ErrorMsg_Exception_Msg8"));
				dsLib.showExceptionMsgBox(msg3, ex);
				requestForm.Invoke(new MethodInvoker(requestForm.Show));
			}
		}
	}
}
