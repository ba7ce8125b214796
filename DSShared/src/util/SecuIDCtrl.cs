using System;
using System.IO;

namespace DSShared.com.lanmeno.dsclient.util
{
    /// <summary>
    /// Reads the key of a host key file (the ".key" file that identifies a client in exchange
    /// requests).
    /// </summary>
    public class SecuIDCtrl
    {
        public SecuIDCtrl()
        {
        }

        /// <summary>
        /// The key is the file's first non-empty line; null when the file can't be read or holds
        /// no key.
        /// </summary>
        public String getKeyFromHostKeyFile_New(String filename)
        {
            try
            {
                foreach (String line in File.ReadAllLines(filename))
                {
                    if (line.Trim().Length > 0)
                        return line.Trim();
                }
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            return null;
        }
    }
}
