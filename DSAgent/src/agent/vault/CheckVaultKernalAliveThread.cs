using System;
using System.Threading;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.vault
{
    /// <summary>
    /// Watches the vault driver: while it is not alive (DSVault_KernelAlive answers other than 0,
    /// as DSUI's vault check reads it) the vault is unprotected, so the vault explorers are closed.
    /// </summary>
    public class CheckVaultKernalAliveThread
    {
        public int checkInterval = 5000;
        private bool isWork;
        private Thread thread;
        private AutoResetEvent stopEvent = new AutoResetEvent(false);

        public void start()
        {
            isWork = true;
            thread = new Thread(new ThreadStart(run));
            thread.IsBackground = true;
            thread.Start();
        }

        public void stop()
        {
            isWork = false;
            stopEvent.Set();
        }

        protected void run()
        {
            while (isWork)
            {
                stopEvent.WaitOne(checkInterval);
                if (!isWork)
                {
                    break;
                }
                try
                {
                    if (DSClibInterface.getInstance().DSVault_KernelAlive() != 0)
                    {
                        Logger.getInstance().logMsg("[CheckVaultKernalAliveThread] DSVault kernel is not alive, close the vault explorers.");
                        AgentMgr.getInstance().vaultMgr.killAllVaultExplorer();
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
