/*
 * Handles the server notice that an exchange review needs attention. When the event runs it shows
 * a taskbar message and asks the review controller to reload its job list. When the user acts on
 * it, the event is marked opened and the job list is shown. The url is only logged and written to
 * debug output. ManagerNotifyExchangeReviewEvent_Msg is the taskbar message, and a click on it
 * goes back to the event through messageAction.
 */
using System;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib.form;

namespace DSUI.com.lanmeno.dsclient.ui.mode.online.server.events
{
    public class ManagerNotifyExchangeReviewEvent : ServerEvent
    {
        string url;

        public override String getEventType()
        {
            return GUICtrl.getInstance().getResString("SysEvent_ManagerNotifyExchangeReviewEvent");
        }

        public override String getEventMsg()
        {
            return GUICtrl.getInstance().getResString("ManagerNotifyExchangeReviewEvent_Msg_1");
        }

        public ManagerNotifyExchangeReviewEvent(ServerEventCtrl ctrl,string u)
            : base(ctrl)
        {
            url = u;
            eventType = 9;
            DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("[ManagerNotifyExchangeReview] url: " + url);
        }

        /// <summary>
        /// The message is shown before the reload, so a reload failure, such as modeCtrl having no
        /// reviewCtrl, is only logged and base.doEventRun still runs.
        /// </summary>
        protected override  void doEventRun()
        {
            GUICtrl.getInstance().agent_Debug("ManagerNotifyExchangeReviewEvent.doEventRun()");
            ManagerNotifyExchangeReviewEvent_Msg msg = new ManagerNotifyExchangeReviewEvent_Msg(this,url);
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
        /// Errors from marking the event opened or from showing the job list are logged and not
        /// passed to the caller.
        /// </summary>
        public override void eventAction()
        {
            try
            {
                seCtrl.userOpenEvent(this);
                GUICtrl.getInstance().agent_Debug("ManagerNotifyExchangeReviewEvent_Msg.url(" + url + ")");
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

    public class ManagerNotifyExchangeReviewEvent_Msg : DSLib.com.lanmeno.dslib.form.TaskbarNotifierMsg
    {
        ServerEvent serverEvent;
        string url;

        public ManagerNotifyExchangeReviewEvent_Msg(ServerEvent se,string u)
            :base(GUICtrl.getInstance().dsFormLib)
        {
            serverEvent = se;
            url = u;

            title = GUICtrl.getInstance().getResString("SystemMsg_Title");
            content = GUICtrl.getInstance().getResString("ManagerNotifyExchangeReviewEvent_Msg_1");
        }

        /// <summary>
        /// Defers to the event's messageAction instead of acting here.
        /// </summary>
        public override void msgClick()
        {
            serverEvent.messageAction();
        }

        /// <summary>
        /// Hiding the message leaves the event untouched; only a click reaches it.
        /// </summary>
        public override void msgHide()
        {

        }
    }

}
