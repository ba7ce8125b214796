using System;
using System.Security.Cryptography;
using System.Text;

namespace MINOZA.FileFormats.LFS
{
	/// <summary>
	/// A 16-byte identifier of a file, a stream or the machine that wrote a file.
	/// </summary>
	internal class WJGuid
	{
		private byte[] mData = new byte[16];

		public WJGuid(byte[] data)
		{
			Array.Copy(data, mData, Math.Min(data.Length, mData.Length));
		}

		/// <summary>
		/// A new random identifier.
		/// </summary>
		public static WJGuid Generate()
		{
			return new WJGuid(Guid.NewGuid().ToByteArray());
		}

		/// <summary>
		/// The identifier of this machine: the MD5 of its name, so every file written here carries
		/// the same value.
		/// </summary>
		public static WJGuid MachineGUID
		{
			get
			{
				using (MD5 md5 = MD5.Create())
				{
					return new WJGuid(md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName)));
				}
			}
		}

		public byte[] ToBytes()
		{
			return (byte[])mData.Clone();
		}

		public string ToHex()
		{
			return BitConverter.ToString(mData).Replace("-", "");
		}
	}
}
