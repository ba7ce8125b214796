/*
 * Holds one file queued to leave the vault: its FileInfo, a processing state, and a filter reason
 * that applies when the entry is excluded. The get* methods give the list view its display text,
 * and getStateColor gives it a colour. outOfVaultFile checks that the source still exists and asks
 * checkOverwrite about the destination. It then calls the owner's decrypt or encrypt routine,
 * chosen by action, and records the outcome in state and in the owner's log.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Data.Common;
using System.Data.SqlClient;


using DSLib.com.lanmeno.dslib.form;
using DSLib.com.lanmeno.dslib.form.ctrl;
namespace DSLib.com.lanmeno.dslib.form.vault.outofvault.data
{
	[Serializable]
	public class OutOfVaultFile:IData
	{
		
		/// <summary>
		/// A normal run moves an entry from Init to Outing and then to Out_Success or Out_Error.
		/// </summary>
		public const int State_Init = 1;
		public const int State_Outing = 2;
		public const int State_Out_Success = 3;
		public const int State_Out_Error = 4;
		
		/// <summary>
		/// State_Filter marks an entry as excluded, and the filter field holds one of the Filter_*
		/// reasons.
		/// </summary>
		public const int State_Filter = -1;
		public const int Filter_None = 0;
		public const int Filter_NotInVault = 1;
		public const int Filter_OtherError = 99;
		
		

		
		
		public int state = State_Init;
		public int filter;
		private int action;
		
		private IOutOfVaultFormOwner outOfVaultOwner;
		public OutOfVaultForm oovForm;
		
		/// <summary>
		/// Filtered entries are left alone; any other entry loses the tooltip and exInfo from its
		/// previous run.
		/// </summary>
		public void resetToInit()
		{
			int s = state;
			if(s == State_Filter)
			{
				return;
			}
			
			state = State_Init;
			tooltip = null;
			exInfo = null;
		}
		
		public override Color getStateColor()
		{
			int s = state;
			if(s == State_Filter || s== State_Out_Error)
			{
				return Color.Red;
			}else
			{
				return Color.Black;
			}
		}
		
		public OutOfVaultFile(DSFormLib lib, IOutOfVaultFormOwner owner, String filename, int formAction):base(lib)
		{
			outOfVaultOwner = owner;
			fileInfo = new FileInfo(filename);
			action = formAction;
		}
		
		public void setOutOfVaultForm(OutOfVaultForm f)
		{
			oovForm = f;
		}
		
		public bool isExist()
		{
			return fileInfo.Exists;
		}
		
		public String getState()
		{
			int s = state;
			switch(s)
			{
				case State_Init:
					return dsLib.getResString("InfoMsg_OutOfVaultFile_Msg1");
				case State_Outing:
					return dsLib.getResString("InfoMsg_OutOfVaultFile_Msg2");
				case State_Out_Success:
					return dsLib.getResString("InfoMsg_OutOfVaultFile_Msg3");
				case State_Out_Error:
					return dsLib.getResString("InfoMsg_OutOfVaultFile_Msg4");
				// Filter_OtherError has no case here, so an entry with filter 99 shows
				// "[Unknown(99)]".
				case State_Filter:
					s = filter;
					switch(s)
					{
						case Filter_None:
							return  dsLib.getResString("Filter_Msg1");
						case Filter_NotInVault:
							return  dsLib.getResString("Filter_Msg21");
						default:
							return  "[Unknown("+filter+")]";
					}
				default:
					return  "";
			}
		}
		
		public String getFileName()
		{
			return fileInfo.Name;
		}
		public String getExt()
		{
			return fileInfo.Extension;
		}
		public String getDate()
		{
			// Fields have no zero padding, so a time with 5 minutes shows "5", not "05".
			return fileInfo.LastWriteTime.ToString("yyyy/M/d-H:m:s");
		}
		public String getSize()
		{
			return sizeConvert(fileInfo.Length);
		}
		public String getPath()
		{
			return fileInfo.DirectoryName;
		}
		
		
		
		public bool outOfVaultFile(string dst,string privateKey, WaitingCancelForm wcForm, ref bool checkForAll, ref bool isOverwrite, ref bool isCancel )
		{
			// Outing is set first, so an entry that fails either check below ends in Out_Error.
			state = State_Outing;
			
			// File.Exists checks the disk at this moment, whereas fileInfo may still hold
			// properties it read earlier.
			if(!File.Exists(fileInfo.FullName))
			{
				tooltip = dsLib.getResString("ErrorMsg_Exception_Msg6");
				state = State_Out_Error;
				return false;
			}
			
			
			if(!checkOverwrite( wcForm ,dst , ref checkForAll, ref isOverwrite, ref isCancel))
			{
				tooltip = dsLib.getResString("ErrorMsg_Exception_Msg7");
				state = State_Out_Error;
				return false;
			}
			
			
			// Any action value other than Decrypt, including an unknown one, takes the encrypt
			// path.
			switch(action)
			{
				case OutOfVaultCtrl.Action_OutofVault_Decrypt:
					return outOfVaultFile_Decrypt(dst, privateKey, wcForm , ref checkForAll, ref isOverwrite, ref isCancel);
				case OutOfVaultCtrl.Action_OutofVault_Encrypt:
				default:
					return outOfVaultFile_Encrypt(dst, privateKey, wcForm , ref checkForAll, ref isOverwrite, ref isCancel);
			}
			
		}
		
		
		/// <summary>
		/// The owner routine returns 0 on success. It can fill encryptPrivateKey through ref, and
		/// that value is passed on to the success or failure log entry.
		/// </summary>
		public bool outOfVaultFile_Decrypt(string dst, string privateKey, WaitingCancelForm wcForm, ref bool checkForAll, ref bool isOverwrite, ref bool isCancel)
		{
			
			
			String encryptPrivateKey = "";
			if(outOfVaultOwner.outofVaultDecrypt_UserMode(this, fileInfo, dst, privateKey, ref encryptPrivateKey)==0)
			{
				state = State_Out_Success;
				outOfVaultOwner.logOutofVault_Decrypt_Success( fileInfo.FullName, encryptPrivateKey);
				return true;
			}else
			{
				state = State_Out_Error;
				outOfVaultOwner.logOutofVault_Decrypt_Fail( fileInfo.FullName, encryptPrivateKey);
				return false;
			}
		}
		public bool outOfVaultFile_Encrypt(string dst, string privateKey, WaitingCancelForm wcForm, ref bool checkForAll, ref bool isOverwrite, ref bool isCancel)
		{
			
			
			String encryptPrivateKey = "";
			if(outOfVaultOwner.outofVaultEncrypt_UserMode(this, fileInfo, dst, privateKey, ref encryptPrivateKey)==0)
			{
				state = State_Out_Success;
				outOfVaultOwner.logOutofVault_Encrypt_Success( fileInfo.FullName, encryptPrivateKey);
				return true;
			}else
			{
				state = State_Out_Error;
				outOfVaultOwner.logOutofVault_Encrypt_Fail( fileInfo.FullName, encryptPrivateKey);
				return false;
			}

		}
	}
}
