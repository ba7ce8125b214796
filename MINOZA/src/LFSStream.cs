/*
 * Reads and writes one named stream inside the container file through its extent list. Each extent
 * maps a stream range to a file range. Seek turns a stream position into a file position and moves
 * the shared FileStream there. Read copies data across extent boundaries, and Write appends new
 * extents at the end of the file. MergeExtents can shrink a long extent list by combining groups
 * of neighbouring extents.
 */
using System;
using System.IO;
using System.Text;

namespace MINOZA.FileFormats.LFS
{
	/// <summary>
	/// Summary description for LFSStream.
	/// </summary>
	class LFSStream
	{
		private LFSFile mLFSFile;
		private LFSStreamDescriptor mDescriptor;
		private LFSExtentList mExtentList = new LFSExtentList();
		/// <summary>
		/// The threshold at which MergeExtents starts merging.
		/// </summary>
		private const int MAX_EXTENT_SIZE = 50;	//max extents in one stream descriptor
		/// <summary>
		/// Largest number of bytes a single Write puts into one extent.
		/// </summary>
		public int mDefaultExtentSize = 4096;
		/// <summary>
		/// Logical position within the stream, the matching file position, and the extent that
		/// holds it. Seek sets all three, and Read and Write move them forward.
		/// </summary>
		long mCurrentStreamPos;
		long mCurrentFilePos;
		LFSExtent mCurrentExtent;
		public uint Size;


		public LFSStreamDescriptor Descriptor
		{
			get
			{
				return mDescriptor;
			}
		}

		public FileStream RealStream
		{
			get
			{
				return mLFSFile.RealStream;
			}
		}

		public LFSExtentList ExtentList
		{
			get
			{
				return mExtentList;
			}
		}

		public int DefaultExtentSize
		{
			get
			{
				return mDefaultExtentSize;
			}
			set
			{			
					mDefaultExtentSize = value;
			}
		}

		public string Name
		{
			get
			{
				return mDescriptor.Name;
			}
			set
			{
				mDescriptor.Name = value;
			}
		}

		public LFSStream( LFSFile lfs, LFSStreamDescriptor descriptor )
		{
			mLFSFile = lfs;
			mDescriptor = descriptor;
		}

		public LFSStream( LFSFile lfs, string name )
		{
			mLFSFile = lfs;
			mDescriptor = new LFSStreamDescriptor();
			mDescriptor.Name = name;
			mCurrentStreamPos = 0;
		}

		/// <summary>
		/// Checks that the region lies within the file and that the descriptor's table fits inside
		/// the region, before reading ExtentsAllocated extents from the region's start plus
		/// ExtentStartOffset.
		/// </summary>
		public void Load( LogRegion region, FileStream fs )
		{
			ulong fileLength = (ulong)fs.Length;
			if( region.Offset > fileLength || region.Length > fileLength - region.Offset ||
				mDescriptor.ExtentStartOffset > region.Length ||
				mDescriptor.ExtentsAllocated > ( region.Length - mDescriptor.ExtentStartOffset ) / LFSExtent.EXTENT_SIZE )
				throw new MINOZAError(String.Format("Invalid extent table for stream. {0:X8}", mDescriptor.ExtentStartOffset));
			long off = (long)(mDescriptor.ExtentStartOffset + region.Offset);
			fs.Seek( off, SeekOrigin.Begin );
			BinaryReader reader = new BinaryReader( fs );
			for( int i = 0; i < (int)(mDescriptor.ExtentsAllocated); i++ )
			{
				LFSExtent ext = new LFSExtent();
				ext.Read( reader );
				mExtentList.Add( ext );
			}
		}

		public ulong MaxStreamOffset
		{
			get
			{
				return mExtentList.Last.StreamOffset + mExtentList.Last.StreamLength;
			}
		}

		public void Close()
		{
		}

		public int Read( byte[] array, int offset, int count )
		{
			int read = 0;
			// Re-seeks on every call, because other streams may have moved the shared FileStream
			// since the last call.
			Seek(mCurrentStreamPos);
			while( read != count )
			{
				long left = mCurrentExtent.LeftStreamCount(mCurrentStreamPos);
				int length = (int)Math.Min(left,(long)(count-read));
				// Data lands at array[offset + read].
				int rd = RealStream.Read( array, offset + read, length );
				// Stops early at end of file, so the return value can be less than count.
				if( rd <= 0 )
					break;
				mCurrentStreamPos += rd;
				mCurrentFilePos += rd;
				read += rd;
				// Moves to the next extent only when more bytes are wanted, so a read that ends
				// exactly at an extent boundary does not ask for a next extent.
				if( read != count && mCurrentStreamPos >= mCurrentExtent.MaxStreamOffset )
				{
					mCurrentExtent = mExtentList.GetNextExtent( mCurrentExtent );
					mCurrentFilePos = (long)(mCurrentExtent.FileOffset);
					RealStream.Seek( mCurrentFilePos, SeekOrigin.Begin );
				}
			}
			
			return read;
		}

		/// <summary>
		/// Records a stream range with no file data: FileLength stays 0, and the file position is
		/// not advanced.
		/// </summary>
		public void WriteZero( int count )
		{
			LFSExtent ext = new LFSExtent();
			ext.StreamOffset = (ulong)(mCurrentStreamPos);
			ext.StreamLength = (uint)(count);
			mExtentList.Add( ext );

			mCurrentStreamPos += count;
		}

		/// <summary>
		/// Data always goes to the current end of the file, split into DefaultExtentSize pieces. A
		/// 10000-byte write with size 4096 makes extents of 4096, 4096 and 1808 bytes. It then
		/// appends 240 zero bytes, since 10000 % 512 is 272. The padding is not recorded in any
		/// extent.
		/// </summary>
		public void Write( byte[] array, int offset, int count )
		{
			int written = 0;
			
			mCurrentFilePos = RealStream.Seek( 0, SeekOrigin.End );
			while( written != count )
			{
				int length = Math.Min(DefaultExtentSize,count-written);
				LFSExtent ext = new LFSExtent();
				ext.StreamOffset = (ulong)(mCurrentStreamPos);
				ext.StreamLength = (uint)(length);
				ext.FileOffset = (ulong)(mCurrentFilePos);
				ext.FileLength =  (uint)(length);
				mExtentList.Add( ext );
				RealStream.Write( array, offset + written, length );
				mCurrentStreamPos += length;
				mCurrentFilePos += length;
				written += length;
			}
			if( count % 512 != 0 )
			{
				byte[] b = new byte[512 - count % 512];
				RealStream.Write( b, 0, b.Length );
				mCurrentFilePos += b.Length;
			}
		}

		/// <summary>
		/// Example: an extent with StreamOffset 4096 and FileOffset 20000 maps stream position 5000
		/// to file position 20904.
		/// </summary>
		public long Seek(long offset)
		{
			mCurrentStreamPos = offset;
			mCurrentExtent = mExtentList.SeekStreamOffset(mCurrentStreamPos);
			mCurrentFilePos = (long)(mCurrentExtent.FileOffset) + (mCurrentStreamPos - (long)(mCurrentExtent.StreamOffset));
			mLFSFile.Seek(mCurrentFilePos);

			return mCurrentStreamPos;
		}

		//
		//  Helper Functions
		//
		public string ToString(int indent)
		{
			string space = "";
			for( int i = 0; i < indent; i++ )
				space += " ";

			StringBuilder sb = new StringBuilder();
			sb.AppendLine(String.Format("{0}Stream Extents for {1}",space,Name));
			sb.Append( Descriptor.ToString(indent+4) );
			sb.Append( mExtentList.ToString(indent+4) );
			return sb.ToString();
		}

		/// <summary>
		/// Group size is Count/50, raised to a power of two that is at least 2. Runs of full groups
		/// are merged, then the size is halved for the remainder. With 210 extents, size 4 merges
		/// 52 groups and covers 208 extents, then size 2 merges the last two, leaving 53.
		/// </summary>
		public bool MergeExtents()
		{
			if( ExtentList.Count < MAX_EXTENT_SIZE )
				return false;
			else
			{
				Console.WriteLine(String.Format("[MergeExtents]Count={0}",ExtentList.Count));
			}

			int size;
			size = ExtentList.Count/MAX_EXTENT_SIZE;
			int alignment = 2;
			while( alignment < size )
			{
				alignment <<= 1;
			}

			Console.WriteLine(String.Format("[MergeExtents]size={0}, alignment={1}",size, alignment));
			size = alignment;

			int index = 0;
			LFSExtentList newList = new LFSExtentList();
			while( size > 0 && index < ExtentList.Count )
			{
				int end = ExtentList.Count - ExtentList.Count % size;
				for( int i = index; i < end; i+=size )
				{
					Console.WriteLine(String.Format(
						"[MergeExtents]size={0}, index={1}, i={2}",size, index, i));
					newList.Add( MergeRegion(i,size) );
					Console.WriteLine(String.Format(
						"[MergeExtents]size={0}, index={1}, i={2} end...",size, index, i));
					index += size;
				}
				size >>= 1;
			}

			mExtentList = newList;

			return true;
		}

		/// <summary>
		/// The merged extent keeps the first extent's file offset and sums the lengths. It maps
		/// correctly only when the group lay back to back in the file.
		/// </summary>
		LFSExtent MergeRegion( int index, int size )
		{
			LFSExtent ext = new LFSExtent();
			ext.StreamOffset = ExtentList[index].StreamOffset;
			ext.FileOffset = ExtentList[index].FileOffset;
			ext.StreamLength = 0;
			ext.FileLength = 0;
			for( int i = 0; i < size; i++ )
			{
				LFSExtent e = ExtentList[index+i];
				ext.StreamLength += e.StreamLength;
				ext.FileLength += e.FileLength;
			}

			return ext;
		}

		/// <summary>
		/// Clears the extents and positions but leaves the descriptor unchanged.
		/// </summary>
		public void ResetData()
		{
			ExtentList.Clear();
			mCurrentStreamPos = 0;
			mCurrentFilePos = 0;
		}
	}
}
