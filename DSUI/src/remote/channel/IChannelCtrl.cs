/*
 * Contract for starting a remoting server from a base port string.
 */
using System;

namespace DSUI.com.lanmeno.dsclient.ui.remote.channel {
	public interface IChannelCtrl {
		void start(String basePortStr);
	}
}
