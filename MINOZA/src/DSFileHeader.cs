/*
 * Holds the per-file header record and serializes it field by field in little-endian order through
 * BinaryReader and BinaryWriter: three uint32 values for magic and versions, DTHeaderSize, then
 * two 16-byte GUIDs, 48 bytes in all.
 */
using System;
using System.Text;
using System.IO;

namespace MINOZA.FileFormats.LFS
{
	/// <summary>
	/// ファイルヘッダ
	/// </summary>
	internal class DSFileHeader
	{
		public DSFileHeader()
		{
		}

		public void Read(MemoryStream ms)
		{
			BinaryReader br = new BinaryReader(ms);

			MagicNumber		= br.ReadUInt32();
			Version			= br.ReadUInt32();
			SubVersion		= br.ReadUInt32();

			// Length of the user header that DSFile stores at offset 3072 of its header stream; 0
			// means there is none.
			DTHeaderSize	= br.ReadUInt32();
			MachineGuid		= new WJGuid(br.ReadBytes(16));
			Guid			= new WJGuid(br.ReadBytes(16));
		}

		public void Write(MemoryStream ms)
		{
			BinaryWriter bw = new BinaryWriter(ms);

			bw.Write(MagicNumber);
			bw.Write(Version);
			bw.Write(SubVersion);

			bw.Write(DTHeaderSize);
			bw.Write(MachineGuid.ToBytes());
			bw.Write(Guid.ToBytes());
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
			sb.AppendLine(String.Format("{0}DTHeaderSize : 0x{1:X4}", pad, DTHeaderSize));
			sb.AppendLine(String.Format("{0}MachineGuid : {1}", pad, MachineGuid.ToHex()));
			sb.AppendLine(String.Format("{0}Guid : {1}", pad, Guid.ToHex()));

			return sb.ToString();
		}

		//
		// ファイルシステムヘッダ
		//
		public UInt32 MagicNumber		= MagicTool.ToUInt32("DsFh");			// "DsFh"
		public UInt32 Version			= 1;
		public UInt32 SubVersion		= 2;
		public UInt32 DTHeaderSize		= 0;
		/// <summary>
		/// A new header takes the machine GUID and a freshly generated file GUID; Read replaces
		/// both.
		/// </summary>
		public WJGuid MachineGuid		= WJGuid.MachineGUID;
		public WJGuid Guid				= WJGuid.Generate();
	}
}
