using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DSLib.com.lanmeno.dslib.util
{
    /// <summary>
    /// File hashing for the upload and free-view logs.
    /// </summary>
    public class DSClibInterface
    {
        private DSLib dsLib;

        public DSClibInterface(DSLib lib)
        {
            this.dsLib = lib;
        }

        /// <summary>
        /// The MD5 of the file as lower-case hex, or null when the file can't be read.
        /// </summary>
        public string DSClib_GetFileMD5(string filename)
        {
            try
            {
                using (FileStream fs = File.OpenRead(filename))
                using (MD5 md5 = MD5.Create())
                {
                    byte[] hash = md5.ComputeHash(fs);
                    StringBuilder sb = new StringBuilder(hash.Length * 2);
                    foreach (byte b in hash)
                    {
                        sb.Append(b.ToString("x2"));
                    }
                    return sb.ToString();
                }
            }
            catch (Exception e)
            {
                dsLib.logException(e);
                return null;
            }
        }
    }
}
