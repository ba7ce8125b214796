/*
 * Publishes the remote service object over a local-only TCP channel whose port is offset by the
 * Windows session id. A registration failure ends the process after logging the error and showing
 * a message.
 */
using System;
using System.Collections;
using D_Interface;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Windows.Forms;
using DSShared.com.lanmeno.dsclient.sessionfile;
using DSShared.com.lanmeno.dsclient.util;

namespace DSUI.com.lanmeno.dsclient.ui.remote.channel {
	public class TcpChannelCtrl : IChannelCtrl {
		#region IChannelCtrl 成員
		public void start(string basePortStr) {
			int _sid = 0;
			try {
				_sid = SessionMutexUtil.sid;
				BinaryServerFormatterSinkProvider sp = new BinaryServerFormatterSinkProvider();
				sp.TypeFilterLevel = TypeFilterLevel.Low;
				Hashtable ht = new Hashtable();
				ht["name"] = "tcp_RemoteServer";
				// Each session gets its own port, so base "9000" with session id 3 listens on
				// 9003.
				ht["port"] = Convert.ToInt32(basePortStr) + _sid;
				// Refuses connections from other machines, so only local clients are accepted.
				ht["rejectRemoteRequests"] = true;
				ChannelServices.RegisterChannel(new TcpChannel(ht, null, sp), false);
				// In singleton mode, one shared server instance answers every client call.
				RemotingConfiguration.RegisterWellKnownServiceType(
					typeof(CysatoDSImplements), "CysatoDSInterface", WellKnownObjectMode.Singleton
				);
			}
			catch (Exception e) {
				Logger.getInstance().logException(e);
				MessageBox.Show("Unable to start the RemoteService(tcpchannel:" + (Convert.ToInt32(basePortStr) + _sid) + "), the DSUI.exe will stop.", "DSUI");
				System.Environment.Exit(1);
			}
		}
		#endregion
	}
}
