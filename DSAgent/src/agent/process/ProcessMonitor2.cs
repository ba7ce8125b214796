using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.process
{
    /// <summary>
    /// A process the agent has met: its name and the parent the hooks reported for it (-1 until
    /// then).
    /// </summary>
    public class CacheProcessFile
    {
        public int pid;
        public String processName;
        public int parentPID = -1;
        public DateTime startTime;

        public CacheProcessFile(Process p)
        {
            this.pid = p.Id;
            this.processName = GUtilCtrl.getInstance().getProcessNameExe(p.ProcessName);
            try
            {
                this.startTime = p.StartTime;
            }
            catch (Exception)
            {
                this.startTime = DateTime.Now;
            }
        }
    }

    /// <summary>
    /// The processes the agent has met, by pid.
    /// </summary>
    public class CacheProcessTable
    {
        private Dictionary<int, CacheProcessFile> table = new Dictionary<int, CacheProcessFile>();

        /// <summary>The entry of p, made on first sight.</summary>
        public CacheProcessFile scan_process_file(Process p)
        {
            lock (table)
            {
                CacheProcessFile cpf;
                if (!table.TryGetValue(p.Id, out cpf))
                {
                    cpf = new CacheProcessFile(p);
                    table[p.Id] = cpf;
                }
                return cpf;
            }
        }

        public CacheProcessFile lookup(int pid)
        {
            lock (table)
            {
                CacheProcessFile cpf;
                if (table.TryGetValue(pid, out cpf))
                {
                    return cpf;
                }
            }
            try
            {
                return scan_process_file(Process.GetProcessById(pid));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public int getParentPID(int pid)
        {
            CacheProcessFile cpf = lookup(pid);
            return cpf == null ? -1 : cpf.parentPID;
        }

        public String getProcessName(int pid)
        {
            CacheProcessFile cpf = lookup(pid);
            return cpf == null ? null : cpf.processName;
        }

        /// <summary>Drops the processes that have ended (or whose pid now names another).</summary>
        public void removeExited()
        {
            List<int> pids;
            lock (table)
            {
                pids = new List<int>(table.Keys);
            }
            foreach (int pid in pids)
            {
                bool alive = false;
                try
                {
                    Process p = Process.GetProcessById(pid);
                    alive = !p.HasExited && GUtilCtrl.getInstance().getProcessNameExe(p.ProcessName) == table[pid].processName;
                }
                catch (Exception)
                {
                }
                if (!alive)
                {
                    lock (table)
                    {
                        table.Remove(pid);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Keeps the process cache current: every ScanProcessInterval ms the ended processes leave it.
    /// </summary>
    public class ProcessMonitor2
    {
        public CacheProcessTable cacheTable = new CacheProcessTable();
        private Thread thread;
        private bool isWork;
        private AutoResetEvent stopEvent = new AutoResetEvent(false);

        public void startMonitor()
        {
            if (thread != null)
            {
                return;
            }
            isWork = true;
            thread = new Thread(new ThreadStart(run));
            thread.IsBackground = true;
            thread.Start();
        }

        public void stopMonitor()
        {
            isWork = false;
            stopEvent.Set();
            thread = null;
        }

        protected void run()
        {
            while (isWork)
            {
                stopEvent.WaitOne(ConfigListCtrl.getInstance().getScanProcessInterval());
                if (!isWork)
                {
                    break;
                }
                try
                {
                    cacheTable.removeExited();
                }
                catch (Exception e)
                {
                    Logger.getInstance().logException(e);
                }
            }
        }
    }
}
