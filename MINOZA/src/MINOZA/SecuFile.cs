using System;
using System.IO;
using System.Text;
using MINOZA.FileFormats.LFS;
using DTFileHeader = MINOZA.Headers.DTFileHeader;

namespace MINOZA
{
	/// <summary>
	/// Encrypts and decrypts a stream with ShiftSEAL under one key and method: the callback of the
	/// LFS streams.
	/// </summary>
	internal class SealTransform
	{
		private byte[] mKey;
		private int mMethod;

		public SealTransform(string key, int method)
		{
			mKey = Encoding.ASCII.GetBytes(key);
			mMethod = method;
		}

		public void Transform(TransformDirection direct, byte[] blockheader, byte[] input, ref byte[] output, long offset)
		{
			ShiftSEAL seal = new ShiftSEAL();
			output = new byte[input.Length];
			if (direct == TransformDirection.Decrypt)
			{
				seal.DecryptBuffer(mMethod, mKey, input, output, (uint)input.Length, (uint)offset);
			}
			else
			{
				seal.EncryptBuffer(mMethod, mKey, input, output, (uint)input.Length, (uint)offset);
			}
		}
	}

	/// <summary>
	/// An existing secured file, opened through the LFS container (DSFile): its DT header, its
	/// watermark and its data stream. The DS user header holds the DT header followed by the
	/// watermark, 512 bytes at most.
	/// </summary>
	internal class SecuFile
	{
		public const int MAX_USER_HEADER = 512;

		private DSFile mFile;
		private WJStream mStream;

		/// <summary>
		/// The ShiftSEAL method the data is encrypted with, as opened: the header's for version 5,
		/// 0 for the old format.
		/// </summary>
		private int mMethod;

		public DTFileHeader Header;
		public WaterMarkHeader Watermark;

		public SecuFile(string filename, bool write)
		{
			try
			{
				mFile = new DSFile(filename, write ? LFS_ACCESS_MODE.WRITE : LFS_ACCESS_MODE.READ);
			}
			catch (IOException e) when (!(e is EndOfStreamException))
			{
				throw;
			}
			catch (Exception)
			{
				throw new MINOZAError("WJFS FORMAT ERROR");
			}
			try
			{
				MemoryStream ms = new MemoryStream(mFile.UserFileHeader);
				Header = new DTFileHeader();
				Header.Read(ms);
				if (ms.Position < ms.Length && mFile.UserFileHeader[ms.Position] != 0)
				{
					Watermark = new WaterMarkHeader();
					Watermark.Read(ms);
				}
				mStream = new WJStream(mFile.Streams[""]);
				mMethod = (Header.Version == DTFileHeader.VERSION) ? Header.AlgorithmReserve : 0;
			}
			catch (Exception)
			{
				mFile.Close();
				throw new MINOZAError("WJFS FORMAT ERROR");
			}
		}

		public ulong Size
		{
			get
			{
				return mStream.Size;
			}
		}


		/// <summary>
		/// Decrypts what Read gives with key from now on.
		/// </summary>
		public void SetKey(string key)
		{
			mStream.Transform += new TransformCallback(new SealTransform(key, mMethod).Transform);
		}

		/// <summary>
		/// Reads the next count bytes of the data (no more than are left).
		/// </summary>
		public int Read(byte[] buffer, int count)
		{
			return mStream.Read(buffer, 0, count);
		}

		/// <summary>
		/// Copies the plain data to target, decrypted with key.
		/// </summary>
		public void Decrypt(string key, Stream target)
		{
			SetKey(key);
			byte[] buffer = new byte[FileFormat.DEFAULT_BLOCK_SIZE];
			for (ulong offset = 0; offset < Size; )
			{
				int n = Read(buffer, (int)Math.Min((ulong)buffer.Length, Size - offset));
				target.Write(buffer, 0, n);
				offset += (ulong)n;
			}
		}

		/// <summary>
		/// Rewrites the DT header and watermark in place (opened for writing).
		/// </summary>
		public void WriteHeader(DTFileHeader header, WaterMarkHeader watermark)
		{
			mFile.UserFileHeader = MakeUserHeader(header, watermark);
		}

		public void Close()
		{
			mFile.Close();
		}

		public static byte[] MakeUserHeader(DTFileHeader header, WaterMarkHeader watermark)
		{
			MemoryStream ms = new MemoryStream();
			header.Write(ms);
			if (watermark != null)
			{
				watermark.Write(ms);
			}
			if (ms.Length > MAX_USER_HEADER)
			{
				throw new MINOZAError("The file header is larger than 512 bytes");
			}
			return ms.ToArray();
		}

		/// <summary>
		/// Writes a new secured file of the given header: the data that read(buffer, count) gives
		/// (length bytes in all), encrypted with key and the header's ShiftSEAL method. blockSize is the
		/// smallest write block; larger files are written in the extent size that keeps their
		/// extent table short.
		/// </summary>
		public static void Create(string target, string key, DTFileHeader header, WaterMarkHeader watermark, Func<byte[], int, int> read, long length, int blockSize)
		{
			byte[] user_header = MakeUserHeader(header, watermark);

			WJFile wjfile = new WJFile(target, LFS_ACCESS_MODE.CREATE);
			wjfile.Transform += new TransformCallback(new SealTransform(key, header.AlgorithmReserve).Transform);
			WJStream wjstream = wjfile.CreateStream("");

			int block_size = Math.Max(blockSize, wjstream.OptimizeExtentSize(length));
			byte[] buffer = new byte[block_size];
			long offset = 0;
			while (offset < length)
			{
				int n = read(buffer, (int)Math.Min(block_size, length - offset));
				if (n <= 0)
				{
					break;
				}
				wjstream.Write(buffer, 0, n);
				offset += n;
			}

			DTStreamHeader stream_header = new DTStreamHeader();
			stream_header.Guid = wjstream.StreamGUID;
			wjstream.Header = stream_header.GetBytes();
			wjstream.Size = (ulong)offset;

			wjfile.DSFile.UserFileHeader = user_header;

			wjstream.Close();
			wjfile.Close();
		}
	}
}
