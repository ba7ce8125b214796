/*
 * Publishes the RemoteServer's implementation object over a .NET Remoting TCP channel on the base
 * port plus the session id, so each session's agent listens on its own port. start registers the
 * channel and then marshals the object under "DSAgentInterface". Failures are logged, reported in
 * a message box and end the process with code -1011.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Lifetime;
using System.Collections;
using System.Runtime.Serialization.Formatters;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSShared.com.lanmeno.dsclient.sessionfile;
using DSShared.com.lanmeno.dsclient.remote;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.remote.channel
{
    public class TcpChannelCtrl : IChannelCtrl
    {
        private TcpChannel tcpChannel;
        private RemoteServer server;

        public TcpChannelCtrl(RemoteServer s)
        {
            this.server = s;
        }

        public void start(string basePortStr)
        {
            // This parse runs outside the try block, so a non-numeric or overflowing base port
            // throws to the caller instead of reaching the exit path below.
            int port = Convert.ToInt32(basePortStr);

            int sid = 0;
            try
            {
                sid = SessionMutexUtil.sid;

                BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
                serverProvider.TypeFilterLevel = TypeFilterLevel.Full;

                IDictionary tcpDict = new Hashtable();
                // For example, base port 9000 with session id 3 listens on port 9003.
                int tcpPort = (port + sid);

                tcpDict["port"] = tcpPort;
                // Connections from other machines are refused.
                tcpDict["rejectRemoteRequests"] = true;

                this.tcpChannel = new TcpChannel(tcpDict, null, serverProvider);
                ChannelServices.RegisterChannel(this.tcpChannel, false);

                RemotingServices.Marshal(this.server.getImpl(), "DSAgentInterface");
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                MessageBox.Show("無法啟動 RemoteService(tcpchannel:" + (port + sid) + "), 強制結束掉 DSAgent.", "DSAgent");
                AgentMgr.Exit(1, -1011);
            }
        }
    }
}
