/*
 * Handles the server notice that an offline-agent review is waiting. Running the event posts a
 * taskbar message and triggers a reload of the review job list. The user's action marks the event
 * opened and brings the job list up. The url appears only in the log and debug output. The _Msg
 * class is the taskbar notice, and its click goes back to the event's messageAction.
 */
using System;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib.form;

namespace DSUI.com.lanmeno.dsclient.ui.mode.online.server.events
{
    public class ManagerNotifyOfflineAgentReviewEvent : ServerEvent
    {
        string url;

        public override String getEventType()
        {
            return GUICtrl.getInstance().getResString("SysEvent_ManagerNotifyOfflineAgentReviewEvent");
        }

        public override String getEventMsg()
        {
            return GUICtrl.getInstance().getResString("ManagerNotifyOfflineAgentReviewEvent_Msg_1");
        }

        public ManagerNotifyOfflineAgentReviewEvent(ServerEventCtrl ctrl,string u)
            : base(ctrl)
        {
            url = u;
            eventType = 7;
            DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("[ManagerNotifyOffline] url: " + url);
        }

        /// <summary>
        /// The taskbar message goes out first. Any exception from the reload, for example when
        /// modeCtrl has no reviewCtrl, is logged so that base.doEventRun is still reached.
        /// </summary>
        protected override  void doEventRun()
        {
            GUICtrl.getInstance().agent_Debug("ManagerNotifyOfflineAgentReviewEvent.doEventRun()");
            ManagerNotifyOfflineAgentReviewEvent_Msg msg = new ManagerNotifyOfflineAgentReviewEvent_Msg(this,url);
            GUICtrl.getInstance().dsFormLib.showTaskbarMsg(msg);
            try
            {
                DSUI.com.lanmeno.dsclient.ui.mode.online.OnlineMC_ReviewCtrl.OnlineReviewCtrl reviewCtrl = GUICtrl.getInstance().modeCtrl.reviewCtrl;
                reviewCtrl.online_jobListQuery_TriggerReload();
            }
            catch (Exception e)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
            }
            base.doEventRun();
        }

        /// <summary>
        /// userOpenEvent runs before the job list is shown. A failure in either step is logged and
        /// not thrown to the caller.
        /// </summary>
        public override void eventAction()
        {
            try
            {
                seCtrl.userOpenEvent(this);
                GUICtrl.getInstance().agent_Debug("ManagerNotifyOfflineAgentReviewEvent_Msg.url(" + url + ")");
                DSUI.com.lanmeno.dsclient.ui.mode.online.OnlineMC_ReviewCtrl.OnlineReviewCtrl reviewCtrl = GUICtrl.getInstance().modeCtrl.reviewCtrl;
                reviewCtrl.online_jobListQuery_TriggerShow();
            }
            catch (Exception e)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
            }
        }
    }

    //====================================================================================================

    public class ManagerNotifyOfflineAgentReviewEvent_Msg : DSLib.com.lanmeno.dslib.form.TaskbarNotifierMsg
    {
        ServerEvent serverEvent;
        string url;

        public ManagerNotifyOfflineAgentReviewEvent_Msg(ServerEvent se,string u)
            :base(GUICtrl.getInstance().dsFormLib)
        {
            serverEvent = se;
            url = u;

            title = GUICtrl.getInstance().getResString("SystemMsg_Title");
            content = GUICtrl.getInstance().getResString("ManagerNotifyOfflineAgentReviewEvent_Msg_1");
        }

        /// <summary>
        /// Forwards the click to the event through messageAction.
        /// </summary>
        public override void msgClick()
        {
            serverEvent.messageAction();          
        }

        /// <summary>
        /// Hiding the message has no effect on the event.
        /// </summary>
        public override void msgHide()
        {

        }
    }

}
