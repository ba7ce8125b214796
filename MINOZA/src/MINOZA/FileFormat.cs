using System;
using System.IO;
using MINOZA.FileFormats.LFS;
using DTFileHeader = MINOZA.Headers.DTFileHeader;

namespace MINOZA
{
	/// <summary>
	/// The secured-file formats, built on the LFS container. WJFS5 (the Default) carries a version
	/// 5 DT header: the write token, the roles, the archive id, a payload and a watermark, with
	/// the data encrypted by the header's ShiftSEAL method. The old format is the LFS file of
	/// LFSTool (version 3 header, method 0); it is read, decrypted and converted, and new files
	/// are always written in WJFS5. A wrong key is refused with a MINOZAWarning before anything
	/// is written; a file that is not in the expected format gives MINOZAError("WJFS FORMAT
	/// ERROR"). Source and target may be the same file: the result is written beside it first.
	/// </summary>
	public class FileFormat
	{
		public const int DEFAULT_BLOCK_SIZE = 131072;	// 128KB

		/// <summary>
		/// The key of files made for the FreeViewer, which any holder may decrypt when the caller
		/// allows it.
		/// </summary>
		public const string DEFAULT_PRIVATE_KEY = "12345678901234567890123456789012";

		public static readonly FileFormat WJFS5 = new FileFormat(DTFileHeader.VERSION);
		public static readonly FileFormat Default = WJFS5;
		internal static readonly FileFormat LFS = new FileFormat(DTFileHeader.OLD_VERSION);

		private int mVersion;

		private FileFormat(int version)
		{
			mVersion = version;
		}

		#region the format of a file

		/// <summary>
		/// The format of a secured file, or null for any other file. A file that can't be opened
		/// (missing, locked) throws.
		/// </summary>
		public static FileFormat GetFileFormatEx(string filename)
		{
			if (!File.Exists(filename) || !LFSTool.IsSecuFile(filename))
			{
				return null;
			}
			SecuFile file;
			try
			{
				file = new SecuFile(filename, false);
			}
			catch (MINOZAError)
			{
				return null;
			}
			int version = file.Header.Version;
			file.Close();
			return (version == DTFileHeader.VERSION) ? WJFS5 : LFS;
		}

		public static bool IsSecuFileEx(string filename)
		{
			return GetFileFormatEx(filename) != null;
		}

		public static bool IsOldFormat(string filename)
		{
			return GetFileFormatEx(filename) == LFS;
		}

		/// <summary>
		/// True when the file is secured in this format.
		/// </summary>
		public bool IsSecuFile(string filename)
		{
			return GetFileFormatEx(filename) == this;
		}

		/// <summary>
		/// Throws MINOZAWarning when the drive of target has less free space than source needs.
		/// </summary>
		public static void CheckDiskSize(string source, string target)
		{
			long need = new FileInfo(source).Length + 65536;
			string root = Path.GetPathRoot(Path.GetFullPath(target));
			if (new DriveInfo(root).AvailableFreeSpace < need)
			{
				throw new MINOZAWarning(I18N.GetLang().MINOZA_DiskSizeNotEnough);
			}
		}

		#endregion

		#region headers

		public static DTFileHeader GetHeaderEx(string filename)
		{
			SecuFile file = Open(filename, false, null);
			file.Close();
			return file.Header;
		}

		public DTFileHeader GetHeader(string filename)
		{
			SecuFile file = Open(filename, false, this);
			file.Close();
			return file.Header;
		}

		/// <summary>
		/// Rewrites the header of a file of this format; the key and cipher stay those of the
		/// data, and the watermark is kept.
		/// </summary>
		public void SetHeader(string filename, DTFileHeader header)
		{
			SecuFile file = Open(filename, true, WJFS5);
			try
			{
				header.CopyKeyFrom(file.Header);
				file.WriteHeader(header, file.Watermark);
			}
			finally
			{
				file.Close();
			}
		}

		public DTCustomPayload GetCustomPayload(string filename)
		{
			return GetHeader(filename).Payload;
		}

		/// <summary>
		/// Sets the payload (null for none) and keeps the rest of the header.
		/// </summary>
		public void SetCustomPayload(string filename, DTCustomPayload payload)
		{
			SecuFile file = Open(filename, true, WJFS5);
			try
			{
				file.Header.Payload = payload;
				file.WriteHeader(file.Header, file.Watermark);
			}
			finally
			{
				file.Close();
			}
		}

		/// <summary>
		/// The watermark, or null when the file has none.
		/// </summary>
		public WaterMarkHeader GetWatermark(string filename)
		{
			SecuFile file = Open(filename, false, this);
			file.Close();
			return file.Watermark;
		}

		public void SetWatermark(string filename, WaterMarkHeader watermark)
		{
			SecuFile file = Open(filename, true, WJFS5);
			try
			{
				file.WriteHeader(file.Header, watermark);
			}
			finally
			{
				file.Close();
			}
		}

		/// <summary>
		/// Opens a secured file, of the given format unless that is null.
		/// </summary>
		private static SecuFile Open(string filename, bool write, FileFormat format)
		{
			if (!File.Exists(filename))
			{
				throw new MINOZAWarning(I18N.GetLang().MINOZA_SourceNotExist);
			}
			if (!LFSTool.IsSecuFile(filename))
			{
				throw new MINOZAError("WJFS FORMAT ERROR");
			}
			SecuFile file = new SecuFile(filename, write);
			if (format != null && file.Header.Version != format.mVersion)
			{
				file.Close();
				throw new MINOZAError("WJFS FORMAT ERROR");
			}
			return file;
		}

		#endregion

		#region encrypt and decrypt

		public static bool EncryptFileEx(string privateKey, string source, string target)
		{
			return EncryptFileEx(privateKey, source, target, 0, null);
		}

		public static bool EncryptFileEx(string privateKey, string source, string target, int tokenId)
		{
			return EncryptFileEx(privateKey, source, target, tokenId, null);
		}

		/// <summary>
		/// Encrypts a plain file into WJFS5 with the write token and archive id (null for none).
		/// Returns false, writing nothing, when source is already secured.
		/// </summary>
		public static bool EncryptFileEx(string privateKey, string source, string target, int tokenId, string archiveId)
		{
			return Encrypt(privateKey, source, target, tokenId, archiveId, DEFAULT_BLOCK_SIZE);
		}

		internal static bool Encrypt(string privateKey, string source, string target, int tokenId, string archiveId, int blockSize)
		{
			CheckArguments(privateKey, source);
			if (IsSecuFileEx(source))
			{
				return false;
			}
			DTFileHeader header = new DTFileHeader();
			header.AlgorithmReserve = DTFileHeader.GetShiftSealMethod(source);
			header.PrivateKey = privateKey;
			header.TokenId = tokenId;
			header.ArchiveId = archiveId;
			EncryptPlain(privateKey, source, target, header, blockSize);
			return true;
		}

		/// <summary>
		/// Encrypts info.Source into info.Target in this format, with info.Header as payload.
		/// </summary>
		public void EncryptFile(EncryptInfo info)
		{
			CheckArguments(info.PrivateKey, info.Source);
			if (this == LFS)
			{
				LFSTool.EncryptFile(info.PrivateKey, info.Source, info.Target, info.Header);
				return;
			}
			DTFileHeader header = new DTFileHeader();
			header.AlgorithmID = info.AlgorithmID;
			header.AlgorithmReserve = info.AlgorithmMethod;
			header.PrivateKey = info.PrivateKey;
			header.Payload = info.Header;
			EncryptPlain(info.PrivateKey, info.Source, info.Target, header, info.BlockSize);
		}

		private static void EncryptPlain(string privateKey, string source, string target, DTFileHeader header, int blockSize)
		{
			string temp = TempName(target);
			using (FileStream fs = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				SecuFile.Create(temp, privateKey, header, null, delegate(byte[] buffer, int count) { return fs.Read(buffer, 0, count); }, fs.Length, blockSize);
			}
			Replace(temp, target);
		}

		public static bool DecryptFileEx(string privateKey, string source, string target)
		{
			return DecryptFileEx(privateKey, source, target, false);
		}

		/// <summary>
		/// Decrypts a secured file of any format into a plain target. With
		/// allowConvertDefaultPrivateKey, a file made with the default (FreeViewer) key is
		/// decrypted whatever key is given. Returns false, writing nothing, when source is not
		/// secured.
		/// </summary>
		public static bool DecryptFileEx(string privateKey, string source, string target, bool allowConvertDefaultPrivateKey)
		{
			CheckArguments(privateKey, source);
			if (!IsSecuFileEx(source))
			{
				return false;
			}
			string temp = TempName(target);
			SecuFile file = new SecuFile(source, false);
			try
			{
				string key = CheckKey(file.Header, privateKey, allowConvertDefaultPrivateKey);
				using (FileStream fs = new FileStream(temp, FileMode.Create))
				{
					file.Decrypt(key, fs);
				}
			}
			catch (Exception)
			{
				File.Delete(temp);
				throw;
			}
			finally
			{
				file.Close();
			}
			Replace(temp, target);
			return true;
		}

		/// <summary>
		/// Rewrites an old-format file into WJFS5 with the same key and payload.
		/// </summary>
		public static void ConvertToDefaultFormat(string privateKey, string source, string target)
		{
			CheckArguments(privateKey, source);
			SecuFile file = Open(source, false, LFS);
			string key;
			try
			{
				key = CheckKey(file.Header, privateKey, false);
			}
			catch (Exception)
			{
				file.Close();
				throw;
			}
			DTFileHeader header = new DTFileHeader();
			header.AlgorithmReserve = DTFileHeader.GetShiftSealMethod(source);
			header.PrivateKey = privateKey;
			header.Payload = file.Header.Payload;
			Transcode(file, key, target, header, null);
		}

		/// <summary>
		/// Re-encrypts a secured file in place with another algorithm and ShiftSEAL method,
		/// keeping its key, header and watermark (an old-format file becomes WJFS5).
		/// </summary>
		public static bool ChangeAlgorithmEx(int algorithmId, int method, string filename)
		{
			SecuFile file = Open(filename, false, null);
			DTFileHeader header = file.Header;
			string key = header.PrivateKey;
			header.AlgorithmID = algorithmId;
			header.AlgorithmReserve = method;
			Transcode(file, key, filename, header, file.Watermark);
			return true;
		}

		/// <summary>
		/// Re-encrypts a secured file in place under another private key, keeping its header
		/// (payload, token, roles) and watermark.
		/// </summary>
		public static bool ChangeKeyEx(string privateKey, string filename)
		{
			CheckArguments(privateKey, filename);
			SecuFile file = Open(filename, false, null);
			DTFileHeader header = file.Header;
			string key = header.PrivateKey;
			header.PrivateKey = privateKey;
			Transcode(file, key, filename, header, file.Watermark);
			return true;
		}

		/// <summary>
		/// Decrypts an open secured file with key and writes it anew to target under header.
		/// </summary>
		private static void Transcode(SecuFile file, string key, string target, DTFileHeader header, WaterMarkHeader watermark)
		{
			string temp = TempName(target);
			try
			{
				file.SetKey(key);
				SecuFile.Create(temp, header.PrivateKey, header, watermark, file.Read, (long)file.Size, DEFAULT_BLOCK_SIZE);
			}
			catch (Exception)
			{
				File.Delete(temp);
				throw;
			}
			finally
			{
				file.Close();
			}
			Replace(temp, target);
		}

		/// <summary>
		/// The key that opens the file: privateKey when it is the file's, the default key when the
		/// file has it and that is allowed; otherwise MINOZAWarning.
		/// </summary>
		private static string CheckKey(DTFileHeader header, string privateKey, bool allowDefaultKey)
		{
			string key = header.PrivateKey;
			if (key == privateKey || (allowDefaultKey && key == DEFAULT_PRIVATE_KEY))
			{
				return key;
			}
			throw new MINOZAWarning(I18N.GetLang().MINOZA_UnmatchPrivateKey);
		}

		private static void CheckArguments(string privateKey, string source)
		{
			if (!File.Exists(source))
			{
				throw new MINOZAWarning(I18N.GetLang().MINOZA_SourceNotExist);
			}
			if ((privateKey == null) || (privateKey.Length != 32))
			{
				throw new MINOZAWarning(I18N.GetLang().MINOZA_InvalidPrivateKey);
			}
		}

		private static string TempName(string target)
		{
			return target + ".mztmp";
		}

		private static void Replace(string temp, string target)
		{
			if (File.Exists(target))
			{
				File.Delete(target);
			}
			File.Move(temp, target);
		}

		#endregion
	}
}
