// Stand-in for the FiddlerCore library (namespace Fiddler): which local process holds the client
// end of a connection to the proxy, read from /proc as Linux keeps it (FiddlerCore asks Windows'
// TCP table for the same).
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Fiddler
{
    internal static class LocalProcesses
    {
        [DllImport("libc", SetLastError = true)]
        private static extern int readlink(string path, byte[] buf, int size);

        /// <summary>"name:pid" of the process whose TCP socket has this local port; "" when not found.</summary>
        public static string Find(int clientPort)
        {
            try
            {
                string inode = null;
                foreach (string row in File.ReadAllLines("/proc/net/tcp"))
                {
                    string[] f = row.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    // local_address is "0100007F:PORT" in hex; the inode is the tenth field.
                    if (f.Length > 9 && f[1].Contains(":") && int.Parse(f[1].Split(':')[1], NumberStyles.HexNumber) == clientPort)
                    {
                        inode = f[9];
                        break;
                    }
                }
                if (inode == null)
                    return "";
                string socket = "socket:[" + inode + "]";
                foreach (string proc in Directory.GetDirectories("/proc"))
                {
                    int pid;
                    if (!int.TryParse(Path.GetFileName(proc), out pid))
                        continue;
                    try
                    {
                        foreach (string fd in Directory.GetFiles(Path.Combine(proc, "fd")))
                        {
                            if (ReadLink(fd) == socket)
                                return File.ReadAllText(Path.Combine(proc, "comm")).Trim() + ":" + pid;
                        }
                    }
                    catch (Exception)
                    {
                        // another user's process, or one that has ended
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        private static string ReadLink(string path)
        {
            byte[] buf = new byte[256];
            int n = readlink(path, buf, buf.Length);
            return n <= 0 ? "" : Encoding.ASCII.GetString(buf, 0, n);
        }
    }
}
