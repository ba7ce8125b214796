/*
 * Starts and tracks one LicenseFileUpdateThread per monitored license file. Licenses arrive either
 * as already loaded PolicyLicenseFile objects or as file names that are read and checked against
 * this machine first. Both paths use the configured LicenseAutoSyncInterval and ignore licenses
 * without automatic sync. The manager can wake every thread at once, signal them all to stop, and
 * list their state to a dump file or the debug console.
 */
using System;
using System.Collections.Generic;
using DSAgent.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.util;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSShared.com.lanmeno.dsclient.policy;
using DSShared.com.lanmeno.dsclient.property.config;

namespace DSAgent.com.lanmeno.dsclient.agent.background.license {
    /// <summary>
    /// 管理 license thread 集合
    /// </summary>
    public class OfflineLicenseMgr {
        public BackGroundMgr bgMgr;

        /// <summary>
        /// Each monitorPlf call that passes its checks appends a thread, even for a license already
        /// in the list.
        /// </summary>
        private List<LicenseFileUpdateThread> updateThreads;

        public OfflineLicenseMgr(BackGroundMgr mgr) {
            bgMgr = mgr;
            updateThreads = new List<LicenseFileUpdateThread>();
        }

        public void dumpFile_OfflineLicense(DumpFile dumpFile) {
            dumpFile.dumpMsg("////======================================================================////");
            dumpFile.dumpMsg("////== BackgroundMgr - OfflineLicense ====================================////");
            dumpFile.dumpMsg("////======================================================================////");
            String buffer = String.Format("列出目前被監控的 PLF 資訊.(Count:{0})", updateThreads.Count);
            dumpFile.dumpMsg(buffer);
            buffer = string.Format("{0, -20} {1}", "====================", "===================================");
            dumpFile.dumpMsg(buffer);
            // Counts entries so that a separator line goes between threads but not before the
            // first one.
            int c = 0;
            foreach (LicenseFileUpdateThread lft in updateThreads) {
                if (c != 0) {
                    buffer = string.Format("{0, -20} {1}", "--------------------", "-----------------------------------");
                    dumpFile.dumpMsg(buffer);
                }

                lft.dumpFile_dumpInfo(dumpFile);

                c++;
            }
        }

        public void dumpOfflineLicenseMgr() {
            String buffer = String.Format("列出目前被監控的 PLF 資訊.(Count:{0})", updateThreads.Count);
            DebugConsole.debug(DebugConsole.debugColor, buffer);
            buffer = string.Format("{0, -20} {1}", "====================", "===================================");
            DebugConsole.debug(DebugConsole.debugColor, buffer);
            int c = 0;
            foreach (LicenseFileUpdateThread lft in updateThreads) {
                if (c != 0) {
                    buffer = string.Format("{0, -20} {1}", "--------------------", "-----------------------------------");
                    DebugConsole.debug(DebugConsole.debugColor, buffer);
                }

                lft.dumpInfo();

                c++;
            }
        }

        public void monitorPlf(PolicyLicenseFile plFile) {
            // Threads started here pass true, so a successful sync also applies the license's UI
            // mode through AgentMgr.
            if (plFile.isAutoSyncLicense) {
                // The interval is read from config once, at creation, so a later config change
                // does not reach running threads.
                LicenseFileUpdateThread lft = new LicenseFileUpdateThread(this, plFile, ConfigListCtrl.getInstance().LicenseAutoSyncInterval, true);
                updateThreads.Add(lft);
                lft.startThread();
            }
        }

        public void monitorPlf(String filename) {
            // Step 1. 確定是有效的授權檔
            PolicyLicenseFile plFile = new PolicyLicenseFile(filename);
            // There are three gates in order: the file must read with a zero result, have
            // automatic sync on, and pass checkPLF for this host. Failing any of them logs the
            // reason and starts nothing.
            if (plFile.readFromFile() != 0) {
                DebugConsole.debug("[OfflineLicenseMgr] 讀取授權檔 (" + filename + ") 失敗, 無法 monitor.");
                Logger.getInstance().logMsg("[OfflineLicenseMgr] 讀取授權檔 (" + filename + ") 失敗, 無法 monitor.");
                return;
            }
            if (plFile.isAutoSyncLicense == false) {
                DebugConsole.debug("[OfflineLicenseMgr] 授權檔 (" + filename + ") isAutoSyncLicense false, 所以不 monitor.");
                Logger.getInstance().logMsg("[OfflineLicenseMgr] 授權檔 (" + filename + ") isAutoSyncLicense false, 所以不 monitor.");
                return;
            }
            String machineID = AgentMgr.getInstance().dsSettingCtrl.getHostGUID();
            if (machineID == null) {
                // A missing host GUID is passed to checkPLF as an empty string rather than null.
                machineID = "";
            }
            String hostname = GUtilCtrl.getInstance().getWindowsHostName();
            if (plFile.checkPLF(machineID, hostname) == false) {
                DebugConsole.debug("[OfflineLicenseMgr] 驗証授權檔 (" + filename + ") 失敗, 無法 monitor.");
                Logger.getInstance().logMsg("[OfflineLicenseMgr] 驗証授權檔 (" + filename + ") 失敗, 無法 monitor.");
                return;
            }

            // Step 2. 啟動更新機制
            LicenseFileUpdateThread lft = new LicenseFileUpdateThread(this, plFile, ConfigListCtrl.getInstance().LicenseAutoSyncInterval, false);
            updateThreads.Add(lft);
            lft.startThread();
        }

        /// <summary>
        /// trigger 所有監控的 Thread, 加快動作.
        /// </summary>
        public void triggerUpdateNow() {            
            foreach (LicenseFileUpdateThread lft in updateThreads) {
                lft.triggerUpdateNow();
            }
        }

        public void stopMgr() {            
            foreach (LicenseFileUpdateThread lft in updateThreads) {
                // stopThread only signals and does not wait, so a thread in the middle of a round
                // may still be running after the list is cleared.
                lft.stopThread();
            }
            updateThreads.Clear();
        }
    }
} 
