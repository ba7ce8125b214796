using System;
using System.Security.Cryptography;

namespace MINOZA
{
	/// <summary>
	/// The stream cipher of the secured files. The product's own algorithm is not in this code;
	/// this is AES-256 in counter mode, so any byte range of a stream can be encrypted or decrypted
	/// on its own, given the stream offset of its first byte. The counter block of the 16-byte
	/// block n of a stream is the method (4 bytes, little endian), 4 zero bytes and n (8 bytes, big
	/// endian), so each method gives another key stream. A key of other than 32 bytes is first
	/// hashed to 32 with SHA-256. Encrypting and decrypting are the same operation; src and dst may
	/// be the same array.
	/// </summary>
	internal class ShiftSEAL
	{
		public void EncryptBuffer(int method, byte[] key, byte[] src, byte[] dst, uint len, uint streamOffset)
		{
			Apply(method, key, src, dst, len, streamOffset);
		}

		public void DecryptBuffer(int method, byte[] key, byte[] src, byte[] dst, uint len, uint streamOffset)
		{
			Apply(method, key, src, dst, len, streamOffset);
		}

		private static void Apply(int method, byte[] key, byte[] src, byte[] dst, uint len, uint streamOffset)
		{
			if (len == 0)
			{
				return;
			}

			byte[] aes_key = key;
			if (aes_key.Length != 32)
			{
				using (SHA256 sha = SHA256.Create())
				{
					aes_key = sha.ComputeHash(key);
				}
			}

			ulong first = streamOffset / 16;
			ulong last = ((ulong)streamOffset + len - 1) / 16;
			int blocks = (int)(last - first + 1);

			byte[] counters = new byte[blocks * 16];
			byte[] method_bytes = BitConverter.GetBytes(method);
			for (int i = 0; i < blocks; i++)
			{
				ulong n = first + (ulong)i;
				Array.Copy(method_bytes, 0, counters, i * 16, 4);
				for (int b = 0; b < 8; b++)
				{
					counters[i * 16 + 15 - b] = (byte)(n >> (8 * b));
				}
			}

			byte[] stream = new byte[counters.Length];
			using (Aes aes = Aes.Create())
			{
				aes.Mode = CipherMode.ECB;
				aes.Padding = PaddingMode.None;
				aes.Key = aes_key;
				using (ICryptoTransform encryptor = aes.CreateEncryptor())
				{
					encryptor.TransformBlock(counters, 0, counters.Length, stream, 0);
				}
			}

			int skip = (int)(streamOffset % 16);
			for (uint i = 0; i < len; i++)
			{
				dst[i] = (byte)(src[i] ^ stream[skip + i]);
			}
		}
	}
}
