/*
 * Watches an offline period in a loop. It reads the period's start and end from offlineAM.plFile,
 * then on each pass checks for an illegal clock, for the end time being passed, and for ten, three
 * or one minutes left. Either stop condition hands control to offlineAM and ends run; otherwise it
 * syncs the current time, may show a taskbar notice, and sleeps for checkDuration.
 */
using System;

using DSShared.com.lanmeno.dsclient.util;
using DSAgent.com.lanmeno.dsclient.agent.form;
using DSAgent.com.lanmeno.dsclient.debug;

namespace DSAgent.com.lanmeno.dsclient.agent.mode.offline
{
    /// <summary>
    /// Notice flags are only ever set, so each notice shows at most once per instance; isWork is
    /// public, and clearing it ends the loop after the current sleep.
    /// </summary>
    public class OfflineThread
    {
        /// <summary>
        /// 離線工具。
        /// </summary>
        private OfflineAM offlineAM;

        /// <summary>
        /// 休眠時間(毫秒)。
        /// </summary>
        public int checkDuration = 60000;

        /// <summary>
        /// 是否持續監控。
        /// </summary>
        public bool isWork = true;

        /// <summary>
        /// 十分鐘提醒旗標。
        /// </summary>
        private bool tenNotifyFlag = false;

        /// <summary>
        /// 三分鐘提醒旗標。
        /// </summary>
        private bool threeNotifyFlag = false;

        /// <summary>
        /// 一分鐘提醒旗標。
        /// </summary>
        private bool oneNotifyFlag = false;

        #region 提醒範圍

        /// <summary>
        /// 十分鐘提醒之時間。
        /// </summary>
        private long tenMinNotify = 10;

        /// <summary>
        /// 三分鐘提醒之時間。
        /// </summary>
        private long threeMinNotify = 3;

        /// <summary>
        /// 一分鐘提醒之時間。
        /// </summary>
        private long oneMinNotify = 1;
        #endregion

        /// <summary>
        /// 離線開始時間。
        /// </summary>
        public DateTime sdt;

        /// <summary>
        /// 離線結束時間。
        /// </summary>
        public DateTime edt;

        public OfflineThread(OfflineAM am)
        {
           offlineAM = am;
        }

        /// <summary>
        /// [離線] 監控離線時間。
        /// </summary>
        public void run()
        {
             // Both bounds are read once, before the loop starts.
             sdt = GUtilCtrl.getInstance().convertCToDateTime(offlineAM.plFile.startTime);
             edt = GUtilCtrl.getInstance().convertCToDateTime(offlineAM.plFile.endTime);
            while (isWork)
            {
                // Checked first on each pass, so an illegal clock ends monitoring before the end
                // time is compared.
                if (offlineAM.isIllegalTime())
                {
                    offlineAM.offlineIllegalTimeAction();
                    return;
                }
                DateTime cdt = GUtilCtrl.getInstance().convertCToDateTime(offlineAM.getCurrentTime());
                // The current time must be strictly later than the end; exactly at the end time
                // the loop runs one more pass.
                if (cdt.Ticks > edt.Ticks)
                {
                    offlineAM.offlineTimeoutAction();
                    return;
                }
                // Runs only while the period is still valid, after both stop checks.
                offlineAM.syncCurrentTime();

                TimeSpan calTime = edt - cdt;
                double minute = calTime.TotalMinutes;

                // The one-minute test uses seconds and comes first, so the smallest range wins:
                // 2.5 minutes left matches only the three-minute branch, and 45 seconds only the
                // one-minute branch.
                if (calTime.TotalSeconds <= (oneMinNotify * 60))
                {
                    if (!oneNotifyFlag)
                    {
                        // Set before the notice is shown, so later passes in the same range skip
                        // it.
                        oneNotifyFlag = true;
                        GUICtrl.getInstance().showTaskbarMsg(
                                                         "DSAgent",
                                                         GUICtrl.getInstance().getResString("InfoMsg_OfflineMC_Msg12")
                                                         );
                        DebugConsole.debug("[OfflineThread] 注意：離線剩餘時間將於一分鐘之後結束，請儘快確認所有工作均已完成。");
                    }
                }
                else if (minute <= threeMinNotify)
                {
                    if (!threeNotifyFlag)
                    {
                        threeNotifyFlag = true;
                        GUICtrl.getInstance().showTaskbarMsg(
                                                          "DSAgent",
                                                          GUICtrl.getInstance().getResString("InfoMsg_OfflineMC_Msg13")
                                                          );
                        DebugConsole.debug("[OfflineThread] 注意：離線剩餘時間將於三分鐘之後結束，請儘快確認所有工作均已完成。");
                    }
                }
                else if (minute <= tenMinNotify)
                {
                    if (!tenNotifyFlag)
                    {
                        tenNotifyFlag = true;
                        GUICtrl.getInstance().showTaskbarMsg(
                                                          "DSAgent",
                                                          GUICtrl.getInstance().getResString("InfoMsg_OfflineMC_Msg14")
                                                          );
                        DebugConsole.debug("[OfflineThread] 注意：離線剩餘時間將於十分鐘之後結束，請儘快確認所有工作均已完成。");
                    }
                }

                // With the default 60000 ms, a notice can come up to a minute after its threshold
                // is crossed.
                System.Threading.Thread.Sleep(this.checkDuration);
            }

        }
    }
}
