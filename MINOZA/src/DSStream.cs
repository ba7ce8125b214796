/*
 * Presents one logical stream made of three LFS streams: data, block and header. Read, Write and
 * Seek track a logical position in mCurrentPos. When a Transform handler is attached, each buffer
 * is passed through it together with that position: UP after reading and DOWN before writing.
 * LoadInfo fills the DSStreamHeader and the optional user header from the header stream. Close
 * rebuilds the block and header streams only after Write or the UserHeader setter has marked the
 * stream changed.
 */
using System.Text;
using System.IO;
using System;

namespace MINOZA.FileFormats.LFS
{
	/// <summary>
	/// DSStream
	/// </summary>
	internal class DSStream
	{
		public string Name
		{
			get
			{
				return mDataStream.Name;
			}
		}

		public UInt64 Size
		{
			get
			{
				if(mHeader!=null)
				{
					return mHeader.EndOfFile;
				}

				return 0;
			}
			set
			{
				// OnDiskAllocationSize rounds up to whole 4096-byte blocks and always adds one:
				// 5000 gives (1+1)*4096 = 8192, an exact 4096 also gives 8192, and 0 gives 4096.
				mHeader.EndOfFile				= value;
				mHeader.UserAllocationSize		= value;
				mHeader.OnDiskAllocationSize	= ((value/BLOCK_SIZE)+1)*BLOCK_SIZE;
			}
		}

		//
		// ユーザーヘッダ
		//
		private byte[] mUserHeader;

		public byte[] UserHeader
		{
			get
			{
				return mUserHeader;
			}
			set
			{
				mUserHeader				= value;
				// Recording the length in the stream header lets LoadInfo read back exactly this
				// many bytes.
				mHeader.DTHeaderSize	= (UInt32)value.Length;
				mDataChanged			= true;
			}
		}

		//
		// 暗号化コールバック関数
		//
		public event TransformCallback Transform;
		
		/// <summary>
		/// 平文を読み出す
		/// </summary>
		public int Read(byte[] array, int offset, int size)
		{
			//
			// 暗号からデータを読み出す
			//
			int nTransSize = mDataStream.Read(array, offset, size);

			//
			// 復号処理を行った結果をわたす
			//
			if(Transform!=null)
			{
				// The handler receives all size requested bytes, not just nTransSize, and the
				// position of the first byte before it advances. Its output replaces the caller's
				// bytes at offset, so buffer must hold at least size bytes.
				byte[] buffer = null;
				byte[] data = new byte[size];
				Array.Copy(array, offset, data, 0, size);
				Transform(TransformDirection.UP, null, data, ref buffer, mCurrentPos);
				Array.Copy(buffer, 0, array, offset, size);
			}

			// Advanced only by the bytes actually read, so a short read near the end moves the
			// position just that far.
			mCurrentPos += nTransSize;

			return nTransSize;
		}

		/// <summary>
		/// 平文を書き込む
		/// </summary>
		public void Write(byte[] array, int offset, int size)
		{
			//
			// 暗号化処理を行いながら書き込む
			//
			if(Transform!=null)
			{
				byte[] buffer = null;
				byte[] data = new byte[size];
				Array.Copy(array, offset, data, 0, size);
				// The encoded bytes are copied back into the caller's array before writing, so the
				// caller's buffer is changed in place.
				Transform(TransformDirection.DOWN, null, data, ref buffer, mCurrentPos);
				Array.Copy(buffer, 0, array, offset, size);
			}

			//
			// 現在ポインタを進める
			//
			mCurrentPos += size;

			//
			// 書いたよフラグを立てる
			//
			mDataChanged = true;

			//
			// 書き込む
			//
			mDataStream.Write(array, offset, size);
		}

		public long Seek(long offset, SeekOrigin origin)
		{
			switch(origin)
			{
				case SeekOrigin.Begin:
					mCurrentPos = offset;
					break;
				case SeekOrigin.Current:
					mCurrentPos += offset;
					break;
				case SeekOrigin.End:
					mCurrentPos = (long)Size + offset;
					break;
			}

			// The computed position goes to the data stream; SeekOrigin.End counts from Size in
			// the stream header, not from the data stream's own length.
			return mDataStream.Seek(mCurrentPos);
		}
		
		private DSStreamHeader mHeader = new DSStreamHeader();

		//
		// ストリームヘッダを返す
		//
		public DSStreamHeader StreamHeader
		{
			get
			{
				return mHeader;
			}
		}

		//
		// ストリーム状態メモリ
		//
		private long mCurrentPos	= 0;

		public WJGuid StreamGUID
		{
			get
			{
				return StreamHeader.Guid;
			}
		}

		private const string STREAM_HDR_NAME		= ":OSR__DS_STREAM_HDR_";
		private const string BLOCK_HDR_NAME			= ":OSR__DS_BLOCK_HDR_";
		private const ulong BLOCK_SIZE				= 4096;

		//
		// 内部メンバ
		//
		private bool mDataChanged		= false;		// データが変更されていたらtrue
		private DSFile mDSFile;							// 自身がぶら下がるDSFile
		private LFSStream mDataStream;					// データストリーム
		private LFSStream mBlockStream;					// ブロック情報ストリーム
		private LFSStream mHeaderStream;				// ヘッダ情報ストリーム

		/// <summary>
		/// Takes the three LFS streams that DSFile has already created or looked up; the header
		/// stays a fresh DSStreamHeader until LoadInfo replaces it.
		/// </summary>
		public DSStream(	DSFile ds_file,
							LFSStream data,
							LFSStream block,
							LFSStream header
							)
		{
			mDSFile			= ds_file;
			mDataStream		= data;
			mBlockStream	= block;
			mHeaderStream	= header;
			mHeader			= new DSStreamHeader();
		}

		/// <summary>
		/// ディスクからメタ情報を読み込む
		/// </summary>
		public void LoadInfo()
		{
			//
			// ディスクからストリームヘッダを読む
			//
			int stream_head_size = 4096 / 32;
			// Reads the first 128 bytes (4096/32) of the header stream; DSStreamHeader.Read uses
			// the leading 64 of them.
			byte[] data = new byte[stream_head_size];
			mHeaderStream.Seek(0);
			mHeaderStream.Read(data, 0, stream_head_size);

			//
			// ストリームヘッダを解釈する
			//
			mHeader = new DSStreamHeader();
			mHeader.Read(new MemoryStream(data));

			//
			// ユーザーヘッダを読み込む
			//
			if(mHeader.DTHeaderSize==0)
			{
				mUserHeader = new byte[0];
			}
			else
			{
				//
				// ユーザーヘッダを読み込む
				//
				mUserHeader = new byte[mHeader.DTHeaderSize];
				
				//
				// ユーザーヘッダを読み込む
				//
				mHeaderStream.Seek(3072);
				// The user header sits at offset 3072, where Close writes it after 2048 + 1024
				// bytes of header and padding.
				mHeaderStream.Read(UserHeader, 0, UserHeader.Length);
			}
		}

		/// <summary>
		/// ディフォルトのエクステントサイズ
		/// </summary>
		public int DefaultExtentSize
		{
			get
			{
				return mDataStream.DefaultExtentSize;
			}
			set
			{
				mDataStream.DefaultExtentSize = value;
			}
		}

		public string ToString(int indent)
		{
			string pad = "";
			for(int i=0; i<indent; i++)
			{
				pad += " ";
			}

			StringBuilder sb = new StringBuilder();

			sb.AppendLine("DSStream Name : "+((mDataStream.Name.Length==0)?"(none)":mDataStream.Name));
			sb.AppendLine(mHeader.ToString(indent));

			if(UserHeader.Length!=0)
			{
				sb.AppendLine(AuxTool.ToHex(UserHeader));
			}

			sb.AppendLine(mDataStream.ToString(indent));
			sb.AppendLine(mBlockStream.ToString(indent));
			sb.AppendLine(mHeaderStream.ToString(indent));

			return sb.ToString();
		}

		public void Close()
		{
			//
			// メタ情報を書き込む
			//
			if(mDataChanged)
			{
				mDataChanged = false;

				//
				// ブロック情報の書き込み(全て0で埋めているだけだが...)
				//
				mBlockStream.ResetData();
				// The block stream gets one zeroed record per extent of the data stream: 32 bytes,
				// widened to the extent's StreamLength when that is larger.
				for(int i=0; i<mDataStream.ExtentList.Count; i++)
				{
					LFSExtent ext = mDataStream.ExtentList[i];

					mBlockStream.WriteZero(32);

					//
					// わからんけど、今のところ常にエクステントが1になる
					//
					if(ext.StreamLength>32)
					{
						mBlockStream.WriteZero((int)ext.StreamLength-32);
					}
				}

				//
				// DT streamのヘッダ
				//
				byte[] dt_hdr = new byte[128];
				// Serializing into a zeroed 128-byte buffer leaves the 64 bytes after the header
				// fields zero.
				MemoryStream ms = new MemoryStream(dt_hdr);
				mHeader.Write(ms);
				ms.Close();
				mHeaderStream.ResetData();
				mHeaderStream.Write(dt_hdr, 0, dt_hdr.Length);
				mHeaderStream.WriteZero(1920);

				//
				// パディング
				//
				byte[] dt_padding = new byte[128];
				mHeaderStream.Write(dt_padding, 0, dt_padding.Length);
				mHeaderStream.WriteZero(896);

				//
				// ユーザーヘッダ
				//
				byte[] dt_user_header = new byte[Math.Max(128, UserHeader.Length)];
				Array.Copy(UserHeader, dt_user_header, UserHeader.Length);
				mHeaderStream.Write(dt_user_header, 0, dt_user_header.Length);
				mHeaderStream.WriteZero(1920);

				// The three LFS streams are closed only in this branch, when something changed.
				mDataStream.Close();
				mBlockStream.Close();
				mHeaderStream.Close();
			}
		}
	}
}
