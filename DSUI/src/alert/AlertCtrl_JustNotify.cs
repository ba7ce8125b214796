/*
 * Handles a locked alert by logging it, recording the rule on alertLock, clearing the alert queue,
 * raising the lock event and sending email, then optionally showing a taskbar message. Returns
 * false when AlertAndBlock is 1, otherwise true.
 */
using DSShared.com.lanmeno.dsclient.property.config;

namespace DSUI.com.lanmeno.dsclient.ui.alert
{
    /// <summary>
    ///  仅仅产生提示CTRL
    /// </summary>
    public class AlertCtrl_JustNotify : AlertCtrl
    {
        public AlertCtrl_JustNotify(AlertMgr mgr, int type) : base(mgr, type) { }

        /// <summary>
        /// 告警已经锁定，ctrl类执行自己的关联性工作
        /// </summary>
        public override bool alertLockNow(AlertRule rule)
        {
            DSDebug.getInstance().logDebug("AlertCtrl_JustNotify.alertLockNow", "[" + AlertMgr.getAlertTypeStr(alertType) + "] Alert Lock by " + rule.getLockReason());

            GUICtrl.getInstance().agent_Debug("[" + AlertMgr.getAlertTypeStr(alertType) + "] Alert-Notify by " + rule.getLockReason(), new object[0]);

            // Updates to alertLock are serialized here so the rule is recorded under the lock.
            lock( alertLock )
            {
                alertLock.alertNow(rule);
            }

            alertQueue.cleanQueue();

            fireAlertLockEvent(this, rule, alertLock);
            email_notify();

            // With AlertAndBlock set to 1, the method returns false before the popup check, so no
            // taskbar message is shown.
            if (DSShared.com.lanmeno.dsclient.property.config.ConfigListCtrl.getInstance().AlertAndBlock == 1)
            {
                return false;
            }

            // 需要客户端弹框
            if (ConfigListCtrl.getInstance().ClientAlertNotify == 1)
            {
                // The resource format string AlertMgr_Msg4 is filled with the localized alert type
                // name.
                string title = string.Format(GUICtrl.getInstance().getResString("AlertMgr_Msg4"), AlertMgr.getAlertTypeStr_i18n(alertType));
                GUICtrl.getInstance().dsFormLib.showTaskbarMsg(title, rule.getNotifyLockReason_i18n());
            }

            return true;
        }
    }
}
