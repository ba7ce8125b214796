/*
 * Server event type 8, carrying a value from DSEvent.Message that is stored as url. Running it
 * shows a fixed taskbar notice and asks the mode's reviewCtrl to reload the online review job
 * list. Opening the event marks it seen and asks reviewCtrl to show that list. Errors from either
 * reviewCtrl call are logged instead of thrown.
 */
using System;
using DSLib.com.lanmeno.dslib;
using DSLib.com.lanmeno.dslib.form;
using DSShared.com.lanmeno.dsclient.util;

namespace DSUI.com.lanmeno.dsclient.ui.mode.online.server.events
{
    public class ManagerNotifyDecryptFilesReviewEvent : ServerEvent
    {
        /// <summary>
        /// Value from DSEvent.Message. It is written to log lines and handed to the notice object,
        /// while reload and show run without it.
        /// </summary>
        private String url = "";

        public override string getEventType()
        {
            return GUICtrl.getInstance().getResString("SysEvent_ManagerNotifyDecryptFilesReviewEvent");
        }

        public override string getEventMsg()
        {
            return GUICtrl.getInstance().getResString("ManagerNotifyDecryptFilesReviewEvent_Msg_1");
        }

        public ManagerNotifyDecryptFilesReviewEvent(ServerEventCtrl ctrl, String u) : base(ctrl)
        {
            this.url = u;
            this.eventType = 8;
            Logger.getInstance().logMsg("[ManagerNotifyExchangeReview] url: " + this.url);
        }

        protected override void doEventRun()
        {
            GUICtrl.getInstance().agent_Debug("ManagerNotifyDecryptFilesReviewEvent.doEventRun()");
            ManagerNotifyDecryptFilesReviewEvent_Msg tnMsg = new ManagerNotifyDecryptFilesReviewEvent_Msg(this, url);
            GUICtrl.getInstance().dsFormLib.showTaskbarMsg(tnMsg);
            // The catch keeps a failing reload from skipping base.doEventRun below.
            try
            {
                GUICtrl.getInstance().modeCtrl.reviewCtrl.online_jobListQuery_TriggerReload();
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
            base.doEventRun();
        }

        public override void eventAction()
        {
            try
            {
                // userOpenEvent is inside the try, so if it throws, the error is logged and the
                // job list is not shown.
                this.seCtrl.userOpenEvent(this);
                GUICtrl.getInstance().agent_Debug("ManagerNotifyDecryptFilesReviewEvent_Msg.url(" + url + ")");
                GUICtrl.getInstance().modeCtrl.reviewCtrl.online_jobListQuery_TriggerShow();
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
        }
    }

    public class ManagerNotifyDecryptFilesReviewEvent_Msg : TaskbarNotifierMsg
    {
        private ServerEvent serverEvent;

        private String url;

        /// <summary>
        /// Keeps the url as well, but the notice content is the fixed resource text, not the url.
        /// </summary>
        public ManagerNotifyDecryptFilesReviewEvent_Msg(ServerEvent se, String u) : base(GUICtrl.getInstance().dsFormLib)
        {
            this.serverEvent = se;
            this.url = u;
            this.title = GUICtrl.getInstance().getResString("SystemMsg_Title");
            this.content = GUICtrl.getInstance().getResString("ManagerNotifyDecryptFilesReviewEvent_Msg_1");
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
