/*
 * Reports old mode, and handles each event by calling that event's own doEvent; null events are
 * ignored.
 */
using DSUI.com.lanmeno.dsclient.ui.command;
using DSUI.com.lanmeno.dsclient.ui.net;

namespace DSUI.com.lanmeno.dsclient.ui.mode.online.server
{
	public class ServerEventCtrl_OldMode : ServerEventCtrl
	{
		public override bool isOldMode()
		{
			return true;
		}

		public override void doEvent(ServerEvent se)
		{
			if (se != null)
			{
				se.doEvent();
			}
		}
	}
}
