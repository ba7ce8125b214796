using System.IO;
using System.Text;

namespace MINOZA.Headers
{
	/// <summary>
	/// The watermark a viewer draws over a secured file. Stored as a version byte (1; a first byte
	/// of 0 means no watermark), FontSize, ColorR, ColorG, ColorB, HAlign, VAlign, Opacity and
	/// Angle as 32-bit numbers, then FontName and Text, each as a 16-bit byte count and UTF-8.
	/// </summary>
	public class WaterMarkHeader
	{
		private const byte VERSION = 1;

		public string FontName { get; set; } = "";
		public int FontSize { get; set; }
		public int ColorR { get; set; }
		public int ColorG { get; set; }
		public int ColorB { get; set; }
		public int HAlign { get; set; }
		public int VAlign { get; set; }
		public int Opacity { get; set; }
		public int Angle { get; set; }
		public string Text { get; set; } = "";

		public void Read(MemoryStream ms)
		{
			BinaryReader br = new BinaryReader(ms);
			if (br.ReadByte() != VERSION)
			{
				throw new MINOZAError("Unsupport Version of watermark header");
			}
			FontSize = br.ReadInt32();
			ColorR = br.ReadInt32();
			ColorG = br.ReadInt32();
			ColorB = br.ReadInt32();
			HAlign = br.ReadInt32();
			VAlign = br.ReadInt32();
			Opacity = br.ReadInt32();
			Angle = br.ReadInt32();
			FontName = ReadText(br);
			Text = ReadText(br);
		}

		public void Write(MemoryStream ms)
		{
			BinaryWriter bw = new BinaryWriter(ms);
			bw.Write(VERSION);
			bw.Write(FontSize);
			bw.Write(ColorR);
			bw.Write(ColorG);
			bw.Write(ColorB);
			bw.Write(HAlign);
			bw.Write(VAlign);
			bw.Write(Opacity);
			bw.Write(Angle);
			WriteText(bw, FontName);
			WriteText(bw, Text);
			bw.Flush();
		}

		private static string ReadText(BinaryReader br)
		{
			return Encoding.UTF8.GetString(br.ReadBytes(br.ReadUInt16()));
		}

		private static void WriteText(BinaryWriter bw, string text)
		{
			byte[] data = Encoding.UTF8.GetBytes(text ?? "");
			bw.Write((ushort)data.Length);
			bw.Write(data);
		}
	}
}
