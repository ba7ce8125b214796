using System;
using System.Text;

namespace MINOZA.FileFormats.LFS
{
	/// <summary>
	/// Hex dumps for the structure printouts.
	/// </summary>
	internal class AuxTool
	{
		/// <summary>
		/// 16 bytes a line, e.g. "65 6C 76 65 6E".
		/// </summary>
		public static string ToHex(byte[] data)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < data.Length; i += 16)
			{
				if (i != 0)
				{
					sb.Append(Environment.NewLine);
				}
				sb.Append(BitConverter.ToString(data, i, Math.Min(16, data.Length - i)).Replace('-', ' '));
			}
			return sb.ToString();
		}
	}

	/// <summary>
	/// Four-character signatures ("DsFh", "SiFH") as the little-endian number stored on disk.
	/// </summary>
	internal class MagicTool
	{
		public static uint ToUInt32(string magic)
		{
			return BitConverter.ToUInt32(Encoding.ASCII.GetBytes(magic), 0);
		}

		public static string ToString(uint magic)
		{
			return Encoding.ASCII.GetString(BitConverter.GetBytes(magic));
		}
	}

	/// <summary>
	/// CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320), as zip uses.
	/// </summary>
	internal class CrcTool
	{
		private static uint[] mTable = MakeTable();

		private static uint[] MakeTable()
		{
			uint[] table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
				{
					c = ((c & 1) != 0) ? (0xEDB88320 ^ (c >> 1)) : (c >> 1);
				}
				table[n] = c;
			}
			return table;
		}

		public static uint CRC32(byte[] data, int offset, int length)
		{
			uint crc = 0xFFFFFFFF;
			for (int i = offset; i < offset + length; i++)
			{
				crc = mTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			}
			return crc ^ 0xFFFFFFFF;
		}
	}
}
