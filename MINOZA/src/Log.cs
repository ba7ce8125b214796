/*
 * Describes the binary log record: a LogHeader, counts and a total file size, a table of LogRegion
 * entries, then SectorSize and Space. Each type has a Read and a Write that handle fields in the
 * same fixed order through BinaryReader and BinaryWriter, so a record written by Write reads back
 * field for field. Log.Read locates the record by stepping back from the end of the file in
 * 4096-byte units until the header's record type is 0xCC or 0xCE, then reads the remaining fields
 * from that position. The ToString(int indent) methods print nested dumps, with each child
 * indented four more spaces.
 */
using System;
using System.Text;
using System.IO;

namespace MINOZA.FileFormats.LFS
{
	/// <summary>
	/// LOG区域
	/// </summary>
	internal class LogRegion
	{
		/// <summary>
		/// 区域位置
		/// </summary>
		public UInt64 Offset = 0;

		/// <summary>
		/// 区域长度
		/// </summary>
		public UInt64 Length = 0;

		/// <summary>
		/// 区域CRC32
		/// </summary>
		public UInt32 RegionCrc32 = 0;

		/// <summary>
		/// 0
		/// </summary>
		public UInt32 MBZ = 0;

		/// <summary>
		/// 转换为字符串格式
		/// </summary>
		public string ToString(int indent)
		{
			string space = "";
			for (int i = 0; i < indent; i++)
			{
				space += " ";
			}
			StringBuilder sb = new StringBuilder();
			// X8 sets a minimum width of eight hex digits; a larger 64-bit value prints in full.
			sb.AppendLine(string.Format("{0}Offset : 0x{1:X8}", space, Offset));
			sb.AppendLine(string.Format("{0}Length : 0x{1:X8}", space, Length));
			sb.AppendLine(string.Format("{0}RegionCrc32 : 0x{1:X4}", space, RegionCrc32));
			sb.AppendLine(string.Format("{0}MBZ : 0x{1:X4}", space, MBZ));
			return sb.ToString();
		}

		/// <summary>
		/// A region is 24 bytes: 8 for Offset, 8 for Length, 4 for RegionCrc32 and 4 for MBZ. Write
		/// emits the same order.
		/// </summary>
		public void Read(BinaryReader reader)
		{
			Offset = reader.ReadUInt64();
			Length = reader.ReadUInt64();
			RegionCrc32 = reader.ReadUInt32();
			MBZ = reader.ReadUInt32();
		}

		public void Write(BinaryWriter writer)
		{
			writer.Write(Offset);
			writer.Write(Length);
			writer.Write(RegionCrc32);
			writer.Write(MBZ);
		}
	}

	/// <summary>
	/// Log Header
	/// </summary>
	internal class LogHeader
	{
		/// <summary>
		/// These defaults apply only to a Log built for writing; Read overwrites every field.
		/// </summary>
		public UInt64 Signature = 0x4C72734F77527366;

		public UInt16 Version = 0x0001;

		public UInt16 SubVersion = 0x0004;

		public UInt32 LogRecordType = 0xCC;

		public UInt64 LastWriteStart = 0;

		public UInt32 LastWriteCRC = 0;

		public UInt32 LastWriteSize = 0;

		/// <summary>
		/// 读
		/// </summary>
		public void Read(BinaryReader reader)
		{
			// The header is 32 bytes: 8 signature, 2 version, 2 subversion, 4 record type, 8
			// start, 4 CRC and 4 size.
			Signature = reader.ReadUInt64();
			Version = reader.ReadUInt16();
			SubVersion = reader.ReadUInt16();
			LogRecordType = reader.ReadUInt32();
			LastWriteStart = reader.ReadUInt64();
			LastWriteCRC = reader.ReadUInt32();
			LastWriteSize = reader.ReadUInt32();
		}

		/// <summary>
		/// 写
		/// </summary>
		public void Write(BinaryWriter writer)
		{
			writer.Write(Signature);
			writer.Write(Version);
			writer.Write(SubVersion);
			writer.Write(LogRecordType);
			writer.Write(LastWriteStart);
			writer.Write(LastWriteCRC);
			writer.Write(LastWriteSize);
		}

		/// <summary>
		/// 转换为字符串格式
		/// </summary>
		public string ToString(int indent)
		{
			string space = "";
			for (int i = 0; i < indent; i++)
			{
				space += " ";
			}
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(string.Format("{0:X16}Signature : 0x{1:X16}", space, Signature));
			sb.AppendLine(string.Format("{0}Version : {1}", space, Version));
			sb.AppendLine(string.Format("{0}SubVersion : {1}", space, SubVersion));
			sb.AppendLine(string.Format("{0}LogRecordType : 0x{1:X4}", space, LogRecordType));
			sb.AppendLine(string.Format("{0}LastWriteStart : 0x{1:X8}", space, LastWriteStart));
			sb.AppendLine(string.Format("{0}LastWriteCRC : 0x{1:X8}", space, LastWriteCRC));
			sb.AppendLine(string.Format("{0}LastWriteSize : 0x{1:X8}", space, LastWriteSize));
			return sb.ToString();
		}
	}

	/// <summary>
	/// Log : 记录
	/// </summary>
	internal class Log
	{
		public LogHeader Header = new LogHeader();

		public UInt32 RegionCount = 3;

		public UInt32 StreamCount = 4;

		public UInt32 StreamSize = 1;

		public UInt32 MBZL = 0;

		public UInt64 TotalFileSize = 0;

		public LogRegion[] Regions;

		public UInt32 SectorSize = 4096;

		/// <summary>
		/// 4096 - sizeof(Header + rest before Space) - 4
		/// </summary>
		public UInt32 Space = 0;

		/// <summary>
		/// Stream Header为每一行,压缩过的文件头作为流
		/// </summary>
		public LogRegion ExtentsRegion
		{
			// The accessors hard-code region order 0, 1 and 2, so they require Regions to hold at
			// least three entries, including after Read resizes it from RegionCount.
			get
			{
				return Regions[2];
			}
		}

		/// <summary>
		/// 主要信息区，压缩过的目录树信息
		/// </summary>
		public LogRegion StreamRegion
		{
			get
			{
				return Regions[1];
			}
		}

		/// <summary>
		/// 此加密模块不用
		/// </summary>
		public LogRegion CheckPointRegion
		{
			get
			{
				return Regions[0];
			}
		}

		/// <summary>
		/// Log构造函数
		/// </summary>
		public Log()
		{
			// Three regions are allocated up front so the accessors and Write work on a Log that
			// was never read.
			Regions = new LogRegion[3];
			for (int i = 0; i < 3; i++)
			{
				Regions[i] = new LogRegion();
			}
		}

		/// <summary>
		/// 读
		/// </summary>
		public void Read(FileStream fs)
		{
			BinaryReader reader = null;

			// 文件去掉LFS_EXTENT头后，应该是0x1000的倍数，
			// 发现有记录保存在 0x2000处
			for (int k = 1; k <= fs.Length / 4096; k++)
			{
				fs.Seek(-(4096 * k), SeekOrigin.End);
				long header_off = fs.Position;
				// The reader wraps the current stream position, so each attempt starts exactly at
				// the seeked offset.
				reader = new BinaryReader(fs);
				Header.Read(reader);
				if ((Header.LogRecordType == 0x000000CC) || (Header.LogRecordType == 0x000000CE))
				{
					break;
				}

				System.Diagnostics.Trace.WriteLine(string.Format("Unable to find Checkpoint at 0x{0:X}", header_off));
			}

			// These fields are read by the same reader immediately after the 32-byte header, so
			// they begin at the header offset plus 32.
			RegionCount = reader.ReadUInt32();
			StreamCount = reader.ReadUInt32();
			StreamSize = reader.ReadUInt32();
			MBZL = reader.ReadUInt32();
			TotalFileSize = reader.ReadUInt64();

			// The array is rebuilt from the RegionCount read from the file, replacing the three
			// regions made by the constructor.
			Regions = new LogRegion[RegionCount];
			for (int i = 0; i < RegionCount; i++)
			{
				Regions[i] = new LogRegion();
				Regions[i].Read(reader);
			}
			SectorSize = reader.ReadUInt32();
			Space = reader.ReadUInt32();

			// read crc
			fs.Seek(-4096, SeekOrigin.End);
			byte[] data = new byte[4096];
			fs.Read(data, 0, 4096);
			UInt32 crc = CrcTool.CRC32(data, 0, data.Length - 4);
			System.Diagnostics.Trace.WriteLine(string.Format("CRC=0x{0:X8}", crc));
		}

		/// <summary>
		/// 写
		/// </summary>
		public void Write(MemoryStream ms)
		{
			// Fields are written in the order Read consumes them. With three regions the record is
			// 32 + 24 + 72 + 8 = 136 bytes, so 132 bytes precede Space.
			BinaryWriter writer = new BinaryWriter(ms);

			Header.Write(writer);

			writer.Write(RegionCount);
			writer.Write(StreamCount);
			writer.Write(StreamSize);
			writer.Write(MBZL);
			writer.Write(TotalFileSize);
			for (int i = 0; i < RegionCount; i++)
			{
				Regions[i].Write(writer);
			}
			writer.Write(SectorSize);
			writer.Write(Space);
		}

		/// <summary>
		/// 转换为字符串格式,唯一接口
		/// </summary>
		public string ToString(int indent)
		{
			string space = "";
			for (int i = 0; i < indent; i++)
			{
				space += " ";
			}
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(string.Format("{0}Header : ", space));
			sb.AppendLine(Header.ToString(indent + 4));
			sb.AppendLine(string.Format("{0}RegionCount : {1}", space, RegionCount));
			sb.AppendLine(string.Format("{0}StreamCount : {1}", space, StreamCount));
			sb.AppendLine(string.Format("{0}StreamSize : {1}", space, StreamSize));
			sb.AppendLine(string.Format("{0}MBZL : {1}", space, MBZL));
			sb.AppendLine(string.Format("{0}TotalFileSize : 0x{1:X8}", space, TotalFileSize));
			for (int i = 0; i < Regions.Length; i++)
			{
				// The region index is cast to REGION_ID so that each region is printed under its
				// enum name.
				sb.AppendLine(string.Format("{0}{1} : ", space, (REGION_ID)i));
				sb.AppendLine(Regions[i].ToString(indent + 4));
			}
			sb.AppendLine(string.Format("{0}SectorSize : 0x{1:X4}", space, SectorSize));
			sb.AppendLine(string.Format("{0}Space : {1}", space, Space));

			// This prints the CRC32 field as the object holds it.
			sb.AppendLine(string.Format("{0}CRC32 : 0x{1:X4}", space, CRC32));

			return sb.ToString();
		}

		public UInt32 CRC32 = 0;

	} // end class Log

} // end of namespace
