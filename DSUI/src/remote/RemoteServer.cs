using System;
using System.Runtime.Remoting.Channels;

using DSUI.com.lanmeno.dsclient.ui.remote.channel;
using DSUI.com.lanmeno.dsclient.ui.property;
namespace DSUI.com.lanmeno.dsclient.ui.remote
{
    public class RemoteServer
    {
        public RemoteServer()
        {
        }

        public void start(DSSettingCtrl dsSettingCtrl)
        {
            try
            {
                Convert.ToInt32(dsSettingCtrl.init_UIRemotePortStr);

                TcpChannelCtrl tcpChannelCtrl = new TcpChannelCtrl();
                tcpChannelCtrl.start(dsSettingCtrl.init_UIRemotePortStr);

            }
            catch (Exception)
            {
                IpcChannelCtrl ipcChannelCtrl = new IpcChannelCtrl();
                ipcChannelCtrl.start(dsSettingCtrl.init_UIRemotePortStr);
            }
        }

    }
}
