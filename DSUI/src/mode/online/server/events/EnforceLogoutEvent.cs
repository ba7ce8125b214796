/*
 * Server event type 12, which starts a forced logout. doEventRun takes the EnforceLogoutCtrl of
 * the current mode, OnlineMC or AdpMC. Only when that controller is not already working does it
 * log, show a taskbar notice, mark the event seen, and call enforceLogout on the UI thread with
 * message parsed as an integer. The base doEventRun runs in every case.
 */
using DSLib.com.lanmeno.dslib.form;
using DSLib.com.lanmeno.dslib.form.retry.data;
using DSShared.com.lanmeno.dsclient.util;
using System;
using System.Windows.Forms;

namespace DSUI.com.lanmeno.dsclient.ui.mode.online.server.events
{
    public class EnforceLogoutEvent : ServerEvent
    {
        public string message;

        public override string getEventType()
        {
            return GUICtrl.getInstance().getResString("SysEvent_EnforceLogoutEvent");
        }

        public override string getEventMsg()
        {
            return String.Format(GUICtrl.getInstance().getResString("EnforceLogoutEvent_Msg1"), message, GUICtrl.getInstance().getProductName());
        }

        public EnforceLogoutEvent(ServerEventCtrl ctrl, string msg) : base(ctrl)
        {
            this.message = msg;
            this.eventType = 12;
        }

        protected override void doEventRun()
        {
            EnforceLogoutCtrl elc = null;
            if (GUICtrl.getInstance().modeCtrl is OnlineMC)
            {
                elc = (GUICtrl.getInstance().modeCtrl as OnlineMC).enforceLogoutCtrl;
            }
            else if (GUICtrl.getInstance().modeCtrl is DSUI.com.lanmeno.dsclient.ui.mode.adp.AdpMC)
            {
                elc = (GUICtrl.getInstance().modeCtrl as DSUI.com.lanmeno.dsclient.ui.mode.adp.AdpMC).enforceLogoutCtrl;
            }
            // In any other mode elc stays null. A second event that arrives while the controller
            // is working is skipped, so only the first one calls enforceLogout.
            if (elc != null && !elc.isAlreadyWork())
            {
                Logger.getInstance().logMsg("[注意] 收到 EnforceLogoutEvent, 該 DS-Client 將於 " + message + " 分鐘之後, 被強制登出.");
                EnforceLogoutEventTN_Msg tnMsg = new EnforceLogoutEventTN_Msg(this, this);
                GUICtrl.getInstance().dsFormLib.showTaskbarMsg(tnMsg);
                // Convert.ToInt32 runs inside Invoke, so a non-numeric message throws
                // FormatException back through Invoke into this catch, where it is only logged.
                // The taskbar notice has already been shown by then.
                try
                {
                    this.seCtrl.userOpenEvent(this);
                    GUICtrl.getInstance().mainForm.Invoke((MethodInvoker)delegate
                    {
                        elc.enforceLogout(Convert.ToInt32(message));
                    });
                }
                catch (Exception ex)
                {
                    Logger.getInstance().logException(ex);
                }
            }
            base.doEventRun();
        }
    }

    public class EnforceLogoutEventTN_Msg : TaskbarNotifierMsg
    {
        private ServerEvent serverEvent;

        /// <summary>
        /// At the call site se and msg are the same event: msg supplies the text and se the click
        /// target.
        /// </summary>
        public EnforceLogoutEventTN_Msg(ServerEvent se, EnforceLogoutEvent msg) : base(GUICtrl.getInstance().dsFormLib)
        {
            this.serverEvent = se;
            this.title = GUICtrl.getInstance().getResString("SystemMsg_Title");
            this.content = String.Format(GUICtrl.getInstance().getResString("EnforceLogoutEvent_Msg1"), msg.message, GUICtrl.getInstance().getProductName());
        }

        public override void msgClick()
        {
            this.serverEvent.messageAction();
        }
    }
}
