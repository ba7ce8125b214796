namespace MINOZA
{
	/// <summary>
	/// The texts of the MINOZA library's messages.
	/// </summary>
	public class I18N
	{
		private static I18N mLang = new I18N();

		public static I18N GetLang()
		{
			return mLang;
		}

		public string MINOZA_SourceNotExist = "The source file does not exist.";
		public string MINOZA_InvalidPrivateKey = "The private key must be 32 characters long.";
		public string MINOZA_UnmatchPrivateKey = "The private key does not match the file.";
		public string MINOZA_DiskSizeNotEnough = "There is not enough free disk space for the target file.";
		public string ClientIDNotExist = "The viewer's client ID is not set on this computer.";

		public string MenuTitleForFVOpen = "Open FreeView file";
		public string DSInstallError = "The viewer is not installed correctly.";
		public string DSStartError = "The viewer could not be started.";
		public string InvalidFreeViewFile = "This is not a FreeView file.";
		public string CannotReadOnly = "A read-only FreeView file can't be opened.";
		public string FileOnOpening = "The file is in use by another program.";
		public string InvalidClientID = "This file may not be opened on this computer.";
		public string ExceedMaxOpenCount = "This file may be opened at most {0} times.";
		public string StartTimeError = "This file may not be opened yet.";
		public string EndTimeError = "This file has expired.";
		public string TimeSyncError = "The system clock has been set back.";
		public string OpenPasswdError = "The password is wrong.";
		public string DeleteExpiredFile = "The file will be deleted.";
	}
}
