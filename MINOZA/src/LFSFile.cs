/*
 * Opens or creates a container file that holds named streams, each mapped to file ranges through
 * extents. Opening reads the header (Log), then the stream descriptor region, then each stream's
 * extent table. Writing appends stream data at the end of the file. Close then appends the
 * descriptor region, the extent region, padding and a 4096-byte header. Every stream shares this
 * object's FileStream, so its position is shared state that each read and write re-seeks.
 */
using System;
using System.IO;
using System.Text;

namespace MINOZA.FileFormats.LFS
{
	/// <summary>
	/// Represent the LFS file
	/// </summary>
	class LFSFile
	{
		private LFSStreamList mStreams = new LFSStreamList();
		private string mFilename;
		private FileStream mFileStream;
		private Log mLog;
		private LFSStreamDescriptorList mLFSStreamDescriptorList;

		public FileStream RealStream
		{
			get
			{
				return mFileStream;
			}
		}

		public LFSStreamDescriptorList StreamDescriptors
		{
			get
			{
				return mLFSStreamDescriptorList;
			}
		}

		public string Filename
		{
			get 
			{
				return mFilename;
			}
		}

		public LFSStreamList Streams
		{
			get
			{
				return mStreams;
			}
		}

		/// <summary>
		/// Once the stream is closed, CanSeek is false, so the finalizer skips a stream that was
		/// already closed.
		/// </summary>
		~LFSFile()
		{
			if (mFileStream != null && mFileStream.CanSeek)
			{
				try
				{
					mFileStream.Close();
				}
				catch(Exception)
				{
				}
			}
		}

		public LFSFile( string filename, LFS_ACCESS_MODE mode )
		{
			try
			{
				mFilename = filename;
				mLog = new Log();
				// CREATE truncates or creates the file and reads nothing, so StreamDescriptors
				// stays null until streams are made with CreateStream.
				if( mode == LFS_ACCESS_MODE.CREATE )
				{
					mFileStream = File.Open( filename, System.IO.FileMode.Create );
				}
				else
				{
					// WRITE opens read/write and lets others only read. Any other non-CREATE mode
					// opens read-only and lets others read, write or delete.
					FileAccess ctrl = mode == LFS_ACCESS_MODE.WRITE ? FileAccess.ReadWrite : FileAccess.Read;
					FileShare shareMode = mode == LFS_ACCESS_MODE.WRITE ? FileShare.Read : FileShare.ReadWrite | FileShare.Delete;
					mFileStream = File.Open( filename, System.IO.FileMode.Open, ctrl, shareMode );
					// The order matters: the Log gives the region offsets that the descriptor list
					// and each stream's Load depend on.
					mLog.Read( mFileStream );
					mLFSStreamDescriptorList = new LFSStreamDescriptorList( mLog.StreamRegion );
					mLFSStreamDescriptorList.Read( mFileStream );
					mStreams.Clear();
					foreach(LFSStreamDescriptor d in mLFSStreamDescriptorList)
					{
						LFSStream stream = new LFSStream( this, d );
						stream.Load( mLog.ExtentsRegion, mFileStream );
						Streams.Add( stream.Name, stream );
					}
				}
			}
			catch(Exception e)
			{
				// The handle is released before the exception is rethrown, so a failed open does
				// not leave the file locked.
				if (mFileStream != null)
				{
					try
					{
						mFileStream.Close();
					}
					catch(Exception)
					{
					}
				}
				throw e;
			}
		}

		/// <summary>
		/// Loads from a stream the caller has already opened. Filename stays null, and the mode
		/// argument is not consulted.
		/// </summary>
		public LFSFile(FileStream fs, LFS_ACCESS_MODE mode )
		{
			mLog = new Log();
			mFileStream = fs;
			mLog.Read( mFileStream );
			mLFSStreamDescriptorList = new LFSStreamDescriptorList( mLog.StreamRegion );
			mLFSStreamDescriptorList.Read( mFileStream );
			mStreams.Clear();
			foreach(LFSStreamDescriptor d in mLFSStreamDescriptorList)
			{
				LFSStream stream = new LFSStream( this, d );
				stream.Load( mLog.ExtentsRegion, mFileStream );
				Streams.Add( stream.Name, stream );
			}
		}

		void LoadInfos()
		{
		}

		public void Close()
		{
			try
			{
				// A read-only file has nothing to save.
				if( !RealStream.CanWrite )
				{
					mFileStream.Close();
					return;
				}

				// This has to run before MakeupStreamRegion, because it fills in each descriptor's
				// extent offset and counts, and those are what the stream region then writes out.
				byte[] extentData = MakeupExtentRegion();

				RealStream.Seek( 0, SeekOrigin.End );
				byte[] streamData = MakeupStreamRegion();
				mLog.StreamRegion.Offset = (ulong)( RealStream.Position );
				mLog.StreamRegion.Length = (ulong)( streamData.Length );
				mLog.StreamRegion.RegionCrc32 = CrcTool.CRC32(streamData,0,streamData.Length);
				RealStream.Write( streamData, 0, streamData.Length );

				mLog.ExtentsRegion.Offset = (ulong)( RealStream.Position );
				mLog.ExtentsRegion.Length = (ulong)( extentData.Length );
				mLog.ExtentsRegion.RegionCrc32 = CrcTool.CRC32(extentData, 0, extentData.Length);
				RealStream.Write( extentData, 0, extentData.Length );
				
				byte[] headerBuffer = new byte[4096];

				mLog.RegionCount = 3;
				mLog.StreamCount = (uint)( Streams.Count );
				mLog.StreamSize = 256;
				mLog.TotalFileSize = 0;
				for(int i = 0;i < Streams.Count;i ++)
				{
					mLog.TotalFileSize += Streams[i].MaxStreamOffset;
				}
				
				// Rounds up to a multiple of 8192, then adds 4096. Position 10000 becomes 18191,
				// is masked to 16384, and ends at 20480. Position 8192 ends at 12288. The header
				// therefore always starts 4096 bytes past an 8192 boundary.
				long pos = mFileStream.Position ;
				pos += 8192-1;
				pos &= ~0x1fff;
				pos += 4096; 

				if( pos != mFileStream.Position )
				{
					byte[] buf = new byte[pos - mFileStream.Position];
					RealStream.Write( buf, 0, buf.Length );
				}

				mLog.CheckPointRegion.Offset = (ulong)( RealStream.Position );
				mLog.CheckPointRegion.Length = (ulong)( headerBuffer.Length );
				// The header is written once with a zero CRC field. The CRC is then computed over
				// the first 4092 bytes and stored in the last 4 bytes of the buffer.
				mLog.CheckPointRegion.RegionCrc32 = 0;	//we don't know yet, use 0 for now.
				MemoryStream ms = new MemoryStream( headerBuffer );
				mLog.Write( ms );
				mLog.CRC32 = CrcTool.CRC32( headerBuffer, 0, headerBuffer.Length-4 );
				byte[] logcrc = BitConverter.GetBytes( mLog.CRC32 );
				Array.Copy( logcrc, 0, headerBuffer, headerBuffer.Length-4, 4 );
				mFileStream.Write( headerBuffer, 0, headerBuffer.Length );
				
				mFileStream.Flush();
				mFileStream.Close();

			}
			catch(Exception e)
			{
				mFileStream.Flush();
				mFileStream.Close();
				throw e;
			}
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append( mLog.ToString(0) );
			return sb.ToString();
		}

		/// <summary>
		/// Seeks only when the position differs and returns the resulting position.
		/// </summary>
		public long Seek( long offset )
		{
			if( offset !=  mFileStream.Position )
				mFileStream.Seek( offset, SeekOrigin.Begin );
			return mFileStream.Position;
		}

		public LFSStream CreateStream( string name )
		{
			LFSStream stream = new LFSStream( this, name );
			Streams.Add( name, stream );
			return stream;
		}

		/// <summary>
		/// Changes every stream's ExtentList. An empty stream gets one default extent, and each
		/// stream gets 4 reserved extents with FileOffset 0. For a stream with 3 data extents this
		/// stores 7, records 3 as used, and advances the offset by 168 bytes.
		/// </summary>
		byte[] MakeupExtentRegion()
		{
			int extentsCnt = 0;
			for( int i = 0; i < Streams.Count; i++ )
			{
				if( Streams[i].ExtentList.Count == 0 )
					Streams[i].ExtentList.Add( new LFSExtent() );
				for( int j = 0; j < 4; j++ )
				{
					LFSExtent reserved = new LFSExtent();
					reserved.FileOffset = 0;
					Streams[i].ExtentList.Add( reserved );
				}
				extentsCnt += Streams[i].ExtentList.Count;
			}

			byte[] data = new byte[ extentsCnt*LFSExtent.EXTENT_SIZE ];
			MemoryStream ms = new MemoryStream( data );
            BinaryWriter writer = new BinaryWriter( ms );
			ulong offset = 0;
			for( int i = 0; i < Streams.Count; i++ )
			{
				LFSExtentList el = Streams[i].ExtentList;
				for( int j = 0; j < el.Count; j++ )
				{
					el[j].Write( writer );
				}

				LFSStreamDescriptor desc = Streams[i].Descriptor;
				desc.ExtentStartOffset = offset;
				desc.ExtentsUsedCount = (ulong)el.Count - 4;
				desc.ExtentsAllocated = (ulong)el.Count;
				offset += (ulong)el.Count*LFSExtent.EXTENT_SIZE;
			}

			return data;
		}

		/// <summary>
		/// One 256-byte record per stream, in the list's name-sorted order.
		/// </summary>
		byte[] MakeupStreamRegion()
		{
			byte[] data = new byte[ Streams.Count*256 ];
			MemoryStream ms = new MemoryStream( data );
			BinaryWriter writer = new BinaryWriter( ms );
			for( int i = 0; i < Streams.Count; i++ )
			{
				Streams[i].Descriptor.Write( writer );
			}

			return data;
		}
	}
}
