using ClientStub_CSharp.com.lanmeno.rest.wjip;
using ClientStub_CSharp.com.lanmeno.rest.wjip.data;
using DSDeployService.com.lanmeno.deploy.wjip.dsfile;
using DSDeployService.com.lanmeno.deploy.wjip.record;
using DSDeployShared.com.lanmeno.dsdeploy.util;
using System;
using System.Collections.Generic;
using System.IO;

namespace DSDeployService.com.lanmeno.deploy.wjip
{
    /// <summary>
    /// Worker that pulls queued file records from the local database in batches, asks the
    /// classification server for their labels, and re-encrypts each file to the matching security
    /// level.
    /// </summary>
    public class WJIPBatchThread : WJIPThread
    {
        public WJIPBatchThread(WJIPMgr mgr) : base(mgr) { }

        public override void run()
        {
            // The wait comes before the first pass, so a newly started thread does nothing for one
            // full check interval (300000 ms by default) unless stopEvent is signalled.
            while (isWork && WJIPMgr.EnableWJIP)
            {
                if (isWork)
                {
                    stopEvent.WaitOne((int)WJIPMgr.WJIPThreadCheckInterval);
                }

                try
                {
                    // 檢查 WJIP server 健康檢查狀態:
                    if (checkWJIPServer() != 1)
                    {
                        // With the server not healthy, nothing is taken from the queue this round;
                        // records keep their state and wait for the next interval.
                        continue;
                    }

                    // 每次處理 n 筆檔案
                    List<WJIPFileRecord> tmpRecordList = WJIPFileRecord.queryTopRecord(wjipMgr, WJIPMgr.WJIPBatchUploadSize);
                    // Keeps draining batches until the queue is empty, so one wake-up can handle
                    // far more than WJIPBatchUploadSize records. Every record in a batch is either
                    // deleted or updated, which is what lets the same query return the next set.
                    while (tmpRecordList.Count > 0 && isWork && WJIPMgr.EnableWJIP)
                    {
                        Logger.getWJIPInstance().logMsg("---- Batch Start ------------------------------");

                        // 檢查檔案是否還存在, 且 沒有 DS Header
                        List<WJIPFileRecord> wjipUploadList = handleBeforeUpload_List(tmpRecordList);

                        // When every record in the batch was skipped or deleted before upload, no
                        // server call is made.
                        if (wjipUploadList.Count > 0)
                        {
                            // 進行批次 WJIP 檢查. (取得 Batch WJIPFile)
                            BatchWJIPFile batchFile = batchUploadCheckWJIP(wjipUploadList);
                            // A null result means the call failed; batchUploadCheckWJIP has
                            // already charged a retry to every record or deleted it.
                            if (batchFile != null)
                            {
                                // 處理 Upload List 處理已取得的檔案.
                                handleBatchWJIPFile(wjipUploadList, batchFile);
                            }
                        }

                        Logger.getWJIPInstance().logMsg("-----------------------------------------------");

                        // 下一輪
                        tmpRecordList = WJIPFileRecord.queryTopRecord(wjipMgr, WJIPMgr.WJIPBatchUploadSize);
                    }
                    
                }
                catch (Exception ex)
                {
                    // Catching here keeps the thread alive; the outer loop goes on to the next
                    // wait.
                    Logger.getWJIPInstance().logException(ex);
                }
            }
        }

        /// <summary>
        /// Splits a batch by the result of handleBeforeUpload_Record: 1 pushes back the event time,
        /// -1 deletes the record, and 0 or any other value is kept for upload. A record that throws
        /// is logged only and left in the database unchanged.
        /// </summary>
        protected List<WJIPFileRecord> handleBeforeUpload_List(List<WJIPFileRecord> recordList)
        {
            List<WJIPFileRecord> uploadList = new List<WJIPFileRecord>() ;
            foreach (WJIPFileRecord record in recordList)
            {
                try
                {
                    switch (handleBeforeUpload_Record(record))
                    {
                        case 1:
                            record.updateEventTime(wjipMgr);
                            break;
                        case -1:
                            record.delete(wjipMgr);
                            break;
                        case 0:
                        default:
                            uploadList.Add(record);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Logger.getWJIPInstance().logException(ex);
                }
            }
            return uploadList;
        }

        /// <summary>
        /// Returns 0 to upload, 1 to retry later (file in use), or -1 to drop the record (missing,
        /// access denied, or a DS header that must not change).
        /// </summary>
        protected int handleBeforeUpload_Record(WJIPFileRecord record)
        {
            Logger.getWJIPInstance().log("[WJIPBatchThread] ({0}) 由 WJIP.db 取出待處理檔案.", record.f_Filename);

            // 不動作 : 檔案不存在
            if (!File.Exists(record.f_Filename))
            {
                Logger.getWJIPInstance().log("[不動作] [WJIPBatchThread] ({0}) 檔案不存在, 將不進行動作. (File-Not-Found)", record.f_Filename);
                return -1;
            }

            // 不動作 : 開啟失敗的檔案
            int readFile = CanReadFile(record.f_Filename);
            if (readFile == 0)
            {
                Logger.getWJIPInstance().log("[重試] [WJIPBatchThread] ({0}) 檔案開啟中, 等後重試... (File-In-Used)", record.f_Filename);
                return 1;
            }
            else if (readFile == -1)
            {
                Logger.getWJIPInstance().log("[不動作] [WJIPBatchThread] ({0}) 判斷為無權限的檔案, 將不進行動作. (Access-Denied)", record.f_Filename);
                return -1;
            }

            // 不動作 : 存在 DS Header 的檔案, 而且 Payload-Type == 1/2/3.
            int ptType = DSFileHelper.canNotChangeDSHeader(record.f_Filename);
            // Any positive payload type counts as unchangeable; 0 or below goes on to upload.
            if (ptType > 0)
            {
                Logger.getWJIPInstance().log("[不動作] [WJIPBatchThread] ({0}) 判斷為不能更改的 DS Header. (PayloadType={1})", record.f_Filename, ptType);
                return -1;
            }

            return 0 ;
        }

        /// <summary>
        /// Sends all filenames in one request and returns null on any exception. On failure, every
        /// record in the batch is charged one retry, since there is no way to tell which file
        /// caused it.
        /// </summary>
        protected BatchWJIPFile batchUploadCheckWJIP(List<WJIPFileRecord> uploadList)
        {
            DateTime startTime = DateTime.Now;

            try
            {
                string[] arr = new string[uploadList.Count];

                int index = 0;
                foreach(WJIPFileRecord record in uploadList)
                {
                    arr[index++] = record.f_Filename;
                }

                BatchWJIPFile batchFile = WJIPClientStub.CheckWJIPLabels(WJIPMgr.WJIPUrl, arr, WJIPMgr.CheckWJIPLabelTimeout);
                Logger.getWJIPInstance().log("[WJIPBatchThread] Get Batch WJIP Label. (cose: {0} ms)", (DateTime.Now - startTime).TotalMilliseconds);
                return batchFile;
            }
            catch(Exception ex)
            {
                Logger.getWJIPInstance().logException(ex);
                foreach (WJIPFileRecord record in uploadList)
                {
                    // Counts the current failure: with WJIPFailRetryCount = 5, a record that
                    // already has 4 failures is deleted here rather than getting a fifth retry.
                    if (record.f_FailCount + 1 >= WJIPMgr.WJIPFailRetryCount)
                    {
                        Logger.getWJIPFailInstance().logException(ex);
                        Logger.getWJIPFailInstance().log("[失敗] [WJIPBatchThread] ({0}) 超過 retry 次數, 結束動作.", record.f_Filename);
                        // 符合 retry 次數上限, 刪除檔案
                        record.delete(wjipMgr);
                        continue;
                    }

                    // 開啟失敗, retry
                    record.updateRetryCount(wjipMgr);
                    Logger.getWJIPInstance().log("[重試] [WJIPBatchThread] ({0}) WJIP 失敗. (Exception) (FailCount: {1}) (RetryTime: {2})",
                        record.f_Filename, record.f_FailCount, record.f_EventTime);
                }

                return null;
            }
        }

        /// <summary>
        /// Matches by exact path first. Only when that fails does it hash the local file with
        /// SHA-256 and match on the hash, which reads the whole file and throws if the file cannot
        /// be read.
        /// </summary>
        protected WJIPFile findWJIPFile(string clientFullPath, BatchWJIPFile batchFile)
        {
            // Windows 驗證. 檔名開頭都為大寫.
            foreach(WJIPFile f in batchFile.wjipFileList)
            {
                if (f.clientFullPath == clientFullPath)
                {
                    return f;
                }
            }

            //針對少數路徑不是大寫(例如: network path), 使用檔案 sha256 檢驗碼來驗證.
            string sha256 = WJIPClientStub.SHA256CheckSum(clientFullPath);
            foreach(WJIPFile f in batchFile.wjipFileList)
            {
                if (f.sha256 == sha256)
                {
                    return f;
                }
            }

            return null;
        }

        /// <summary>
        /// A return of 1 from handleWJIPFile keeps the record and retries later; every other result
        /// deletes it. A locked file is retried without adding to the fail count, while other
        /// errors count toward WJIPFailRetryCount.
        /// </summary>
        protected void handleBatchWJIPFile(List<WJIPFileRecord> uploadList, BatchWJIPFile batchFile)
        {
            foreach(WJIPFileRecord record in uploadList)
            {
                // Outside the try: an exception while hashing a file in findWJIPFile is not caught
                // here, so it ends the batch and is caught by run.
                WJIPFile wjipFile = findWJIPFile(record.f_Filename, batchFile);
                try
                {
                    int result = handleWJIPFile(record, wjipFile);
                    if (result == 1)
                    {
                        record.updateEventTime(wjipMgr);
                    }
                    else
                    {
                        // ok: 刪除檔案.
                        record.delete(wjipMgr);
                    }
                }
                catch (Exception ex)
                {
                    Logger.getWJIPInstance().logException(ex);
                    if (IsFileLocked(ex))
                    {
                        // 開啟失敗, retry
                        Logger.getWJIPInstance().log("[重試] [WJIPBatchThread] ({0}) 檔案開啟中, 等後重試...", record.f_Filename);
                        record.updateEventTime(wjipMgr);
                        continue;
                    }
                    else
                    {
                        if (record.f_FailCount + 1 >= WJIPMgr.WJIPFailRetryCount)
                        {
                            Logger.getWJIPFailInstance().logException(ex);
                            Logger.getWJIPFailInstance().log("[失敗] [WJIPBatchThread] ({0}) 超過 retry 次數, 結束動作.", record.f_Filename);
                            // 符合 retry 次數上限, 刪除檔案
                            record.delete(wjipMgr);
                            continue;
                        }

                        // 開啟失敗, retry
                        record.updateRetryCount(wjipMgr);
                        Logger.getWJIPInstance().log("[重試] [WJIPBatchThread] ({0}) WJIP 失敗. (Exception) (FailCount: {1}) (RetryTime: {2})",
                            record.f_Filename, record.f_FailCount, record.f_EventTime);
                    }
                }
            }
        }

        /// <summary>
        /// Returns 1 only when the file is in use; 0 means the record is finished, whether or not
        /// anything was changed. A missing server entry throws, so it goes through the retry count.
        /// </summary>
        protected int handleWJIPFile(WJIPFileRecord record, WJIPFile wjipFile)
        {
            // A file the server did not return counts as a failure and goes through the retry
            // limit.
            if (wjipFile == null)
            {
                throw new Exception("Can not find the WJIPFile in the BatchFile. (" + record.f_Filename + ")") ;
            }

            // 不動作 : 檔案不存在
            if (!File.Exists(record.f_Filename))
            {
                Logger.getWJIPInstance().log("[不動作] [WJIPBatchThread] ({0}) 檔案不存在, 將不進行動作. (File-Not-Found)", record.f_Filename);
                return 0;
            }

            // 不動作 : 開啟失敗的檔案
            int readFile = CanReadFile(record.f_Filename);
            if (readFile == 0)
            {
                Logger.getWJIPInstance().log("[重試] [WJIPBatchThread] ({0}) 檔案開啟中, 等後重試... (File-In-Used)", record.f_Filename);
                return 1;
            }
            else if (readFile == -1)
            {
                Logger.getWJIPInstance().log("[不動作] [WJIPBatchThread] ({0}) 判斷為無權限的檔案, 將不進行動作. (Access-Denied)", record.f_Filename);
                return 0;
            }

            // 檢查 WJIP Label
            if (wjipFile.wjipLabel == null || wjipFile.wjipLabel == "")
            {
                Logger.getWJIPInstance().log("[不動作] [WJIPBatchThread] ({0}) {1}.", record.f_Filename,
                    "取得的 WJIP Label 為 null 或空值, 不進行動作. ( WJIP Label:" + wjipFile.wjipLabel + ", WJIP State: " + wjipFile.wjipLabelState + "/" + wjipFile.wjipLabelStateStr + " )");
                return 0;
            }

            if (WJIPMgr.Trace)
            {
                Logger.getWJIPInstance().log("[WJIPBatchThread] ({0}) {1}.", record.f_Filename,
                    "( WJIP Label:" + wjipFile.wjipLabel + ", WJIP State: " + wjipFile.wjipLabelState + "/" + wjipFile.wjipLabelStateStr + " )");
            }

            // The "Not set" label means no label matched; any level already on the file is cleared
            // instead of being left stale.
            if (wjipFile.wjipLabel == WJIPMgr.WJIPLabel_NotSet)
            {
                if (DSFileHelper.needCleanSecurityLevel(record.f_Filename))
                {
                    DSFileHelper.cleanSecurityLevel(record.f_Filename);
                    Logger.getWJIPInstance().log("[清除] [WJIPBatchThread] ({0}) {1}.", record.f_Filename,
                    "WJIP Server 傳回不符合任何 label, 所以清掉 Security Level. ( WJIP Label:" + wjipFile.wjipLabel + ", WJIP State: " + wjipFile.wjipLabelState + "/" + wjipFile.wjipLabelStateStr + " )");
                }
                else
                {
                    Logger.getWJIPInstance().log("[不動作] [WJIPBatchThread] ({0}) {1}.", record.f_Filename,
                    "WJIP Server 傳回不符合任何 label, 不進行動作. ( WJIP Label:" + wjipFile.wjipLabel + ", WJIP State: " + wjipFile.wjipLabelState + "/" + wjipFile.wjipLabelStateStr + " )");
                }
                return 0;
            }

            // d-security :: getsecurelevel 
            if (wjipMgr.secuLevelXml == null)
            {
                Logger.getWJIPInstance().log("[不動作] [WJIPBatchThread] ({0}) {1}.", record.f_Filename,
                    "無法取得 D-Security SecureLevel, 不進行動作. ( WJIP Label:" + wjipFile.wjipLabel + ", WJIP State: " + wjipFile.wjipLabelState + "/" + wjipFile.wjipLabelStateStr + " )");
                return 0;
            }

            if (!wjipMgr.secuLevelXml.isContainsName(wjipFile.wjipLabel))
            {
                Logger.getWJIPInstance().log("[不動作] [WJIPBatchThread] ({0}) {1}.", record.f_Filename,
                    "從 D-Security SecureLevel, 找不到 WJIP Label, 不進行動作. ( WJIP Label:" + wjipFile.wjipLabel + ", WJIP State: " + wjipFile.wjipLabelState + "/" + wjipFile.wjipLabelStateStr + " )");
                return 0;
            }

            int secu_level_id = wjipMgr.secuLevelXml.getSecureLevelID(wjipFile.wjipLabel);
            int current_secu_level_id = DSFileHelper.getFileSecureLevel(record.f_Filename);
            // Skips the re-encrypt when the file is already at the target level, so processing the
            // same file again changes nothing.
            if (secu_level_id == current_secu_level_id)
            {
                Logger.getWJIPInstance().log("[不動作] [WJIPBatchThread] ({0}) {1}.", record.f_Filename,
                    "檔案己經存在相同 SecureLevel (" + secu_level_id + "), 不進行動作. ( WJIP Label:" + wjipFile.wjipLabel + ", WJIP State: " + wjipFile.wjipLabelState + "/" + wjipFile.wjipLabelStateStr + " )");
                return 0;
            }

            // 進行轉檔
            Logger.getWJIPInstance().log("[進行加密轉檔] [WJIPBatchThread] ({0}) {1}.", record.f_Filename,
                    "判定為 SecureLevel=" + secu_level_id + ", 進行轉檔. ( WJIP Label:" + wjipFile.wjipLabel + ", WJIP State: " + wjipFile.wjipLabelState + "/" + wjipFile.wjipLabelStateStr + " )");
            
            // Without the agent key the record is still deleted (returns 0), so the file is not
            // tried again unless a new change event queues it.
            if (DeployMgr.getInstance().AgentPrivateKey == null || DeployMgr.getInstance().AgentPrivateKey.Length == 0)
            {
                Logger.getWJIPInstance().log("[失敗] [WJIPBatchThread] DeployMgr 尚未取得 Agent PrivateKey, 不進行動作.");
                return 0;
            }

            try
            {
                DSFileHelper.changeSecurityLevel(DeployMgr.getInstance().AgentPrivateKey, record.f_Filename, secu_level_id);
                Logger.getWJIPInstance().log("[完成] [WJIPBatchThread] ({0}) {1}.", record.f_Filename,
                    "己轉成 SecuLevel (" + secu_level_id + "). ( WJIP Label:" + wjipFile.wjipLabel + ", WJIP State: " + wjipFile.wjipLabelState + "/" + wjipFile.wjipLabelStateStr + " )");
            }
            catch(Exception ex)
            {
                // Rethrowing lets handleBatchWJIPFile decide between the locked-file retry and the
                // fail count.
                throw ex;
            }

            return 0;
        }
    }
}
