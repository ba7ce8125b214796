/*
 * Server event type 10. Running it calls the event controller's ui_AccountDelete, then logs out
 * through menuLogout(false, true), and finally runs the base doEventRun. It shows no taskbar
 * notice and has no eventAction override.
 */
using ClientStub_CSharp;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.net;

namespace DSUI.com.lanmeno.dsclient.ui.mode.online.server.events
{
    public class AccountDeleteEvent : ServerEvent
    {
        public override string getEventType()
        {
            return GUICtrl.getInstance().getResString("SysEvent_AccountDeleteEvent");
        }

        public override string getEventMsg()
        {
            return GUICtrl.getInstance().getResString("AccountDeleteEvent_Msg1");
        }

        public AccountDeleteEvent(ServerEventCtrl ctrl) : base(ctrl)
        {
            this.eventType = 10;
        }

        protected override void doEventRun()
        {
            GUICtrl.getInstance().eventCtrl.ui_AccountDelete();
            GUICtrl.getInstance().menuLogout(false, true);
            base.doEventRun();
        }
    }
}
