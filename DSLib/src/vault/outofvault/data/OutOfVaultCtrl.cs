/*
 * Runs the out-of-vault workflow: it keeps one OutOfVaultForm and the list of OutOfVaultFile
 * entries that the form's list view shows. online_outofVaultDo opens the form, or brings an open
 * one to the front, and binds a fresh outofList to the view. online_outofVaultDo_outof checks the
 * destination folder, then runs every entry through OutOfVaultFile.outOfVaultFile under a
 * cancellable waiting form, counts the results and reports them. setLogoutSuccessUI closes the
 * form and drops the list, so the next open starts over.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

using DSLib.com.lanmeno.dslib.form;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSLib.com.lanmeno.dslib.form.vault.outofvault.data;

namespace DSLib.com.lanmeno.dslib.form.vault.outofvault.data
{
	public class OutOfVaultCtrl {
		
		
		public const int Action_OutofVault_Decrypt = 0;
		public const int Action_OutofVault_Encrypt = 1;
		
		/// <summary>
		/// One of the Action_OutofVault_* values; it is handed to the form when the form is
		/// created.
		/// </summary>
		private int formAction;
		private DSFormLib dsLib;
		
		public IOutOfVaultFormOwner outOfVaultOwner;
		public OutOfVaultForm oovForm;
		
		/// <summary>
		/// The list view holds this same list through SetObjects, and the loops here cast every
		/// item to OutOfVaultFile, so an entry of any other IData type would throw
		/// InvalidCastException.
		/// </summary>
		public List<IData> outofList;
		
		
		
		public OutOfVaultCtrl(DSFormLib lib,IOutOfVaultFormOwner owner, int action)
		{
			dsLib = lib;
			outOfVaultOwner = owner;
			formAction = action;
		}
		
		
		
		public void setLogoutSuccessUI()
		{
			if(oovForm!=null)
			{
				oovForm.Close();
				// Clearing the field makes the next online_outofVaultDo build a new form instead
				// of calling Activate on the closed one.
				oovForm = null;
			}
			if(outofList!=null)
			{
				outofList = null;
			}
			
		}
		
		public bool online_encryptDo_hasWorkingForm()
		{
			if(oovForm != null)
			{
				return true;
			}else
			{
				return false;
			}
		}
		
		/// <summary>
		/// Returns true only when at least one entry is still State_Init; filtered, finished or
		/// failed entries do not count.
		/// </summary>
		public bool online_outofVaultDo_hasJob()
		{
			if(outofList==null || outofList.Count==0)
			{
				return false;
			}
			
			foreach(IData d in outofList)
			{
				if(((OutOfVaultFile)d).state == OutOfVaultFile.State_Init)
				{
					return true;
				}
				
			}
			return false;
			
		}
		
		public void online_outofVaultDo()
		{
			
			// Only one form exists at a time, and a second call just brings it to the front.
			if(this.oovForm!=null)
			{
				this.oovForm.Activate();
				return;
			}
			

			// Each new form starts with an empty list, so entries from an earlier session are
			// dropped.
			outofList = new List<IData>();
			outOfVaultOwner.initBeforeShowForm();
			oovForm = new OutOfVaultForm();
			oovForm.initOutOfVaultForm(dsLib, formAction);
			oovForm.setOutOfVaultCtrl(this);
			
			oovForm.fileSelectPanel1.fileListView.SetObjects(outofList);
			oovForm.fileSelectPanel1.fileListView.BuildList(true);
			dsLib.showForm(oovForm);
		}
		
		public void online_outofVaultDo(string[] selectFiles)
		{
			online_outofVaultDo();
			
			// Files can only be added once a form exists.
			if(this.oovForm == null)
			{
				return;
			}
			
			oovForm.addSelectFile_OwnerDoing(selectFiles);
		}
		
		
		public void online_outofVaultDo_outof_Void(){
			
			// The decrypt button stays disabled for the whole run, so the user cannot start a
			// second run while the loop is working.
			oovForm.disableDecryptButton();
			
			online_outofVaultDo_outof();
			
			oovForm.enableDecryptButton();
		}
		
		public bool online_outofVaultDo_outof()
		{
			OutOfVaultForm f = oovForm;
			if(outofList.Count==0)
			{
				dsLib.showSystemMsgBox( dsLib.getResString("InfoMsg_OutOfVaultCtrl_Msg1"));
				return false;
			}
			
			String dst = "";
			dst = f.dstPathPanel21.getDstPath();
			if(dst.Length == 0)
			{
				dsLib.showSystemMsgBox( dsLib.getResString("InfoMsg_OutOfVaultCtrl_Msg2"));
				return false;
			}
			
			DirectoryInfo dstInfo = new DirectoryInfo(dst);
			if(!dstInfo.Exists)
			{
				dsLib.showSystemMsgBox( dsLib.getResString("InfoMsg_OutOfVaultCtrl_Msg3"));
				return false;
			}
			
			
			// The path gets a trailing backslash so isInVault always sees a folder prefix;
			// "D:\out" becomes "D:\out\", while a root such as "D:\" already has one.
			dst = dstInfo.FullName;
			if(!dst.EndsWith("\\"))
			{
				dst += "\\";
			}
			
			if(outOfVaultOwner.isInVault(dst))
			{
				dsLib.showSystemMsgBox( dsLib.getResString("InfoMsg_OutOfVaultCtrl_Msg4"));
				return false;
			}
			
			
			
			
			// Entries left in error from an earlier run go back to State_Init. Filtered entries
			// keep State_Filter, so the loop below counts them as failed.
			foreach(IData data in outofList)
			{
				((OutOfVaultFile)data).resetToInit();
			}
			f.fileSelectPanel1.fileListView.BuildList(true);
			
			
			
			
			
			
			WaitingCancelForm wcForm = dsLib.showWaitingCancelForm(f,"");
			
			int success = 0;
			int failed = 0;
			int index = 0;
			
			string privateKey = outOfVaultOwner.getPrivateKey();
			
			bool isCancel = false;
			bool isOverwrite = false;
			bool checkForAll = false;
			
			
			foreach(OutOfVaultFile fo in outofList)
			{
				
				if(wcForm.isCancel)
				{
					break;
				}
				
				
				// index is 1-based, so the message shows "1 of N" for the first file.
				string msg = string.Format(dsLib.getResString("InfoMsg_OutOfVaultCtrl_Msg5"), ++index ,f.fileSelectPanel1.fileListView.Items.Count, fo.fileInfo.FullName );
				wcForm.setMsg( msg );
				
				fo.setOutOfVaultForm(f);
				
				// The three flags are passed by ref and live outside the loop, so a choice
				// recorded by checkOverwrite for one file carries over to the files after it.
				if(fo.state == OutOfVaultFile.State_Init && fo.outOfVaultFile( dst, privateKey , wcForm, ref checkForAll, ref isOverwrite, ref isCancel))
				{
					success++;
				}else{
					failed++;
				}
				
				if(isCancel)
				{
					// When a file's processing sets isCancel, the flag is copied to wcForm so the
					// canceled summary is shown below.
					wcForm.isCancel = true;
					break;
				}
				
				
			}
			f.fileSelectPanel1.fileListView.BuildList(true);
			
			// The cancel flag is read before the waiting form is closed.
			bool canceled = wcForm.isCancel;
			dsLib.closeWaitingCancelForm(wcForm);
			
			
			outOfVaultOwner.triggerSyncLogToServer();
			
			if(canceled)
			{
				// Entries never reached are total minus success minus failed; for example, 10
				// entries with 3 successes and 1 failure leave 6 unprocessed.
				String retMsg = string.Format( dsLib.getResString("InfoMsg_OutOfVaultCtrl_Msg6"), success, failed, f.fileSelectPanel1.fileListView.Items.Count-success-failed  );
				outOfVaultOwner.debug( retMsg +" ["+ (long)wcForm.workTime.TotalMilliseconds +" ms]");
				dsLib.showSystemMsgBox(f, retMsg, MessageBoxIcon.Information);
				
			}else
			{
				String retMsg = string.Format( dsLib.getResString("InfoMsg_OutOfVaultCtrl_Msg7"), success ,failed );
				outOfVaultOwner.debug( retMsg +" ["+ (long)wcForm.workTime.TotalMilliseconds +" ms]");
				dsLib.showSystemMsgBox(f, retMsg, MessageBoxIcon.Information);
			}
			
			// Success means no failures and no unprocessed entries; a single filtered entry makes
			// the result false.
			if(failed>0 || (f.fileSelectPanel1.fileListView.Items.Count-success-failed)>0)
			{
				return false;
			}else{
				return true;
			}
			
		}

	}
}
