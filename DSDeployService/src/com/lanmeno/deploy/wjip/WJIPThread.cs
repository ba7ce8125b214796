using System;
using System.Linq;
using System.Threading;
using DSDeployService.com.lanmeno.deploy.wjip.@record;
using DSDeployService.com.lanmeno.deploy.wjip.xml;
using DSDeployService.com.lanmeno.deploy.wjip.dsfile;
using DSDeployShared.com.lanmeno.dsdeploy.util;
using ClientStub_CSharp.com.lanmeno.rest.wjip;
using ClientStub_CSharp.com.lanmeno.rest.wjip.common;
using ClientStub_CSharp.com.lanmeno.rest.wjip.data;
using System.Runtime.InteropServices;
using System.IO;

namespace DSDeployService.com.lanmeno.deploy.wjip
{
    /// <summary>
    /// Background worker that drains t_WJIPTable: each due record is checked against the WJIP
    /// server's label and the file's security level is cleared, kept, changed or the file is
    /// encrypted in place.
    /// </summary>
    public class WJIPThread
    {
        private const int ERROR_SHARING_VIOLATION = 32;
        private const int ERROR_LOCK_VIOLATION = 33;

        protected WJIPMgr wjipMgr;
        protected Thread threadInstance;
        public AutoResetEvent stopEvent = new AutoResetEvent(false);
        protected bool isWork = true;

        public WJIPThread(WJIPMgr mgr)
        {
            this.wjipMgr = mgr;
        }

        public void startThread()
        {
            isWork = true;
            threadInstance = new Thread(new ThreadStart(run));
            threadInstance.Start();
        }

        public void stopThread(bool isWaitThread)
        {
            isWork = false;
            stopEvent.Set();

            if (isWaitThread)
            {
                try
                {
                    if (threadInstance.Join(5000) == false)
                    {
                        threadInstance.Abort();
                    }
                }
                catch (Exception e)
                {
                    Logger.getWJIPInstance().logException(e);
                }
            }
        }
        
        public void triggerDoBackupNow()
        {
            if (isWork)
            {
                stopEvent.Set();
            }
        }

        protected static bool IsFileLocked(Exception exception)
        {
            // The low 16 bits of the HRESULT hold the Win32 error code, so a sharing violation
            // (HRESULT 0x80070020) yields 32.
            int exceptionNumber = Marshal.GetHRForException(exception) & ((1 << 16) - 1);
            return exceptionNumber == ERROR_SHARING_VIOLATION || exceptionNumber == ERROR_LOCK_VIOLATION;
        }

        /// <summary>
        /// Returns 0 when another process holds the file, -1 when write access is denied, and 1
        /// otherwise, including for IOExceptions that are not lock errors.
        /// </summary>
        protected int CanReadFile(string filePath)
        {
            // Try-Catch so we dont crash the program and can check the exception
            try
            {
                // The "using" is important because FileStream implements IDisposable and
                // "using" will avoid a heap exhaustion situation when too many handles  
                // are left undisposed.
                using (FileStream fileStream = File.Open(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    if (fileStream != null) fileStream.Close();
                }
            }
            catch (IOException ex)
            {
                if (IsFileLocked(ex))
                    return 0; // is locked by another process. (File-In-Used)
            }
            catch (UnauthorizedAccessException) // This is because the file is Read-Only and we tried to access with FileAcces.ReadWrite
            {
                return -1; // denied. (Access-Denied)
            }

            // file is not locked & no access problems.
            return 1;
        }

        public virtual void run()
        {
            // The loop ends once isWork is cleared or EnableWJIP is turned off; a stop or trigger
            // sets stopEvent, which cuts the wait short.
            while (isWork && WJIPMgr.EnableWJIP)
            {
                if(isWork)
                    stopEvent.WaitOne((int) WJIPMgr.WJIPThreadCheckInterval);

                try
                {
                    // Only runningState 1 counts as running; any other state, or -1 on a
                    // connection failure, skips the whole batch until the next interval.
                    if (checkWJIPServer() != 1)
                        continue;

                    WJIPFileRecord wjipRecord = WJIPFileRecord.queryFirstRecord(wjipMgr);

                    // Every pass re-queries the first due record; each outcome deletes the record
                    // or moves its event time into the future, so the same record is not returned
                    // again in this pass.
                    while (wjipRecord != null && isWork && WJIPMgr.EnableWJIP)
                    {
                        if (WJIPMgr.Trace)
                        {
                            Logger.getWJIPInstance().log("[WJIPThread] ({0}) 由 WJIP.db 取出待處理檔案.", wjipRecord.f_Filename);
                        }

                        try
                        {
                            int rc = handleWJIPFileRecord(wjipRecord);
                            // rc 0 means done or not actionable, rc 1 means in use so retry later;
                            // anything else is also dropped.
                            if (rc == 0)
                            {
                                wjipRecord.delete(wjipMgr);
                            }
                            else if (rc == 1)
                            {
                                wjipRecord.updateEventTime(wjipMgr);
                            }
                            else
                            {
                                wjipRecord.delete(wjipMgr);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.getWJIPInstance().logException(ex);

                            // A locked file is postponed without raising FailCount, so it can wait
                            // indefinitely without reaching the retry limit.
                            if (IsFileLocked(ex))
                            {
                                Logger.getWJIPInstance().log("[重試] [WJIPThread] ({0}) 檔案開啟中, 等後重試...", wjipRecord.f_Filename);

                                wjipRecord.updateEventTime(wjipMgr);
                            }
                            else if ((wjipRecord.f_FailCount + 1) >= WJIPMgr.WJIPFailRetryCount)
                            {
                                Logger.getWJIPFailInstance().logException(ex);
                                Logger.getWJIPFailInstance().log("[失敗] [WJIPThread] ({0}) 超過 retry 次數, 結束動作.", wjipRecord.f_Filename);

                                wjipRecord.delete(wjipMgr);
                            }
                            else
                            {
                                wjipRecord.updateRetryCount(wjipMgr);
                                Logger.getWJIPInstance().log("[重試] [WJIPThread] ({0}) WJIP 失敗. (Exception) (FailCount: {1}) (RetryTime: {2})", wjipRecord.f_Filename, wjipRecord.f_FailCount, wjipRecord.f_EventTime);
                            }
                        }

                        wjipRecord = WJIPFileRecord.queryFirstRecord(wjipMgr);
                    }
                }
                catch (Exception ex)
                {
                    Logger.getWJIPInstance().logException(ex);
                }
            }
        }

        /// <summary>
        /// Returns 0 when the record can be removed and 1 when it should be retried later; other
        /// failures are thrown to run(), which counts them against the retry limit.
        /// </summary>
        protected int handleWJIPFileRecord(WJIPFileRecord record)
        {
            // 檢查可否開啟
            int accessStatus = CanReadFile(record.f_Filename);
            if (accessStatus == 0)
            {
                Logger.getWJIPInstance().log("[重試] [WJIPThread] ({0}) 檔案開啟中, 等後重試... (File-In-Used)", record.f_Filename);
                return 1;
            }
            else if (accessStatus == -1)
            {
                Logger.getWJIPInstance().log("[不動作] [WJIPThread] ({0}) 判斷為無權限的檔案, 將不進行動作. (Access-Denied)", record.f_Filename);
                return 0; // Can't change, ignore it.
            }

            // 檢查是否為不能更改的 DS Header
            int noChange = DSFileHelper.canNotChangeDSHeader(record.f_Filename);
            // A nonzero value is the payload type of a header that must not be rewritten.
            if(noChange > 0)
            {
                Logger.getWJIPInstance().log("[不動作] [WJIPThread] ({0}) 判斷為不能更改的 DS Header. (PayloadType={1})", record.f_Filename, noChange);
                return 0; // Can't change, ignore it.
            }

            DateTime now = DateTime.Now;

            WJIPFile wjipFile = WJIPClientStub.CheckWJIPLabel(WJIPMgr.WJIPUrl, record.f_Filename, WJIPMgr.CheckWJIPLabelTimeout);

            TimeSpan cost = DateTime.Now - now;

            if(wjipFile.wjipLabel == null || wjipFile.wjipLabel == "")
            {
                Logger.getWJIPInstance().log("[不動作] [WJIPThread] ({0}) {1}. (cost {2} ms)", record.f_Filename, "取得的 WJIP Label 為 null 或空值, 不進行動作. ( WJIP Label:" + wjipFile.wjipLabel + ", WJIP State: " + wjipFile.wjipLabelState +"/"+ wjipFile.wjipLabelStateStr + " )", cost.TotalMilliseconds);
            }
            else
            {
                if(WJIPMgr.Trace)
                {
                    Logger.getWJIPInstance().log("[WJIPThread] ({0}) {1}. (cost {2} ms)", record.f_Filename, "( WJIP Label:" + wjipFile.wjipLabel + ", WJIP State: " + wjipFile.wjipLabelState + "/" + wjipFile.wjipLabelStateStr + " )", cost.TotalMilliseconds);
                }

                // "Not set" is the server's answer when no label matches; the file keeps its write
                // token but loses any security level bits.
                if(wjipFile.wjipLabel == "Not set")
                {
                    if (DSFileHelper.needCleanSecurityLevel(record.f_Filename))
                    {
                        DSFileHelper.cleanSecurityLevel(record.f_Filename);

                        Logger.getWJIPInstance().log("[清除] [WJIPThread] ({0}) {1}.", record.f_Filename, "WJIP Server 傳回不符合任何 label, 所以清掉 Security Level. ( WJIP Label:" + wjipFile.wjipLabel + ", WJIP State: " + wjipFile.wjipLabelState + "/" + wjipFile.wjipLabelStateStr + " )");
                    }
                    else
                    {
                        Logger.getWJIPInstance().log("[不動作] [WJIPThread] ({0}) {1}.", record.f_Filename, "WJIP Server 傳回不符合任何 label, 不進行動作. ( WJIP Label:" + wjipFile.wjipLabel + ", WJIP State: " + wjipFile.wjipLabelState + "/" + wjipFile.wjipLabelStateStr + " )");
                    }
                    // 不需要進行轉加密
                    return 0;
                }
                else
                {
                    if(wjipMgr.secuLevelXml == null)
                    {
                        Logger.getWJIPInstance().log("[不動作] [WJIPThread] ({0}) {1}.", record.f_Filename, "無法取得 D-Security SecureLevel, 不進行動作. ( WJIP Label:" + wjipFile.wjipLabel + ", WJIP State: " + wjipFile.wjipLabelState + "/" + wjipFile.wjipLabelStateStr + " )");
                    }
                    else if (wjipMgr.secuLevelXml.isContainsName(wjipFile.wjipLabel))
                    {
                        int secL_ID = wjipMgr.secuLevelXml.getSecureLevelID(wjipFile.wjipLabel);
                        // Returns -1 for a non D-Security file, so a plain file never matches a
                        // configured level and always goes to conversion.
                        int fileL_ID = DSFileHelper.getFileSecureLevel(record.f_Filename);

                        if (secL_ID == fileL_ID)
                        {
                            Logger.getWJIPInstance().log("[不動作] [WJIPThread] ({0}) {1}.", record.f_Filename, "檔案己經存在相同 SecureLevel ("+secL_ID+"), 不進行動作. ( WJIP Label:" + wjipFile.wjipLabel + ", WJIP State: " + wjipFile.wjipLabelState + "/" + wjipFile.wjipLabelStateStr + " )");
                        }
                        else
                        {
                            Logger.getWJIPInstance().log("[進行加密轉檔] [WJIPThread] ({0}) {1}.", record.f_Filename, "判定為 SecureLevel=" + secL_ID + ", 進行轉檔. ( WJIP Label:" + wjipFile.wjipLabel + ", WJIP State: " + wjipFile.wjipLabelState + "/" + wjipFile.wjipLabelStateStr + " )");
                            // Encryption and header changes need the agent key, so without it the
                            // record is dropped rather than retried.
                            if (DeployMgr.getInstance().AgentPrivateKey == null || DeployMgr.getInstance().AgentPrivateKey.Length == 0)
                            {
                                Logger.getWJIPInstance().log("[失敗] [WJIPThread] DeployMgr 尚未取得 Agent PrivateKey, 不進行動作.");
                                return 0; // 維持之前狀態, 顯然 DeployMgr 還沒初始化過.
                            }

                            try
                            {
                                DSFileHelper.changeSecurityLevel(DeployMgr.getInstance().AgentPrivateKey, record.f_Filename, secL_ID);

                                Logger.getWJIPInstance().log("[完成] [WJIPThread] ({0}) {1}.", record.f_Filename, "己轉成 SecuLevel ("+secL_ID+"). ( WJIP Label:" + wjipFile.wjipLabel + ", WJIP State: " + wjipFile.wjipLabelState + "/" + wjipFile.wjipLabelStateStr + " )");
                            }
                            catch (Exception e)
                            {
                                throw e; // 此例外交由 run() 來做統一錯誤處理.
                            }
                        }
                    }
                    else
                    {
                        Logger.getWJIPInstance().log("[不動作] [WJIPThread] ({0}) {1}.", record.f_Filename, "從 D-Security SecureLevel, 找不到 WJIP Label, 不進行動作. ( WJIP Label:" + wjipFile.wjipLabel + ", WJIP State: " + wjipFile.wjipLabelState + "/" + wjipFile.wjipLabelStateStr + " )");
                    }
                }
            }

            return 0;
        }
        
        protected int checkWJIPServer()
        {
            try
            {
                StateAPI api = new StateAPI(WJIPMgr.WJIPUrl);
                api.doPost();

                if(api.runningState != 1)
                {
                    // A non-running state is logged here but the caller decides to skip the batch.
                    Logger.getWJIPInstance().logMsg("[重試] WJIP Server Sate != Running.( " + WJIPMgr.WJIPUrl + ", runningState:" + api.runningState + " ), 等候重試...");
                }

                return api.runningState;
            }
            catch (Exception e)
            {
                Logger.getWJIPInstance().logException(e);
                Logger.getWJIPInstance().logMsg("[重試] 無法連結至 WJIP Server (" + WJIPMgr.WJIPUrl + "), 等候重試...");
                return -1;
            }
        }
    }
}
