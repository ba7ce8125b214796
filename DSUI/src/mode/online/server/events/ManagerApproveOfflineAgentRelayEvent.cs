/*
 * Server event type 3. Running it shows a taskbar notice whose click calls messageAction. Opening
 * the event marks it seen and calls menuOfflineDownloadMI without any menu-state check.
 */
using DSLib.com.lanmeno.dslib;
using DSLib.com.lanmeno.dslib.form;
using DSShared.com.lanmeno.dsclient.util;

namespace DSUI.com.lanmeno.dsclient.ui.mode.online.server.events
{
    public class ManagerApproveOfflineAgentRelayEvent : ServerEvent
    {
        public override string getEventType()
        {
            return GUICtrl.getInstance().getResString("SysEvent_ManagerApproveOfflineAgentRelayEvent");
        }

        public override string getEventMsg()
        {
            // Reuses the message key of ManagerApproveOfflineAgentEvent, so the history and notice
            // text match type 2. Only getEventType, which reads its own key, tells the two apart.
            return GUICtrl.getInstance().getResString("ManagerApproveOfflineAgentEvent_Msg_1");
        }

        public ManagerApproveOfflineAgentRelayEvent(ServerEventCtrl ctrl) : base(ctrl)
        {
            this.eventType = 3;
        }

        protected override void doEventRun()
        {
            ManagerApproveOfflineAgentRelayEvent_Msg tnMsg = new ManagerApproveOfflineAgentRelayEvent_Msg(this);
            GUICtrl.getInstance().dsFormLib.showTaskbarMsg(tnMsg);
            base.doEventRun();
        }

        public override void eventAction()
        {
            this.seCtrl.userOpenEvent(this);
            GUICtrl.getInstance().menuOfflineDownloadMI();
        }
    }

    public class ManagerApproveOfflineAgentRelayEvent_Msg : TaskbarNotifierMsg
    {
        private ServerEvent serverEvent;

        public ManagerApproveOfflineAgentRelayEvent_Msg(ServerEvent se) : base(GUICtrl.getInstance().dsFormLib)
        {
            this.serverEvent = se;
            this.title = GUICtrl.getInstance().getResString("SystemMsg_Title");
            // Same shared key as getEventMsg, so the notice text is identical to the type 2
            // notice.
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
