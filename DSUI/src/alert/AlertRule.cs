/*
 * Holds one rate limit: at most overTime operations of a type within duration minutes. The
 * configured amount and unit are kept for display and converted to minutes for checking, and canDo
 * tests the limit against the timestamps in a controller's AlertQueue.
 */
using ClientStub_CSharp;
using ClientStub_CSharp.com.lanmeno.clientstub.server;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.email;
using DSUI.com.lanmeno.dsclient.ui.net;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NVelocity.App;
using System;
using System.Net.Mail;
using Global = DSShared.com.lanmeno.dsclient.util.Global;
using Logger = DSShared.com.lanmeno.dsclient.util.Logger;


namespace DSUI.com.lanmeno.dsclient.ui.alert
{
    public class AlertRule
    {
        // The alert types as the remote interface names them (AlertMgr.AlertType_*).
        public const int Decrypt_Alert = AlertMgr.AlertType_Decrypt;
        public const int Delete_Alert = AlertMgr.AlertType_Delete;
        public const int Copy_Alert = AlertMgr.AlertType_Copy;

        public int type;

        // 設定的時間
        public int durationSet;

        // duration 的單位 M:分鐘 H:小時 D:日
        // default: M
        public string durationTimeUnit = "M";

        // 考慮單位時間的換算
        public int duration;

        /// <summary>
        /// Number of operations allowed within the window; canDo uses it both as the queue-size
        /// threshold and as how far back from the newest entry to look.
        /// </summary>
        public int overTime;

        public AlertRule()
        {
        }
        
        /// <summary>
        /// Treats d as minutes already: duration equals durationSet and the unit stays "M".
        /// </summary>
        public AlertRule(int t, int d, int o)
        {
            type = t;
            durationSet = d;
            duration = d;
            overTime = o;
        }

        public AlertRule(int t, string timeUnit, int d, int o)
        {
            type = t;
            durationTimeUnit = timeUnit;
            durationSet = d;
            calculateDuration();
            overTime = o;
        }

        /// <summary>
        /// Converts durationSet to minutes by unit: "H" times 60, "D" times 1440, anything else
        /// taken as minutes; 2 H gives 120, 1 D gives 1440.
        /// </summary>
        private void calculateDuration()
        {
            if (durationTimeUnit == "H")
            {
                duration = durationSet * 60;
            }
            else if (durationTimeUnit == "D")
            {
                duration = durationSet * 24 * 60;
            }
            else
            {
                duration = durationSet;
            }
        }

        /// <summary>
        /// Serializes the public fields to compact JSON, writing any DateTime values in the given
        /// format instead of the default ISO 8601 one.
        /// </summary>
        public static string toJsonStr(AlertRule alertRule)
        {
            IsoDateTimeConverter converter = new IsoDateTimeConverter();
            //這裡使用自定義日期格式，默認是ISO8601格式
            converter.DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fffzzz";
            return JsonConvert.SerializeObject(alertRule, Formatting.None, converter);
        }

        /// <summary>
        /// With fewer than overTime recorded operations the limit cannot be reached; otherwise it
        /// takes the overTime-th newest entry and allows the operation only if at least duration
        /// minutes have passed since it. With overTime 3 and duration 10, a third-newest entry 12
        /// minutes old allows, one 5 minutes old refuses.
        /// </summary>
        public bool canDo(AlertCtrl ctrl)
        {
            if(ctrl.alertQueue.size() < overTime)
            { 
                return true;
            }

            AlertItem item = ctrl.alertQueue.getLastItem(overTime);
            
            // 如果 當時 之差(分鐘)已經大於 duration, 則可以做
            if (((TimeSpan)(DateTime.Now - item.doTime)).TotalMinutes >= duration)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fixed Chinese text built from the minute value, so a 2 H rule reads as 120 minutes.
        /// </summary>
        public string getLockReason()
        {
            return duration + " 分鐘內, 不能做超過 " + overTime + " 次數.";
        }

        /// <summary>
        /// Localised text that shows the configured amount and unit rather than minutes; units
        /// other than "H" and "D" use the minute label.
        /// </summary>
        public string getNotifyLockReason_i18n()
        {
            string duraUnit = GUICtrl.getInstance().getResString("AlertRule_Msg1");
            if (durationTimeUnit == "H")
            {
                duraUnit = GUICtrl.getInstance().getResString("AlertRule_Msg2");
            } else if (durationTimeUnit == "D") {
                duraUnit = GUICtrl.getInstance().getResString("AlertRule_Msg3");
            }
            return string.Format(GUICtrl.getInstance().getResString("AlertRule_Msg4"), durationSet, duraUnit,overTime);
        }
        
    }

}
