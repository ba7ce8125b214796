/*
 * Runs the expire list refresh loop on its own thread. Each round, if expire file checking is
 * enabled in config, it asks ExpireMgr whether the server MD5 differs and, if so, downloads and
 * swaps in the new list. It then records the outcome in updateInfo for the dump methods. Rounds
 * are at most CheckAliveInterval apart; stopEvent cuts a wait short, either to run a round now or,
 * with isWork cleared, to end the loop.
 */
using System;
using System.Threading;
using DSShared.com.lanmeno.dsclient.util;
using ClientStub_CSharp;
using DSShared.com.lanmeno.dsclient.property.config;
using DSAgent.com.lanmeno.dsclient.debug;

namespace DSAgent.com.lanmeno.dsclient.agent.background.expire {
    /// <summary>
    /// 檢查 MD5, 並更新 ExpireFileID
    /// </summary>
    public class UpdateExpireFileIDThread {
        /// <summary>
        /// Wait between rounds in milliseconds, so 60000 is one minute. It is static and public, so
        /// a change applies to every instance.
        /// </summary>
        public static int CheckAliveInterval = 60000;

        private ExpireMgr expireMgr;
        private Thread threadInstance;
        private AutoResetEvent stopEvent = new AutoResetEvent(false);
        /// <summary>
        /// Holds when the next round is due, not when the last one ran.
        /// </summary>
        private DateTime checkTime = DateTime.Now;
        private String updateInfo = "尚未更新過";

        private Boolean isWork = true;

        public UpdateExpireFileIDThread(ExpireMgr mgr) {
            expireMgr = mgr;
        }

        public void dumpFile_dumpInfo(DumpFile dumpFile) {
            String buffer = string.Format("{0, -20} {1}", "Check Time", checkTime.ToString());
            dumpFile.dumpMsg(buffer);
            buffer = string.Format("{0, -20} {1}", "Update Info.", updateInfo);
            dumpFile.dumpMsg(buffer);
            buffer = string.Format("{0, -20} {1}", "Check Expire File:",(ConfigListCtrl.getInstance().isEnableExpireFileCheck()).ToString());
            dumpFile.dumpMsg(buffer);
        }

        public void dumpInfo() {
            String buffer = string.Format("{0, -20} {1}", "Check Time", checkTime.ToString());
            DebugConsole.debug(DebugConsole.debugColor, buffer);
            buffer = string.Format("{0, -20} {1}", "Update Info.", updateInfo);
            DebugConsole.debug(DebugConsole.debugColor, buffer);
            buffer = string.Format("{0, -20} {1}", "Check Expire File:", (ConfigListCtrl.getInstance().isEnableExpireFileCheck()).ToString());
            DebugConsole.debug(DebugConsole.debugColor, buffer);
        }

        /// <summary>
        /// 開始更新執行緒
        /// </summary>
        public void startThread() {
            stopEvent.Reset();
            isWork = true;
            threadInstance = new Thread(this.run);
            threadInstance.Start();
        }

        /// <summary>
        /// 停止更新執行緒
        /// </summary>
        public void stopThread() {
            if (threadInstance != null) {
                isWork = false;
                stopEvent.Set();
                // Join blocks until run returns, which can mean waiting for a round already in
                // progress, download included.
                threadInstance.Join();
                threadInstance = null;
            }
        }

        /// <summary>
        /// trigger update thread, 立刻執行
        /// </summary>
        public void triggerThread() {
            // The event is auto-reset, so one Set wakes the wait once. A Set that arrives during a
            // round is kept and makes the next wait return at once.
            stopEvent.Set();
        }

        public void run() {
            while (isWork) {
                // Step 1. Check and Update Expire File
                if (ConfigListCtrl.getInstance().isEnableExpireFileCheck()) {
                    // Any failure in the check, download or swap is caught here, so the loop
                    // survives and tries again next round.
                    try {
                        if (expireMgr.checkExpireFileIDMd5()) {
                            expireMgr.downloadExpireFileIDTemp();
                            expireMgr.expireFileIDList.updateExpireFileIDListByTemp();
                            updateInfo = "更新完成.(" + DateTime.Now.ToString() + ")";
                        } else {
                            updateInfo = "不需要更新.(" + DateTime.Now.ToString() + ")";
                        }
                    } catch (Exception ex) {
                        Logger.getInstance().logException(ex);
                        updateInfo = "更新失敗.(" + DateTime.Now.ToString() + ")( exception:" + ex.Message + ")";
                    }
                }

                // Step 2. Delay
                checkTime = DateTime.Now.AddMilliseconds(CheckAliveInterval);
                stopEvent.WaitOne(CheckAliveInterval);
                if (isWork) {
                    stopEvent.Reset();
                }
            }
        }
    }
}
