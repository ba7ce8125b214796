using System;
using System.Collections.Generic;
using System.Threading;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.policy
{
    /// <summary>
    /// Finishes the triggered encryptions or backups of policy processes that have ended: every
    /// BackgroundEncFileInterval ms (or at once on triggerNow) each queued process runs its
    /// doEncFile / doBackupFile; a process leaves the queue once that answers 0.
    /// </summary>
    public class TriggerServer
    {
        public const int Type_Encrypt = 0;
        public const int Type_Backup = 1;

        public int type;
        private List<PolicyProcess> exitList = new List<PolicyProcess>();
        private AutoResetEvent triggerEvent = new AutoResetEvent(false);
        private Thread thread;
        private bool isWork;

        public TriggerServer(int type)
        {
            this.type = type;
        }

        public void addExitProcess(PolicyProcess pp)
        {
            lock (exitList)
            {
                if (!exitList.Contains(pp))
                {
                    exitList.Add(pp);
                }
            }
        }

        public void triggerNow()
        {
            triggerEvent.Set();
        }

        public void startServer()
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

        public void stopServer()
        {
            isWork = false;
            triggerEvent.Set();
            thread = null;
        }

        protected void run()
        {
            while (isWork)
            {
                triggerEvent.WaitOne(ConfigListCtrl.getInstance().BackgroundEncFileInterval);
                if (!isWork)
                {
                    break;
                }
                List<PolicyProcess> list;
                lock (exitList)
                {
                    list = new List<PolicyProcess>(exitList);
                }
                foreach (PolicyProcess pp in list)
                {
                    try
                    {
                        int ret = (type == Type_Encrypt) ? pp.doEncFile() : pp.doBackupFile();
                        if (ret == 0)
                        {
                            lock (exitList)
                            {
                                exitList.Remove(pp);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.getInstance().logException(e);
                    }
                }
            }
        }
    }
}
