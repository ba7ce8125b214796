/*
 * Command-line test for the container format. "new" writes a container with one stream, holding a
 * short text padded to 4096 bytes, plus a FreeViewHeader. "open" reads that stream back and prints
 * it as hex, followed by the container description. Both paths register wjfile_Transform, which
 * runs ShiftSEAL with one fixed 32-character ASCII key.
 */
using System;
using System.Text;

namespace MINOZA.FileFormats.LFS
{
	/// <summary>
	/// Program 的摘要说明。
	/// </summary>
	class Program
	{
		/// <summary>
		/// Each call makes a new ShiftSEAL and encodes the key again; decryption and encryption use
		/// the same key.
		/// </summary>
		static void wjfile_Transform(TransformDirection direct, byte[] blockheader, byte[] input, ref byte[] output, long offset)
		{
			ShiftSEAL seal = new ShiftSEAL();

			output = new byte[input.Length];
			byte[] seal_key = key("abcdefghijklmnopqrstuvwxyz123456");

			if (direct == TransformDirection.Decrypt)
			{
				seal.DecryptBuffer(0, seal_key, input, output, (uint)input.Length, (uint)offset);
			}
			else
			{
				seal.EncryptBuffer(0, seal_key, input, output, (uint)input.Length, (uint)offset);
			}
		}

		static void Main(string[] args)
		{
			// Exactly two arguments are needed, the command and the file path; anything else exits
			// silently.
			if (args.Length != 2)
			{
				return;
			}
			if (args[0] == "open")
			{
				WJFile wjfile = new WJFile(args[1], LFS_ACCESS_MODE.READ);

				wjfile.Transform += new TransformCallback(wjfile_Transform);

				WJStream wjstream = wjfile.Streams[""];
				// The buffer is sized from the stored stream size, so a file made by "new" gives
				// 10 bytes.
				byte[] buffer = new byte[wjstream.Size];
				wjstream.Seek(0, System.IO.SeekOrigin.Begin);
				wjstream.Read(buffer, 0, buffer.Length);

				Console.WriteLine(AuxTool.ToHex(buffer));

				Console.WriteLine(wjfile.ToString());
			}
			else if (args[0] == "new")
			{
				WJFile wjfile = new WJFile(args[1], LFS_ACCESS_MODE.CREATE);

				wjfile.Transform += new TransformCallback(wjfile_Transform);

				// 新建一个文件流
				WJStream wjstream = wjfile.CreateStream("");
				byte[] buffer = System.Text.Encoding.ASCII.GetBytes("elven_test");
				byte[] data = new byte[4096];
				Array.Copy(buffer, data, buffer.Length);
				// The full 4096-byte block is written, but Size is later set to the text length of
				// 10 bytes, so the zero padding lies beyond the logical size.
				wjstream.Write(data, 0, data.Length);

				DTStreamHeader header = new DTStreamHeader();
				header.Guid = wjstream.StreamGUID;
				wjstream.Header = header.GetBytes();

				wjstream.Size = (ulong)buffer.Length;

				wjstream.Close();

				// 写入文件头信息
				DTFileHeader dtheader = new DTFileHeader();
				dtheader.PrivateKey = "abcdefghijklmnopqrstuvwxyz123456";
				Console.WriteLine(dtheader.PrivateKey);

				// DTFileHeader可以附加用户数据
				FreeViewHeader user = new FreeViewHeader();
				user.ClientID = "AAAABBBBCCCCDDDDEEEEFFFFGGGGHHHH";
				user.MaxOpenTimes = 10;
				user.StartTime = DateTime.Now;
				// The end time is five days after the current time.
				user.EndTime = DateTime.Now + new TimeSpan(5, 0, 0, 0);
				dtheader.Payload = user.GetBytes();
				dtheader.PayloadType = DT_PAYLOAD_TYPE.FREEVIEW;

				// Stores the same key string that the transform uses, and the FreeViewHeader
				// object becomes the custom header.
				wjfile.Header.PrivateKey = dtheader.PrivateKey;
				wjfile.CustomHeader = user;

				wjfile.Close();
			}
		}

		private static byte[] key(string s)
		{
			return System.Text.Encoding.ASCII.GetBytes(s);
		}
	} // end class Program
} // end namespace MINOZA
