using System;
using System.Collections.Generic;
using System.Threading;
using ClientStub_CSharp;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.log
{
    /// <summary>
    /// The file I/O log of the policy processes. The hooks report many entries, so they are
    /// queued in memory (logQueue) and written to the tmp file in batches; only the I/O types the
    /// server's log setting asks for, and files its filter lets through, are sent.
    /// </summary>
    public class IO_LogCtrl : LogCtrl
    {
        public LogQueue logQueue;

        public IO_LogCtrl()
            : base("ds-io")
        {
            logQueue = new LogQueue(this);
        }

        public override String getLogCtrlName()
        {
            return "IO_LogCtrl";
        }

        public override Log factoryLog()
        {
            return new Log_IO();
        }

        public override bool log(Log log)
        {
            prepareLog(log);
            logQueue.put(log);
            return true;
        }

        public override void syncIOLog()
        {
            logQueue.flush();
            base.syncIOLog();
        }

        /// <summary>
        /// Whether the server wants this entry: its I/O type is switched on in the log setting and
        /// the log filter keeps its file.
        /// </summary>
        public bool isLog(Log_IO log)
        {
            LogMgr logMgr = LogMgr.getInstance();
            ClientEvtLogSetting setting = logMgr.logSetting;
            if (setting == null)
            {
                return false;
            }
            if (logMgr.logFilterAPI != null && logMgr.logFilterAPI.isFilterLog(log.filename))
            {
                return false;
            }
            int type = log.logType;
            if (type == Log_IO.LOG_IO_TYPE_ALERT_COPY || type == Log_IO.LOG_IO_TYPE_ALERT_DELETE)
            {
                return true;
            }
            if (type > Log_IO.LOG_IO_TYPE_PLAINTEXT)
            {
                type -= Log_IO.LOG_IO_TYPE_PLAINTEXT;
            }
            switch (type)
            {
                case Log_IO.LOG_IO_TYPE_CREATE: return setting.logCreateFile;
                case Log_IO.LOG_IO_TYPE_CLOSE: return setting.logCloseFile;
                case Log_IO.LOG_IO_TYPE_READ:
                case Log_IO.LOG_IO_TYPE_OPEN: return setting.logOpenFile;
                case Log_IO.LOG_IO_TYPE_WRITE: return setting.logEditFile;
                case Log_IO.LOG_IO_TYPE_RENAME:
                case Log_IO.LOG_IO_TYPE_RENAME_DIR: return setting.logRenameFile;
                case Log_IO.LOG_IO_TYPE_PRINT: return setting.logPrintFile;
                case Log_IO.LOG_IO_TYPE_DELETE:
                case Log_IO.LOG_IO_TYPE_DELETE_DIR: return setting.logDeleteFile;
                case Log_IO.LOG_IO_TYPE_COPY:
                case Log_IO.LOG_IO_TYPE_COPY_DIR: return setting.logCopyFile;
                case Log_IO.LOG_IO_TYPE_ENCRYPT: return setting.logEncryptFile;
                default: return true;
            }
        }
    }

    /// <summary>
    /// Entries waiting to be written to their controller's tmp file; a background thread writes
    /// them every few seconds, a sync at once.
    /// </summary>
    public class LogQueue
    {
        public List<Log> logQueue = new List<Log>();
        public int flushInterval = 5000;

        private LogCtrl logCtrl;
        private AutoResetEvent putEvent = new AutoResetEvent(false);
        private Thread thread;

        public LogQueue(LogCtrl ctrl)
        {
            this.logCtrl = ctrl;
        }

        public void put(Log log)
        {
            lock (logQueue)
            {
                logQueue.Add(log);
                if (thread == null)
                {
                    thread = new Thread(new ThreadStart(run));
                    thread.IsBackground = true;
                    thread.Start();
                }
            }
            putEvent.Set();
        }

        public void flush()
        {
            List<Log> logs;
            lock (logQueue)
            {
                if (logQueue.Count == 0)
                {
                    return;
                }
                logs = new List<Log>(logQueue);
                logQueue.Clear();
            }
            try
            {
                logCtrl.saveLogs(logs);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }

        protected void run()
        {
            while (true)
            {
                putEvent.WaitOne();
                Thread.Sleep(flushInterval);
                flush();
            }
        }
    }
}
