/*
 * Keeps one AlertCtrl per operation type (decrypt, delete, copy) and routes per-type queries to
 * it. initAlertMgr must run first: it builds the three controllers from the session's rule lists,
 * registers each with the shared AlertEventCtrl and fills alertCtrls, which every lookup scans.
 * startAlertMonitor and stopAlertMonitor start and stop all controllers, and stopping also empties
 * the list. While the list is empty or a type has no controller, the query methods give permissive
 * answers: allowed, not locked, no lock object, empty reason. init_SettingChange later pushes
 * refreshed rule lists into the existing controllers without rebuilding them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.Net.Mail;
using DSShared.com.lanmeno.dsclient.util;
using NVelocity.App;
using DSUI.com.lanmeno.dsclient.ui.email;

using Global = DSShared.com.lanmeno.dsclient.util.Global;
using Logger = DSShared.com.lanmeno.dsclient.util.Logger;


namespace DSUI.com.lanmeno.dsclient.ui.alert
{
    /// <summary>
    /// 此Class負責解開AlertType_Xxx的 Object 之 Lock
    /// </summary>
    public class AlertMgr
    {
        /// <summary>
        /// Type codes shared with AlertRule and stored in AlertCtrl.alertType; getAlertCtrlByType
        /// matches on them.
        /// </summary>
        public const int AlertType_Decrypt = 1;
        public const int AlertType_Delete = 2;
        public const int AlertType_Copy = 3;

        // 自動解鎖須等幾秒
        public int autoUnlockTime;

        /// <summary>
        /// Created in the constructor with a back reference to this manager; initAlertMgr registers
        /// each controller with it, and forceUnlockAll notifies it once after unlocking.
        /// </summary>
        private AlertEventCtrl alertEventCtrl;

        // 用來存放所有的 Alert Ctrl
        private List<AlertCtrl> alertCtrls;

        /// <summary>
        /// Returns a fixed Chinese label (decrypt, delete, copy) used in the debug dumps; any other
        /// code gives an empty string.
        /// </summary>
        public static string getAlertTypeStr(int type)
        {
            switch (type)
            {
                case AlertType_Decrypt:
                    return "解密";
                case AlertType_Delete:
                    return "刪除";
                case AlertType_Copy:
                    return "複製";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Same mapping as getAlertTypeStr, but the label comes from the GUI resource strings so it
        /// follows the current language; unknown codes give an empty string.
        /// </summary>
        public static string getAlertTypeStr_i18n(int type)
        {
            switch (type)
            {
                case AlertType_Decrypt:
                    return GUICtrl.getInstance().getResString("AlertMgr_Msg1");
                case AlertType_Delete:
                    return GUICtrl.getInstance().getResString("AlertMgr_Msg2");
                case AlertType_Copy:
                    return GUICtrl.getInstance().getResString("AlertMgr_Msg3");
                default:
                    return "";
            }
        }

        public AlertMgr()
        {
            alertCtrls = new List<AlertCtrl>();
            alertEventCtrl = new AlertEventCtrl(this);
        }

        /// <summary>
        /// Writes every controller's rules to the debug log, showing each duration both in minutes
        /// and as the configured amount and unit.
        /// </summary>
        public void dumpAlertRule()
        {
            GUICtrl.getInstance().agent_Debug("[DSUI] 列出所有的 Alert Rule: ");
            GUICtrl.getInstance().agent_Debug("[DSUI] ==============================");
            foreach (AlertCtrl alertCtrl in alertCtrls)
            {
                GUICtrl.getInstance().agent_Debug("[DSUI] {0} Alert Rule: {1}", alertCtrl.alertType + "(" + getAlertTypeStr(alertCtrl.alertType) + ")", alertCtrl.ruleList.Count);
                foreach (AlertRule rule in alertCtrl.ruleList)
                {
                    GUICtrl.getInstance().agent_Debug("[DSUI]    Duration:{0} ({1} {2}) OverTimes:{3}", rule.duration, rule.durationSet, rule.durationTimeUnit, rule.overTime);
                }

                GUICtrl.getInstance().agent_Debug("[DSUI]");
            }
        }

        /// <summary>
        /// Writes each controller's lock flag, queue size and lock time, plus the lock rule's
        /// duration, limit and reason when one is set.
        /// </summary>
        public void dumpAlertLock()
        {
            GUICtrl.getInstance().agent_Debug("[DSUI] 列出所有的 Alert Lock: ");
            GUICtrl.getInstance().agent_Debug("[DSUI] ==============================");
            foreach (AlertCtrl alertCtrl in alertCtrls)
            {
                GUICtrl.getInstance().agent_Debug("[DSUI] {0} IsLock: {1},  QueueSize: {2}", alertCtrl.alertType + "(" + getAlertTypeStr(alertCtrl.alertType) + ")", alertCtrl.alertLock.isLock, alertCtrl.alertQueue.size());
                GUICtrl.getInstance().agent_Debug("[DSUI]    LockTime: {0}", alertCtrl.alertLock.lockTime.ToString());
                if (alertCtrl.alertLock.lockRule == null)
                {
                    GUICtrl.getInstance().agent_Debug("[DSUI]    LockRule: " + "null");
                }
                else
                {
                    GUICtrl.getInstance().agent_Debug("[DSUI]    LockRule: Duration:{0} OverTimes:{1} ({2})", alertCtrl.alertLock.lockRule.duration, alertCtrl.alertLock.lockRule.overTime, alertCtrl.alertLock.lockRule.getLockReason());
                }

                GUICtrl.getInstance().agent_Debug("[DSUI]");
            }
        }

        /// <summary>
        /// Linear scan that returns the first controller with the given type, or null; initAlertMgr
        /// adds one controller per type.
        /// </summary>
        public AlertCtrl getAlertCtrlByType(int type)
        {
            foreach (AlertCtrl alertCtrl in alertCtrls)
            {
                if (alertCtrl.alertType == type)
                {
                    return alertCtrl;
                }
            }
            return null;
        }

        public void initAlertMgr()
        {
            // 自動解鎖須等幾秒
            autoUnlockTime = DSShared.com.lanmeno.dsclient.property.config.ConfigListCtrl.getInstance().AutoAlertUnlockTime * 60 * 1000;
            // autoUnlockTime holds milliseconds: the configured minutes times 60 times 1000, so a
            // setting of 5 gives 300000.
            DSDebug.getInstance().logDebug("AlertMgr.initAlertMgr", "AutoUnlockTime=" + autoUnlockTime);

            // Create AlertRule
            // AlertCtrl_JustNotify maxSize=0
            AlertCtrl ctrl = new AlertCtrl_JustNotify(this, AlertType_Decrypt);
            // Each controller loads its rules from the session data before it is added and
            // registered, so lookups only see initialised controllers.
            ctrl.initAlertCtrl( DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().sessionData.alert_DecryptRules);
            alertCtrls.Add(ctrl);
            // 紀錄解鎖相關事件
            alertEventCtrl.registerLockEvent(ctrl);

            // AlertCtrl_JustNotify maxSize=0
            ctrl = new AlertCtrl_JustNotify(this, AlertType_Delete);
            ctrl.initAlertCtrl(DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().sessionData.alert_DeleteRules);
            alertCtrls.Add(ctrl);
            alertEventCtrl.registerLockEvent(ctrl);
            
            // AlertCtrl_JustNotify maxSize=0
            ctrl = new AlertCtrl_JustNotify(this, AlertType_Copy);
            ctrl.initAlertCtrl(DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().sessionData.alert_CopyRules);
            alertCtrls.Add(ctrl);
            alertEventCtrl.registerLockEvent(ctrl);
        }

        /// <summary>
        /// Reapplies the current session rule lists to the existing controllers after a settings
        /// change; types with no controller are skipped, and any exception is logged rather than
        /// thrown.
        /// </summary>
        public void init_SettingChange()
        {
            try
            {
                if (getAlertCtrlByType(AlertType_Decrypt) != null)
                {
                    getAlertCtrlByType(AlertType_Decrypt).init_SettingChange(DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().sessionData.alert_DecryptRules);
                }

                if (getAlertCtrlByType(AlertType_Delete) != null)
                {
                    getAlertCtrlByType(AlertType_Delete).init_SettingChange(DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().sessionData.alert_DeleteRules);
                }

                if (getAlertCtrlByType(AlertType_Copy) != null)
                {
                    getAlertCtrlByType(AlertType_Copy).init_SettingChange(DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().sessionData.alert_CopyRules);
                }
            }
            catch(Exception e)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
            }
        }

        /// <summary>
        /// Starts each controller built by initAlertMgr; does nothing while the list is empty.
        /// </summary>
        public void startAlertMonitor()
        {
            foreach (AlertCtrl alertCtrl in alertCtrls)
            {
                alertCtrl.startAlertCtrl();
            }
        }

        public void stopAlertMonitor()
        {
            foreach (AlertCtrl alertCtrl in alertCtrls)
            {
                alertCtrl.stopAlertCtrl();
            }
            // Once cleared, canDo returns true and isAlertLock false for every type until
            // initAlertMgr runs again.
            alertCtrls.Clear();
        }

        /// <summary>
        /// Convenience overload that discards the lock rule reported by canDo_Rule.
        /// </summary>
        public bool canDo(int type)
        {
            AlertRule lockRule = null;
            return canDo_Rule(type, ref lockRule);
        }

        /// <summary>
        /// Answers whether an operation of the given type may proceed now; with no controllers, or
        /// none for this type, it allows the operation and leaves lockRule as passed, otherwise the
        /// controller decides and may set lockRule.
        /// </summary>
        public bool canDo_Rule(int type, ref AlertRule lockRule)
        {
            if (alertCtrls.Count == 0)
            {
                return true;
            }

            AlertCtrl alertCtrl = getAlertCtrlByType(type);
            if (alertCtrl == null)
            {
                return true;
            }

            return alertCtrl.canDo_Rule(ref lockRule);
        }

        /// <summary>
        /// False when no controller exists for the type, otherwise the controller's own answer.
        /// </summary>
        public bool isAlertLock(int type)
        {
            if (alertCtrls.Count == 0)
            {
                return false;
            }

            AlertCtrl alertCtrl = getAlertCtrlByType(type);
            if (alertCtrl == null)
            {
                return false;
            }

            return alertCtrl.isAlertLock();
        }

        /// <summary>
        /// Returns the controller's AlertLock object itself, or null when no controller exists for
        /// the type.
        /// </summary>
        public AlertLock getAlertLock(int type)
        {
            if (alertCtrls.Count == 0)
            {
                return null;
            }

            AlertCtrl alertCtrl = getAlertCtrlByType(type);
            if (alertCtrl == null)
            {
                return null;
            }

            return alertCtrl.alertLock;
        }


        /// <summary>
        /// Empty string when no controller exists for the type, otherwise the controller's reason
        /// text.
        /// </summary>
        public string getAlertLockReason(int type)
        {
            if (alertCtrls.Count == 0)
            {
                return "";
            }

            AlertCtrl alertCtrl = getAlertCtrlByType(type);
            if (alertCtrl == null)
            {
                return "";
            }

            return alertCtrl.getAlertLockReason();
        }

        /// <summary>
        /// Unlocks every controller immediately, then notifies the event controller once for the
        /// whole batch.
        /// </summary>
        public void forceUnlockAll()
        {
            foreach (AlertCtrl alertCtrl in alertCtrls)
            {
                alertCtrl.forceUnlockNow();
            }
            alertEventCtrl.computerUnlock();
        }


    }
}
