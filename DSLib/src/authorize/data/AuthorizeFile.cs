/*
 * One row of the authorize file list. It tracks a file through Init, Encrypting and then Success
 * or Error, or keeps it in Filter with a reason code; getState and getStateColor turn this into
 * list-view text and colour. authorizeFile checks that the file exists and, for destination mode,
 * asks about overwriting. It then prepends the user's first role to the chosen roles and hands the
 * work to the owner's authorizeFile_UserMode, logging the result on success.
 */
using System;
using System.Drawing;
using System.IO;

using DSLib.com.lanmeno.dslib.form.ctrl;

namespace DSLib.com.lanmeno.dslib.form.authorize.data
{
	/***
	 * This AuthorizeFile is Data for 
	 * authorizeList in authorizeForm.
	 */
	[Serializable]
	public class AuthorizeFile : IData
	{
		// AuthorizeFile'state
		public const int State_Init = 1;
		public const int State_Encrypting = 2;
		public const int State_Encrypt_Success = 3;
		public const int State_Encrypt_Error = 4;
		/// <summary>
		/// Sticky state: resetToInit leaves it unchanged, and filter holds the reason.
		/// </summary>
		public const int State_Filter = -1;
		
		// Filter type
		public const int Filter_None = 0; // for View
		public const int Filter_RoleTokenError = 3;
		public const int Filter_EncFileTypeError = 5;
		public const int Filter_OldEncFile = 10;
		public const int Filter_DS55Error = 11;
		public const int Filter_InVault = 20;
		public const int Filter_OtherError = 99;
		
		/// <summary>
		/// Reason code, read by getState only when state is State_Filter.
		/// </summary>
		public int filter;
		
		private IAuthorizeFormOwner authorizeOwner;
		
		// reference
		public AuthorizeAdvanceForm authorizeForm;
		
		/// <summary>
		/// Clears tooltip and exInfo from the previous run but keeps filtered files excluded.
		/// </summary>
		public void resetToInit() {
			if (state == AuthorizeFile.State_Filter)
				return;
			state = AuthorizeFile.State_Init;
			tooltip = null;
			exInfo = null;
		}
		
		/// <summary>
		/// Red for filtered or failed files, black otherwise.
		/// </summary>
		public override Color getStateColor ()
		{
			if (state == AuthorizeFile.State_Filter
				|| state == AuthorizeFile.State_Encrypt_Error) {
				return Color.Red;
			}
			return Color.Black;
		}

		/// <summary>
		/// Starts in State_Init, so a new entry counts as pending for online_authorizeDo_hasJob.
		/// </summary>
		public int state = AuthorizeFile.State_Init;
		
		public AuthorizeFile (DSFormLib lib, IAuthorizeFormOwner owner, string filename) : base(lib)
		{
			this.authorizeOwner = owner;
			this.fileInfo = new FileInfo(filename);
		}
		
		public void setAuthorizeForm(AuthorizeAdvanceForm f) {
			authorizeForm = f;
		}
		
		public bool isExist() {
			return fileInfo.Exists;
		}
				
		/// <summary>
		/// Filter codes without a case here are shown as "[Unknown(n)]".
		/// </summary>
		public string getState() {
			switch (state) {
				case AuthorizeFile.State_Init:
					return dsLib.getResString("InfoMsg_EncryptFile_Msg1");
				case AuthorizeFile.State_Encrypting:
					return dsLib.getResString("InfoMsg_EncryptFile_Msg2");
				case AuthorizeFile.State_Encrypt_Success:
					return dsLib.getResString("InfoMsg_EncryptFile_Msg3");
				case AuthorizeFile.State_Encrypt_Error:
					return dsLib.getResString("InfoMsg_EncryptFile_Msg4");
				case AuthorizeFile.State_Filter:
					switch (filter) {
						case AuthorizeFile.Filter_None:
							return dsLib.getResString("Filter_Msg1");
						case AuthorizeFile.Filter_RoleTokenError:
							return dsLib.getResString("Filter_Msg4");
						case AuthorizeFile.Filter_EncFileTypeError:
							return dsLib.getResString("Filter_Msg9");
						case AuthorizeFile.Filter_OldEncFile:
							return dsLib.getResString("Filter_Msg10");
						case AuthorizeFile.Filter_DS55Error:
							return dsLib.getResString("Filter_Msg11");
						case AuthorizeFile.Filter_InVault:
							return dsLib.getResString("Filter_Msg20");
						default:
							return "[Unknown(" + filter + ")]";
					}
				default:
					return "";
			}
		}
		
		public string getFileName() {
			return fileInfo.Name;
		}

		public string getExt() {
			return fileInfo.Extension;
		}

		public string getDate() {
			// Month, day, hour, minute and second are written without zero padding.
			return fileInfo.LastWriteTime.ToString ("yyyy/M/d-H:m:s");
		}
		public string getSize() {
			return sizeConvert(fileInfo.Length);
		}
		
		public string getPath() {
			return fileInfo.DirectoryName;
		}
		
		/// <summary>
		/// Returns true only when the owner call returns 0; on every failure path state is set to
		/// State_Encrypt_Error.
		/// </summary>
		public bool authorizeFile(
			bool isSourceDecrypt,
			string dst, 
			String privateKey, 
			int[] roleIDAry, 
			int[] aclAry, 
			WaitingCancelForm wcForm, 
			ref bool checkForAll, 
			ref bool isOverwrite, 
			ref bool isCancel) {
			// Marked Encrypting before any check, so a file that has been attempted never stays in
			// Init.
			this.state = AuthorizeFile.State_Encrypting;
			if (!File.Exists (this.fileInfo.FullName)) {
				this.tooltip = dsLib.getResString ("ErrorMsg_Exception_Msg6");
				this.state = AuthorizeFile.State_Encrypt_Error;
				return false;
			}
			// The overwrite check applies only when writing to a destination folder; in
			// source-decrypt mode it is skipped.
			if (!isSourceDecrypt
				&& !this.checkOverwrite (
						wcForm,
						dst,
						ref checkForAll,
						ref isOverwrite,
						ref isCancel)
				) {
				this.tooltip = dsLib.getResString ("ErrorMsg_Exception_Msg7");
				this.state = AuthorizeFile.State_Encrypt_Error;
				return false;
			}

			// Both arrays are one longer. Slot 0 holds the user's first role with ACL 0, and the
			// chosen roles shift up by one with the sign bit set. For example, roles {5,7} with
			// ACLs {1,2} become {first,5,7} with {0,0x80000001,0x80000002}; unchecked is required
			// because 0x80000000 exceeds int.MaxValue.
			int[] newRoleIDAry = new int[roleIDAry.Length + 1];
			int[] newAclAry = new int[aclAry.Length + 1];
			newRoleIDAry [0] = authorizeOwner.getUserFirstRole ();
			newAclAry [0] = 0;
			for(int i=1;i<roleIDAry.Length + 1;i++) {
				newRoleIDAry [i] = roleIDAry[i-1];
				newAclAry [i] = aclAry[i-1]|unchecked((int)0x80000000);;
			}
			int[] responseRoles = null;
			int[] responseAcls = null;
			if (authorizeOwner.authorizeFile_UserMode (
				this, 
				this.fileInfo, 
				isSourceDecrypt,
				dst, 
				privateKey, 
				newRoleIDAry,
				newAclAry,
				out responseRoles,
				out responseAcls) == 0) {
				this.state = AuthorizeFile.State_Encrypt_Success;
				// Logs the requested arrays alongside those returned by the owner.
				authorizeOwner.logClientSetFileRoleToken(
					AuthorizeCtrl.LOG_SETFILEROLETOKEN_COMPLETE,
					fileInfo.FullName, 
					newRoleIDAry,
					newAclAry,
					responseRoles,
					responseAcls,
					dstFilename);
				return true;
			} else {
				this.state = AuthorizeFile.State_Encrypt_Error;
				return false;
			}
		}
	}
}
