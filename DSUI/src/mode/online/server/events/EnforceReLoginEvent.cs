/*
 * Server event type 11, which forces a re-login. doEventRun always shows a taskbar notice. Only in
 * OnlineMC mode does it mark the event seen and call enforceRelogin on the UI thread with message
 * parsed as an integer. There is no already-working check like the one in the logout events.
 * Errors, including a non-numeric message, are logged, and the base doEventRun still runs.
 */
using DSLib.com.lanmeno.dslib.form;
using DSLib.com.lanmeno.dslib.form.retry;
using DSShared.com.lanmeno.dsclient.util;
using System;
using System.Windows.Forms;

namespace DSUI.com.lanmeno.dsclient.ui.mode.online.server.events
{
    public class EnforceReLoginEvent : ServerEvent
    {
        public string message;

        public override string getEventType()
        {
            return GUICtrl.getInstance().getResString("SysEvent_EnforceReLoginEvent");
        }

        public override string getEventMsg()
        {
            // The format receives only message, whereas the logout events also pass the product
            // name.
            return String.Format(GUICtrl.getInstance().getResString("EnforceReLoginEvent_Msg1"), message);
        }

        public EnforceReLoginEvent(ServerEventCtrl ctrl, string msg) : base(ctrl)
        {
            this.message = msg;
            this.eventType = 11;
        }

        protected override void doEventRun()
        {
            EnforceReLoginEventTN_Msg tnMsg = new EnforceReLoginEventTN_Msg(this, this);
            GUICtrl.getInstance().dsFormLib.showTaskbarMsg(tnMsg);
            try
            {
                // In AdpMC or any other mode, only the notice is shown and the event is not marked
                // seen.
                if (GUICtrl.getInstance().modeCtrl is OnlineMC)
                {
                    this.seCtrl.userOpenEvent(this);
                    GUICtrl.getInstance().mainForm.Invoke((MethodInvoker)delegate
                    {
                        (GUICtrl.getInstance().modeCtrl as OnlineMC).enforceReloginCtrl.enforceRelogin(Convert.ToInt32(message));
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
            base.doEventRun();
        }

        /// <summary>
        /// Overridden with an empty body, so this class adds no action when the event is opened.
        /// </summary>
        public override void eventAction()
        {
        }
    }

    public class EnforceReLoginEventTN_Msg : TaskbarNotifierMsg
    {
        private ServerEvent serverEvent;

        public EnforceReLoginEventTN_Msg(ServerEvent se, EnforceReLoginEvent msg) : base(GUICtrl.getInstance().dsFormLib)
        {
            this.serverEvent = se;
            this.title = GUICtrl.getInstance().getResString("SystemMsg_Title");
            this.content = String.Format(GUICtrl.getInstance().getResString("EnforceReLoginEvent_Msg1"), msg.message);
        }

        public override void msgClick()
        {
            this.serverEvent.messageAction();
        }
    }

}
