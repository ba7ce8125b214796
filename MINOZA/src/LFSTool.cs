/*
 * Wraps files in the LFS container format: EncryptFile copies a plain file into one stream of a
 * new WJFile, DecryptFile copies that stream back out, and ChangeKey reads one container and
 * writes another under a new key. Each of these checks the 32-character key, registers a
 * SecuEncryptor's Transform as the container's TransformCallback, copies data in chunks, sets the
 * stream header and logical size, stores the key and custom header in the file header, and closes
 * the streams before their files. IsSecuFile recognises a container by comparing eight bytes read
 * 4096 bytes before the end of the file with MAGIC_HEADER. The header, info and MakeFreeViewFile
 * helpers build on that check.
 */
using System;
using System.IO;
using MINOZA;
using MINOZA.FileFormats.LFS;

namespace MINOZA.FileFormats.LFS
{
	/// <summary>
	/// LFSTool 的摘要说明。
	/// </summary>
	public class LFSTool
	{
		/// <summary>
		/// Adapts ShiftSEAL to the TransformCallback signature, keeping one key for each direction;
		/// the block header argument is ignored.
		/// </summary>
		private class SecuEncryptor
		{
			private string mEncKey;
			private string mDecKey;

			/// <summary>
			///  一个安全加密，使用ShiftSEAL算法 ，enc_key and dec_key 的长度必须是32个字符（256bits）
			/// </summary>
			/// <param name="enc_key">加密密钥</param>
			/// <param name="dec_key">解密密钥，对ShiftSEAL这两个是一样的</param>
			public SecuEncryptor(string enc_key, string dec_key)
			{
				mEncKey = enc_key;
				mDecKey = dec_key;
			}

			/// <summary>
			/// 加密函数
			/// </summary>
			public void Transform(TransformDirection direct, byte[] blockheader, byte[] input, ref byte[] output, long offset)
			{
				ShiftSEAL seal = new ShiftSEAL();

				// A fresh array of the same length replaces whatever the caller passed by ref, so
				// a transform never changes the buffer size.
				output = new byte[input.Length];

				if (direct == TransformDirection.Decrypt)
				{
					// The key string becomes its ASCII bytes, so a 32-character key gives 32
					// bytes; the offset is cast to uint, so positions of 4 GiB or more wrap
					// around.
					byte[] key = System.Text.Encoding.ASCII.GetBytes(mDecKey);
					seal.DecryptBuffer(0, key, input, output, (uint)(input.Length), (uint)offset);
				}
				else
				{
					byte[] key = System.Text.Encoding.ASCII.GetBytes(mEncKey);
					seal.EncryptBuffer(0, key, input, output, (uint)(input.Length), (uint)offset);
				}
			}
		} // end class SecuEncryptor

		/// <summary>
		/// Used only by the DecryptFile overloads, as their read chunk size.
		/// </summary>
		private const int DEFAULT_BLOCK_SIZE = 131072;// 128KB
		/// <summary>
		/// Eight ASCII characters that IsSecuFile expects to find 4096 bytes before the end of a
		/// container.
		/// </summary>
		private const string MAGIC_HEADER = "fsRwOsrL";

		/// <summary>
		/// 加密一个文件
		/// </summary>
		/// <param name="privateKey">一个长度为32个字符的加密密钥</param>
		/// <param name="source">源文件名</param>
		/// <param name="target">加密后的目标文件名</param>
		public static void EncryptFile(string privateKey, string source, string target)
		{
			// Passing null leaves out the custom header, and the trace line then shows an empty
			// string in its place.
			EncryptFile(privateKey, source, target, null);
		}

		/// <summary>
		/// 加密一个文件
		/// </summary>
		/// <param name="privateKey">一个长度为32个字符的加密密钥</param>
		/// <param name="source">源文件名</param>
		/// <param name="target">加密后的目标文件名</param>
		public static void EncryptFile(string privateKey, string source, string target, DTCustomFileHeader dt_file_header)
		{
			if (!File.Exists(source))
			{
				throw new MINOZAWarning(I18N.GetLang().MINOZA_SourceNotExist);
			}
			// Key length is counted in characters; the key is later ASCII-encoded for ShiftSEAL.
			if ((privateKey == null) || (privateKey.Length != 32))
			{
				throw new MINOZAWarning(I18N.GetLang().MINOZA_InvalidPrivateKey);
			}

			System.Diagnostics.Trace.WriteLine(string.Format("source={0}, target={1}\n{2}",
							  source, target, ((dt_file_header == null) ? "" : (dt_file_header.ToString()))));

			SecuEncryptor encryptor = new SecuEncryptor(privateKey, privateKey);
			WJFile wjfile = new WJFile(target, LFS_ACCESS_MODE.CREATE);
			// Registered before the stream is created and written, so every write below happens
			// with the callback in place.
			wjfile.Transform += new TransformCallback(encryptor.Transform);

			WJStream wjstream = wjfile.CreateStream("");
			FileStream fs = new FileStream(source, FileMode.Open, FileAccess.Read);

			// The target stream picks the chunk size from the whole source length, and each loop
			// pass copies at most that many bytes.
			int max_extent_size = wjstream.OptimizeExtentSize(fs.Length);

			for (long offset = 0; offset < fs.Length; )
			{
				byte[] buffer = new byte[max_extent_size];
				// The last pass takes only the remainder: with 131072-byte chunks, a 300000-byte
				// file copies 131072, 131072, then 37856 bytes.
				int read_size = (int)Math.Min(max_extent_size, (fs.Length - offset));
				int n = fs.Read(buffer, 0, read_size);
				wjstream.Write(buffer, 0, n);
				// The offset advances by the requested size rather than by n, so the number of
				// passes depends only on the file length.
				offset += read_size;
			}

			// 文件流的头
			DTStreamHeader stream_header = new DTStreamHeader();
			stream_header.Guid = wjstream.StreamGUID;
			wjstream.Header = stream_header.GetBytes();

			// The logical size is recorded separately from the written chunks; DecryptFile and
			// ChangeKey use it as their loop bound.
			wjstream.Size = (ulong)(fs.Length);

			// The key is kept in the file header, and DecryptFile and ChangeKey compare it with
			// the caller's key before reading.
			wjfile.Header.PrivateKey = privateKey;
			wjfile.CustomHeader = dt_file_header;

			fs.Close();
			wjstream.Close();
			wjfile.Close();
		}

		/// <summary>
		/// 解密文件
		/// </summary>
		/// <param name="privateKey">加密用的私钥（32个字符）</param>
		/// <param name="source">解密的源文件</param>
		/// <param name="target">解密后的目标文件</param>
		public static void DecryptFile(string privateKey, string source, string target)
		{
			if (!File.Exists(source))
			{
				throw new MINOZAWarning(I18N.GetLang().MINOZA_SourceNotExist);
			}
			if ((privateKey == null) || (privateKey.Length != 32))
			{
				throw new MINOZAWarning(I18N.GetLang().MINOZA_InvalidPrivateKey);
			}

			SecuEncryptor encryptor = new SecuEncryptor(privateKey, privateKey);
			WJFile wjfile = new WJFile(source, LFS_ACCESS_MODE.READ);
			// A wrong key stops the work before the transform is attached, and the container is
			// closed before the throw.
			if (wjfile.Header.PrivateKey != privateKey)
			{
				wjfile.Close();
				throw new MINOZAWarning(I18N.GetLang().MINOZA_UnmatchPrivateKey);
			}
			wjfile.Transform += new TransformCallback(encryptor.Transform);


			// Looks the stream up under the same name that EncryptFile created it with.
			WJStream wjstream = wjfile.Streams[""];
			FileStream fs = new FileStream(target, FileMode.Create);

			for (ulong offset = 0; offset < wjstream.Size; )
			{
				byte[] buffer = new byte[DEFAULT_BLOCK_SIZE];
				// Each pass asks for at most 128 KiB or whatever remains of the stored size, then
				// advances by the count that Read returned.
				int read_size = (int)Math.Min((ulong)DEFAULT_BLOCK_SIZE, wjstream.Size - offset);

				read_size = wjstream.Read(buffer, 0, read_size);

				fs.Write(buffer, 0, read_size);
				offset += (ulong)read_size;
			}
			fs.Close();
			wjstream.Close();
			wjfile.Close();
		}

		/// <summary>
		/// 解密文件
		/// </summary>
		/// <param name="source">解密的源文件</param>
		/// <param name="target">解密后的目标文件</param>
		/// <param name="privateKey">加密用的私钥（32个字符）</param>
		public static void DecryptFile(FileStream source, FileStream target, string privateKey, int block_size, IProgressCB cb)
		{
			// Works on streams the caller owns: neither source nor target is closed here, and
			// progress is reported through cb.
			SecuEncryptor encryptor = new SecuEncryptor(privateKey, privateKey);
			WJFile wjfile = new WJFile(source, LFS_ACCESS_MODE.READ);
			if (wjfile.Header.PrivateKey != privateKey)
			{
				throw new MINOZAWarning(I18N.GetLang().MINOZA_UnmatchPrivateKey);
			}
			wjfile.Transform += new TransformCallback(encryptor.Transform);


			WJStream wjstream = wjfile.Streams[""];

			for (ulong offset = 0; offset < wjstream.Size; )
			{
				byte[] buffer = new byte[DEFAULT_BLOCK_SIZE];
				int read_size = (int)Math.Min((ulong)DEFAULT_BLOCK_SIZE, wjstream.Size - offset);

				read_size = wjstream.Read(buffer, 0, read_size);

				target.Write(buffer, 0, read_size);
				offset += (ulong)read_size;

				// 回调表示解密的进度
				if (cb != null)
				{
					// Called once per chunk, so a 300000-byte stream reports three steps when
					// every Read returns the full request.
					cb.PerformStep();
				}
			}
		}

		/// <summary>
		/// 修改一个已经加密文件的密钥
		/// </summary>
		/// <param name="sourceKey">原始文件的加密密钥</param>
		/// <param name="source">原始文件名</param>
		/// <param name="targetKey">目标文件的加密密钥</param>
		/// <param name="target">目标文件名</param>
		public static void ChangeKey(string sourceKey, string source, string targetKey, string target, DTCustomFileHeader dt_file_header)
		{
			if (!File.Exists(source))
			{
				throw new MINOZAWarning(I18N.GetLang().MINOZA_SourceNotExist);
			}
			if ((sourceKey == null) || (sourceKey.Length != 32))
			{
				throw new MINOZAWarning(I18N.GetLang().MINOZA_InvalidPrivateKey);
			}
			if ((targetKey == null) || (targetKey.Length != 32))
			{
				throw new MINOZAWarning(I18N.GetLang().MINOZA_InvalidPrivateKey);
			}

			// The source decrypts with the old key while the target encrypts with the new one, so
			// data is re-keyed chunk by chunk without writing plain data to disk.
			SecuEncryptor decryptor = new SecuEncryptor(sourceKey, sourceKey);
			SecuEncryptor encryptor = new SecuEncryptor(targetKey, targetKey);

			WJFile wsource = new WJFile(source, LFS_ACCESS_MODE.READ);
			if (wsource.Header.PrivateKey != sourceKey)
			{
				wsource.Close();
				throw new MINOZAWarning(I18N.GetLang().MINOZA_UnmatchPrivateKey);
			}
			WJFile wtarget = new WJFile(target, LFS_ACCESS_MODE.CREATE);
			wsource.Transform += new TransformCallback(decryptor.Transform);
			wtarget.Transform += new TransformCallback(encryptor.Transform);

			WJStream wjSource = wsource.Streams[""];
			// Rewinds the source stream so the copy starts at its first byte.
			wjSource.Seek(0, SeekOrigin.Begin);

			WJStream wjtarget = wtarget.CreateStream("");

			// The target stream picks the chunk size from the source's stored size.
			int max_extent_size = wjtarget.OptimizeExtentSize((long)(wjSource.Size));

			for (ulong offset = 0; offset < wjSource.Size; )
			{
				byte[] buffer = new byte[max_extent_size];
				int read_size = (int)Math.Min((ulong)max_extent_size, wjSource.Size - offset);

				read_size = wjSource.Read(buffer, 0, read_size);
				wjtarget.Write(buffer, 0, read_size);
				offset += (ulong)read_size;
			}

			// 文件流的头
			DTStreamHeader stream_header = new DTStreamHeader();
			stream_header.Guid = wjtarget.StreamGUID;
			wjtarget.Header = stream_header.GetBytes();

			// The target keeps the source's logical size, not the total of the written chunks.
			wjtarget.Size = wjSource.Size;

			// 更新文件头
			DTFileHeader dt_header = new DTFileHeader();
			dt_header.PrivateKey = targetKey;
			if (dt_file_header != null)
			{
				dt_header.PayloadType = dt_file_header.GetPayloadType();
				dt_header.PayloadLength = dt_file_header.GetPayloadLength();
				dt_header.Payload = dt_file_header.GetBytes();
			}

			// The new key and the given custom header go into the target; the source's custom
			// header is not carried over.
			wtarget.Header.PrivateKey = targetKey;
			wtarget.CustomHeader = dt_file_header;

			// Both streams close before their containers.
			wjSource.Close();
			Console.WriteLine();
			wjtarget.Close();
			wsource.Close();
			wtarget.Close();
		}

		/// <summary>
		/// 判断一个文件是否加密
		/// </summary>
		public static bool IsSecuFile(string filename)
		{
			if (!File.Exists(filename))
			{
				return false;
			}
			// Read, write and delete are shared with other handles, so the check can run while the
			// file is open elsewhere.
			FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read,
				FileShare.Read | FileShare.Write | FileShare.Delete);
			// A file under 4096 bytes cannot hold the marker at the checked position, so it is
			// rejected without reading.
			if (fs.Length < 4 * 1024)
			{
				fs.Close();
				return false;
			}
			// Reads eight bytes starting 4096 bytes before the end; for a 10000-byte file that is
			// bytes 5904 to 5911.
			fs.Seek(-4 * 1024, SeekOrigin.End);
			byte[] data = new byte[8];
			fs.Read(data, 0, data.Length);
			fs.Close();
			return System.Text.Encoding.ASCII.GetString(data).Equals(MAGIC_HEADER);
		}

		/// <summary>
		/// 判断一个文件是否加密
		/// </summary>
		public static bool IsSecuFile(FileStream fs)
		{
			// Same check on the caller's stream, which stays open; after the read its position is
			// 4088 bytes before the end.
			if (fs.Length < 4 * 1024)
			{
				return false;
			}
			fs.Seek(-4 * 1024, SeekOrigin.End);
			byte[] data = new byte[8];
			fs.Read(data, 0, data.Length);
			return System.Text.Encoding.ASCII.GetString(data).Equals(MAGIC_HEADER);
		}

		/// <summary>
		/// 获取一个安全加密文件的文件头
		/// </summary>
		public static DTCustomFileHeader GetSecuFileHeader(string filename)
		{
			// A missing file and a non-container give the same SourceNotExist warning, because
			// IsSecuFile returns false for both.
			if (!IsSecuFile(filename))
			{
				throw new MINOZAWarning(I18N.GetLang().MINOZA_SourceNotExist);
			}
			WJFile wjfile = new WJFile(filename, LFS_ACCESS_MODE.READ);
			DTCustomFileHeader header = wjfile.CustomHeader;
			wjfile.Close();
			return header;
		}

		/// <summary>
		/// 写一个安全加密文件的文件头
		/// </summary>
		public static void SetSecuFileHeader(string filename, DTCustomFileHeader custom_header)
		{
			if (!IsSecuFile(filename))
			{
				throw new MINOZAWarning(I18N.GetLang().MINOZA_SourceNotExist);
			}
			// Opened in WRITE mode to replace only the custom header; no stream data is touched
			// here.
			WJFile wjfile = new WJFile(filename, LFS_ACCESS_MODE.WRITE);
			wjfile.CustomHeader = custom_header;
			wjfile.Close();
		}

		/// <summary>
		/// 创建一个Free Viewpoint格式的文件
		/// </summary>
		public static void MakeFreeViewFile(string source, string target, string decript_key, string clientId, string mac, string password, int times, DateTime startTime, DateTime endTime)
		{
			if (!File.Exists(source))
			{
				throw new MINOZAWarning(I18N.GetLang().MINOZA_SourceNotExist);
			}

			// The access limits go into a FreeViewHeader, which becomes the target's custom
			// header.
			FreeViewHeader header = new FreeViewHeader();
			header.ClientID = clientId;
			header.MacAddress = mac;
			header.OpenPasswd = password;
			header.MaxOpenTimes = times;
			header.StartTime = startTime;
			header.EndTime = endTime;

			// 文件是否已经加密
			if (IsSecuFile(source))
			{
				ChangeKey(decript_key, source, ((clientId == null) ? "12345678901234567890123456789012" : clientId), target, header);
			}
			else
			{
				EncryptFile(((clientId == null) ? "12345678901234567890123456789012" : clientId), source, target, header);
			}
		}

		/// <summary>
		/// 得到加密文件的信息
		/// </summary>
		public static string GetSecuFileInfo(string filename)
		{
			if (!IsSecuFile(filename))
			{
				// Returns a message instead of throwing when the file is not a container.
				return "not secu file. " + filename;
			}
			WJFile wjfile = new WJFile(filename, LFS_ACCESS_MODE.READ);
			// The description comes from WJFile.ToString and is taken before the file is closed.
			string info = wjfile.ToString();
			wjfile.Close();

			return info;
		}
	} // end class LFSTool

} // end namespace MINOZA
