/*
 * Server event type 0, carrying free text from the server. Running it shows a taskbar notice with
 * that text, and clicking the notice calls the event's messageAction. Opening the event marks it
 * seen and shows the text in a system message box, logging any failure.
 */
using System;
using DSLib.com.lanmeno.dslib;
using DSLib.com.lanmeno.dslib.form;
using DSShared.com.lanmeno.dsclient.util;

namespace DSUI.com.lanmeno.dsclient.ui.mode.online.server.events
{
    public class BroadcastMsgEvent : ServerEvent
    {
        public override string getEventType()
        {
            return GUICtrl.getInstance().getResString("SysEvent_BroadcastMsgEvent");
        }

        public override string getEventMsg()
        {
            return message;
        }

        /// <summary>
        /// Holds the text from DSEvent.Message. getEventMsg returns it unchanged, so the history
        /// form shows the raw server text.
        /// </summary>
        private string message = "";

        public BroadcastMsgEvent(ServerEventCtrl ctrl, string msg) : base(ctrl)
        {
            this.message = msg;
            this.eventType = 0;
        }

        protected override void doEventRun()
        {
            BroadcastMsgEvent_Msg tnMsg = new BroadcastMsgEvent_Msg(this, message);
            GUICtrl.getInstance().dsFormLib.showTaskbarMsg(tnMsg);
            base.doEventRun();
        }

        public override void eventAction()
        {
            try {
                this.seCtrl.userOpenEvent(this);
                GUICtrl.getInstance().showSystemMsgBox(message);
            } catch (Exception ex) {
                Logger.getInstance().logException(ex);
            }
        }
    }

    public class BroadcastMsgEvent_Msg : TaskbarNotifierMsg
    {
        private ServerEvent serverEvent;

        public BroadcastMsgEvent_Msg(ServerEvent se, string msg) : base(GUICtrl.getInstance().dsFormLib)
        {
            this.serverEvent = se;
            this.title = GUICtrl.getInstance().getResString("SystemMsg_Title");
            this.content = msg;
        }

        public override void msgClick()
        {
            this.serverEvent.messageAction();
        }

        /// <summary>
        /// Empty override: hiding the notice does nothing.
        /// </summary>
        public override void msgHide()
        {
        }
    }
}
