using System;
using System.IO;
using System.IO.Compression;

namespace MINOZA
{
	/// <summary>
	/// Encrypts one plain file in place into the default format, stamped with a write token.
	/// </summary>
	public class DSEncryptor
	{
		private string mFilename;
		private string mPrivateKey;

		/// <summary>
		/// Keep the plain file first as .wnjbk\&lt;name&gt;.zip beside it, dated as the encrypted
		/// file, which the agent then counts as its backup.
		/// </summary>
		public bool BackupZip = false;

		/// <summary>
		/// Whether a progress window is wanted; the encryption here runs without one.
		/// </summary>
		public bool ShowProgress = false;

		public int DefaultBlockSize = FileFormat.DEFAULT_BLOCK_SIZE;
		public int TokenId = 0;

		public DSEncryptor(string filename, string privateKey)
		{
			mFilename = filename;
			mPrivateKey = privateKey;
		}

		/// <summary>
		/// True when the file was encrypted; false when it already was secured.
		/// </summary>
		public bool Encrypt()
		{
			string backup = null;
			if (BackupZip && File.Exists(mFilename) && !FileFormat.IsSecuFileEx(mFilename))
			{
				backup = MakeBackupZip();
			}
			bool result = FileFormat.Encrypt(mPrivateKey, mFilename, mFilename, TokenId, null, DefaultBlockSize);
			if (backup != null)
			{
				File.SetLastWriteTime(backup, File.GetLastWriteTime(mFilename));
			}
			return result;
		}

		private string MakeBackupZip()
		{
			FileInfo fi = new FileInfo(mFilename);
			DirectoryInfo dir = new DirectoryInfo(Path.Combine(fi.DirectoryName, ".wnjbk"));
			if (!dir.Exists)
			{
				dir.Create();
				dir.Attributes = FileAttributes.Hidden;
			}
			string backup = Path.Combine(dir.FullName, fi.Name + ".zip");
			if (File.Exists(backup))
			{
				File.Delete(backup);
			}
			using (ZipArchive zip = ZipFile.Open(backup, ZipArchiveMode.Create))
			{
				zip.CreateEntryFromFile(mFilename, fi.Name);
			}
			return backup;
		}
	}
}
