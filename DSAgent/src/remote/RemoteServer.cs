/*
 * Creates the single DSAgentImpl that UI processes call and opens a remoting channel for it. TCP
 * is chosen when the base port string parses as an integer and IPC otherwise. The UI callback is
 * handed out wrapped in an adapter.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Serialization.Formatters;
using System.Windows.Forms;
using DSShared.com.lanmeno.dsclient.util;
using DSAgent.com.lanmeno.dsclient.remote.channel;
using DSShared.com.lanmeno.dsclient.sessionfile;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSShared.com.lanmeno.dsclient.remote;

namespace DSAgent.com.lanmeno.dsclient.remote
{
    public class RemoteServer{

        private DSAgentImpl impl;

        private IChannelCtrl channelCtrl = null;


        public DSAgentImpl getImpl()
        {
            return impl;
        }

        public RemoteServer()
        {
            impl = new DSAgentImpl();
        }

        public DSAgentCallbackInterface getDSUI_CallbackInterface()
        {
            try
            {
                // Callers always receive an adapter, even when no callback was set; if wrapping
                // throws, the error is logged and an adapter over null is returned.
                return new DSAgentCallbackAdapter(impl.getDSUI_CallbackInterface());
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
                return new DSAgentCallbackAdapter(null);
            }
        }

        public void start(String basePortStr)
        {
            Logger.getInstance().logMsg("[RemoveServer] Create Remove Channel ... (" + basePortStr + ")");

            try
            {
                // Only whether the parse succeeds matters: "9000" selects TCP, a null string
                // converts to 0 and also selects TCP, while non-numeric or overflowing text throws
                // and selects IPC.
                Convert.ToInt32(basePortStr);
                channelCtrl = new TcpChannelCtrl(this);
            }
            catch (Exception)
            {
                channelCtrl = new IpcChannelCtrl(this);
            }

            channelCtrl.start(basePortStr);
            Logger.getInstance().logMsg("[RemoveServer] Remove Channel Started.");
        }   
    }
}
