/*
 * Opens or creates a container on top of an LFSFile and groups its named LFS streams into DSStream
 * triples: a data stream plus a block stream and a header stream. The block and header stream
 * names are a fixed prefix followed by the data name without its first character. When an existing
 * file is opened, LoadInfos rebuilds these triples and reads the file header stream. In CREATE
 * mode a fresh DSFileHeader and header stream are made instead, and the instance is marked
 * changed. The file header stream holds a 128-byte header area at offset 0 and the user header at
 * offset 3072, and Close writes that layout back only when something changed.
 */
using System;
using System.Text;
using System.IO;

namespace MINOZA.FileFormats.LFS
{
	/// <summary>
	/// DSFile
	/// </summary>
	internal class DSFile
	{
		public LFSFile LFSFile
		{
			get
			{
				return mLFSFile;
			}
		}

		public string Filename
		{
			get
			{
				return mLFSFile.Filename;
			}
		}

		//
		// データストリーム
		//
		private DSStreamList mStreams = new DSStreamList();

		//
		// ユーザーヘッダ
		//
		private byte[] mUserFileHeader = new byte[0];

		public DSFile(string filename, LFS_ACCESS_MODE mode)
		{
			//
			// DSストレージを開く
			//
			mLFSFile = new LFSFile(filename, mode);
			
			// Any mode other than CREATE expects the file header stream and the per-stream
			// metadata streams to exist already, since LoadInfos looks them up by name and reads
			// them.
			if(mode!=LFS_ACCESS_MODE.CREATE)
			{
				//
				// ストリーム情報をロード
				//
				LoadInfos();
			}
			else
			{
				//
				// ファイルヘッダ情報を新規に作成
				//

				//
				// データが変更されたことにしておく
				//
				mDataChanged = true;
				
				//
				// ファイルヘッダ情報の作成
				//
				mFileHeader = new DSFileHeader();

				//
				// ファイルヘッダストリーム作成
				//
				mFileHeaderStream = mLFSFile.CreateStream(FILE_HDR_NAME);
			}
		}

		/// <summary>
		/// Same steps as the filename constructor but wraps an already opened FileStream; the two
		/// bodies must be kept in step.
		/// </summary>
		public DSFile(FileStream fs, LFS_ACCESS_MODE mode)
		{
			//
			// DSストレージを開く
			//
			mLFSFile = new LFSFile(fs, mode);
			
			if(mode!=LFS_ACCESS_MODE.CREATE)
			{
				//
				// ストリーム情報をロード
				//
				LoadInfos();
			}
			else
			{
				//
				// ファイルヘッダ情報を新規に作成
				//

				//
				// データが変更されたことにしておく
				//
				mDataChanged = true;
				
				//
				// ファイルヘッダ情報の作成
				//
				mFileHeader = new DSFileHeader();

				//
				// ファイルヘッダストリーム作成
				//
				mFileHeaderStream = mLFSFile.CreateStream(FILE_HDR_NAME);
			}
		}

		/// <summary>
		/// データストリームを新規にDSストリームに作成します
		/// </summary>
		public DSStream CreateStream(string name)
		{
			//
			// ストリーム名を作る
			//
			string data_name = name;
			// The first character of name is dropped before the prefix is added, so ":abc" gives
			// BLOCK_HDR_NAME + "abc", and an empty name gives the bare prefix; LoadInfos builds
			// names the same way, so the two must stay matched.
			string block_name = BLOCK_HDR_NAME + ((name.Length==0)?"":(name.Substring(1)));
			string header_name = STREAM_HDR_NAME + ((name.Length==0)?"":(name.Substring(1)));

			//
			// ストリームを作る
			//
			DSStream ds = new DSStream(
				this,
				mLFSFile.CreateStream(data_name),
				mLFSFile.CreateStream(block_name),
				mLFSFile.CreateStream(header_name)
				);
			
			//
			// ストリームを登録セットに登録する
			//
			Streams.Add(name, ds);

			return ds;
		}

		/// <summary>
		/// データストリームリストを返します
		/// </summary>
		public DSStreamList Streams
		{
			get
			{
				return mStreams;
			}
		}

		/// <summary>
		/// ユーザーヘッダ
		/// </summary>
		public byte[] UserFileHeader
		{
			get
			{
				return mUserFileHeader;
			}
			set
			{
				// The first assignment only records the size and marks the file changed, so Close
				// lays out the whole header stream. Later assignments write straight into the
				// existing stream at offset 3072 and rewrite the header at offset 0, because Close
				// rewrites only when mDataChanged is set.
				if(mUserFileHeader==null || mUserFileHeader.Length==0)
				{
					//
					// ファイルヘッダが存在しない場合は新規作成する
					//
					mDataChanged = true;

					//
					// ユーザーヘッダをセットする
					//
					mUserFileHeader = value;

					//
					// ファイルヘッダのヘッダサイズをセット
					//
					FileHeader.DTHeaderSize = (uint)mUserFileHeader.Length;
				}
				else
				{
					//
					// ファイルヘッダが存在する場合は、上書きする
					//
					mUserFileHeader = value;
					mFileHeaderStream.Seek(3072);
					mFileHeaderStream.RealStream.Write(
						mUserFileHeader,
						0,
						mUserFileHeader.Length);

					//
					// ヘッダサイズを更新し、ファイルヘッダを書き直す
					//
					FileHeader.DTHeaderSize = (uint)mUserFileHeader.Length;
					// Serializing into a zeroed 128-byte buffer keeps the bytes after the header
					// fields zero on disk.
					byte[] header = new byte[128];
					FileHeader.Write(new MemoryStream(header));
					mFileHeaderStream.Seek(0);
					mFileHeaderStream.RealStream.Write(header, 0, header.Length);
				}
			}
		}

		/// <summary>
		/// データストリームのリストを作る
		/// </summary>
		/// <returns></returns>
		private LFSStreamList ListMainStreams()
		{
			// Keeps only data streams: any LFS stream whose name starts with one of the three
			// metadata prefixes is skipped, so each DSStream is built exactly once, from its data
			// stream.
			LFSStreamList result = new LFSStreamList();

			for(int i=0; i<mLFSFile.Streams.Count; i++)
			{
				//
				// メタデータストリームを検出したら読み飛ばす
				//
				string name = mLFSFile.Streams[i].Name;
				if(name.IndexOf(FILE_HDR_NAME)==0
					|| name.IndexOf(STREAM_HDR_NAME)==0
					|| name.IndexOf(BLOCK_HDR_NAME)==0)
				{
					continue;
				}

				result.Add(name, mLFSFile.Streams[i]);
			}

			return result;
		}

		/// <summary>
		/// ファイルヘッダ情報を返します
		/// </summary>
		public DSFileHeader FileHeader
		{
			get
			{
				//
				// ファイルヘッダが未ロードの場合は
				// 空のファイルヘッダを参照する
				//
				if(mFileHeader==null)
				{
					mFileHeader = new DSFileHeader();
				}

				return mFileHeader ;
			}
		}

		public WJGuid FileGUID
		{
			get
			{
				return FileHeader.Guid;
			}
		}
		
		/// <summary>
		/// ディスク上の情報をロードする
		/// </summary>
		public void LoadInfos()
		{
			//
			// ストリームリストを作る
			//
			LFSStreamList ls = ListMainStreams();

			//
			// ストリームの組を処理する
			//
			for(int i=0; i<ls.Count; i++)
			{
				//
				// ストリーム名を作る
				//
				string data_name = ls[i].Name;
				// Same naming rule as CreateStream: the data name without its first character, or
				// the empty name unchanged.
				string post_name = (data_name.Length==0)?data_name:(data_name.Substring(1));

				string block_name = BLOCK_HDR_NAME + post_name;
				string header_name = STREAM_HDR_NAME + post_name;

				//
				// ストリームを作る
				//
				DSStream ds = new DSStream(
					this,
					mLFSFile.Streams[data_name],					// データストリーム
					mLFSFile.Streams[block_name],					// ブロックストリーム
					mLFSFile.Streams[header_name]					// ヘッダストリーム
					);

				//
				// ストリームのメタ情報をロードする
				//
				ds.LoadInfo();

				//
				// ストリームを登録セットに登録する
				//
				Streams.Add(data_name, ds);
			}

			//
			// ディスクからファイルヘッダストリームを開く
			//
			mFileHeaderStream = mLFSFile.Streams[FILE_HDR_NAME];
			
			//
			// ディスクからファイルヘッダを読む
			//
			int head_size = 4096 / 32;
			// The header is read from the first 128 bytes (4096/32) of the header stream;
			// DSFileHeader.Read consumes only the leading 48 of them.
			byte[] data = new byte[head_size];
			mFileHeaderStream.Seek(0);
			mFileHeaderStream.Read(data, 0, head_size);

			//
			// ファイルヘッダを解釈する
			//
			mFileHeader = new DSFileHeader();
			mFileHeader.Read(new MemoryStream(data));

			//
			// ユーザーヘッダを読み込む
			//
			if(mFileHeader.DTHeaderSize==0)
			{
				mUserFileHeader = new byte[0];
			}
			else
			{
				//
				// ユーザーヘッダを読み込む
				//
				mUserFileHeader = new byte[mFileHeader.DTHeaderSize];
				
				//
				// ユーザーヘッダを読み込む
				//
				mFileHeaderStream.Seek(3072);
				// The user header sits at offset 3072, where Close places it after 128 + 1920 +
				// 128 + 896 bytes of header and padding.
				mFileHeaderStream.Read(UserFileHeader, 0, UserFileHeader.Length);
			}
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine(mFileHeader.ToString(0));

			if(UserFileHeader.Length!=0)
			{
				sb.AppendLine(AuxTool.ToHex(UserFileHeader));
			}

			sb.AppendLine(mLFSFile.Streams[FILE_HDR_NAME].ToString(0));
			sb.AppendLine(mLFSFile.ToString());

			for(int i=0; i<Streams.Count; i++)
			{
				sb.AppendLine(Streams[i].ToString(0));
			}

			return sb.ToString();
		}

		public void Close()
		{
			//
			// メタ情報を書き込む
			//
			if(mDataChanged)
			{
				// Cleared first so that a second Close does not write the metadata again.
				mDataChanged = false;
				
				//
				// ファイルヘッダ
				//
				byte[] header = new byte[128];
				MemoryStream ms = new MemoryStream(header);
				FileHeader.Write(ms);
				mFileHeaderStream.ResetData();
				mFileHeaderStream.Write(header, 0, header.Length);
				mFileHeaderStream.WriteZero(1920);
		
				//
				// ファイルヘッダのパディング128バイト
				//
				byte[] dt_padding = new byte[128];
				mFileHeaderStream.Write(dt_padding, 0, dt_padding.Length);
				mFileHeaderStream.WriteZero(896);
		
				//
				// ユーザーヘッダ
				//
				byte[] dt_user_header = new byte[512];
				// The user header is copied into a fixed 512-byte block; a user header longer than
				// that makes Array.Copy throw.
				Array.Copy(UserFileHeader, dt_user_header, UserFileHeader.Length);
				mFileHeaderStream.Write(dt_user_header, 0, dt_user_header.Length);
				mFileHeaderStream.WriteZero(1536);
				
				mFileHeaderStream.Close();

				mLFSFile.Close();
			}

			// The underlying stream is closed whether or not metadata was written.
			mLFSFile.RealStream.Close();
		}

		//
		// メンバ
		//
		private bool mDataChanged = false;
		private LFSFile mLFSFile;
		private DSFileHeader mFileHeader;
		private LFSStream mFileHeaderStream;

		/// <summary>
		/// DSStream declares the same two per-stream prefixes, and ListMainStreams relies on all
		/// three to tell metadata streams from data streams.
		/// </summary>
		private const string FILE_HDR_NAME = ":OSR__DS_FILE_HDR";
		private const string STREAM_HDR_NAME = ":OSR__DS_STREAM_HDR_";
		private const string BLOCK_HDR_NAME = ":OSR__DS_BLOCK_HDR_";
	}
}
