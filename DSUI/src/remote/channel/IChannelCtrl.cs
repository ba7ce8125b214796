using System;

namespace DSUI.com.lanmeno.dsclient.ui.remote.channel {
	public interface IChannelCtrl {
		void start(String basePortStr);
	}
}
