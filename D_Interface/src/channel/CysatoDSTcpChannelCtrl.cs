/*
 * Builds a remoting proxy to the service over TCP on the local machine, offsetting the port by the
 * caller's session id so each session talks to its own endpoint.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels;

namespace D_Interface.channel
{
    public class CysatoDSTcpChannelCtrl
    {
        private static TcpChannel tcpChannel;

        public static CysatoDSInterface getRemoteObj(String basePortStr)
        {
            try
            {
                int sessionID = Process.GetCurrentProcess().SessionId;
                int basePort = Convert.ToInt32(basePortStr) + sessionID;
                // Registered once per process; later calls only create a new proxy.
                if (tcpChannel == null)
                {  //use the new way to specifying a serialization level.
                    BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
                    provider.TypeFilterLevel = TypeFilterLevel.Low;
                    Hashtable ps = new Hashtable();
                    ps["name"] = "CysatoDSClient_Tcp_D_Interface_" + sessionID;
                    tcpChannel = new TcpChannel(ps, null, provider);
                    ChannelServices.RegisterChannel(tcpChannel, false);
                }
                return (CysatoDSInterface)Activator.GetObject(typeof(CysatoDSInterface), "tcp://localhost:" + basePort + "/CysatoDSInterface");
            }
            catch (Exception)
            {
                // Any failure, including a non-numeric basePortStr, yields null instead of an
                // exception.
                return null;
            }
        }
    }
}
