using System;
using System.Security.Cryptography;
using System.Text;

namespace DSShared.com.lanmeno.dsclient.util
{
    /// <summary>
    /// The DES cipher of the (Encode) config lines and the .plf line pairs. The cipher text is
    /// upper-case hex, so it can stand as one text line; the plain length travels beside it
    /// (the writers store it on the line before) and cuts the zero padding off again.
    /// </summary>
    public class ZenraraDES
    {
        public ZenraraDES()
        {
        }

        /// <summary>
        /// DES (CBC) takes an 8-byte key; the first 8 bytes of the key text serve as key and
        /// initial vector, a shorter key is padded with zeros.
        /// </summary>
        protected DES createDES(byte[] key)
        {
            byte[] k = new byte[8];
            Array.Copy(key, k, Math.Min(key.Length, 8));
            DES des = DES.Create();
            des.Mode = CipherMode.CBC;
            des.Padding = PaddingMode.Zeros;
            des.Key = k;
            des.IV = k;
            return des;
        }

        /// <summary>
        /// Encrypts the first len bytes of data; the result is the cipher text as hex characters.
        /// </summary>
        public byte[] encryptString(byte[] key, byte[] data, int len)
        {
            using (DES des = createDES(key))
            using (ICryptoTransform enc = des.CreateEncryptor())
            {
                byte[] plain = new byte[(len + 7) / 8 * 8];
                Array.Copy(data, plain, len);
                byte[] cipher = enc.TransformFinalBlock(plain, 0, plain.Length);
                StringBuilder sb = new StringBuilder(cipher.Length * 2);
                foreach (byte b in cipher)
                    sb.AppendFormat("{0:X2}", b);
                return Encoding.ASCII.GetBytes(sb.ToString());
            }
        }

        /// <summary>
        /// Decrypts hex cipher text made by encryptString and returns the first len plain bytes.
        /// </summary>
        public byte[] decryptString(byte[] key, byte[] data, int len)
        {
            String hex = Encoding.ASCII.GetString(data).Trim();
            byte[] cipher = new byte[hex.Length / 2];
            for (int i = 0; i < cipher.Length; i++)
                cipher[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);

            using (DES des = createDES(key))
            using (ICryptoTransform dec = des.CreateDecryptor())
            {
                byte[] plain = dec.TransformFinalBlock(cipher, 0, cipher.Length);
                byte[] result = new byte[Math.Min(len, plain.Length)];
                Array.Copy(plain, result, result.Length);
                return result;
            }
        }
    }
}
