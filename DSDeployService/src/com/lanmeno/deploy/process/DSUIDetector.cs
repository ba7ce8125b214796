/*
 * Watches user sessions and starts DSUILauncher.exe in the active console session when no DSUI
 * process is seen anywhere. Per round the caller invokes isCheckDSUI, then checkProcess for each
 * running process, then checkSession. isCheckDSUI moves the latest results into secondSessionTable
 * and opens an empty firstSessionTable once the interval has passed and configuration allows
 * detection. checkProcess records per session whether a DSUI or DSUILauncher process was seen.
 * checkSession launches only when neither of the last two rounds found one, so a single missed
 * scan does not trigger a start. All members are virtual so the multi-session subclass can change
 * the decision.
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
    public class DSUIDetector
    {
        /// <summary>
        /// Thirty seconds, in milliseconds, compared against the time since checkDSUITime.
        /// </summary>
        public long checkDSUIInterval = 30 * 1000;
        /// <summary>
        /// Set at construction, so the first check happens only after a full interval.
        /// </summary>
        public DateTime checkDSUITime = DateTime.Now;

        /// <summary>
        /// Keys are session ids, values are bools telling whether a DSUI process was seen in that
        /// session during the current round.
        /// </summary>
        public System.Collections.Hashtable firstSessionTable = new System.Collections.Hashtable();
        public System.Collections.Hashtable secondSessionTable = new System.Collections.Hashtable();

        /// <summary>
        /// Win32 call returning the session attached to the physical console, or 0xFFFFFFFF when
        /// none is attached.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        private static extern uint WTSGetActiveConsoleSessionId();

        public virtual bool isCheckDSUI()
        {
            TimeSpan checkInterval = DateTime.Now - checkDSUITime;
            if (ConfigListCtrl.getInstance().detectDSUIFromService() && checkInterval.TotalMilliseconds > checkDSUIInterval)
            {
                // Rotation keeps exactly two rounds of history; older results are dropped.
                secondSessionTable = firstSessionTable;
                firstSessionTable = new System.Collections.Hashtable();
                return true;
            }
            return false;
        }

        public virtual bool isDSUIProcess(Process proc)
        {
            // ProcessName has no extension, and comparing in lowercase accepts any casing.
            String procName = (proc.ProcessName).ToLower();
            if (procName == "dsui" || procName == "dsuilauncher")
            {
                return true;
            }
            return false;
        }

        public virtual void checkProcess(Process proc)
        {
            checkProcess(firstSessionTable, proc);
        }

        public virtual void checkProcess(System.Collections.Hashtable sessionTable, Process proc)
        {
            // Session 0 holds services, not user desktops, so it is never recorded.
            if (proc.SessionId == 0)
            {
                return;
            }
            // Once a session is true it stays true: with explorer (false), then dsui (true), then
            // notepad in session 2, the entry ends as true.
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

        public virtual void checkSession()
        {
            List<int> sessionIds = needStartDSUISessions();
            if (sessionIds.Count > 0)
            {
                foreach (int sid in sessionIds)
                {
                    startSessionDSUI(sid);
                }
            }
            // The timer restarts whether or not anything was launched, so the next round waits a
            // full interval.
            checkDSUITime = DateTime.Now;
        }

        /// <summary>
        /// Returns at most one session: empty if any session in either round had DSUI, otherwise
        /// the console session when it is valid.
        /// </summary>
        public virtual List<int> needStartDSUISessions()
        {
            List<int> sList = new List<int>();
            bool foundDSUI = false;
            foreach (Object o in firstSessionTable.Values)
            {
                if ((bool)o == true)
                {
                    foundDSUI = true;
                    break;
                }
            }
            if (foundDSUI)
            {
                return sList;
            }
            foreach (Object o in secondSessionTable.Values)
            {
                if ((bool)o == true)
                {
                    foundDSUI = true;
                    break;
                }
            }
            if (foundDSUI)
            {
                return sList;
            }
            uint sid = WTSGetActiveConsoleSessionId();
            // Zero is the services session and uint.MaxValue means no console session, so neither
            // is launched into.
            if (sid != 0 && sid != uint.MaxValue)
            {
                sList.Add((int)sid);
            }
            return sList;
        }

        public virtual void startSessionDSUI(int sid)
        {
            try
            {
                Logger.getInstance().logMsg("[DSUIDetector] 發現 Session:" + sid + " 並沒有 DSUI 啟動, 呼叫 DSUILauncher.exe ...");
                // Failures to launch are logged and swallowed so the scanning loop keeps running.
                ProcessUtil.StartProcessWithSession(sid, Global.getWorkingDirFile("DSUILauncher.exe"), null, null, true);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }
    }
}
