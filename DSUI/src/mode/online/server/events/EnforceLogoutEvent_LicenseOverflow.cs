/*
 * Server event type 13, a forced logout variant that uses each mode's
 * enforceLogoutCtrl_LicenseOverflow controller and its own resource strings. As with type 12, the
 * logout starts only when OnlineMC or AdpMC supplies a controller that is not already working. In
 * that case message is parsed as an integer and passed to enforceLogout on the UI thread. The base
 * doEventRun runs in every case.
 */
using DSLib.com.lanmeno.dslib.form;
using DSLib.com.lanmeno.dslib.form.retry.data;
using DSShared.com.lanmeno.dsclient.util;
using System;
using System.Windows.Forms;

namespace DSUI.com.lanmeno.dsclient.ui.mode.online.server.events
{
    public class EnforceLogoutEvent_LicenseOverflow : ServerEvent
    {
        public string message;

        public override string getEventType()
        {
            return GUICtrl.getInstance().getResString("SysEvent_EnforceLogoutEvent_LicenseOverflow");
        }

        public override string getEventMsg()
        {
            return String.Format(GUICtrl.getInstance().getResString("EnforceLogoutEvent_LicenseOverflow_Msg1"), message, GUICtrl.getInstance().getProductName());
        }

        public EnforceLogoutEvent_LicenseOverflow(ServerEventCtrl ctrl, string msg) : base(ctrl)
        {
            this.message = msg;
            this.eventType = 13;
        }

        protected override void doEventRun()
        {
            EnforceLogoutCtrl elc = null;
            // This controller is separate from enforceLogoutCtrl, so its isAlreadyWork check does
            // not see a running type 12 logout, and the reverse is also true.
            if (GUICtrl.getInstance().modeCtrl is OnlineMC)
            {
                elc = (GUICtrl.getInstance().modeCtrl as OnlineMC).enforceLogoutCtrl_LicenseOverflow;
            }
            else if (GUICtrl.getInstance().modeCtrl is DSUI.com.lanmeno.dsclient.ui.mode.adp.AdpMC)
            {
                elc = (GUICtrl.getInstance().modeCtrl as DSUI.com.lanmeno.dsclient.ui.mode.adp.AdpMC).enforceLogoutCtrl_LicenseOverflow;
            }
            if (elc != null && !elc.isAlreadyWork())
            {
                Logger.getInstance().logMsg("[注意] 收到 EnforceLogoutEvent_LicenseOverflow(連線 License 授權數不足), 該 DS-Client 將於 " + message + " 分鐘之後, 被強制登出.");
                EnforceLogoutEventTN_LicenseOverflow_Msg tnMsg = new EnforceLogoutEventTN_LicenseOverflow_Msg(this, this);
                GUICtrl.getInstance().dsFormLib.showTaskbarMsg(tnMsg);
                try
                {
                    // The event is marked seen before Invoke, so it counts as opened even if
                    // parsing message or enforceLogout throws. Such errors are only logged.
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

    public class EnforceLogoutEventTN_LicenseOverflow_Msg : TaskbarNotifierMsg
    {
        private ServerEvent serverEvent;

        /// <summary>
        /// Builds the same text as getEventMsg from msg.message and the product name, so the notice
        /// and the history entry agree.
        /// </summary>
        public EnforceLogoutEventTN_LicenseOverflow_Msg(ServerEvent se, EnforceLogoutEvent_LicenseOverflow msg) : base(GUICtrl.getInstance().dsFormLib)
        {
            this.serverEvent = se;
            this.title = GUICtrl.getInstance().getResString("SystemMsg_Title");
            this.content = String.Format(GUICtrl.getInstance().getResString("EnforceLogoutEvent_LicenseOverflow_Msg1"), msg.message, GUICtrl.getInstance().getProductName());
        }

        public override void msgClick()
        {
            this.serverEvent.messageAction();
        }
    }
}
