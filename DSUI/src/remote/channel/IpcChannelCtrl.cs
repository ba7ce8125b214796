/*
 * Publishes the remote service object over a named-pipe IPC channel scoped to the current Windows
 * session and user. The session id is appended to both the channel name and the pipe name so that
 * sessions do not collide, and any startup failure ends the process.
 */
using System;
using System.Collections;
using D_Interface;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting.Channels.Ipc;
using DSShared.com.lanmeno.dsclient.sessionfile;
using System.Windows.Forms;
using DSShared.com.lanmeno.dsclient.util;
using System.Security.Principal;

namespace DSUI.com.lanmeno.dsclient.ui.remote.channel {
	public class IpcChannelCtrl : IChannelCtrl {
		#region IChannelCtrl 成員
		public void start(string basePortStr) {
			// Stays 0 if reading the session id throws, so the error message then shows suffix 0.
			int _sid = 0; 
			try {
				_sid = SessionMutexUtil.sid;
				BinaryServerFormatterSinkProvider sp = new BinaryServerFormatterSinkProvider();
				sp.TypeFilterLevel = TypeFilterLevel.Low;
				Hashtable ht = new Hashtable();
				ht["name"] = "DSUIIpcChannel_" + _sid;
				// For example, base "DSPort" with session 2 gives the pipe "DSPort_2".
				ht["portName"] = basePortStr + "_" + _sid;
				// Limits pipe access to the identity running this process.
				ht["authorizedGroup"] = WindowsIdentity.GetCurrent().Name;
				ht["exclusiveAddressUse"] = "false";
				ChannelServices.RegisterChannel(new IpcServerChannel(ht, sp), false);
				RemotingConfiguration.RegisterWellKnownServiceType(
					typeof(CysatoDSImplements), "CysatoDSInterface", WellKnownObjectMode.Singleton
				);
			}
			catch (Exception e) {
				Logger.getInstance().logException(e);
				MessageBox.Show("Unable to start the RemoteService(ipcchannel:" + basePortStr + "_" + _sid + "), the DSUI.exe will stop.", "DSUI");
				System.Environment.Exit(1);
			}
		}
		#endregion
	}
}
