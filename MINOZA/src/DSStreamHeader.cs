/*
 * Serializes the fixed stream header record in little-endian order: magic, version and subversion,
 * a 16-byte GUID, a reserved uint32, three uint64 sizes, DTHeaderSize and a flags word, 64 bytes
 * in all. Read and Write must list the fields in exactly the same order, since nothing else marks
 * field boundaries.
 */
using System;
using System.Text;
using System.IO;

namespace MINOZA.FileFormats.LFS
{
	/// <summary>
	/// DS及びLODストリームヘッダ
	/// </summary>
	internal class DSStreamHeader
	{
		//
		// DSストリームヘッダ
		//
		public uint MagicNumber			= MagicTool.ToUInt32("DsSh");
		public uint Version				= 1;
		public uint SubVersion			= 2;
		public WJGuid Guid				= WJGuid.Generate();
		public uint Reserve				= 0;
		
		/// <summary>
		/// DSStream.Size returns this value; its setter gives EndOfFile and UserAllocationSize the
		/// same value and rounds OnDiskAllocationSize up to whole 4096-byte blocks.
		/// </summary>
		public ulong EndOfFile			= 0;			// ファイルの終了位置
		public ulong UserAllocationSize	= 0;			// 使用中データサイズ(= EndOfFile って感じ)
		public ulong OnDiskAllocationSize= 0;			// ディスク容量?
		/// <summary>
		/// Length of the user header stored at offset 3072 of the stream's header stream; 0 means
		/// there is none.
		/// </summary>
		public uint DTHeaderSize		= 0;
		/// <summary>
		/// Passed through Read and Write unchanged and left out of ToString.
		/// </summary>
		private uint Flags				= 0;

		public DSStreamHeader()
		{
		}

		public void Read(MemoryStream ms)
		{
			BinaryReader br = new BinaryReader(ms);

			MagicNumber	= br.ReadUInt32();
			Version = br.ReadUInt32();
			SubVersion = br.ReadUInt32();
			Guid = new WJGuid(br.ReadBytes(16));
			Reserve = br.ReadUInt32();
			EndOfFile = br.ReadUInt64();
			UserAllocationSize = br.ReadUInt64();
			OnDiskAllocationSize = br.ReadUInt64();
			DTHeaderSize = br.ReadUInt32();
			Flags = br.ReadUInt32();
		}

		public void Write(MemoryStream ms)
		{
			BinaryWriter bw = new BinaryWriter(ms);

			bw.Write(MagicNumber);
			bw.Write(Version);
			bw.Write(SubVersion);
			bw.Write(Guid.ToBytes());
			bw.Write(Reserve);
			bw.Write(EndOfFile);
			bw.Write(UserAllocationSize);
			bw.Write(OnDiskAllocationSize);
			bw.Write(DTHeaderSize);
			bw.Write(Flags);
		}

		public string ToString(int indent)
		{
			string pad = "";
			for(int i=0; i<indent; i++)
			{
				pad += " ";
			}

			StringBuilder sb = new StringBuilder();

			sb.AppendLine(String.Format("{0}MagicNumber : {1}", pad, MagicTool.ToString(MagicNumber)));
			sb.AppendLine(String.Format("{0}Version : {1}", pad, Version));
			sb.AppendLine(String.Format("{0}SubVersion : {1}", pad, SubVersion));
			sb.AppendLine(String.Format("{0}Guid : {1}", pad, Guid.ToHex()));
			sb.AppendLine(String.Format("{0}EndOfFile : 0x{1:X8}", pad, EndOfFile));
			sb.AppendLine(String.Format("{0}UserAllocationSize : 0x{1:X8}", pad, UserAllocationSize));
			sb.AppendLine(String.Format("{0}OnDiskAllocationSize : 0x{1:X8}", pad, OnDiskAllocationSize));
			sb.AppendLine(String.Format("{0}DTHeaderSize : 0x{1:X4}", pad, DTHeaderSize));

			return sb.ToString();
		}
	}
}
