/*
 * Describes one extent record: a range of a stream's logical bytes and where those bytes sit in
 * the container file. Read and Write use the same 24-byte field order, and the stream code uses
 * LeftStreamCount and MaxStreamOffset to walk across extents.
 */
using System;
using System.IO;
using System.Text;

namespace MINOZA.FileFormats.LFS
{
	/// <summary>
	/// one extent in stream map to one extent in file.
	/// </summary>
	class LFSExtent
	{
		public ulong StreamOffset;
		/// <summary>
		/// Extents created without an explicit file position keep this initial value; WriteZero's
		/// extents are one such case. The reserved extents built when the file is closed overwrite
		/// it with 0.
		/// </summary>
		public ulong FileOffset = 0x1000000000000001;
		public uint StreamLength;
		public uint FileLength;
		/// <summary>
		/// Two 8-byte offsets plus two 4-byte lengths, matching the order used by Read and Write.
		/// </summary>
		public const int EXTENT_SIZE = 24;

		public string ToString(int indent)
		{
			string space = "";
			for( int i = 0; i < indent; i++ )
				space += " ";

			StringBuilder sb = new StringBuilder();
			sb.AppendLine(String.Format("{0}StreamOffset : 0x{1:X8}",space,StreamOffset));
			sb.AppendLine(String.Format("{0}FileOffset   : 0x{1:X8}",space,FileOffset));
			sb.AppendLine(String.Format("{0}StreamLength : 0x{1:X8}",space,StreamLength));
			sb.AppendLine(String.Format("{0}FileLength   : 0x{1:X8}",space,FileLength));
			return sb.ToString();
		}
		
		public void Read(BinaryReader reader)
		{
			StreamOffset = reader.ReadUInt64();
			FileOffset = reader.ReadUInt64();
			StreamLength = reader.ReadUInt32();
			FileLength = reader.ReadUInt32();
		}

		public void Write(BinaryWriter writer)
		{
			writer.Write(StreamOffset);
			writer.Write(FileOffset);
			writer.Write(StreamLength);
			writer.Write(FileLength);
		}

		/// <summary>
		/// Bytes left in this extent from a stream position. For example, StreamOffset 4096,
		/// StreamLength 4096 and offset 5000 give 3192.
		/// </summary>
		public long LeftStreamCount(long offset)
		{
			return (long)StreamOffset + StreamLength - offset;
		}

		public long MaxStreamOffset
		{
			get
			{
				return (long)StreamOffset + StreamLength;
			}
		}
	}
}
