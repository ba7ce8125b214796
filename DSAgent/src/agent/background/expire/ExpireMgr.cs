/*
 * Owns the expire list feature. The constructor fixes the .dat and .tmp paths in the working
 * config directory and loads the list at once, while startMgr creates the background thread that
 * keeps it current. That thread calls back into checkExpireFileIDMd5 and downloadExpireFileIDTemp,
 * then has the list swap in the .tmp file; lookups go through isInExpireList. Before startMgr,
 * updateThread is null and stop and trigger do nothing.
 */
using System;
using System.Threading;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.property.config;
using DSAgent.com.lanmeno.dsclient.debug;
using ClientStub_CSharp;

namespace DSAgent.com.lanmeno.dsclient.agent.background.expire {
    public class ExpireMgr {
        public ExpireFileIDList expireFileIDList; // expire 列表
        public UpdateExpireFileIDThread updateThread; // 定時動作的 thread
        public BackGroundMgr bgMgr; // BackGroundMgr 實體
        public String expireListFilename; // expire 列表檔名
        public String expireListFilename_temp; // expire 列表更新檔名(tmp)

        public ExpireMgr(BackGroundMgr mgr) {
            bgMgr = mgr;
            // Step 1. 讀取 expire 列表
            expireListFilename = Global.getWorkingConfigDirFile("ExpireFileID.dat");
            expireListFilename_temp = Global.getWorkingConfigDirFile("ExpireFileID.tmp");
            expireFileIDList = new ExpireFileIDList(this);
            // Loading here means lookups work from construction, before any thread runs or the
            // server is contacted.
            expireFileIDList.readExpireFileIDList();
        }

        /// <summary>
        /// Writes the same fields as dumpExpireMgr, but to a dump file under a banner; the thread
        /// adds its own lines when present.
        /// </summary>
        public void dumpFile_ExpireMgr(DumpFile dumpFile) {
            dumpFile.dumpMsg("////======================================================================////");
            dumpFile.dumpMsg("////== BackgroundMgr - ExpireMgr =========================================////");
            dumpFile.dumpMsg("////======================================================================////");
            String buffer = String.Format("ExpireMgr 相關資訊");
            dumpFile.dumpMsg(buffer);
            buffer = string.Format("{0, -20} {1}", "====================", "===================================");
            dumpFile.dumpMsg(buffer);
            buffer = string.Format("{0, -20} {1}", "Expire Filename", expireListFilename);
            dumpFile.dumpMsg(buffer);
            if (updateThread != null) {
                updateThread.dumpFile_dumpInfo(dumpFile);
            } else {
                buffer = string.Format("{0, -20} {1}", "Update Thread", "null");
                dumpFile.dumpMsg(buffer);
            }
        }

        public void dumpExpireMgr() {
            String buffer = String.Format("ExpireMgr 相關資訊");
            DebugConsole.debug(DebugConsole.debugColor, buffer);
            buffer = string.Format("{0, -20} {1}", "====================", "===================================");
            DebugConsole.debug(DebugConsole.debugColor, buffer);
            buffer = string.Format("{0, -20} {1}", "Expire Filename", expireListFilename);
            DebugConsole.debug(DebugConsole.debugColor, buffer);
            if (updateThread != null) {
                updateThread.dumpInfo();
            } else {
                buffer = string.Format("{0, -20} {1}", "Update Thread", "null");
                DebugConsole.debug(DebugConsole.debugColor, buffer);
            }
        }

        public void startMgr() {
            updateThread = new UpdateExpireFileIDThread(this);
            updateThread.startThread();
        }

        public void stopMgr() {
            if (updateThread != null) {
                updateThread.stopThread();
            }
        }

        public void triggerUpdateNow() {
            if (updateThread != null) {
                updateThread.triggerThread();
            }
        }        
        
        /// <summary>
        /// 下載最新的 Expire File ID
        /// </summary>
        public void downloadExpireFileIDTemp() {
            // The reply is comma-separated: an error code, then the directory and file name to
            // download. Empty fields are dropped before indexing.
            String[] result = ClientStub.Recover_GetExpireFileListFilename(bgMgr.dlpIP, bgMgr.dlpPort, bgMgr.dlpWebPath).Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
            int errCode = Convert.ToInt32(result[0]);
            // Returning here means updateExpireFileIDListByTemp gets no new .tmp file from this
            // round.
            if (errCode != 0) {
                return;
            }
            String dir = result[1];
            String filename = result[2];
            // 下載 FileExpireList 到 .tmp 檔
            ClientStub.DownloadMethodFile(bgMgr.dlpIP, bgMgr.dlpPort, bgMgr.dlpWebPath, dir, filename, expireListFilename_temp);
        }

        /// <summary>
        /// 檢查 ExpireFileIDMD5 是否符合, 不符合則回傳 true, 否則 false
        /// </summary>
        public Boolean checkExpireFileIDMd5() {
            String fileIDMd5 = ClientStub.Recover_GetExpireFileListMD5(bgMgr.dlpIP, bgMgr.dlpPort, bgMgr.dlpWebPath);
            // 轉成大寫後比較 MD5
            if (fileIDMd5.ToUpper() != expireFileIDList.fileIDListMd5) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 檢查 fileID 是否在 expire list 之中
        /// </summary>
        public Boolean isInExpireList(String fileID) {
            return expireFileIDList.isInList(fileID);
        }
    }
}
