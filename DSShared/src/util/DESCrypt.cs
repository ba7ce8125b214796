/*
 * Encrypts and decrypts strings with Triple DES, with both methods sharing one fixed key and IV so
 * that text from Encrypt can be turned back by Decrypt. Encrypt turns UTF-8 text into Base64
 * ciphertext. Decrypt reverses that, logging any failure and returning null instead of throwing.
 */
namespace DSShared.com.lanmeno.dsclient.util
{
    using DSShared.com.lanmeno.dsclient.util;
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    public class DESCrypt
    {
        /// <summary>
        /// Triple DES accepts only 16- or 24-byte keys, and assigning any other length to Key
        /// throws; changing this or the IV leaves earlier ciphertext undecryptable.
        /// </summary>
        private static readonly byte[] _desKey = Encoding.ASCII.GetBytes("123456789012345678901234");

        /// <summary>
        /// The IV must be 8 bytes, the Triple DES block size.
        /// </summary>
        private static readonly byte[] _desIV = Encoding.ASCII.GetBytes("12345678");

        public static string Decrypt(string Value)
        {
            SymmetricAlgorithm algorithm = new TripleDESCryptoServiceProvider();
            ICryptoTransform transform = null;
            MemoryStream memoryStream = null;
            CryptoStream cryptoStream = null;
            byte[] decrypted;
            try
            {
                algorithm.Key = _desKey;
                algorithm.IV = _desIV;
                transform = algorithm.CreateDecryptor(algorithm.Key, algorithm.IV);
                // Null or invalid Base64 throws here, just as a wrong key or bad padding does at
                // FlushFinalBlock; every such failure lands in the catch and yields null.
                byte[] encrypted = Convert.FromBase64String(Value);
                memoryStream = new MemoryStream();
                using (cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(encrypted, 0, encrypted.Length);
                    // FlushFinalBlock decrypts the last block and strips its padding; without it
                    // the final plaintext bytes stay inside the transform.
                    cryptoStream.FlushFinalBlock();
                    cryptoStream.Close();
                }
                // The bytes are copied out before the finally block disposes the memory stream.
                decrypted = memoryStream.ToArray();
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
                decrypted = null;
            }
            finally
            {
                if (transform != null)
                {
                    transform.Dispose();
                }
                if (memoryStream != null)
                {
                    memoryStream.Dispose();
                }
                if (cryptoStream != null)
                {
                    cryptoStream.Dispose();
                }
            }

            if (decrypted == null)
            {
                return null;
            }
            return Encoding.UTF8.GetString(decrypted);
        }

        public static string Encrypt(string Password)
        {
            if (string.IsNullOrEmpty(Password))
            {
                // Null and empty input both map to an empty string without any encryption.
                return string.Empty;
            }

            byte[] plain = Encoding.UTF8.GetBytes(Password);
            SymmetricAlgorithm algorithm = new TripleDESCryptoServiceProvider();
            algorithm.Key = _desKey;
            algorithm.IV = _desIV;
            using (ICryptoTransform transform = algorithm.CreateEncryptor(algorithm.Key, algorithm.IV))
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(plain, 0, plain.Length);
                        // Padding fills the last block, so a 5-byte input becomes 8 cipher bytes,
                        // which encode as 12 Base64 characters.
                        cryptoStream.FlushFinalBlock();
                        cryptoStream.Close();
                        // The result is read inside the using blocks, before the memory stream is
                        // disposed.
                        return Convert.ToBase64String(memoryStream.ToArray());
                    }
                }
            }
        }
    }
}
