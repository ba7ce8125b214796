/*
 * Throttles the actions of one alert type. Each canDo call checks the rules in order against the
 * queue of actions that were allowed before. The first rule that fails locks the controller,
 * raises the lock event, starts one auto-unlock timer thread and sends an e-mail notice. The
 * alertLock object is both the shared lock state and the monitor that guards it, for callers and
 * for the timer thread alike. A controller must be built and given rules through initAlertCtrl
 * before canDo or init_SettingChange is called, and stopAlertCtrl releases it. AlertEventCtrl
 * subscribes to a controller's events and writes them to the operation log.
 */
using ClientStub_CSharp.com.lanmeno.clientstub.user;
using NVelocity;
using NVelocity.App;
using NVelocity.Context;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DSShared.com.lanmeno.dsclient;
using DSShared.com.lanmeno.dsclient.logger;
using DSShared.com.lanmeno.dsclient.logger.DSOperation;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.util;
using ClientStub_CSharp.com.lanmeno.clientstub.user.data;

namespace DSUI.com.lanmeno.dsclient.ui.alert
{
    /// <summary>
    /// Counts actions of one alert type against its rules and locks the user out when a rule is
    /// exceeded, with a timed auto-unlock.
    /// </summary>
    public class AlertCtrl
    {
        /// <summary>
        /// Passed to AlertMgr.getAlertTypeStr for log and mail text, and to the operation log as
        /// the type code.
        /// </summary>
        public int alertType;
        /// <summary>
        /// Each init call builds this list anew; its order decides which failing rule is reported
        /// and locks first.
        /// </summary>
        public List<AlertRule> ruleList;
        public AlertQueue alertQueue;
        /// <summary>
        /// Holds the lock state and also serves as the monitor for it and for autoUnlockThread.
        /// Monitor locks are reentrant, so alertLockNow, startAutoUnlock and alertUnlockNow can
        /// lock it again while their caller already holds it.
        /// </summary>
        public AlertLock alertLock;
        public AlertMgr alertMgr;
        /// <summary>
        /// Non-null only while a timer thread is pending. It is set and cleared under alertLock.
        /// </summary>
        public Thread autoUnlockThread;
        /// <summary>
        /// Because this is an AutoResetEvent, a Set made while no thread waits stays signalled, and
        /// the next WaitOne then returns at once.
        /// </summary>
        public AutoResetEvent waitEvent;

        /// <summary>
        /// Values stored in AlertLock.lockType: None before any lock, Lock after lockNow, Unlock
        /// after unlockNow, Notify after alertNow.
        /// </summary>
        public const int LockType_None = 0;
        public const int LockType_Lock = 1;
        public const int LockType_Unlock = 2;
        public const int LockType_Notify = 3;

        //============== Event ==============

        public delegate void AlertLockHandler(AlertCtrl ctrl, AlertRule rule, AlertLock alertLock);
        public event AlertLockHandler AlertLockEvent;
        /// <summary>
        /// The ctrl argument is not used; listeners always receive this controller as the sender.
        /// </summary>
        public void fireAlertLockEvent(AlertCtrl ctrl, AlertRule rule, AlertLock alertLock)
        {
            if (AlertLockEvent != null)
            {
                AlertLockEvent(this, rule, alertLock);
            }
        }

        /// <summary>
        /// Only the value 1 is ever sent, by alertUnlockNow; forceUnlockNow raises no event at all.
        /// </summary>
        public const int UnlockType_AutoUnlock = 1;
        public const int UnlockType_ForceUnlock = 2;

        public delegate void AlertUnlockHandler(AlertCtrl ctrl, AlertLock alertLock, int unlockType);
        public event AlertUnlockHandler AlertUnlockEvent;
        /// <summary>
        /// The unlockType argument is ignored; listeners always receive 1 (auto unlock).
        /// </summary>
        public void fireAlertUnlockEvent(AlertCtrl ctrl, AlertLock alertLock, int unlockType)
        {
            if (AlertUnlockEvent != null)
            {
                AlertUnlockEvent(this, alertLock, 1);
            }
        }

        //===================================
        

        public AlertCtrl(AlertMgr mgr, int type)
        {
            this.alertMgr = mgr;
            this.alertType = type;
            this.alertLock = new AlertLock();
            // Starts unsignalled, so the first auto-unlock wait runs its full time unless
            // stopAlertCtrl sets it.
            this.waitEvent = new AutoResetEvent(false);
        }

        public String getAlertLockReason()
        {
            // The read happens under the lock because unlockNow nulls lockRule, which would make
            // the reason call fail between the check and the read.
            lock (alertLock)
            {
                if (alertLock.isLock)
                {
                    return alertLock.lockRule.getLockReason();
                }
                return "";
            }
        }

        public bool isAlertLock()
        {
            lock (alertLock)
            {
                return alertLock.isLock;
            }
        }

        /// <summary>
        /// The queue is sized to the largest overTime across rules so every rule can see enough
        /// history; an empty list gives size 0.
        /// </summary>
        public void initAlertCtrl(List<AlertRuleItem> list)
        {
            ruleList = new List<AlertRule>();
            foreach (AlertRuleItem item in list)
            {
                DSDebug.getInstance().logDebug("AlertCtrl.initAlertCtrl", "Alert-Rule: duration:" + item.duration + ", overtimes:" + item.overTime);
                ruleList.Add(new AlertRule(item.type, item.duration, item.overTime));
            }

            int max = 0;
            foreach (AlertRule rule in ruleList)
            {
                max = Math.Max(max, rule.overTime);
            }
            alertQueue = new AlertQueue(this, max);
        }

        /// <summary>
        /// Same steps as the other overload, but each rule also takes the item's durationTimeUnit.
        /// </summary>
        public void initAlertCtrl(List<ClientAlertRule> list)
        {
            ruleList = new List<AlertRule>();
            foreach (ClientAlertRule item in list)
            {
                DSDebug.getInstance().logDebug("AlertCtrl.initAlertCtrl", "Alert-Rule: duration:" + item.duration + ", overtimes:" + item.overTime);
                ruleList.Add(new AlertRule(item.type, item.durationTimeUnit, item.duration, item.overTime));
            }

            int max = 0;
            foreach (AlertRule rule in ruleList)
            {
                max = Math.Max(max, rule.overTime);
            }
            alertQueue = new AlertQueue(this, max);
        }

        /// <summary>
        /// Reuses the existing queue, so initAlertCtrl must have run first.
        /// </summary>
        public void init_SettingChange(List<ClientAlertRule> list)
        {
            ruleList = new List<AlertRule>();
            foreach (ClientAlertRule item in list)
            {
                DSDebug.getInstance().logDebug("AlertCtrl.init_SettingChange", "Alert-Rule: duration:" + item.duration + ", overtimes:" + item.overTime);
                GUICtrl.getInstance().agent_Debug("[AlertCtrl.init_SettingChange()] Alert-Rule: duration: {0}, overtimes: {1}", new object[] { item.duration, item.overTime });
                ruleList.Add(new AlertRule(item.type, item.durationTimeUnit, item.duration, item.overTime));
            }

            int max = 0;
            foreach (AlertRule rule in ruleList)
            {
                max = Math.Max(max, rule.overTime);
            }
            alertQueue.init_SettingChange(max);
        }

        public void startAlertCtrl()
        {
        }

        /// <summary>
        /// Setting the event wakes a waiting auto-unlock thread so it can exit at once.
        /// </summary>
        public void stopAlertCtrl()
        {
            // Raises the unlock event if the controller is currently locked.
            alertUnlockNow();
            waitEvent.Set();
        }

        /// <summary>
        /// Always returns false, so canDo_Rule refuses the action that triggered the lock and does
        /// not queue it.
        /// </summary>
        public virtual bool alertLockNow(AlertRule rule)
        {
            DSDebug.getInstance().logDebug("AlertCtrl.alertLockNow", "[" + AlertMgr.getAlertTypeStr(alertType) + "] Alert Lock by " + rule.getLockReason());
            GUICtrl.getInstance().agent_Debug("[" + AlertMgr.getAlertTypeStr(alertType) + "] Alert Lock by " + rule.getLockReason());

            lock (alertLock)
            {
                alertLock.lockNow(rule);
            }

            // Lock event and timer start outside the lock, though canDo_Rule calls this while
            // still holding alertLock.
            startAutoUnlock();
            // Listeners get the shared alertLock object itself, so later changes to it are visible
            // through their reference.
            fireAlertLockEvent(this, rule, alertLock);
            email_notify();

            return false;
        }

        public virtual void alertUnlockNow()
        {
            lock (alertLock)
            {
                if (!alertLock.isLock)
                {
                    return;
                }

                DSDebug.getInstance().logDebug("AlertCtrl.alertUnlockNow", "[" + AlertMgr.getAlertTypeStr(alertType) + "] Alert Unlock.");
                GUICtrl.getInstance().agent_Debug("[" + AlertMgr.getAlertTypeStr(alertType) + "] Alert Unlock.");

                alertLock.unlockNow();
            }
            // When reached from autoUnlock the caller still holds alertLock, so listeners then run
            // inside that lock.
            fireAlertUnlockEvent(this, alertLock, 1);
        }

        /// <summary>
        /// Unlike alertUnlockNow this fires no unlock event but clears the queue, so old actions
        /// cannot re-trigger a lock at once.
        /// </summary>
        public virtual void forceUnlockNow()
        {
            lock (alertLock)
            {
                if (!alertLock.isLock)
                {
                    return;
                }

                DSDebug.getInstance().logDebug("AlertCtrl.forceUnlockNow", "[" + AlertMgr.getAlertTypeStr(alertType) + "] Alert Unlock.");
                GUICtrl.getInstance().agent_Debug("[" + AlertMgr.getAlertTypeStr(alertType) + "] Alert Unlock.");

                alertLock.unlockNow();
            }

            alertQueue.cleanQueue();
        }

        public bool canDo()
        {
            AlertRule lockRule = null;
            return canDo_Rule(ref lockRule);
        }

        /// <summary>
        /// Checks rules in list order; the first rule that fails locks and is returned through
        /// lockRule. Only allowed actions are added to the queue.
        /// </summary>
        public bool canDo_Rule(ref AlertRule lockRule)
        {
            lockRule = null;
            lock (alertLock)
            {
                // While locked, every call fails without being queued, so refused attempts never
                // add to the history.
                if (alertLock.isLock)
                {
                    lockRule = alertLock.lockRule;
                    return false;
                }
                foreach (AlertRule rule in ruleList)
                {
                    // Each rule gets this controller and, through it, alertQueue.
                    if (!rule.canDo(this))
                    {
                        lockRule = rule;
                        // With the base method this branch always returns false. An override that
                        // returns true would let the triggering action through and queue it even
                        // though a rule failed.
                        if (alertLockNow(rule))
                        {
                            alertQueue.addItem();
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                // Reached only when every rule passes. With an empty rule list every call ends
                // here, and the queue was built with size 0.
                alertQueue.addItem();
                return true;
            }
        }

        /// <summary>
        /// Only one timer thread runs; a lock raised while it is waiting does not restart the
        /// countdown.
        /// </summary>
        public void startAutoUnlock()
        {
            lock (alertLock)
            {
                if (autoUnlockThread != null) // 已經啟動了auto unlock 計時
                {
                    return;
                }
                // A new Thread is a foreground thread by default, so it can keep the process alive
                // for up to autoUnlockTime unless stopAlertCtrl signals waitEvent.
                autoUnlockThread = new Thread(autoUnlock);
                autoUnlockThread.Start();
            }
        }

        public void autoUnlock()
        {
            // Waits autoUnlockTime milliseconds, or less if stopAlertCtrl signals.
            waitEvent.WaitOne(alertMgr.autoUnlockTime);
            lock (alertLock)
            {
                if (alertLock.isLock)
                {
                    // alertUnlockNow locks alertLock again, which the reentrant monitor allows,
                    // and fires the unlock event before this block exits.
                    alertUnlockNow();
                }
                // Cleared inside the lock, so a lock raised after this point makes startAutoUnlock
                // start a fresh timer.
                autoUnlockThread = null;
            }
        }

        /// <summary>
        /// Must be called only while locked: lockRule is null otherwise. Example: autoUnlockTime
        /// 600000 shows as 10 minutes.
        /// </summary>
        public String generateContent(VelocityEngine vEngine)
        {
            VelocityContext context = new VelocityContext();
            context.Put("AlterTypeStr", AlertMgr.getAlertTypeStr(alertType));
            context.Put("AlertRule", alertLock.lockRule.getLockReason());
            context.Put("AlertLockTime", alertLock.lockTime.ToString("yyyy/MM/dd - HH:mm:ss"));
            // Integer division truncates the value; for example, 90000 milliseconds is shown as 1
            // minute.
            context.Put("AutoUnlockTime", (alertMgr.autoUnlockTime / 60000));
            context.Put("ComputerName", GUICtrl.getInstance().netCtrl.sessionData.winHostName);
            context.Put("WindowLoginName", GUICtrl.getInstance().netCtrl.sessionData.winLoginName);
            context.Put("IP", GUICtrl.getInstance().netCtrl.sessionData.clientIP);
            context.Put("Mac", GUICtrl.getInstance().netCtrl.sessionData.clientMAC);
            context.Put("Guid", GUICtrl.getInstance().netCtrl.sessionData.hostID);

            // The engine resolves the template by this name through its own configured resource
            // loader and reads it as UTF-8.
            NVelocity.Template template = vEngine.GetTemplate("AlertNotifyContent.vm", "UTF-8");
            using (StringWriter sw = new StringWriter())
            {
                template.Merge(context, sw);
                return sw.GetStringBuilder().ToString();
            }
        }


        public String generateSubject(VelocityEngine vEngine)
        {
            VelocityContext context = new VelocityContext();
            context.Put("AlterTypeStr", AlertMgr.getAlertTypeStr(alertType));

            // The subject template only receives the alert type string.
            NVelocity.Template template = vEngine.GetTemplate("AlertNotifySubject.vm", "UTF-8");
            using (StringWriter sw = new StringWriter())
            {
                template.Merge(context, sw);
                return sw.GetStringBuilder().ToString();
            }

        }

        public void email_notify()
        {
            // Called on every lock from alertLockNow, which canDo_Rule may reach while still
            // holding alertLock.
            SendAlertNotifyEmailThread thread = new SendAlertNotifyEmailThread(this);
            thread.startSend();
        }
    }

    /// <summary>
    /// Forwards lock and unlock events to the operation log; codes 0, 1 and 2 mean lock, unlock and
    /// computer unlock. Errors are logged, never rethrown.
    /// </summary>
    public class AlertEventCtrl
    {
        AlertMgr alertMgr;

        public AlertEventCtrl(AlertMgr mgr)
        {
            this.alertMgr = mgr;
        }

        public void registerLockEvent(AlertCtrl ctrl)
        {
            // Calling this twice for the same controller adds each handler twice, so every event
            // would be logged twice.
            ctrl.AlertLockEvent += new AlertCtrl.AlertLockHandler(alertLock);
            ctrl.AlertUnlockEvent += new AlertCtrl.AlertUnlockHandler(alertUnlock);
        }

        public void alertLock(AlertCtrl ctrl, AlertRule rule, AlertLock alertLock)
        {
            try
            {
                // A lock has no unlock type, so -1 is passed in that slot.
                GUICtrl.getInstance().modeCtrl.logMgr.event_AlertLockEvent(0, ctrl.alertType, alertLock, -1);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }

        public void alertUnlock(AlertCtrl ctrl, AlertLock alertLock, int unlockType)
        {
            try
            {
                // unlockType arrives as 1 for every event this controller raises.
                GUICtrl.getInstance().modeCtrl.logMgr.event_AlertLockEvent(1, ctrl.alertType, alertLock, unlockType);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }

        public void computerUnlock()
        {
            try
            {
                // Not tied to any controller, so the alert type is -1 and no lock state is passed.
                GUICtrl.getInstance().modeCtrl.logMgr.event_AlertLockEvent(2, -1, null, -1);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }
    }
}
