/*
 * Server event type 2. Running it shows a fixed taskbar notice whose click calls the event's
 * messageAction. Opening the event marks it seen and starts menuGetOfflineAgent, but only while
 * the main form's offlineGetMI menu item is enabled.
 */
using DSLib.com.lanmeno.dslib;
using DSLib.com.lanmeno.dslib.form;
using DSShared.com.lanmeno.dsclient.util;

namespace DSUI.com.lanmeno.dsclient.ui.mode.online.server.events
{
    public class ManagerApproveOfflineAgentEvent : ServerEvent
    {
        public override string getEventType()
        {
            return GUICtrl.getInstance().getResString("SysEvent_ManagerApproveOfflineAgentEvent");
        }

        public override string getEventMsg()
        {
            return GUICtrl.getInstance().getResString("ManagerApproveOfflineAgentEvent_Msg_1");
        }

        public ManagerApproveOfflineAgentEvent(ServerEventCtrl ctrl) : base(ctrl)
        {
            this.eventType = 2;
        }

        protected override void doEventRun()
        {
            ManagerApproveOfflineAgentEvent_Msg tnMsg = new ManagerApproveOfflineAgentEvent_Msg(this);
            GUICtrl.getInstance().dsFormLib.showTaskbarMsg(tnMsg);
            base.doEventRun();
        }

        public override void eventAction()
        {
            this.seCtrl.userOpenEvent(this);
            // While offlineGetMI is disabled, the event is only marked seen and nothing else is
            // started.
            if (GUICtrl.getInstance().mainForm.offlineGetMI.Enabled)
            {
                GUICtrl.getInstance().menuGetOfflineAgent();
            }
        }
    }

    public class ManagerApproveOfflineAgentEvent_Msg : TaskbarNotifierMsg
    {
        private ServerEvent serverEvent;

        /// <summary>
        /// Content comes from the same resource key as getEventMsg, so the notice and the history
        /// entry read alike.
        /// </summary>
        public ManagerApproveOfflineAgentEvent_Msg(ServerEvent se) : base(GUICtrl.getInstance().dsFormLib)
        {
            this.serverEvent = se;
            this.title = GUICtrl.getInstance().getResString("SystemMsg_Title");
            this.content = GUICtrl.getInstance().getResString("ManagerApproveOfflineAgentEvent_Msg_1");
        }

        public override void msgClick()
        {
            this.serverEvent.messageAction();
        }

        public override void msgHide()
        {
        }
    }
}
