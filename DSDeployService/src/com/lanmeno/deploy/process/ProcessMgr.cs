/*
 * Runs a background loop, once a second, that mirrors the machine's running processes as marker
 * files in a session directory under the working config folder. Each round first loads the
 * existing marker files into processTable keyed by pid. syncProcessList then removes every entry
 * whose pid is still running and adds newly seen processes as State_NewProcess. Finally each
 * remaining entry is applied to disk, which deletes files of vanished processes and creates files
 * for new ones. The order matters: after the sync, only stale and new entries remain in the table.
 * The same sync pass also feeds whichever DSUI detector settings select.
 */
using DSDeployShared.com.lanmeno.dsdeploy.util;
using Logger = DSDeployShared.com.lanmeno.dsdeploy.util.Logger;
using Global = DSDeployShared.com.lanmeno.dsdeploy.util.Global;
using GUtilCtrl = DSDeployShared.com.lanmeno.dsdeploy.util.GUtilCtrl;
using System;
using System.Collections;
using System.Threading;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.file;
using System.Diagnostics;

namespace DSDeployService.com.lanmeno.deploy.process
{
    public class ProcessMgr
    {
        /// <summary>
        /// Created eagerly, and the class exposes a single shared instance through getInstance.
        /// </summary>
        private static ProcessMgr thisInstance = new ProcessMgr();
        private DSUIDetector dsuiDetector;
        /// <summary>
        /// Typed as the base class but holds the multi-session subclass, so the virtual calls
        /// dispatch to its overrides.
        /// </summary>
        private DSUIDetector dsuiDetector_MultiSession;

        Hashtable processTable = new Hashtable();
        public System.Threading.ManualResetEvent stopEvent = new System.Threading.ManualResetEvent(false);
        private bool isWork = true;
        private Thread threadInstance;

        public static ProcessMgr getInstance()
        {
            return thisInstance;
        }

        public ProcessMgr() {
            dsuiDetector = new DSUIDetector();
            dsuiDetector_MultiSession = new DSUIDetector_MultiSession();
        }

        /// <summary>
        /// Re-evaluated on every access from the deploy manager's multi-session setting.
        /// </summary>
        public DSUIDetector ActiveDSUIDetector
        {
            get
            {
                if (DeployMgr.getInstance().dsSettingCtrl.isSupportMultiSession() == true)
                {
                    return dsuiDetector_MultiSession;
                }
                return dsuiDetector;
            }
        }

        public String getSessionPath(String filename)
        {
            // An empty filename yields the session directory itself, which readSessionProcessFile
            // uses.
            String workingPath = Global.getWorkingConfigDirFile("session\\" + filename);
            return workingPath;
        }

        public void readSessionProcessFile()
        {
            // Rebuilt from disk every round, so the table never carries entries over between
            // rounds.
            processTable.Clear();
            String workingPath = getSessionPath("");
            try
            {
                FileData[] files = FastDirectoryEnumerator.EnumerateFiles(workingPath);
                foreach (FileData f in files)
                {
                    ProcessFile pf = new ProcessFile(f.Name);
                    // Files that do not parse to a session id are skipped; entries are keyed by
                    // pid alone.
                    if (pf.sid != -1)
                    {
                        processTable[pf.pid + ""] = pf;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }

        /// <summary>
        /// Matches on pid only, ignoring name and sid; removing the entry marks it as still alive,
        /// e.g. file notepad.exe_1_500 with live pid 500 is dropped from the table and its file is
        /// kept.
        /// </summary>
        public bool hasSessionProcessFile(String processNameExe, int sid, int pid)
        {
            if (processTable.ContainsKey(pid + ""))
            {
                processTable.Remove(pid + "");
                return true;
            }
            return false;
        }

        public void writeSessionProcessFile()
        {
            try
            {
                // Leftover file entries are State_FileExist and get deleted; entries added this
                // round are State_NewProcess and get created.
                foreach (DictionaryEntry de in processTable)
                {
                    ProcessFile pf = de.Value as ProcessFile;
                    pf.handleState();
                }
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }

        public void syncProcessList()
        {
            try
            {
                // Evaluated once per round; when true it also rotates the detector's session
                // tables.
                bool isCheckDSUI = ActiveDSUIDetector.isCheckDSUI();

                Process[] procs = System.Diagnostics.Process.GetProcesses();
                foreach (Process p in procs)
                {
                    // An exception for a single process is ignored so the remaining processes are
                    // still examined.
                    try
                    {
                        if (isCheckDSUI)
                        {
                            ActiveDSUIDetector.checkProcess(p);
                        }
                        String processNameExe = GUtilCtrl.getInstance().getProcessNameExe(p.ProcessName);
                        if (hasSessionProcessFile(processNameExe, p.SessionId, p.Id) == false)
                        {
                            ProcessFile pf = new ProcessFile(p);
                            pf.state = ProcessFile.State_NewProcess;

                            processTable[pf.pid + ""] = pf;
                            Logger.getInstance().logMsg("[ProcessMgr] 偵測到新行程啟動 - " + pf.processName + "/" + pf.pid + " - sid:" + pf.sid);
                        }
                    }
                    catch (Exception e)
                    { 
                        
                    }
                }

                // Runs only after every process has been recorded, so the detector decides on the
                // complete table.
                if (isCheckDSUI)
                {
                    ActiveDSUIDetector.checkSession();
                }
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }

        public void startProcessMgr() {
            Logger.getInstance().logMsg("ProcessMgr.startMgr()");
            isWork = true;
            // Reset is needed so the one-second wait blocks again after an earlier stop left the
            // event set.
            stopEvent.Reset();
            threadInstance = new Thread(new ThreadStart(this.run));
            threadInstance.Start();
        }

        public void stopProcessMgr() {
            Logger.getInstance().logMsg("ProcessMgr.stopProcessMgr()");
            isWork = false;
            // Setting the event ends the current wait at once; the loop then exits when it
            // rechecks isWork.
            stopEvent.Set();
        }

        public void run()
        {
            while (isWork)
            {
                readSessionProcessFile();
                syncProcessList();
                writeSessionProcessFile();
                // Returns after one second, or at once when stopProcessMgr sets the event.
                stopEvent.WaitOne(1000);
            }
        }
    }
}
