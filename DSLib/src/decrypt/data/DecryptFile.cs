/*
 * Holds one file queued for decryption as a serializable list row: a FileInfo plus an integer
 * state and, when the state is -1, a filter code explaining why the file is excluded. The display
 * getters read the file's metadata and map state and filter to localized labels and colours for
 * the list. decryptFile moves state from 2 to 3 or 4, handing the permission check, the decryption
 * itself and the logging to the owner interface. Neither state -1 nor filter is assigned within
 * this class; both are public fields.
 */
using DSLib.com.lanmeno.dslib.form.ctrl;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.decrypt.data
{
	[Serializable]
	public class DecryptFile : IData
	{
		public const int State_Init = 1;

		public const int State_Decrypting = 2;

		public const int State_Decrypt_Success = 3;

		public const int State_Decrypt_Error = 4;

		public const int State_Uploading = 5;

		public const int State_Upload_Success = 6;

		public const int State_Upload_Error = 7;

		public const int State_Filter = -1;

		public const int Filter_None = 0;

		public const int Filter_NotEncFile = 1;

		public const int Filter_WriteTokenError = 2;

		public const int Filter_RoleTokenError = 3;

		public const int Filter_SecureLevelError = 4;

		public const int Filter_EncFileTypeError = 5;

		public const int Filter_LimitSecureLevelError = 6;

		public const int Filter_OldEncFile = 10;

		public const int Filter_DS55Error = 11;

		public const int Filter_ExpireFile = 12;

		public const int Filter_InVault = 20;

		public const int Filter_OtherError = 99;

		/// <summary>
		/// Read only while state is -1; getState turns it into the row's label, and 99 or any value
		/// without a case shows as "[Unknown(n)]".
		/// </summary>
		public int filter;

		private IDecryptFormOwner decryptOwner;
		public DecryptForm decryptForm;

		public int state = State_Init;

		/// <summary>
		/// A filtered file (state -1) stays filtered across runs; any other state returns to 1 and
		/// loses its tooltip and extra info.
		/// </summary>
		public void resetToInit()
		{
			if (state == State_Filter)
			{
				return;
			}
			state = State_Init;
			tooltip = null;
			exInfo = null;
		}

		public override Color getStateColor()
		{
			int num = state;
			// Red marks the rows the user must notice: filtered files and failed decryptions.
			if (num == State_Filter || num == State_Decrypt_Error)
			{
				return Color.Red;
			}
			return Color.Black;
		}

		public DecryptFile(DSFormLib lib, IDecryptFormOwner owner, string filename)
			: base(lib)
		{
			decryptOwner = owner;
			// Every getter below reads this FileInfo, so the name and path are fixed when the row
			// is built.
			fileInfo = new FileInfo(filename);
		}

		public void setDecryptForm(DecryptForm f)
		{
			decryptForm = f;
		}

		public bool isExist()
		{
			return fileInfo.Exists;
		}

		/// <summary>
		/// Returns an empty string for states with no label, such as the upload states.
		/// </summary>
		public string getState()
		{
			int num = state;
			switch (num)
			{
				case 1:
					return dsLib.getResString("InfoMsg_DecryptFile_Msg1");
				case 2:
					return dsLib.getResString("InfoMsg_DecryptFile_Msg2");
				case 3:
					return dsLib.getResString("InfoMsg_DecryptFile_Msg3");
				case 4:
					return dsLib.getResString("InfoMsg_DecryptFile_Msg4");
				case -1:
					num = filter;
					switch (num)
					{
						case 0:
							return dsLib.getResString("Filter_Msg1");
						case 1:
							return dsLib.getResString("Filter_Msg2");
						case 2:
							return dsLib.getResString("Filter_Msg3");
						case 3:
							return dsLib.getResString("Filter_Msg4");
						case 4:
							return dsLib.getResString("Filter_Msg5");
						case 6:
							return dsLib.getResString("Filter_Msg7");
						case 5:
							return dsLib.getResString("Filter_Msg6");
						case 10:
							return dsLib.getResString("Filter_Msg10");
						case 11:
							return dsLib.getResString("Filter_Msg11");
						case 20:
							return dsLib.getResString("Filter_Msg20");
						case 12:
							// Filter 12 has a fixed literal label rather than a resource lookup.
							return "[已回收文件]";
						case 99:
						default:
							return "[Unknown(" + filter + ")]";
					}
			}
			return "";
		}

		public string getFileName()
		{
			return fileInfo.Name;
		}

		public string getExt()
		{
			return fileInfo.Extension;
		}

		public string getDate()
		{
			// Fields are not zero-padded and the hour is 24-hour, so a time of 21:05:07 renders as
			// 21:5:7.
			return fileInfo.LastWriteTime.ToString("yyyy/M/d-H:m:s");
		}

		public string getSize()
		{
			return sizeConvert(fileInfo.Length);
		}

		public string getPath()
		{
			return fileInfo.DirectoryName;
		}

		/// <summary>
		/// Leaves state at 3 on success or 4 on failure. Every failure after canDo is logged as a
		/// failed decrypt.
		/// </summary>
		public bool decryptFile(bool isSourceDecrypt, string dst, string privateKey, WaitingCancelForm wcForm, ref bool checkForAll, ref bool isOverwrite, ref bool isCancel)
		{
			// State 2 is set before any check so the row reads as in progress; every return below
			// overwrites it.
			state = State_Decrypting;
            if( decryptOwner.canDo(this) == false)
            {
                // A refusal from canDo takes the owner's lock reason as the tooltip and, unlike
                // the later failures, is not logged.
                tooltip = decryptOwner.getAlertLockReason() ;
                state = State_Decrypt_Error ;
                return false ;
            }
			if (!File.Exists(fileInfo.FullName))
			{
				tooltip = dsLib.getResString("ErrorMsg_Exception_Msg6");
				state = State_Decrypt_Error;
				decryptOwner.logClientDecryptFiles_Fail(fileInfo.FullName);
				return false;
			}
			// The overwrite check only applies when writing to a separate folder; in-place
			// decryption skips it.
			if (!isSourceDecrypt && !checkOverwrite(wcForm, dst, ref checkForAll, ref isOverwrite, ref isCancel))
			{
				// checkForAll, isOverwrite and isCancel are ref parameters handed on to
				// checkOverwrite, so whatever it records in them reaches the caller, which can
				// pass the same variables with the next file.
				tooltip = dsLib.getResString("ErrorMsg_Exception_Msg7");
				state = State_Decrypt_Error;
				decryptOwner.logClientDecryptFiles_Fail(fileInfo.FullName);
				return false;
			}
			// 0 from the owner means success; any other value is treated as an error.
			int ret = decryptOwner.decryptFile_UserMode(this, fileInfo, isSourceDecrypt, dst, privateKey);
			if (ret == 0)
			{
				state = State_Decrypt_Success;
				// Success is logged with the source path and dstFilename, a member not assigned in
				// this class.
				decryptOwner.logClientDecryptFiles_Success(fileInfo.FullName, dstFilename);
				return true;
			}
			state = State_Decrypt_Error;
			decryptOwner.logClientDecryptFiles_Fail(fileInfo.FullName);
			return false;
		}
	}
}
