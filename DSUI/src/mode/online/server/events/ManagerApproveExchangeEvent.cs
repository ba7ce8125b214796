/*
 * Server event type 6, built like the decrypt approval event. Running it writes a debug line and
 * shows a fixed taskbar notice. Opening the event marks it seen and opens the exchange query
 * screen through menuExchangeQuery.
 */
using DSLib.com.lanmeno.dslib;
using DSLib.com.lanmeno.dslib.form;
using DSShared.com.lanmeno.dsclient.util;

namespace DSUI.com.lanmeno.dsclient.ui.mode.online.server.events
{
    public class ManagerApproveExchangeEvent : ServerEvent
    {
        public override string getEventType()
        {
            return GUICtrl.getInstance().getResString("SysEvent_ManagerApproveExchangeEvent");
        }

        public override string getEventMsg()
        {
            // Uses the same resource key as the notice content, so the history entry and the
            // notice show the same text.
            return GUICtrl.getInstance().getResString("ManagerApproveExchangeEvent_Msg_1");
        }

        public ManagerApproveExchangeEvent(ServerEventCtrl ctrl) : base(ctrl)
        {
            this.eventType = 6;
        }

        protected override void doEventRun()
        {
            GUICtrl.getInstance().agent_Debug("ManagerApproveExchangeEvent.doEventRun()");
            ManagerApproveExchangeEvent_Msg tnMsg = new ManagerApproveExchangeEvent_Msg(this);
            GUICtrl.getInstance().dsFormLib.showTaskbarMsg(tnMsg);
            base.doEventRun();
        }

        public override void eventAction()
        {
            this.seCtrl.userOpenEvent(this);
            GUICtrl.getInstance().menuExchangeQuery();
        }
    }

    /// <summary>
    /// Notice whose click forwards to the event's messageAction. Its empty msgHide means hiding it
    /// does nothing.
    /// </summary>
    public class ManagerApproveExchangeEvent_Msg : TaskbarNotifierMsg
    {
        private ServerEvent serverEvent;

        public ManagerApproveExchangeEvent_Msg(ServerEvent se) : base(GUICtrl.getInstance().dsFormLib)
        {
            this.serverEvent = se;
            this.title = GUICtrl.getInstance().getResString("SystemMsg_Title");
            this.content = GUICtrl.getInstance().getResString("ManagerApproveExchangeEvent_Msg_1");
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
