using System;
using System.Threading;

using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.monitor.queue;
using DSAgent.com.lanmeno.dsclient.monitor;
using DSAgent.com.lanmeno.dsclient.monitor.notifier.event_instance;
using DSAgent.com.lanmeno.dsclient.monitor.folder;


namespace DSAgent.com.lanmeno.dsclient.monitor.queue
{
    /// <summary>
    /// 監聽 client monitor event queue 目錄異動的 event queue 的 thread
    /// </summary>
    public class EventQueueThread
    {
        //event queue 
        private EventQueueCtrl eqCtrl;

        //結束標記
        private Boolean isWork = true;

        /// <summary>
        /// Each instance runs one loop. stopThread only sets a flag, so the loop ends after its
        /// current wait or handler returns.
        /// </summary>
        public EventQueueThread(EventQueueCtrl ctrl)
        {
            this.eqCtrl = ctrl;
        }

        /// <summary>
        /// 啟動 event queue 監聽作業
        /// </summary>
        public void startThread()
        {
            isWork = true;
            // Not a background thread, so a loop still running keeps the process alive until
            // stopHandleQueue closes the queue.
            Thread thread = new Thread(new ThreadStart(this.run));
            thread.Start();
        }
        /// <summary>
        /// 結束 event queue 監聽作業
        /// </summary>
        public void stopThread()
        {
            isWork = false;
        }
        /// <summary>
        /// 主要監聽 event queue 作業的 loop function.
        /// </summary>
        public void run()
        {
            //等待 Folder 異動事件
            while (isWork)
            {
                FileChangeEvent fcEvent = eqCtrl.eventQueue.waitForLookupQueue();
                if (fcEvent == null)
                {
                    DebugConsole.debug("[EventQueueThread] get null Event, queue close.");
                    return;
                }
                // Checked after the wait because stopThread can run while the thread is blocked
                // inside waitForLookupQueue.
                if (!isWork)
                {
                    DebugConsole.debug("[EventQueueThread] already stop thread, queue close.");
                    return;
                }

                AgentMgr.getInstance().monitorMgr.handleFileChangeEvent(fcEvent);
            }
            DebugConsole.debug("[EventQueueThread] already stop thread, queue close. thread-end.");
        }

    }
}
