/*
 * Packs a stream header record into 40 bytes in little-endian order (magic, a 16-byte GUID, a
 * count and the Test bytes) and parses it back.
 */
using System;
using System.IO;
using System.Text;

namespace MINOZA.FileFormats.LFS
{
	/// <summary>
	/// DTStreamHeader
	/// </summary>
	internal class DTStreamHeader
	{
		public uint MagicNumber	= MagicTool.ToUInt32("SiSH");		// "SiSH"
		public WJGuid Guid		= WJGuid.Generate();
		public uint Count		= 0;
		public byte[] Test		= Encoding.ASCII.GetBytes("SECU-STRM-HEADER");

		public byte[] GetBytes()
		{
			// 4 + 16 + 4 bytes leave 16 for Test; a longer Test makes the fixed-size MemoryStream
			// throw when written.
			byte[] data = new byte[40];
			
			BinaryWriter bw = new BinaryWriter(new MemoryStream(data));

			bw.Write(MagicNumber);
			bw.Write(Guid.ToBytes());
			bw.Write(Count);
			bw.Write(Test);

			return data;
		}

		public static DTStreamHeader Parse(byte[] data)
		{
			DTStreamHeader dt = new DTStreamHeader();

			BinaryReader br = new BinaryReader(new MemoryStream(data));
			dt.MagicNumber = br.ReadUInt32();
			dt.Guid = new WJGuid(br.ReadBytes(16));
			dt.Count = br.ReadUInt32();
			// Test takes every byte after the first 24, so a 40-byte input yields 16 bytes and a
			// longer input yields more.
			dt.Test = br.ReadBytes(data.Length-4-16-4);
			br.Close();

			return dt;
		}
	}
}
