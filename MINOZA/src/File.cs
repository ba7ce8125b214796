/*
 * Wraps a DSFile so callers see its streams as WJStream objects keyed by name, and adds a parsed
 * DTFileHeader on top of the DSFile's raw user header bytes. Opening an existing file copies the
 * streams and parses that header; CREATE mode starts with a fresh header and no streams until
 * CreateStream is called. Each stream's Transform callback is forwarded through the file's own
 * Transform event, so one subscriber serves every stream.
 */
using System;
using System.IO;

namespace MINOZA.FileFormats.LFS
{
	/// <summary>
	/// WJBlock 的摘要说明。
	/// </summary>
	class WJBlock
	{
		public byte[] Header;

		public byte[] Data;
	}//end class WJBlock

	/// <summary>
	/// WJFile 的摘要说明。
	/// </summary>
	class WJFile
	{
		private WJStreamList mStreams = new WJStreamList();
		public WJStreamList Streams
		{
			get
			{
				return mStreams;
			}
		}

		private DSFile mDSFile;
		public DSFile DSFile
		{
			get
			{
				return mDSFile;
			}
		}

		/// <summary>
		/// WJFile构造函数
		/// </summary>
		public WJFile(string filename, LFS_ACCESS_MODE mode)
		{
			mDSFile = new DSFile(filename, mode);
			// Only a file being opened has streams and a user header to load; in CREATE mode there
			// is nothing yet to parse.
			if (mode != LFS_ACCESS_MODE.CREATE)
			{
				LoadInfos();
			}
			else
			{
				mHeader = new DTFileHeader();
			}
		}

		public WJFile(FileStream fs, LFS_ACCESS_MODE mode)
		{
			mDSFile = new DSFile(fs, mode);
			if (mode != LFS_ACCESS_MODE.CREATE)
			{
				LoadInfos();
			}
			else
			{
				mHeader = new DTFileHeader();
			}
		}

		public string Filename
		{
			get
			{
				return mDSFile.Filename;
			}
		}

		/// <summary>
		/// 载入文件头
		/// </summary>
		private void LoadInfos()
		{
			// copy streams
			for (int i = 0; i < mDSFile.Streams.Count; i++)
			{
				WJStream wjstream = new WJStream(mDSFile.Streams[i]);
				// Hooking every stream to OnStreamTransform is what lets handlers on
				// WJFile.Transform see blocks from all streams.
				wjstream.Transform += new TransformCallback(OnStreamTransform);
				Streams.Add(wjstream.Name, wjstream);
			} // end for i

			try
			{
				mHeader = DTFileHeader.Parse(mDSFile.UserFileHeader);
			}
			catch (Exception)
			{
				// The constructor is about to fail, so the caller never gets an object to close;
				// the DSFile is closed here before the exception is rethrown.
				mDSFile.Close();
				throw;
			}
		}

		private DTFileHeader mHeader;
		public DTFileHeader Header
		{
			get
			{
				return mHeader;
			}
		}

		public DTCustomFileHeader CustomHeader
		{
			get
			{
				return mHeader.CustomHeader;
			}
			set
			{
				DTCustomFileHeader header;
				// A null value is replaced by DTCustomFileHeader.EMPTY, so the header always has a
				// custom part to serialize.
				if (value == null)
				{
					header = DTCustomFileHeader.EMPTY;
				}
				else
				{
					header = value;
				}

				mHeader.CustomHeader = header;
				// Write-through: each assignment re-serializes the whole header into the DSFile's
				// user header bytes.
				mDSFile.UserFileHeader = mHeader.GetBytes();
			}
		}

		private void OnStreamTransform(TransformDirection direct, byte[] blockheader, byte[] input, ref byte[] output, long offset)
		{
			// With no subscriber, output keeps whatever the stream passed in.
			if (Transform != null)
			{
				Transform(direct, blockheader, input, ref output, offset);
			}
		}

		public event TransformCallback Transform;

		/// <summary>
		/// GUID
		/// </summary>
		public WJGuid FileGUID
		{
			get
			{
				return mDSFile.FileGUID;
			}
		}

		public WJStream CreateStream(string name)
		{
			DSStream stream = DSFile.CreateStream(name);
			WJStream wjstream = new WJStream(stream);
			// A new stream is wired the same way as the streams copied in LoadInfos.
			wjstream.Transform += new TransformCallback(OnStreamTransform);
			Streams.Add(name, wjstream);

			return wjstream;
		}

		/// <summary>
		/// 转换为字符串
		/// </summary>
		public override string ToString()
		{
			return mDSFile.ToString();
		}

		/// <summary>
		/// 关闭
		/// </summary>
		public void Close()
		{
			DSFile.Close();
		}

	} // end class WJFile
} // end namespace MINOZA
