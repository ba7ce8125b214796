/*
 * Publishes the RemoteServer's implementation object over a named-pipe .NET Remoting server
 * channel, with both the channel name and the pipe name suffixed by the current session id so that
 * each session's agent gets its own endpoint. start registers the channel and then marshals the
 * object under the URI "DSAgentInterface". Any failure is logged, shown in a message box and ends
 * the process with code -1010.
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
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Principal;

namespace DSAgent.com.lanmeno.dsclient.remote.channel
{
    public class IpcChannelCtrl : IChannelCtrl
    {
        private IpcServerChannel ipcChannel;
        private RemoteServer server;

        public IpcChannelCtrl(RemoteServer s)
        {
            this.server = s;
        }

        public void start(string basePortStr)
        {
            int sid = 0;
            try
            {

                // The session id becomes the suffix of the pipe name; for example, basePortStr "X"
                // with sid 2 gives the pipe "X_2".
                sid = SessionMutexUtil.sid;

                BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
                serverProvider.TypeFilterLevel = TypeFilterLevel.Full;

                IDictionary ipcDict = new Hashtable();
                ipcDict["name"] = ("DSAgentIpcChannel_" + sid);
                ipcDict["portName"] = (basePortStr + "" + "_" + sid);
                // Access to the pipe is granted to the current Windows account's name.
                ipcDict["authorizedGroup"] = WindowsIdentity.GetCurrent().Name;
                ipcDict["exclusiveAddressUse"] = "false";

                this.ipcChannel = new IpcServerChannel(ipcDict, serverProvider);
                ChannelServices.RegisterChannel(this.ipcChannel, false);
                RemotingServices.Marshal(this.server.getImpl(), "DSAgentInterface");
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                // If reading the session id itself threw, sid is still 0 in this message.
                MessageBox.Show("無法啟動 RemoteService(ipcchannel:" + basePortStr + "_" + sid + "), 強制結束掉 DSAgent.", "DSAgent");
                AgentMgr.Exit(1, -1010);
            }
        }
    }
}
