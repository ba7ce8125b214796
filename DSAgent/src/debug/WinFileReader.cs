using System;
using System.IO;

namespace DSAgent.com.lanmeno.dsclient.debug
{
    /// <summary>
    /// Reads a file that other programs may hold open (shared for read, write and delete), as
    /// the debug file scans read headers.
    /// </summary>
    public class WinFileReader
    {
        private FileStream stream = null;

        public bool Open(String filename)
        {
            try
            {
                stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                return true;
            }
            catch (Exception)
            {
                stream = null;
                return false;
            }
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            int total = 0;
            while (total < count)
            {
                int n = stream.Read(buffer, offset + total, count - total);
                if (n <= 0)
                {
                    break;
                }
                total += n;
            }
            return total;
        }

        public void Close()
        {
            if (stream != null)
            {
                stream.Close();
                stream = null;
            }
        }
    }
}
