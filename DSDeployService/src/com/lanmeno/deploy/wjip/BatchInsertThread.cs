using System;
using System.Collections.Generic;
using DSDeployService.com.lanmeno.deploy.wjip.@record;
using System.Threading;
using DSDeployShared.com.lanmeno.dsdeploy.util;

namespace DSDeployService.com.lanmeno.deploy.wjip
{
    /// <summary>
    /// Writes queued file records to storage in batches on its own thread, once a second or sooner
    /// when triggered.
    /// </summary>
    public class BatchInsertThread
    {
        private WJIPMgr wjipMgr = null;
        private Thread threadInstance = null;

        public AutoResetEvent stopEvent = new AutoResetEvent(false);
        private bool isWork = true;


        public BatchInsertThread(WJIPMgr mgr)
        {
            wjipMgr = mgr;
        }

        /// <summary>
        /// Shared by all instances; this is the wait in milliseconds between batch passes.
        /// </summary>
        public static int CheckInterval = 1000;

        public void startThread()
        {
            isWork = true;
            threadInstance = new Thread(new ThreadStart(run));
            threadInstance.Start();
        }

        /// <summary>
        /// Setting the event wakes the thread from its wait so it can see isWork as false. When
        /// waiting, it allows 5 seconds for the join and then aborts the thread, which can cut off
        /// the final flush.
        /// </summary>
        public void stopThread(bool isWaitThread)
        {
            isWork = false;
            stopEvent.Set();
            if (isWaitThread)
            {
                try
                {
                    if (!threadInstance.Join(5000))
                    {
                        threadInstance.Abort();
                    }
                }
                catch (Exception e)
                {
                    Logger.getInstance().logException(e);
                }
            }
        }

        /// <summary>
        /// Reuses the stop event only to end the current wait early; because isWork stays true, the
        /// loop goes on running.
        /// </summary>
        public void triggerDoInsertNow()
        {
            if (isWork)
            {
                stopEvent.Set();
            }
        }

        public void run()
        {
            while (isWork)
            {
                List<WJIPFileRecord> list = wjipMgr.prepareInsertQueue();
                if (list.Count > 0)
                {
                    WJIPFileRecord.batch_InsertOrUpdate(wjipMgr, list);
                }
                if (isWork)
                {
                    stopEvent.WaitOne(CheckInterval);
                }
            }

            // One last drain after the loop ends, so records queued after the previous pass are
            // still written.
            List<WJIPFileRecord> tmpRecord = wjipMgr.prepareInsertQueue();
            if (tmpRecord.Count > 0)
            {
                WJIPFileRecord.batch_InsertOrUpdate(wjipMgr, tmpRecord);
            }
        }


    }
}
