using System;
using System.Collections.Generic;
using System.IO;
using DSAgent.com.lanmeno.dsclient.agent.session;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.log
{
    /// <summary>
    /// One kind of log kept in files of the user log folder until it reaches the server: new
    /// entries are appended to the tmp file; a sync moves it to the send (dat) file and posts it in
    /// blocks, keeping what is left in the cut file, so nothing is lost while the server is away.
    /// </summary>
    public class LogCtrl
    {
        public String logTmpFilename;
        public String logSendFilename;
        public String logCutFilename;

        protected Object tmpLogLock = new Object();

        /// <summary>How many entries one post to the server carries.</summary>
        public int sendSize = 1000;

        public LogCtrl()
        {
        }

        public LogCtrl(String filename)
        {
            logTmpFilename = GUtilCtrl.getInstance().getUserLogPath(filename + ".tmp");
            logSendFilename = GUtilCtrl.getInstance().getUserLogPath(filename + ".dat");
            logCutFilename = GUtilCtrl.getInstance().getUserLogPath(filename + ".cut");
        }

        public virtual String getLogCtrlName()
        {
            return "LogCtrl";
        }

        public virtual Log factoryLog()
        {
            return new Log();
        }

        /// <summary>
        /// Stamps the entry with the time (when unset) and the client, and keeps it.
        /// </summary>
        public virtual bool log(Log log)
        {
            prepareLog(log);
            saveLog(log);
            return true;
        }

        protected void prepareLog(Log log)
        {
            if (log.currentTime == 0)
            {
                log.currentTime = GUtilCtrl.getInstance().convertToCLongTime(DateTime.Now);
            }
            if (log.clientInfo == null)
            {
                log.clientInfo = SessionMgr.getInstance().getClientInfo();
            }
        }

        public void saveLog(Log log)
        {
            saveLogs(new Log[] { log });
        }

        public void saveLogs(IList<Log> logs)
        {
            lock (tmpLogLock)
            {
                using (StreamWriter writer = new StreamWriter(logTmpFilename, true))
                {
                    foreach (Log log in logs)
                    {
                        writer.WriteLine(log.buildLogStr());
                    }
                }
            }
        }

        /// <summary>
        /// Moves the tmp file to the send file (the send file must be gone by then).
        /// </summary>
        public virtual void prepareSendFile()
        {
            lock (tmpLogLock)
            {
                if (File.Exists(logTmpFilename))
                {
                    File.Move(logTmpFilename, logSendFilename);
                }
            }
        }

        /// <summary>
        /// Sends what an earlier sync left, then everything logged since. Stops at the first block
        /// the server does not take; it stays for the next sync.
        /// </summary>
        public virtual void syncIOLog()
        {
            try
            {
                if (File.Exists(logSendFilename))
                {
                    if (sendIOLog(sendSize) != 0)
                    {
                        return;
                    }
                }
                prepareSendFile();
                if (File.Exists(logSendFilename))
                {
                    sendIOLog(sendSize);
                }
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }

        public int sendIOLog(int size)
        {
            while (true)
            {
                String[] lines = readFromFile(size);
                if (lines.Length == 0)
                {
                    break;
                }
                int status = sendIOLog(lines);
                if (status != 0)
                {
                    return status;
                }
                cutFromFile(lines.Length);
            }
            return 0;
        }

        public int sendIOLog(String[] lines)
        {
            List<Log> logList = new List<Log>();
            foreach (String line in lines)
            {
                Log log = factoryLog();
                if (log.parseLogStr(line) == 0)
                {
                    logList.Add(log);
                }
            }
            if (logList.Count == 0)
            {
                return 0;
            }
            return factoryLog().sendLogToPS(this, logList);
        }

        protected String[] readFromFile(int size)
        {
            List<String> buffer = new List<String>();
            if (!File.Exists(logSendFilename))
            {
                return buffer.ToArray();
            }
            using (StreamReader reader = new StreamReader(logSendFilename))
            {
                String line;
                while (buffer.Count < size && (line = reader.ReadLine()) != null)
                {
                    buffer.Add(line);
                }
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// Drops the first count lines of the send file (kept through the cut file).
        /// </summary>
        protected void cutFromFile(int count)
        {
            File.Delete(logCutFilename);
            int written = 0;
            using (StreamReader reader = new StreamReader(logSendFilename))
            using (StreamWriter writer = new StreamWriter(logCutFilename))
            {
                String line;
                int read = 0;
                while ((line = reader.ReadLine()) != null)
                {
                    if (++read > count)
                    {
                        writer.WriteLine(line);
                        written++;
                    }
                }
            }
            File.Delete(logSendFilename);
            if (written > 0)
            {
                File.Move(logCutFilename, logSendFilename);
            }
            else
            {
                File.Delete(logCutFilename);
            }
        }
    }
}
