/*
 * Records the current alert lock state: a type code, a lock flag, the time of the last change in
 * two forms, and the rule behind it. Each of the three state methods overwrites every field
 * together and stamps the current time. toJsonStr serializes the whole object.
 */
using ClientStub_CSharp.com.lanmeno.clientstub.user;
using DSShared.com.lanmeno.dsclient.util;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace DSUI.com.lanmeno.dsclient.ui.alert
{
    public class AlertLock
    {
        public int lockType;
        public bool isLock;
        public DateTime lockTime;
        public long lockTimeLong;
        public AlertRule lockRule;

        /// <summary>
        /// Starts in the none state with no rule. Both time fields are set from the same instant,
        /// so they agree from construction onward.
        /// </summary>
        public AlertLock()
        {
            this.lockType = AlertCtrl.LockType_None;
            this.isLock = false;
            this.lockTime = DateTime.Now;
            this.lockTimeLong = GUtilCtrl.getInstance().convertToCLongTime(this.lockTime);
        }

        /// <summary>
        /// Dates are written in ISO form with milliseconds and UTC offset, unindented, while
        /// lockTimeLong is serialized as its plain number.
        /// </summary>
        public static String toJsonStr(AlertLock alertLock)
        {
            IsoDateTimeConverter dtConverter = new IsoDateTimeConverter();
            dtConverter.DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fffzzz";
            return JsonConvert.SerializeObject(alertLock, Formatting.None, new JsonConverter[] { dtConverter });

        }

        /// <summary>
        /// Only this state sets isLock to true. lockTimeLong is recomputed from lockTime on every
        /// change, so the two stay in step.
        /// </summary>
        public void lockNow(AlertRule rule)
        {
            this.lockType = AlertCtrl.LockType_Lock;
            this.isLock = true;
            this.lockTime = DateTime.Now;
            this.lockTimeLong = GUtilCtrl.getInstance().convertToCLongTime(this.lockTime);
            this.lockRule = rule;
        }

        /// <summary>
        /// Clears the rule, so a serialized unlock carries a null lockRule.
        /// </summary>
        public void unlockNow()
        {
            this.lockType = AlertCtrl.LockType_Unlock;
            this.isLock = false;
            this.lockTime = DateTime.Now;
            this.lockTimeLong = GUtilCtrl.getInstance().convertToCLongTime(this.lockTime);
            this.lockRule = null;
        }

        /// <summary>
        /// Keeps the rule but leaves isLock false, which separates a notification from a lock.
        /// </summary>
        public void alertNow(AlertRule rule)
        {
            this.lockType = AlertCtrl.LockType_Notify;
            this.isLock = false;
            this.lockTime = DateTime.Now;
            this.lockTimeLong = GUtilCtrl.getInstance().convertToCLongTime(this.lockTime);
            this.lockRule = rule;
        }
    }
}
