/*
 * Builds a remoting proxy to the service over a named-pipe IPC channel scoped to the caller's
 * Windows session, and registers one client channel per process on first use.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization.Formatters;
using System.Security.Principal;

namespace D_Interface.channel
{
    public class CysatoDSIpcChannelCtrl
    {
        private static IpcChannel ipcChannel;

        public static CysatoDSInterface getRemoteObj(String basePortStr)
        {
            try
            {
                int sessionID = Process.GetCurrentProcess().SessionId;
                
                // The channel is static and registered once; later calls reuse it and only build a
                // new proxy.
                if (ipcChannel == null)
                {  //use the new way to specifying a serialization level.
                    BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
                    provider.TypeFilterLevel = TypeFilterLevel.Low;
                    Hashtable ps = new Hashtable();
                    // Adding the session id keeps channel names distinct per session and distinct
                    // from the TCP controller's channel.
                    ps["name"] = "CysatoDSClient_Ipc_D_Interface_" + sessionID;
                    ps["authorizedGroup"] = "Everyone";
                    ipcChannel = new IpcChannel(ps, null, provider);
                    ChannelServices.RegisterChannel(ipcChannel, false);
                }

                return (CysatoDSInterface)Activator.GetObject(typeof(CysatoDSInterface), "ipc://" + basePortStr + "_" + sessionID + "/CysatoDSInterface");
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
