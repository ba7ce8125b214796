/*
 * A fixed 256-byte stream record: the extent-table offset, used and allocated extent counts, a
 * name length, and a UTF-16 name area. Read and Write use the same layout. The Name property
 * converts between the byte area and a string.
 */
using System;
using System.IO;
using System.Text;

namespace MINOZA.FileFormats.LFS
{
	/// <summary>
	/// Summary description for LFSStreamDescriptor.
	/// </summary>
	class LFSStreamDescriptor
	{
		public ulong ExtentStartOffset;
		public ulong ExtentsUsedCount;
		public ulong ExtentsAllocated;
		public ushort NameSize;
		public byte[] NameBytes;
		/// <summary>
		/// 115 UTF-16 characters exactly fill the 230-byte name area (256 minus 24 bytes of
		/// counters and 2 bytes of NameSize).
		/// </summary>
		private const int MAX_NAME_SIZE = 115;
		public const int RECORD_SIZE = 256;

		public string Name
		{
			get
			{
				Encoding encode = Encoding.Unicode;
				string name = encode.GetString(NameBytes);
				// Decodes the whole 230-byte area, then cuts the result to NameSize characters,
				// which drops the zero padding.
				return name.Substring( 0, Math.Min( (int)NameSize, name.Length ) );
			}
			set
			{
				Encoding encode = Encoding.Unicode;
				NameSize = (ushort)( value.Length );
				// A new zeroed buffer is allocated on every set. A name over 115 characters does
				// not fit, and GetBytes throws ArgumentException.
				NameBytes = new byte[ RECORD_SIZE - 26 ]; //we need reset at the beginning
				encode.GetBytes( value, 0, value.Length, NameBytes, 0 );
			}
		}

		public int ExtentStartIndex
		{
			get
			{
				// Converts a byte offset to an extent index. For example, 168 / 24 gives 7.
				return (int)ExtentStartOffset / LFSExtent.EXTENT_SIZE;
			}
		}

		public string ToString(int indent)
		{
			string space = "";
			for( int i = 0; i < indent; i++ )
				space += " ";

			StringBuilder sb = new StringBuilder();
			sb.AppendLine(String.Format("{0}Extents : {1:X8}", space, ExtentStartOffset));
			sb.AppendLine(String.Format("{0}ExtentsUsedCount : {1:X4}", space, ExtentsUsedCount));
			sb.AppendLine(String.Format("{0}ExtentsAllocated : {1:X4}", space,ExtentsAllocated));
			sb.AppendLine(String.Format("{0}NameSize : {1}", space, NameSize));
			sb.AppendLine(String.Format("{0}Name : {1}", space, Name));
			return sb.ToString();
		}

		public void Read( BinaryReader reader )
		{
			ExtentStartOffset = reader.ReadUInt64();
			ExtentsUsedCount = reader.ReadUInt64();
			ExtentsAllocated = reader.ReadUInt64();
			NameSize = reader.ReadUInt16();
			NameBytes = reader.ReadBytes( RECORD_SIZE-26 );
		}

		public void Write( BinaryWriter writer )
		{
			writer.Write( ExtentStartOffset );
			writer.Write( ExtentsUsedCount );
			writer.Write( ExtentsAllocated );
			writer.Write( NameSize );
			writer.Write( NameBytes, 0, RECORD_SIZE-26 );
		}
	}
}
