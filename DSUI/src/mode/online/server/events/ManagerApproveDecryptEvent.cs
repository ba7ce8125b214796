/*
 * Server event type 5. Running it writes a debug line and shows a fixed taskbar notice whose click
 * calls the event's messageAction. Opening the event marks it seen and opens the decrypt query
 * screen through menuDecryptQuery.
 */
using DSLib.com.lanmeno.dslib;
using DSLib.com.lanmeno.dslib.form;
using DSShared.com.lanmeno.dsclient.util;

namespace DSUI.com.lanmeno.dsclient.ui.mode.online.server.events
{
    public class ManagerApproveDecryptEvent : ServerEvent
    {
        public override string getEventType()
        {
            return GUICtrl.getInstance().getResString("SysEvent_ManagerApproveDecryptEvent");
        }

        public override string getEventMsg()
        {
            // Uses the same resource key as the notice content, so the history entry and the
            // notice show the same text.
            return GUICtrl.getInstance().getResString("ManagerApproveDecryptEvent_Msg_1");
        }

        public ManagerApproveDecryptEvent(ServerEventCtrl ctrl) : base(ctrl)
        {
            this.eventType = 5;
        }

        protected override void doEventRun()
        {
            GUICtrl.getInstance().agent_Debug("ManagerApproveDecryptEvent.doEventRun()");
            ManagerApproveDecryptEvent_Msg tnMsg = new ManagerApproveDecryptEvent_Msg(this);
            GUICtrl.getInstance().dsFormLib.showTaskbarMsg(tnMsg);
            base.doEventRun();
        }

        public override void eventAction()
        {
            this.seCtrl.userOpenEvent(this);
            GUICtrl.getInstance().menuDecryptQuery();
        }
    }

    /// <summary>
    /// Notice whose click forwards to the event's messageAction. Its empty msgHide means hiding it
    /// does nothing.
    /// </summary>
    public class ManagerApproveDecryptEvent_Msg : TaskbarNotifierMsg
    {
        private ServerEvent serverEvent;

        public ManagerApproveDecryptEvent_Msg(ServerEvent se) : base(GUICtrl.getInstance().dsFormLib)
        {
            this.serverEvent = se;
            this.title = GUICtrl.getInstance().getResString("SystemMsg_Title");
            this.content = GUICtrl.getInstance().getResString("ManagerApproveDecryptEvent_Msg_1");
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
