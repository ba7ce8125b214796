/*
 * Applies the same round-based scanning as DSUIDetector, but decides for each session separately
 * instead of treating all sessions as one. A session is handed DSUILauncher.exe when both the
 * latest and the previous round recorded it without a DSUI or DSUILauncher process. A session must
 * appear in both tables, so one that first shows up in the latest round waits at least one more
 * interval. The remaining overrides repeat the base logic, and ProcessMgr drives them in the same
 * order: isCheckDSUI, checkProcess per process, then checkSession.
 */
using DSDeployShared.com.lanmeno.dsdeploy.util;
using Logger = DSDeployShared.com.lanmeno.dsdeploy.util.Logger;
using Global = DSDeployShared.com.lanmeno.dsdeploy.util.Global;
using GUtilCtrl = DSDeployShared.com.lanmeno.dsdeploy.util.GUtilCtrl;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.property.config;

namespace DSDeployService.com.lanmeno.deploy.process
{
    public class DSUIDetector_MultiSession : DSUIDetector
    {
        /// <summary>
        /// Same rotation as the base: the latest round becomes the previous one once the interval
        /// elapses and detection is enabled.
        /// </summary>
        public override bool isCheckDSUI()
        {
            TimeSpan checkInterval = DateTime.Now - checkDSUITime;
            if (ConfigListCtrl.getInstance().detectDSUIFromService() && checkInterval.TotalMilliseconds > checkDSUIInterval)
            {
                secondSessionTable = firstSessionTable;
                firstSessionTable = new System.Collections.Hashtable();
                return true;
            }
            return false;
        }

        public override bool isDSUIProcess(Process proc)
        {
            String procName = (proc.ProcessName).ToLower();
            if (procName == "dsui" || procName == "dsuilauncher")
            {
                return true;
            }
            return false;
        }

        public override void checkProcess(Process proc)
        {
            checkProcess(firstSessionTable, proc);
        }

        /// <summary>
        /// Results are sticky per session, so any DSUI process seen in a session marks it true for
        /// the round.
        /// </summary>
        public override void checkProcess(System.Collections.Hashtable sessionTable, Process proc)
        {
            if (proc.SessionId == 0)
            {
                return;
            }
            if (sessionTable.ContainsKey(proc.SessionId))
            {
                if ((bool)sessionTable[proc.SessionId] == false)
                {
                    sessionTable[proc.SessionId] = isDSUIProcess(proc);
                }
            }
            else
            {
                sessionTable[proc.SessionId] = isDSUIProcess(proc);
            }
        }

        /// <summary>
        /// Launches into each selected session, then resets the timer even when the list is empty.
        /// </summary>
        public override void checkSession()
        {
            List<int> sessionIds = needStartDSUISessions();
            if (sessionIds.Count > 0)
            {
                foreach (int sid in sessionIds)
                {
                    startSessionDSUI(sid);
                }
            }
            checkDSUITime = DateTime.Now;
        }

        /// <summary>
        /// Example: latest {2:false, 3:true, 4:false} and previous {2:false, 3:false} yields [2];
        /// session 3 has DSUI now and session 4 is missing from the previous round.
        /// </summary>
        public override List<int> needStartDSUISessions()
        {
            List<int> sList = new List<int>();
            // Only reads the table while iterating its keys, so enumerating Keys does not fail.
            foreach (int sid in firstSessionTable.Keys)
            {
                if ((bool)firstSessionTable[sid] == false &&
                    secondSessionTable.ContainsKey(sid) &&
                    (bool)secondSessionTable[sid] == false)
                {
                    sList.Add(sid);
                }
            }
            return sList;
        }

        public override void startSessionDSUI(int sid)
        {
            try
            {
                // The log line names the subclass so multi-session launches can be told apart from
                // console-only launches.
                Logger.getInstance().logMsg("[DSUIDetector_MultiSession] 發現 Session:" + sid + " 並沒有 DSUI 啟動, 呼叫 DSUILauncher.exe ...");
                ProcessUtil.StartProcessWithSession(sid, Global.getWorkingDirFile("DSUILauncher.exe"), null, null, true);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }
    }
}
