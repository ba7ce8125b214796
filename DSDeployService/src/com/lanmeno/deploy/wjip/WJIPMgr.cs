using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using SQLiteConnection = Mono.Data.Sqlite.SqliteConnection;
using SQLiteCommand = Mono.Data.Sqlite.SqliteCommand;
using SQLiteDataReader = Mono.Data.Sqlite.SqliteDataReader;
using SQLiteParameter = Mono.Data.Sqlite.SqliteParameter;
using SQLiteTransaction = Mono.Data.Sqlite.SqliteTransaction;
using DSShared.com.lanmeno.dsclient.commu.agent;
using DSShared.com.lanmeno.dsclient;
using DSDeployService.com.lanmeno.deploy;
using DSDeployShared.com.lanmeno.dsdeploy.util;
using DSDeployService.com.lanmeno.deploy.wjip.xml;
using DSShared.com.lanmeno.dsclient.util;
using System.Text.RegularExpressions;
using ClientStub_CSharp;
using DSDeployService.com.lanmeno.deploy.wjip.record;

namespace DSDeployService.com.lanmeno.deploy.wjip
{
    /// <summary>
    /// Owns the WJIP database connections, the worker threads and the in-memory insert queue.
    /// Settings are static, so every instance shares them.
    /// </summary>
    public class WJIPMgr
    {
        public WJIPThread wjipThread;
        public SQLiteConnection wjipConn;
        public SQLiteConnection batchConn;
        public BatchInsertThread batchThread;
        public List<string> IncludePatterns = new List<string>();
        public List<string> ExcludePatterns = new List<string>();
        public SecureLevelXML secuLevelXml;

        /// <summary>
        /// Interval and timeout values are in milliseconds: 300000 is 5 minutes and 180000 is 3
        /// minutes.
        /// </summary>
        public static long WJIPThreadCheckInterval = 300000;
        public static int WJIPFailRetryCount = 5;
        public static int WJIPFailRetryInterval = 5;
        public static long CheckWJIPLabelTimeout = 180000;
        public static int WJIPBatchUploadSize = 10 ;

        public static string WJIPUrl = "http://203.0.113.10:8080/WJIP" ;
        public static bool EnableWJIP = false ;
        public static bool RESTTrace = false;
        public static bool Trace = false ;

        public const string WJIPLabel_NotSet = "Not set";

        public WJIPMgr()
        {
            // Registers this manager globally as the client-stub owner; the last instance created
            // wins.
            ClientStub.clientStubOwner = new WJIPClientStubOwner(this);
        }

        public SQLiteConnection createDBConnect(string filename)
        {
            SQLiteConnection conn = new SQLiteConnection("Data source=" + filename);
            conn.Open();
            return conn;
        }

        public void closeDBConnect(SQLiteConnection conn)
        {
            if (conn == null)
            {
                return;
            }

            try
            {
                conn.Close();
            }
            catch(Exception ex)
            {
                DSDeployShared.com.lanmeno.dsdeploy.util.Logger.getWJIPInstance().logException(ex);
            }
        }

        [DllImport("shlwapi.dll", EntryPoint = "PathIsNetworkPath")]
        private static extern bool PathIsNetworkPath(string pszPath);

        /**
         * 使用 WJIP.ini 進行初始化 WJIPMgr 參數.
         */
        public void initWJIPByWJIPIni()
        {
            string wjip_ini = DSDeployShared.com.lanmeno.dsdeploy.util.Global.getWorkingConfigDirFile("WJIP.ini");
            if (File.Exists(wjip_ini))
            {
                DSDeployShared.com.lanmeno.dsdeploy.util.Logger.getWJIPInstance().log("[WJIPMgr] Init WJIPMgr by WJIP.ini ({0}) ...", wjip_ini);
                DSShared.com.lanmeno.dsclient.property.config.WJIPCtrl ctrl = DSShared.com.lanmeno.dsclient.property.config.WJIPCtrl.reloadInstance(wjip_ini);

                EnableWJIP = ctrl.EnableWJIP;
                RESTTrace = ctrl.RESTTrace;
                Trace = ctrl.Trace;
                WJIPUrl = ctrl.WJIPUrl;
                IncludePatterns = ctrl.IncludePatterns;
                ExcludePatterns = ctrl.ExcludePatterns;
                WJIPThreadCheckInterval = ctrl.WJIPThreadCheckInterval;
                WJIPFailRetryCount = ctrl.WJIPFailRetryCount;
                WJIPFailRetryInterval = ctrl.WJIPFailRetryInterval;
                CheckWJIPLabelTimeout = ctrl.CheckWJIPLabelTimeout;
                WJIPBatchUploadSize = ctrl.WJIPBatchUploadSize;

                if (Trace)
                {
                    DSDeployShared.com.lanmeno.dsdeploy.util.Logger.getWJIPInstance().log("[WJIPMgr] WJIP Server: {0}", WJIPUrl);
                    DSDeployShared.com.lanmeno.dsdeploy.util.Logger.getWJIPInstance().log("[WJIPMgr] EnableWJIP: {0}", EnableWJIP);
                }
            }
            else
            {
                EnableWJIP = false ;
            }

            // A failed XML load leaves secuLevelXml as it was (null on first start); the threads
            // still run, and each file will be skipped without a level change.
            if (EnableWJIP)
            {
                string secuLevelXmlName = DSDeployShared.com.lanmeno.dsdeploy.util.Global.getWorkingConfigDirFile(SecureLevelXML.SecureLevelXML_Name);
                try
                {
                    SecureLevelXML xml = new SecureLevelXML(secuLevelXmlName);
                    xml.loadXML();
                    secuLevelXml = xml;
                }
                catch(Exception ex)
                {
                    DSDeployShared.com.lanmeno.dsdeploy.util.Logger.getWJIPInstance().log("讀取 seculvls.xml 發生錯誤. (" + secuLevelXmlName + ")");
                    DSDeployShared.com.lanmeno.dsdeploy.util.Logger.getWJIPInstance().logException(ex);
                }
            }

            // Calling this again is allowed: threads already running are kept, not restarted.
            if (EnableWJIP)
            {
                startWJIP();
            }
            else
            {
                stopWJIP(false);
            }
        }

        protected void startWJIP()
        {
            if (wjipThread == null)
            {
                DSDeployShared.com.lanmeno.dsdeploy.util.Logger.getWJIPInstance().log("[WJIPMgr] Start WJIPThread...");
                wjipThread = new WJIPBatchThread(this);
                wjipThread.startThread();
            }

            if (batchThread == null)
            {
                DSDeployShared.com.lanmeno.dsdeploy.util.Logger.getWJIPInstance().log("[WJIPMgr] Start BatchThread...");
                batchThread = new BatchInsertThread(this);
                batchThread.startThread();
            }
        }

        /// <summary>
        /// Sets the fields to null after stopping, so a later startWJIP creates new threads.
        /// </summary>
        protected void stopWJIP(bool isWait)
        {
            if (wjipThread != null)
            {
                DSDeployShared.com.lanmeno.dsdeploy.util.Logger.getWJIPInstance().log("[WJIPMgr] Stop WJIPThread... (IsWait: {0})", isWait);
                wjipThread.stopThread(isWait);
                wjipThread = null;
            }

            if (batchThread != null)
            {
                DSDeployShared.com.lanmeno.dsdeploy.util.Logger.getWJIPInstance().log("[WJIPMgr] Stop BatchThread... (IsWait: {0})", isWait);
                batchThread.stopThread(isWait);
                batchThread = null;
            }
        }

        public void triggerDoWJIPNow()
        {
            if (wjipThread != null)
            {
                wjipThread.triggerDoBackupNow();
            }
        }

        public void triggerDoBatchInsertNow()
        {
            if (batchThread != null)
            {
                batchThread.triggerDoInsertNow();
            }
        }

        public void startMgr()
        {
            DSDeployShared.com.lanmeno.dsdeploy.util.Logger.getInstance().log("[WJIPMgr] Starting ...");

            // Two connections to the same WJIP.db file, one for the worker and one for batch
            // inserts, so the two threads do not share one connection. The table is checked once,
            // on the first connection.
            string dbname = DSDeployShared.com.lanmeno.dsdeploy.util.GUtilCtrl.getInstance().getUserSettingPath("WJIP.db");
            wjipConn = createDBConnect(dbname);
            WJIPFileRecord.checkTable(wjipConn);

            batchConn = createDBConnect(dbname);

            initWJIPByWJIPIni();

            DSDeployShared.com.lanmeno.dsdeploy.util.Logger.getInstance().log("[WJIPMgr] Started.");
        }

        public void stopMgr()
        {
            DSDeployShared.com.lanmeno.dsdeploy.util.Logger.getInstance().log("[WJIPMgr] Stoping ...");

            // WJIPThread .
            stopWJIP(true);

            closeDBConnect(batchConn);
            closeDBConnect(wjipConn);

            DSDeployShared.com.lanmeno.dsdeploy.util.Logger.getInstance().log("[WJIPMgr] Stoped.");
        }

        /// <summary>
        /// Entry point for file-change events. It only queues in memory; the database insert is
        /// done by BatchInsertThread.
        /// </summary>
        public void triggerWJIPFile(string filename)
        {
            if (!WJIPMgr.EnableWJIP)
            {
                return ;
            }

            // 檢查是否為網芳檔案路徑, 若是則不 backup
            bool networkPath = PathIsNetworkPath(filename);
            if (networkPath)
            {
                if (WJIPMgr.Trace)
                {
                    DSDeployShared.com.lanmeno.dsdeploy.util.Logger.getWJIPInstance().log("[WJIPMgr] ({0}) 判斷為網芳路徑, 不做備份.", filename);
                }
                return;
            }

            if(!matchPattern(filename))
            {
                if (WJIPMgr.Trace)
                {
                    DSDeployShared.com.lanmeno.dsdeploy.util.Logger.getWJIPInstance().log("[WJIPMgr] ({0}) 判斷為不備份路徑, 不做備份.", filename);
                }
                return;
            }

            WJIPFileRecord record = new WJIPFileRecord(filename);
            addToInsertQueue(record);

            // add thread .
            triggerDoBatchInsertNow();
        }

        /// <summary>
        /// An empty include list matches every file. Exclude patterns are applied after includes
        /// and override them; both are matched without regard to case.
        /// </summary>
        public bool matchPattern(string filename)
        {
            bool ret = false;
            if (IncludePatterns.Count > 0)
            {
                foreach (string ptn in IncludePatterns)
                {
                    if (DSShared.com.lanmeno.dsclient.util.GUtilCtrl.getInstance().regxCmp(ptn, filename, RegexOptions.IgnoreCase))
                    {
                        ret = true;
                        break;
                    }
                }
            }
            else
            {
                ret = true;
            }

            if (!ret)
            {
                return false;
            }

            if(ExcludePatterns.Count > 0)
            {
                foreach(string ptn in ExcludePatterns)
                {
                    if (DSShared.com.lanmeno.dsclient.util.GUtilCtrl.getInstance().regxCmp(ptn, filename, RegexOptions.IgnoreCase))
                    {
                        ret = false;
                        break;
                    }
                }
            }

            return ret;
        }

        public List<WJIPFileRecord> batchInsertQueue = new List<WJIPFileRecord>();
        public void addToInsertQueue(WJIPFileRecord record)
        {
            // Events that arrive before the batch thread starts, or after it stops, are dropped
            // and never queued.
            if (batchThread == null)
            {
                if (WJIPMgr.Trace)
                {
                    DSDeployShared.com.lanmeno.dsdeploy.util.Logger.getWJIPInstance().log("[WJIPMgr] ({0}) 未啟動 BatchThread, 不要進 Insert-Queue.", record.f_Filename);
                }
                return;
            }
            else if (WJIPMgr.Trace)
            {
                DSDeployShared.com.lanmeno.dsdeploy.util.Logger.getWJIPInstance().log("[WJIPMgr] ({0}) 加入待處理檔案. ( to Insert-Queue)", record.f_Filename);
            }

            lock (batchInsertQueue)
            {
                batchInsertQueue.Add(record);
            }
        }

        /// <summary>
        /// Swaps in a new list under the lock, so the caller owns the returned list and can read it
        /// without holding the lock while new events go into the new list.
        /// </summary>
        public List<WJIPFileRecord> prepareInsertQueue()
        {
            List<WJIPFileRecord> ret;

            lock(batchInsertQueue)
            {
                ret = batchInsertQueue;
                batchInsertQueue = new List<WJIPFileRecord>();
            }

            return ret; 
        }
    }
}
