using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using LorviTo.Tools;

namespace LorviTo.Sockets
{
    /// <summary>
    /// The agent's and the front end's way of telling the Explorer extension of their session that
    /// the protection of a file changed (encrypted, decrypted, restored), so that its overlay icon
    /// is read again at once. The path goes as one UTF-8 line to the extension's listener on
    /// 127.0.0.1, port [DSSetting] ExplorerPort of DSSetting.ini plus the session id. When no
    /// Explorer listens there is nobody to tell: the notification is dropped.
    /// </summary>
    public class DSSocketClient
    {
        const int DEFAULT_PORT = 19528;

        /// <summary>
        /// The listener's port for this session. DSSetting.ini is the one in the folder the
        /// extension is installed in (DSHome), beside this library.
        /// </summary>
        public static int Port
        {
            get
            {
                int port = DEFAULT_PORT;
                try
                {
                    string dir = Path.GetDirectoryName(typeof(DSSocketClient).Assembly.Location);
                    string value = new IniFile(Path.Combine(dir, "DSSetting.ini")).Read("ExplorerPort", "DSSetting");
                    if (value.Length > 0)
                        port = Convert.ToInt32(value);
                }
                catch (Exception)
                {
                }
                return port + System.Diagnostics.Process.GetCurrentProcess().SessionId;
            }
        }

        public static void IconChangeNotify(string fullpath)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, Port);
                    byte[] line = Encoding.UTF8.GetBytes(fullpath + "\n");
                    client.GetStream().Write(line, 0, line.Length);
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("[IconChangeNotify] " + fullpath + ": " + e.Message);
            }
        }
    }
}
