/*
 * Keeps one license file in sync with the server on a background thread. Each round first waits
 * checkInterval milliseconds or until stopEvent is set. It then skips the round if the file is
 * gone or already expired by the agent's current time, and otherwise asks PolicyLicenseFile to
 * update itself from the server. A successful update pushes the server time into the agent. When
 * the thread was created with the trigger flag and the license is still valid, it also applies the
 * license's UI mode as a setting change. Each outcome is written to updateInfo for the dump
 * methods.
 */
using System;
using System.Threading;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.database;
using DSShared.com.lanmeno.dsclient.property.config;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.connection;
using DSAgent.com.lanmeno.dsclient.agent.mode.uistate;
using DSShared.com.lanmeno.dsclient.policy;
using System.IO;
using ClientStub_CSharp.com.lanmeno.clientstub.user.data;
using ClientStub_CSharp;
using DSDeployShared.com.lanmeno.dsclient.deploy;

namespace DSAgent.com.lanmeno.dsclient.agent.background.license {
    public class LicenseFileUpdateThread {
        /// <summary>
        /// A manual-reset event: once set, it stays set until Reset, so run must reset it after
        /// each wake.
        /// </summary>
        public ManualResetEvent stopEvent = new ManualResetEvent(false);
        private OfflineLicenseMgr olMgr;
        private Boolean isWork = true;
        /// <summary>
        /// Milliseconds between rounds, cast to int for WaitOne.
        /// </summary>
        private long checkInterval = 0;
        private PolicyLicenseFile plFile;
        /// <summary>
        /// When true, a successful update of a still-valid license calls AgentMgr.settingChange
        /// with the license's UI mode.
        /// </summary>
        private Boolean isTriggerAgentSettingChange = false;
        /// <summary>
        /// Time at which the current wait is due to end.
        /// </summary>
        public DateTime checkTime;
        public String updateInfo = "尚未執行過更新";

        public LicenseFileUpdateThread(OfflineLicenseMgr mgr, PolicyLicenseFile file, long interval, Boolean triggerAgent) {
            olMgr = mgr;
            plFile = file;
            checkInterval = interval;
            isTriggerAgentSettingChange = triggerAgent;
        }

        /// <summary>
        /// 輸出目前資訊
        /// </summary>
        public void dumpFile_dumpInfo(DumpFile dumpFile) {
            String buffer = string.Format("{0, -20} {1}", "PLF filename", plFile.licenseFilename);
            dumpFile.dumpMsg(buffer);

            DateTime oT = GUtilCtrl.getInstance().convertCToDateTime(plFile.startTime);
            DateTime nT = GUtilCtrl.getInstance().convertCToDateTime(plFile.endTime);
            buffer = string.Format("{0, -20} {1}", "  [Start Time]", oT.ToString());
            dumpFile.dumpMsg(buffer);
            buffer = string.Format("{0, -20} {1}", "  [End Time]", nT.ToString());
            dumpFile.dumpMsg(buffer);              

            // The current time shown is the agent's, which a successful update sets from the
            // server.
            DateTime t = GUtilCtrl.getInstance().convertCToDateTime(AgentMgr.getInstance().getCurrentTime());
            buffer = string.Format("{0, -20} {1}", "  [Current Time]", t.ToString());
            dumpFile.dumpMsg(buffer);

            buffer = string.Format("{0, -20} {1}", "  [Check Interval]", checkInterval);
            dumpFile.dumpMsg(buffer);
            buffer = string.Format("{0, -20} {1}", "  [Trigger Agent]", isTriggerAgentSettingChange.ToString());
            dumpFile.dumpMsg(buffer);
            buffer = string.Format("{0, -20} {1}", "  [Check Time]", checkTime.ToString());
            dumpFile.dumpMsg(buffer);
            buffer = string.Format("{0, -20} {1}", "  [Update Info.]", updateInfo);
            dumpFile.dumpMsg(buffer);
        }

        public void dumpInfo() {
            String buffer = string.Format("{0, -20} {1}", "PLF filename", plFile.licenseFilename);
            DebugConsole.debug(DebugConsole.debugColor, buffer);
            
            DateTime oT = GUtilCtrl.getInstance().convertCToDateTime(plFile.startTime);
            DateTime nT = GUtilCtrl.getInstance().convertCToDateTime(plFile.endTime);
            buffer = string.Format("{0, -20} {1}", "  [Start Time]", oT.ToString());
            DebugConsole.debug(DebugConsole.debugColor, buffer);
            buffer = string.Format("{0, -20} {1}", "  [End Time]", nT.ToString());
            DebugConsole.debug(DebugConsole.debugColor, buffer);              

            DateTime t = GUtilCtrl.getInstance().convertCToDateTime(AgentMgr.getInstance().getCurrentTime());
            buffer = string.Format("{0, -20} {1}", "  [Current Time]", t.ToString());
            DebugConsole.debug(DebugConsole.debugColor, buffer);

            buffer = string.Format("{0, -20} {1}", "  [Check Interval]", checkInterval);
            DebugConsole.debug(DebugConsole.debugColor, buffer);
            buffer = string.Format("{0, -20} {1}", "  [Trigger Agent]", isTriggerAgentSettingChange.ToString());
            DebugConsole.debug(DebugConsole.debugColor, buffer);
            buffer = string.Format("{0, -20} {1}", "  [Check Time]",  checkTime.ToString());
            DebugConsole.debug(DebugConsole.debugColor, buffer);
            buffer = string.Format("{0, -20} {1}", "  [Update Info.]", updateInfo);
            DebugConsole.debug(DebugConsole.debugColor, buffer);
        }

        public void startThread() {
            stopEvent.Reset();
            isWork = true;
            // The thread reference is not kept, so stopThread cannot wait for it to finish.
            Thread thread = new Thread(this.run);
            thread.Start();
        }

        public void stopThread() {
            // Clearing isWork before Set makes the woken loop break instead of running another
            // round. If a round is running, the loop ends when that round finishes.
            isWork = false;
            stopEvent.Set();
        }

        /// <summary>
        /// trigger 目前的 PLF file, 立刻執行
        /// </summary>
        public void triggerUpdateNow() {
            stopEvent.Set();
        }

        /// <summary>
        /// Returns true only when the given time is strictly after the license end time; a time
        /// equal to the end still counts as valid. Example: with the end at 12:00:00, a time of
        /// 12:00:01 gives true.
        /// </summary>
        protected Boolean isExpirePLF(long serverTime) {
            DateTime startTime = GUtilCtrl.getInstance().convertCToDateTime(plFile.startTime);
            DateTime endTime = GUtilCtrl.getInstance().convertCToDateTime(plFile.endTime);
            DateTime nowTime = GUtilCtrl.getInstance().convertCToDateTime(serverTime); ;
            if (nowTime.Ticks > endTime.Ticks) {
                return true;
            }
            return false;
        }

        public void run() {
            while (isWork) {
                checkTime = DateTime.Now;
                checkTime = checkTime.AddMilliseconds(checkInterval);
                // The wait comes first, so the first sync happens one interval after startThread
                // unless it is triggered sooner.
                stopEvent.WaitOne((int) checkInterval);                
                if (isWork == false) {
                    break;
                }
                // Without this reset the manual-reset event would stay set and every later wait
                // would return at once.
                stopEvent.Reset();

                try {
                    if (File.Exists(plFile.licenseFilename) == false) {
                        DebugConsole.debug("[LicenseFileUpdateThread] License File(" + plFile.licenseFilename + ") 已經不存在, 無法更新.");
                        updateInfo = "更新失敗.(" + DateTime.Now.ToString() + ")(授權檔已經不存在)";
                        // continue goes back to the wait, so a missing file is checked again next
                        // interval rather than ending the thread.
                        continue;
                    }

                    // Uses the agent's own current time, which may be the server time stored by an
                    // earlier successful update.
                    if (isExpirePLF(AgentMgr.getInstance().getCurrentTime())) {
                        DebugConsole.debug("[LicenseFileUpdateThread] 判斷 License file 已經逾時, 不用更新.");
                        updateInfo = "不用更新.(" + DateTime.Now.ToString() + ")";
                        continue;
                    }

                    // udFile collects session data from the update; its serverTime is read
                    // afterwards.
                    UserSessionDataFile udFile = new UserSessionDataFile();
                    
                    if (plFile.updateOfflineAgentLicenseFromDLP(olMgr.bgMgr.dlpIP, olMgr.bgMgr.dlpPort, 
                        olMgr.bgMgr.init_webRoot, olMgr.bgMgr.init_webPath, olMgr.bgMgr.init_webUpload, udFile, true) == 0) {
                        DebugConsole.debug("[LicenseFileUpdateThread] 更新 License file 成功. (" + olMgr.bgMgr.dlpIP + ":" + olMgr.bgMgr.dlpPort + ")");
                        Logger.getInstance().logMsg("[LicenseFileUpdateThread] 更新 License file 成功. (" + olMgr.bgMgr.dlpIP + ":" + olMgr.bgMgr.dlpPort + ")");
                        updateInfo = "更新成功.(" + DateTime.Now.ToString() + ") (" + olMgr.bgMgr.dlpIP + ":" + olMgr.bgMgr.dlpPort + ")";

                        // The agent's clock is set from the server time before the expiry check,
                        // so the checks in later rounds use it too.
                        AgentMgr.getInstance().regCtrl.setCurrentTime(udFile.serverTime);

                        // 檢查 license 要是已經過期, 則不要再給 trigger 了
                        if (isExpirePLF(udFile.serverTime)) {
                            DebugConsole.debug("[LicenseFileUpdateThread] 判斷 License file 已經逾時, 所以不再監控了.");
                            Logger.getInstance().logMsg("[LicenseFileUpdateThread] 判斷 License file 已經逾時, 所以不再監控了.");
                        } else {
                            if (isTriggerAgentSettingChange) {
                                AgentMgr.getInstance().settingChange(plFile.uiMode);
                            }
                        }

                    } else {
                        DebugConsole.debug("[LicenseFileUpdateThread] 更新 License file 失敗. (" + olMgr.bgMgr.dlpIP + ":" + olMgr.bgMgr.dlpPort + ")");
                        updateInfo = "更新失敗.(" + DateTime.Now.ToString() + ") (" + olMgr.bgMgr.dlpIP + ":" + olMgr.bgMgr.dlpPort + ")";
                    }
                } catch (Exception ex) {
                    Logger.getInstance().logException(ex);
                    updateInfo = "更新失敗.(" + DateTime.Now.ToString() + ") exception:(" + ex.Message + ")";
                }                
            }
        }
    }
}
