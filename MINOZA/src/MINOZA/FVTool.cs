/*
 * Validates, updates and launches protected "free view" files, and builds new ones from a source
 * file. CheckAndUpdate and CheckAndUpdate2 follow the same path: confirm the file is in the secure
 * format and writable, read its custom payload with retries, then test client ID, open count, date
 * window and last sync time against the header. A failed header check raises a popup that also
 * sets the shared bDeleteFile flag, and each method's finally block then deletes the file.
 * MakeFreeViewFile fills a header from its arguments and encrypts the source into the target,
 * decrypting it first if it is already secure.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using MINOZA.Forms;
using MINOZA.Headers;

namespace MINOZA 
{
	public class FVTool
	{
		/// <summary>
		/// Values for the nShowCmd argument of the shell32 ShellExecute import. Aliases share a
		/// number, so SW_NORMAL equals SW_SHOWNORMAL (1) and SW_MAX equals SW_FORCEMINIMIZE (11).
		/// </summary>
		public enum ShowCommands : int
		{
			SW_HIDE = 0,
			SW_SHOWNORMAL = 1,
			SW_NORMAL = 1,
			SW_SHOWMINIMIZED = 2,
			SW_SHOWMAXIMIZED = 3,
			SW_MAXIMIZE = 3,
			SW_SHOWNOACTIVATE = 4,
			SW_SHOW = 5,
			SW_MINIMIZE = 6,
			SW_SHOWMINNOACTIVE = 7,
			SW_SHOWNA = 8,
			SW_RESTORE = 9,
			SW_SHOWDEFAULT = 10,
			SW_FORCEMINIMIZE = 11,
			SW_MAX = 11
		}

		/// <summary>
		/// FileFormat Tool
		/// </summary>
		private static FileFormat FileFormatTool = FileFormat.WJFS5;
        /// <summary>
        /// Shared across all calls. The popup helpers set it, and the finally blocks of
        /// CheckAndUpdate and CheckAndUpdate2 read it to decide whether to delete the file. Each of
        /// those methods resets it on entry, so a flag left from an earlier call is never acted on.
        /// </summary>
        private static bool bDeleteFile =false;
        

		[DllImport("shell32.dll")]
		private static extern System.IntPtr ShellExecute(
			System.IntPtr hwnd,
			string lpOperation, 
			string lpFile, 
			string lpParameters,
			string lpDirectory,
			FVTool.ShowCommands nShowCmd);
		private const bool DELETE_OPTION = true;


		public static string TitleForOpenFV()
		{
			return I18N.GetLang().MenuTitleForFVOpen;
		}

		/// <summary>
		/// Readiness is judged only by whether a process with this exact name is running. It is
		/// checked before launching and again on each poll.
		/// </summary>
		private static bool IsCysatoDSReady
		{
			get
			{
				return (Process.GetProcessesByName("CysatoWS_86").Length > 0);
			}
		}

		/// <summary>
		/// Does nothing if the target process is already running. Otherwise it reads the install
		/// path from the registry, starts the executable with the UI mode and timeout arguments,
		/// then polls once a second for up to 30 seconds. It returns as soon as the process appears
		/// and shows the start error after the 30th miss. A null Process from Start shows an error
		/// but does not stop the polling.
		/// </summary>
		public static void LaunchBelroVio(int timeout)
		{
			if (IsCysatoDSReady)
				return;

			string ds_path = GetBelroVioPath();
			if (ds_path == null) {
				MessageBox.Show(I18N.GetLang().DSInstallError, "Error");
				return;
			}
			
			Process p = System.Diagnostics.Process.Start(ds_path, "UI_Mode=1 CurrentMode_Timeout=" + timeout);
			if (p == null) {
				MessageBox.Show(I18N.GetLang().DSStartError, "Error");
            }
            

			// i runs from 0 to 29, and each pass sleeps before it checks, so the last check comes
			// about 30 seconds after start.
			for (int i = 0; i < 30; i++) {
				System.Threading.Thread.Sleep(1000);
				if (IsCysatoDSReady)
					return;
				if (i == 29) {
					MessageBox.Show(I18N.GetLang().DSStartError, "Error");
				}
			}
		}

		/// <summary>
		/// Returns true only for secure-format files whose payload type is one of the three
		/// free-view kinds. An IOException gives false silently, and any other exception is traced
		/// before returning false.
		/// </summary>
		public static bool IsFreeViewFile(string filename)
		{
			if (filename == null)
				return false;
			try {
				if (FileFormatTool.IsSecuFile(filename) == false)
					return false;
				DTCustomPayload payload = FileFormatTool.GetCustomPayload(filename);
				if (payload == null)
					return false;
				if (payload.GetPayloadType() == DT_PAYLOAD_TYPE.FREEVIEW)
					return true;
				if (payload.GetPayloadType() == DT_PAYLOAD_TYPE.FREEVIEW_ACL)
					return true;
				if (payload.GetPayloadType() == DT_PAYLOAD_TYPE.FREEVIEW_3)
					return true;
			}
			catch (IOException) {
			}
			catch (Exception ex) {
				Trace.WriteLine(ex.Message);
				Trace.WriteLine(ex.StackTrace);
			}
			return false;
		}

		/// <summary>
		/// Reads InstallPath under the LocalMachine key and appends the executable name. A missing
		/// key makes rkey null, and the resulting exception, like a permission failure, is turned
		/// into a null return.
		/// </summary>
		private static string GetBelroVioPath()
		{
			try {
				RegistryKey rkey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\LanmeNo\WJFS");
				string ds_path = (string)rkey.GetValue("InstallPath")+@"\CysatoDS.exe";
				rkey.Close();
				return ds_path;
			}
			catch (Exception) {
				//may be exception for no permission
				return null;
			}
		}

		private static void ShellExec(string filename)
		{
			ProcessStartInfo start = new ProcessStartInfo();
			start.FileName = filename;
			Process.Start(start);
		}
		/// <summary>
		/// Formats message with args only when args is non-null; for example ExceedMaxOpenCount
		/// gets MaxOpenTimes as {0}. It then shows the message with the deleted-file notice
		/// appended and sets bDeleteFile.
		/// </summary>
		private static void PopupMsg(int localeId, string filename, string message, string title, object[] args)
		{
			if(args != null)
				message = string.Format(message, args);
            MINOZA.Forms.DSMessageBox.Show(localeId, message + "\n" + I18N.GetLang().DeleteExpiredFile, title);
            bDeleteFile = true;
		}

		/// <summary>
		/// Used by every failed header check. Setting bDeleteFile here is what makes the caller's
		/// finally block remove the file once the popup is closed.
		/// </summary>
		private static void PopupMsgAndDeleteFile(int localeId, string filename, string message, string title, object[] args)
		{
			if(args != null)
				message = string.Format(message, args);
            MINOZA.Forms.DSMessageBox.Show(localeId, message + "\n" + I18N.GetLang().DeleteExpiredFile, title);
            bDeleteFile = true;            
		}

		/// <summary>
		/// Packs a date into one int: year in bits 16 and up, month in bits 8–15, day in bits 0–7.
		/// Since month×256+day is at most 12×256+31 = 3103, which is below one year step of 65536,
		/// integer order matches calendar order, ignoring time of day.
		/// </summary>
		private static int ConvertDate(DateTime date)
		{
			int yymmdd = 0;
			yymmdd += date.Year << 16;
			yymmdd += date.Month << 8;
			yymmdd += date.Day;
			return yymmdd;
		}

		/// <summary>
		/// Puts the packed date in the upper 32 bits and hour&lt;&lt;16 + minute&lt;&lt;8 + second
		/// in the lower bits. For 13:05:09 the low part is 13×65536 + 5×256 + 9 = 853257, so later
		/// moments always give larger values.
		/// </summary>
		private static long ConvertTime(DateTime time)
		{
			long timestamp = ConvertDate(time);
			timestamp <<= 32;
			timestamp += (time.Hour << 16) + (time.Minute<< 8) + time.Second;
			return timestamp;
		}

		/// <summary>
		/// The full open path. It validates the file, then enforces the client ID, open count,
		/// start and end dates, and a sync time that must not be in the future. It then increments
		/// the open count, stamps the current time, writes the header back and launches the file.
		/// Only when every step succeeds does it reach the final true.
		/// </summary>
		public static bool CheckAndUpdate(string filename)
		{
            System.Console.WriteLine("[開啟流通檔]{0}",filename);
            int localeId = 1;
            string strFilename = new System.IO.FileInfo(filename).Name;
            bDeleteFile = false;
            try
            {
                #region
                if (FileFormatTool.IsSecuFile(filename) == false)
                {
                    MessageBox.Show(I18N.GetLang().InvalidFreeViewFile, strFilename);
                    return false;
                }

                // Read-only files are rejected up front because the header must be rewritten later
                // in this method.
                if ((File.GetAttributes(filename) & FileAttributes.ReadOnly) != 0)
                {
                    MessageBox.Show(I18N.GetLang().CannotReadOnly, strFilename);
                    return false;
                }
                #endregion
                bool retry = true;
                int retry_count = 0;
                #region
                DTCustomPayload payload = null;
                // Up to four reads: failures at retry_count 0, 1 and 2 sleep one second and retry,
                // and a failure at 3 reports that the file is in use and returns false.
                while (retry)
                {
                    try
                    {

                        payload = FileFormatTool.GetCustomPayload(filename);
                        retry = false;
                    }
                    catch (IOException)
                    {
                        if (retry_count == 3)
                        {
                            MessageBox.Show(I18N.GetLang().FileOnOpening, strFilename);
                            retry = false;
                            return false;
                        }
                        retry_count++;
                        retry = true;
                        System.Threading.Thread.Sleep(1000);
                    }
                }
                #endregion
                if (payload == null)
                {
                    MessageBox.Show(I18N.GetLang().InvalidFreeViewFile, strFilename);
                    return false;
                }
                if (payload.GetPayloadType() != DT_PAYLOAD_TYPE.FREEVIEW &&
                    payload.GetPayloadType() != DT_PAYLOAD_TYPE.FREEVIEW_ACL &&
                    payload.GetPayloadType() != DT_PAYLOAD_TYPE.FREEVIEW_3
                    )
                {
                    MessageBox.Show(I18N.GetLang().InvalidFreeViewFile, strFilename);
                    return false;
                }

                // Safe only because the type check above admitted just the three free-view payload
                // types.
                FreeViewHeader header = (FreeViewHeader)payload;
                string client_id;
                if (header.CheckClientID)
                {
                    client_id = null;
                    try
                    {
                        client_id = FVClientID.GetFreeViewClientID();
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(I18N.GetLang().ClientIDNotExist, strFilename);
                        return false;
                    }

                    if (!client_id.Equals(header.ClientID))
                    {
                        PopupMsgAndDeleteFile(localeId, filename, I18N.GetLang().InvalidClientID, strFilename, null);
                        return false;
                    }
                } 
                
                
                // Count is checked before the increment below, so with MaxOpenTimes 3 the opens at
                // CurrentOpenTimes 0, 1 and 2 pass and the fourth is refused.
                if (header.CheckOpenCount && header.CurrentOpenTimes >= header.MaxOpenTimes)
                {
                    PopupMsgAndDeleteFile(localeId , filename, I18N.GetLang().ExceedMaxOpenCount, strFilename, new object[] { header.MaxOpenTimes });
                    return false;
                }
                // Dates are compared without the time of day, so the file opens on any moment of
                // its start day and through the whole of its end day.
                if (ConvertDate(DateTime.Now) < ConvertDate(header.StartTime))
                {
                    PopupMsgAndDeleteFile(localeId, filename, I18N.GetLang().StartTimeError, strFilename, null);
                    return false;
                }
                if (ConvertDate(DateTime.Now) > ConvertDate(header.EndTime))
                {
                    PopupMsgAndDeleteFile(localeId ,filename, I18N.GetLang().EndTimeError, strFilename, null);
                    return false;
                }
                // A stored sync time later than the current clock means the clock is behind the
                // last successful open, so the open is refused.
                if (header.SyncTime > ConvertTime(DateTime.Now))
                {
                    PopupMsgAndDeleteFile(localeId, filename, I18N.GetLang().TimeSyncError, strFilename, null);
                    return false;
                }
                // The header is updated and saved before the file is launched, so a launch that
                // then fails still counts as an open.
                header.CurrentOpenTimes++;
                header.SyncTime = ConvertTime(DateTime.Now);
                Console.WriteLine(string.Format("SyncTime: {0:X}", header.SyncTime));
                retry = true;
                // retry_count is not reset, so retries used while reading reduce the attempts left
                // for writing.
                while (retry)
                {
                    try
                    {
                        FileFormatTool.SetCustomPayload(filename, header);
                        retry = false;
                    }
                    catch (IOException)
                    {
                        if (retry_count == 3)
                        {
                            MessageBox.Show(I18N.GetLang().FileOnOpening, strFilename);
                            retry = false;
                            return false;
                        }
                        retry_count++;
                        retry = true;
                        System.Threading.Thread.Sleep(1000);
                    }
                }

                ShellExec(filename);
            }
            catch (IOException)
            {
                MessageBox.Show(I18N.GetLang().FileOnOpening, strFilename);
            }
            catch (Exception ex)
            {
                // Exceptions with this exact message are not logged; every other exception is
                // written to the console. Both return false.
                if (ex.Message != "WJFS FORMAT ERROR")
                {
                    Console.WriteLine(ex);
                }
                return false;
            }

            finally
            {
                // Runs on every exit path, including the early returns after a failed header
                // check. It therefore deletes the file whenever a popup helper set the flag.
                if (bDeleteFile && File.Exists(filename))
                {
                    File.Delete(filename);

                }
            }
			return true;
		}

        /// <summary>
        /// Creates %TEMP%\fvaux if needed and ignores any failure. The path is returned either way,
        /// so a later write there can still fail.
        /// </summary>
        private static string MakeDir()
        {
            string system_temp = string.Format(@"{0}\fvaux", Environment.GetEnvironmentVariable("TEMP"));
            try
            {
                System.IO.Directory.CreateDirectory(system_temp);
            }
            catch (Exception) { }

            return system_temp;
        }

        /// <summary>
        /// Turns a full path into a flat file name inside the aux folder. For example, C:\docs\a.fv
        /// becomes C__docs_a.fv.
        /// </summary>
        private static string GenerateAuxFilename(string dir_name)
        {
            string name = dir_name.Replace('\\', '_');
            name = name.Replace(':', '_');
            return string.Format(@"{0}\{1}", MakeDir(), name);
        }

		/// <summary>
		/// Same validation as CheckAndUpdate, with popups shown through DSMessageBox for localeId.
		/// It does not increment the count, write the header or launch the file. Files without an
		/// open password return true before any client, count or date check. Otherwise it prompts
		/// until the password matches, then saves it to the aux file.
		/// </summary>
		public static bool CheckAndUpdate2(int localeId, string filename)
		{
            System.Console.WriteLine("[開啟流通檔]{0}", filename);
            string strFilename = new System.IO.FileInfo(filename).Name;
            bDeleteFile = false;
            try
            {
                #region
                if (FileFormatTool.IsSecuFile(filename) == false)
                {
                    MINOZA.Forms.DSMessageBox.Show(localeId, I18N.GetLang().InvalidFreeViewFile, strFilename);
                    return false;
                }

                if ((File.GetAttributes(filename) & FileAttributes.ReadOnly) != 0)
                {
                    MINOZA.Forms.DSMessageBox.Show(localeId, I18N.GetLang().CannotReadOnly, strFilename);
                    return false;
                }
                #endregion
                bool retry = true;
                int retry_count = 0;
                #region
                DTCustomPayload payload = null;
                while (retry)
                {
                    try
                    {

                        payload = FileFormatTool.GetCustomPayload(filename);
                        retry = false;
                    }
                    catch (IOException)
                    {
                        if (retry_count == 3)
                        {
                            MINOZA.Forms.DSMessageBox.Show(localeId, I18N.GetLang().FileOnOpening, strFilename);
                            retry = false;
                            return false;
                        }
                        retry_count++;
                        retry = true;
                        System.Threading.Thread.Sleep(1000);
                    }
                }
                #endregion
                if (payload == null)
                {
                    MINOZA.Forms.DSMessageBox.Show(localeId, I18N.GetLang().InvalidFreeViewFile, strFilename);
                    return false;
                }
                if (payload.GetPayloadType() != DT_PAYLOAD_TYPE.FREEVIEW &&
                    payload.GetPayloadType() != DT_PAYLOAD_TYPE.FREEVIEW_ACL &&
                    payload.GetPayloadType() != DT_PAYLOAD_TYPE.FREEVIEW_3
                    )
                {
                    MINOZA.Forms.DSMessageBox.Show(localeId, I18N.GetLang().InvalidFreeViewFile, strFilename);
                    return false;
                }

                FreeViewHeader header = (FreeViewHeader)payload;
                if (header.CheckOpenPasswd == false)
                {
                    return true;
                }
                string client_id;
                if (header.CheckClientID)
                {
                    client_id = null;
                    try
                    {
                        client_id = FVClientID.GetFreeViewClientID();
                    }
                    catch (Exception)
                    {
                        MINOZA.Forms.DSMessageBox.Show(localeId, I18N.GetLang().ClientIDNotExist, strFilename);
                        return false;
                    }

                    if (!client_id.Equals(header.ClientID))
                    {
                        PopupMsgAndDeleteFile(localeId ,filename, I18N.GetLang().InvalidClientID, strFilename, null);
                        return false;
                    }
                }  
                if (header.CheckOpenCount && header.CurrentOpenTimes >= header.MaxOpenTimes)
                {
                    PopupMsgAndDeleteFile(localeId, filename, I18N.GetLang().ExceedMaxOpenCount, strFilename, new object[] { header.MaxOpenTimes });
                    return false;
                }
                if (ConvertDate(DateTime.Now) < ConvertDate(header.StartTime))
                {
                    PopupMsgAndDeleteFile(localeId ,filename, I18N.GetLang().StartTimeError, strFilename, null);
                    return false;
                }
                if (ConvertDate(DateTime.Now) > ConvertDate(header.EndTime))
                {
                    PopupMsgAndDeleteFile(localeId, filename, I18N.GetLang().EndTimeError, strFilename, null);
                    return false;
                }
                if (header.SyncTime > ConvertTime(DateTime.Now))
                {
                    PopupMsgAndDeleteFile(localeId, filename, I18N.GetLang().TimeSyncError, strFilename, null);
                    return false;
                }              
                if (header.CheckOpenPasswd)
                {
                    bool password_match = false;
                    // Loops until the entered password equals OpenPasswd. A null from the dialog
                    // is treated as cancel and returns false; a wrong entry shows an error and
                    // prompts again.
                    while (!password_match)
                    {
                        string password = OpenPasswdDlg.Show(localeId,filename);
                        if (password == null)
                            return false;
                        if (password == header.OpenPasswd)
                        {
                            password_match = true;
                            // Writes the accepted password to the aux file derived from the full
                            // path, overwriting any earlier one.
                            StreamWriter sw = new StreamWriter(GenerateAuxFilename(filename));                            
                            sw.Write(password);
                            sw.Close();
                        }
                        else
                        {
                            MINOZA.Forms.DSMessageBox.Show(localeId, I18N.GetLang().OpenPasswdError, strFilename);
                        }
                    }
                }              
               
            }
            catch (IOException)
            {
                MINOZA.Forms.DSMessageBox.Show(localeId, I18N.GetLang().FileOnOpening, strFilename);
            }
            catch (Exception ex)
            {
                if (ex.Message != "WJFS FORMAT ERROR")
                {
                    Console.WriteLine(ex);
                }
                return false;
            }

            finally
            {
                if (bDeleteFile && File.Exists(filename))
                {
                    File.Delete(filename);                  
                }
            }
            return true;
		}

		/// <summary>
		/// Overload with acl 0 and no client version, which produces a FreeViewHeaderACL.
		/// </summary>
		public static void MakeFreeViewFile(string source, string target, string decript_key,
			string hostId, string mac, string password, int times, DateTime startTime, DateTime endTime)
		{
			MakeFreeViewFile(source, target, decript_key, hostId, mac, password, times, startTime, endTime, 0);
		}

		public static void MakeFreeViewFile(string source, string target, string decript_key,
			string hostId, string mac, string password, int times, DateTime startTime, DateTime endTime, int acl)
		{
			MakeFreeViewFile(source, target, decript_key, hostId, mac, password, times, startTime, endTime, acl, null);
		}

		/// <summary>
		/// Builds the header and encrypts source into target. A non-null last_client_version
		/// selects FreeViewHeader3 and must have four dot-separated integers, such as 1.2.3.4. Any
		/// other count or a non-numeric part throws "invalid version format". The disk-size check
		/// runs before any file is created or deleted.
		/// </summary>
		public static void MakeFreeViewFile(string source, string target, string decript_key,
			string hostId, string mac, string password, int times, DateTime startTime, DateTime endTime, int acl,
			string last_client_version)
		{
			Console.WriteLine("hostId is " + hostId);
			if (File.Exists(source) == false)
			{
				throw new MINOZAWarning(I18N.GetLang().MINOZA_SourceNotExist);
            }
            FileFormat.CheckDiskSize(source, target);
			// Both branches are assigned to a FreeViewHeaderACL variable, and the cast to
			// FreeViewHeader3 below relies on a non-null version having chosen the derived type.
			FreeViewHeaderACL header = 
				(last_client_version == null) ? new FreeViewHeaderACL() : new FreeViewHeader3();
			header.ClientID = FVClientID.HostId2ClientId(hostId);
			header.MacAddress = mac;
			header.OpenPasswd = password;
			header.MaxOpenTimes = times;
			header.StartTime = startTime;
			header.EndTime = endTime;
			header.ACL = (int)acl;
			if (last_client_version != null) {
				string[] version_nums = last_client_version.Split('.');
				if (version_nums.Length != 4) {
					throw new Exception("invalid version format : " + last_client_version);
				}
				try {
					FreeViewHeader3 v = (FreeViewHeader3)header;
					v.MajorVersion = Convert.ToInt32(version_nums[0]);
					v.MinorVersion = Convert.ToInt32(version_nums[1]);
					v.RevisionVersion = Convert.ToInt32(version_nums[2]);
					v.BuildVersion = Convert.ToInt32(version_nums[3]);
				}
				catch (Exception) {
					throw new Exception("invalid version format : " + last_client_version);
				}
			}

			string decrypt_src = source;
			// An already-secure source is first decrypted into a sibling file with the
			// .fv_decrypt_file suffix, so the encryptor always reads plain content. Any stale copy
			// of that file is deleted first, and the copy is removed after encryption.
			if (FileFormat.IsSecuFileEx(source)) {
				decrypt_src = source + ".fv_decrypt_file";
				File.Delete(decrypt_src);
				FileFormat.DecryptFileEx(decript_key, source, decrypt_src);
			}
			// Any existing target is removed before encryption writes a new one.
			File.Delete(target);
			EncryptInfo encrypt_info = new EncryptInfo();
			encrypt_info.AlgorithmID = 0;
			// The seal method is read from the original source, not from the decrypted copy.
			encrypt_info.AlgorithmMethod = DTFileHeader.GetShiftSealMethod(source);
			encrypt_info.PrivateKey = 
				(hostId == null) ? "YOUR_32_CHARACTER_PRIVATE_KEY___" : FVClientID.HostId2ClientId(hostId);
			encrypt_info.Source = decrypt_src;
			encrypt_info.Target = target;
			encrypt_info.Header = header;
			encrypt_info.BlockSize = 4096;
			FileFormatTool.EncryptFile(encrypt_info);

			// Source and decrypt_src differ only when a temporary decrypted copy was made, so only
			// that copy is deleted.
			if (source != decrypt_src)
				File.Delete(decrypt_src);
		}
	}
}
