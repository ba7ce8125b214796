/*
 * Represents one file in a decryption request as a serializable list row that is uploaded rather
 * than decrypted locally. uploadFile checks that the file exists, computes its MD5, applies the
 * owner's size limit and then uploads it, either creating the batch uploadID held on the
 * DecryptCtrl or attaching to the one an earlier file created. During the upload,
 * uploadProgressChange records the percentage and calls refreshObject, which redraws the row only
 * after a 2-second delay. setRequestDecryptForm must be called before uploadFile, since uploadFile
 * and refreshObject dereference requestDecForm and decryptCtrl.
 */
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSLib.com.lanmeno.dslib.util;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.decrypt.data
{
	[Serializable]
	public class RequestDecryptFile : IUploadData
	{
		public const int State_Init = 1;

		public const int State_Uploading = 5;

		public const int State_Upload_Success = 6;

		public const int State_Upload_Error = 7;

		public const int State_Upload_OverMaxUploadSize = 8;

		public const int State_Filter = -1;

		public const int Filter_None = 0;

		public const int Filter_NotEncFile = 1;

		public const int Filter_WriteTokenError = 2;

		public const int Filter_RoleTokenError = 3;

		public const int Filter_SecureLevelError = 4;

		public const int Filter_EncFileTypeError = 5;

		public const int Filter_LimitSecureLevelError = 6;

		public const int Filter_OldEncFile = 10;

		public const int Filter_DS55TypeError = 11;

		public const int Filter_ExpireFile = 12;

		public const int Filter_InVault = 20;

		public const int Filter_OtherError = 99;

		/// <summary>
		/// Read only while state is -1; getState maps it to a label, with 99 and any unlisted value
		/// shown as "[Unknown(n)]".
		/// </summary>
		public int filter;

		private IDecryptFormOwner decryptOwner;

		public RequestDecryptForm requestDecForm;
		public DecryptCtrl decryptCtrl;

		public int state = State_Init;

		/// <summary>
		/// Stays at MinValue until the first uploadFile call, and refreshObject does nothing while
		/// it does, so earlier progress callbacks never touch the list.
		/// </summary>
		private DateTime actionStartTime = DateTime.MinValue;

		/// <summary>
		/// Cleared by each uploadFile call; set once the first delayed refresh has selected the row
		/// and scrolled to it.
		/// </summary>
		private bool firstRefresh;

		/// <summary>
		/// Shown in the state-5 label; 42 renders as the uploading message followed by "(42 %)".
		/// </summary>
		private int uploadPercentage;

		private WaitingCancelForm wcForm;

		/// <summary>
		/// Filtered rows (state -1) are never reset, so they block the request on every retry.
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

		public bool isUploadOK()
		{
			int num = state;
			if (num == State_Upload_Success || num == State_Upload_OverMaxUploadSize)
			{
				// State 8 counts as OK even though an oversize file is never sent, so this result
				// alone does not tell a skipped file from an uploaded one.
				return true;
			}
			return false;
		}

		public override Color getStateColor()
		{
			int num = state;
			// Red for filtered rows and failed uploads; an oversize row (state 8) stays black.
			if (num == State_Filter || num == State_Upload_Error)
			{
				return Color.Red;
			}
			return Color.Black;
		}

		public RequestDecryptFile(DSFormLib lib, IDecryptFormOwner owner, string filename)
			: base(lib)
		{
			decryptOwner = owner;
			fileInfo = new FileInfo(filename);
		}

		public void setRequestDecryptForm(RequestDecryptForm f, DecryptCtrl dc)
		{
			requestDecForm = f;
			decryptCtrl = dc;
		}

		public bool isExist()
		{
			return fileInfo.Exists;
		}

		public string getState()
		{
			int num = state;
			switch (num)
			{
				case 5:
					return dsLib.getResString("InfoMsg_DecryptFile_Msg6") + "(" + uploadPercentage + " %)";
				case 1:
					return dsLib.getResString("InfoMsg_DecryptFile_Msg5");
				case 6:
					return dsLib.getResString("InfoMsg_DecryptFile_Msg7");
				case 8:
					// State 8 has a fixed literal label rather than a resource lookup.
					return "不上傳(超出最大上傳)";
				case 7:
					return dsLib.getResString("InfoMsg_DecryptFile_Msg8");
				case -1:
					num = filter;
					switch (num)
					{
						case 0:
							return dsLib.getResString("Filter_Msg1");
						case 2:
							return dsLib.getResString("Filter_Msg3");
						case 3:
							return dsLib.getResString("Filter_Msg4");
						case 4:
							return dsLib.getResString("Filter_Msg5");
						case 6:
							return dsLib.getResString("Filter_Msg7");
						case 1:
							return dsLib.getResString("Filter_Msg2");
						case 5:
							// Unlike DecryptFile, filter 5 maps to Filter_Msg9 here.
							return dsLib.getResString("Filter_Msg9");
						case 10:
							return dsLib.getResString("Filter_Msg10");
						case 11:
							return dsLib.getResString("Filter_Msg11");
						case 12:
							return "[已回收文件]";
						case 20:
							return dsLib.getResString("Filter_Msg20");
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
		/// Screen refreshes start only 2 seconds after the action begins, which avoids flicker for
		/// short uploads. The first refresh also selects the row and scrolls it into view.
		/// </summary>
		public void refreshObject()
		{
			if (!(actionStartTime == DateTime.MinValue))
			{
				TimeSpan timeSpan = DateTime.Now - actionStartTime;
				// With the upload started at time t, a callback at t+1.5 s draws nothing and one
				// at t+2.1 s performs the first refresh.
				if (timeSpan.TotalMilliseconds > 2000.0)
				{
					if (!firstRefresh)
					{
						requestDecForm.fileSelectPanel1.fileListView.SelectObject(this);
						requestDecForm.fileSelectPanel1.fileListView.Select();
						requestDecForm.fileSelectPanel1.fileListView.EnsureModelVisible(this);
						firstRefresh = true;
					}
					requestDecForm.fileSelectPanel1.fileListView.RefreshObject(this);
				}
			}
		}

		/// <summary>
		/// Refreshes only when the percentage changes, or before the first refresh. Returning true
		/// asks the uploader to stop because the user cancelled.
		/// </summary>
		public override bool uploadProgressChange(long uploadBytes, long totalBytes, int progressPercentage)
		{
			if (!firstRefresh || uploadPercentage != progressPercentage)
			{
				uploadPercentage = progressPercentage;
				refreshObject();
			}
			// With no WaitingCancelForm the upload is never asked to stop.
			return wcForm != null && wcForm.isCancel;
		}

		public void uploadFile(WaitingCancelForm wcForm)
		{
			this.wcForm = wcForm;
			actionStartTime = DateTime.Now;
			firstRefresh = false;
			state = State_Uploading;
			// actionStartTime was just set, so this call falls inside the 2-second window and
			// draws nothing.
			refreshObject();
			if (!File.Exists(fileInfo.FullName))
			{
				tooltip = dsLib.getResString("ErrorMsg_Exception_Msg6");
				state = State_Upload_Error;
				// Early failure paths refresh the list directly, bypassing the delay, so these
				// errors show at once.
				requestDecForm.fileSelectPanel1.fileListView.RefreshObject(this);
			}
			else
			{
				DSClibInterface dSClibInterface = new DSClibInterface(dsLib);
				// An empty or null hash stops the upload with state 7.
				fileMD5 = dSClibInterface.DSClib_GetFileMD5(fileInfo.FullName);
				if (fileMD5 == null || !(fileMD5 != ""))
				{
					tooltip = "無法計算出該檔案的 HashCode.";
					state = State_Upload_Error;
					requestDecForm.fileSelectPanel1.fileListView.RefreshObject(this);
				}
				else
				{
					// -1 means there is no size limit.
					long maxUploadSize = decryptOwner.maxUploadFileSize();
					if (maxUploadSize != -1 && fileInfo.Length > maxUploadSize)
					{
						state = State_Upload_OverMaxUploadSize;
						requestDecForm.fileSelectPanel1.fileListView.RefreshObject(this);
					}
					else
					{
						// The first file uploaded creates the batch uploadID; later files attach
						// to it. If creating the ID fails, the next file tries again.
						if (decryptCtrl.uploadID == null)
						{
							decryptCtrl.uploadID = decryptOwner.uploadFiles(this, fileInfo.FullName);
							if (decryptCtrl.uploadID == null)
							{
								// Neither upload failure sets a tooltip, so any existing tooltip
								// text stays on the row.
								state = State_Upload_Error;
							}
							else
							{
								state = State_Upload_Success;
								tooltip = null;
							}
						}
						else
						{
							int ret = decryptOwner.uploadFilesByUploadID(this, fileInfo.FullName, decryptCtrl.uploadID);
							if (ret == 0)
							{
								state = State_Upload_Success;
								tooltip = null;
							}
							else
							{
								state = State_Upload_Error;
							}
						}
						// Goes through the delayed refreshObject, so the final state is drawn here
						// only when more than 2 seconds have passed since uploadFile started.
						refreshObject();
					}
				}
			}
		}
	}
}
