/*
 * Base class for the work done on one changed file on the thread pool. run calls doAction, which
 * skips filtered files and files with a .wnjlck sibling and otherwise calls the overridable
 * doActionFunc. A Success or Ignore result removes the event from the monitor manager. Any other
 * result, or an exception, goes to doAction_Failed, which reschedules the event with a growing
 * delay or drops it after too many tries. Subclasses supply getActionName and doActionFunc.
 */
using System;
using DSShared.com.lanmeno.dsclient.threadpool;
using DSAgent.com.lanmeno.dsclient.monitor.notifier.event_instance;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSShared.com.lanmeno.dsclient.util;
using System.IO;

namespace DSAgent.com.lanmeno.dsclient.monitor.folder.action
{
    public class FolderAction : ThreadRunBase
    {
        /// <summary>
        /// run treats Ignore (1) like Success. AlowaysRetry and AccessDeny are retried with no
        /// attempt limit, and every other code counts toward the retry limit.
        /// </summary>
        public const int FolderAction_ErrorCode_Success = 0;
        public const int FolderAction_ErrorCode_Ignore = 1;
        public const int FolderAction_ErrorCode_Failed = -1;
        public const int FolderAction_ErrorCode_AlowaysRetry = -1024;
        public const int FolderAction_ErrorCode_AccessDeny = -2;

        public Folder folder;
        public FileChangeEvent record;

        //constructor
        public FolderAction(ThreadPoolCtrl p, Folder f, FileChangeEvent r)
            : base(p)
        {
            this.folder = f;
            this.record = r;
        }
        /// <summary>
        /// This constructor leaves record null, while run, checkSkipFile and doAction_Failed all
        /// use record.
        /// </summary>
        public FolderAction(Folder f)
            : base(null)
        {
            this.folder = f;
        }

        //virtual
        public virtual String getActionName()
        {
            return "Default";
        }

        //static
        public static String getLockFileFailedMsg(int retCode)
        {
            // Turns DSLockFile lock failure codes into log text; any other code is echoed in the
            // unknown-code message.
            if (retCode == FolderAction_ErrorCode_AlowaysRetry)
            {
                return "(FileInUsing)檔案正被使用中, 無法 DSMonitor 無法 lock file.";
            }
            else if (retCode == FolderAction_ErrorCode_AccessDeny)
            {
                return "(AccessDeny) DSMonitor 無該檔案的使用權限(writable).";
            }
            return "未知錯誤碼(" + retCode + ")";
        }

        //logic
        public bool IsDirectoryHiddenLike(DirectoryInfo dir)
        {
            // ReadOnly counts as hidden-like too, so files in a read-only directory are skipped.
            if ((dir.Attributes & FileAttributes.Hidden) > 0 || (dir.Attributes & FileAttributes.System) > 0 ||
                (dir.Attributes & FileAttributes.ReadOnly) > 0)
                return true;
            return false;

        }
        public bool IsFileHiddenLike(FileInfo file)
        {
            if ((file.Attributes & FileAttributes.Hidden) > 0 || (file.Attributes & FileAttributes.System) > 0 ||
                (file.Attributes & FileAttributes.ReadOnly) > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Returns a skip reason, or null when the file should be processed. Only the first three
        /// checks set record.resultCode.
        /// </summary>
        public String checkSkipFile(String f_filename)
        {
            if (!File.Exists(f_filename))
            {
                record.resultCode = FileChangeEvent.ResultCode_FileNotFound;
                return "File not found";
            }

            FileInfo f_fileInfo = new FileInfo(f_filename);
            DirectoryInfo f_dirInfo = f_fileInfo.Directory;

            if (IsDirectoryHiddenLike(f_dirInfo))
            {
                record.resultCode = FileChangeEvent.ResultCode_HiddenDirectory;
                return "資料夾可能是隱藏、系統或唯讀屬性";
            }
            if (IsFileHiddenLike(f_fileInfo))
            {
                record.resultCode = FileChangeEvent.ResultCode_HiddenFile;
                return "檔案可能是隱藏、系統或唯讀屬性";
            }

            // backupWnjbakFile writes its copies with the .wnjbak suffix, so those copies are
            // skipped here if they raise change events.
            if (f_filename.EndsWith(".wnjbak"))
            {
                return "Cysato backupfile";
            }
            if (f_dirInfo.FullName.EndsWith(".wnjbk"))
            {
                return "In Wnjbk file";
            }


            return null;
        }

        public virtual int doAction(String f_filename)
        {
            String reason = checkSkipFile(f_filename);
            if (reason != null)
            {
                log(2, "[忽略] [{0}] ({1}) is skip file.(原因:{2})", getActionName(), f_filename, reason);
                return FolderAction_ErrorCode_Ignore;
            }

            //clean jlock
            String f_jlockFilename = f_filename + ".wnjlck";
            // Deleting fails with an IOException while another process keeps the .wnjlck open; the
            // file then still exists and the action retries later. Other exceptions from Delete
            // reach run's catch and count as a plain failure.
            try { File.Delete(f_jlockFilename); } catch (IOException) { }
            if (File.Exists(f_jlockFilename))
            {
                log(2, "[重試] [{0}] ({1}) 偵測到 .wnjlck 檔案. (檔案正被 ds-client 使用中)", getActionName(), f_filename);
                return FolderAction_ErrorCode_AlowaysRetry;
            }

            return doActionFunc(f_filename);
        }

        /// <summary>
        /// Only logs completion; FolderAction_Encrypt overrides this with the real work.
        /// </summary>
        protected virtual int doActionFunc(String f_filename)
        {
            log(1, "[完成] [{0}] ({1})", getActionName(), f_filename);
            return FolderAction_ErrorCode_Success;
        }

        //override
        public override void run()
        {
            try
            {
                int ret = doAction(this.record.fileName);
                if ((ret == FolderAction_ErrorCode_Success) || (ret == FolderAction_ErrorCode_Ignore))
                {
                   doAction_Success();
                    
                }
                else
                {
                    doAction_Failed(ret);
                }
            }
            catch (Exception ex)
            {
                log(2, "[失敗] [{0}] ({1}) exception({2})", getActionName(), this.record.fileName, ex.Message);
                writeException(ex);
                // An exception counts as FolderAction_ErrorCode_Failed, so it gets the limited
                // retries.
                doAction_Failed(FolderAction_ErrorCode_Failed);
            }
        }

        public void doAction_Success()
        {
            AgentMgr.getInstance().monitorMgr.removeFileChangeEvent(this.record);
        }

        public void doAction_Failed(int errorCode)
        {
            record.tryCount++;
            // An int cannot exceed Int32.MaxValue, so this branch runs exactly when tryCount
            // reaches it. The reset keeps the next increment from wrapping to a negative value.
            if (record.tryCount >= Int32.MaxValue)
            {
                record.tryCount = MonitorConfig.FolderActionTimeOut + 1;
            }
            // From the fifth failure on, the delay is FolderActionFailedRetryInterval times a
            // random 5 to 9. For example, with a 1000 ms interval the fifth retry waits 5 to 9
            // seconds instead of 1.
            int step = Math.Min(record.tryCount, 10);
            DateTime nextTime = DateTime.Now.AddMilliseconds(MonitorConfig.FolderActionFailedRetryInterval);
            if (step >= 5)
            {
                Random rmd = new Random();
                int effRetryInterval = 5 + rmd.Next(5);
                nextTime = DateTime.Now.AddMilliseconds(MonitorConfig.FolderActionFailedRetryInterval * effRetryInterval);
            }
            // Lock conflicts and access denial are rescheduled forever and never reach the
            // tryCount limit below.
            if (errorCode == FolderAction_ErrorCode_AlowaysRetry || errorCode == FolderAction_ErrorCode_AccessDeny)
            {
                log(2, "[重試] [{0}] ({1}) 動作失敗, 於 ({2}) 重試一次.(AlowayRetry)(retryCount:{3})", getActionName(), record.fileName, nextTime.ToString(), record.tryCount);
                record.checkTime = nextTime;
                AgentMgr.getInstance().monitorMgr.updateFileChangeEvent(record);
            }
            else
            {

                // Other failures get ten retries: the eleventh failure, with tryCount 11, removes
                // the event.
                if (record.tryCount > 10)
                {
                    log(2, "[停止] [{0}] ({1}) 已經超過 retry count 還未能成功, 停止 retry.(retryCount:{2})", getActionName(), record.fileName, record.tryCount);
                    AgentMgr.getInstance().monitorMgr.removeFileChangeEvent(record);
                }
                else
                {
                    log(2, "[重試] [{0}] ({1}) 動作失敗, 於 ({2}) 重試一次.(retryCount:{3})", getActionName(), record.fileName, nextTime.ToString(), record.tryCount);
                    record.checkTime = nextTime;
                    AgentMgr.getInstance().monitorMgr.updateFileChangeEvent(record);
                }
            }

        }

        //other
        public void log(int logLevel, String msg, params Object[] args)
        {
            // Lower numbers are more important. Level 1 messages show at a configured level of 1
            // or more, and level 2 messages only at 2 or more.
            if (logLevel <= AgentDebugConfig.monitor_FolderActionLogLevel)
            {
                DebugConsole.debug(DebugConsole.monitorColor, msg, args);
            }
        }
        public void writeException(Exception ex)
        {
            // Exceptions are written only when the level is exactly 2.
            if (AgentDebugConfig.monitor_FolderActionLogLevel == 2)
            {
                DebugConsole.writeException(ex);
                Logger.getInstance().logException(ex);
            }
        }
    }
}
