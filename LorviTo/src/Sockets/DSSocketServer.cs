using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LorviTo.ContextMenu;
using LorviTo.OverlayIcon;

namespace LorviTo.Sockets
{
    /// <summary>
    /// The Explorer side of DSSocketClient: takes the paths that DSAgent and DSUI send after they
    /// changed a file's protection, reads each one's overlay type again and asks the shell to
    /// redraw it. When the port can't be had the socket notification is switched off
    /// (DSRuntime.DisableSocketFileChangeNotify) and the file watcher alone refreshes icons.
    /// </summary>
    class DSSocketServer
    {
        static TcpListener mListener;

        public static void Start()
        {
            try
            {
                mListener = new TcpListener(IPAddress.Loopback, DSSocketClient.Port);
                mListener.Start();
                Thread thread = new Thread(AcceptRun);
                thread.IsBackground = true;
                thread.Start();
                DebugMgr.Info("[DSSocketServer] listening on {0}", DSSocketClient.Port);
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
                DSRuntime.DisableSocketFileChangeNotify = true;
            }
        }

        static void AcceptRun()
        {
            while (true)
            {
                try
                {
                    using (TcpClient client = mListener.AcceptTcpClient())
                    using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8))
                    {
                        string path;
                        while ((path = reader.ReadLine()) != null)
                        {
                            DebugMgr.Info("[IconChangeNotify] {0}", path);
                            WjfsIconCache.ReloadSecuType(path);
                            IconUpdater.ShellNotify(path);
                        }
                    }
                }
                catch (Exception e)
                {
                    DebugMgr.Error(e);
                }
            }
        }
    }
}
