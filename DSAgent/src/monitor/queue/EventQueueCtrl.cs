using System;
using System.Threading;

using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.agent.mode;

namespace DSAgent.com.lanmeno.dsclient.monitor.queue
{
    /// <summary>
    /// Owns the agent's EventQueue (a new one each start) and at most one EventQueueThread at a time.
    /// </summary>
    public class EventQueueCtrl
    {

        public EventQueueThread eventThread = null;
        
        public EventQueue eventQueue = null;

        public EventQueueCtrl()
        {
            eventQueue = new EventQueue();
        }

        /// <summary>
        /// 啟動 eventQueue 執行監聽 thread
        /// </summary>
        public void startHandleQueue()
        {
            // A null eventThread means no worker is running. This keeps a second start from
            // creating a second consumer.
            if (eventThread == null)
            {
                //初始化 eventQueue 為可用狀態
                // A new queue each start: a worker of the last run still waiting in the closed
                // queue wakes there to null and ends instead of taking this run's events.
                eventQueue = new EventQueue();
                eventQueue.initQueue();
                eventThread = new EventQueueThread(this);
                eventThread.startThread();
            }
        }
        /// <summary>
        /// 結束 eventQueue 執行監聽 thread
        /// </summary>
        public void stopHandleQueue()
        {
            if (eventThread != null)
            {
                // The queue is closed before the thread is flagged, so a blocked
                // waitForLookupQueue wakes and returns null. stopThread alone would leave it
                // waiting.
                eventQueue.closeQueue();
                eventThread.stopThread();
                eventThread = null;
            }
        }

        /// <summary>
        /// 當 client Monitor 不使用 eventQueue 前清除 eventQueue, 以便讓  gc 回收 eventQueue，避免 Memory 用到滿.
        /// </summary>
        public void  releaseQueue()
        {
            eventQueue.releaseQueue();
        }
    }
}
