/*
 * Holds pending FileChangeEvents for one worker thread: a list kept in checkTime order plus
 * fileTable keyed by file name, so each name has at most one queued event. The list doubles as the
 * lock for all access, and producers PulseAll it so that waitForLookupQueue, sleeping on the same
 * lock, rescans. Events start as Init and switch to Doing when handed out. They stay queued until
 * removeEvent drops them or updateEvent reschedules them. closeQueue wakes waiters with null, and
 * initQueue re-arms the queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.monitor.notifier.event_instance;

namespace DSAgent.com.lanmeno.dsclient.monitor.queue
{
    /// <summary>
    /// client monitor event queue. 儲存被異動的檔案 event.
    /// </summary>
    public class EventQueue
    {

        /// <summary>
        /// 檔名與 event map，保證相同檔名僅會出現一個 event
        /// </summary>
        Hashtable fileTable = new Hashtable();

        /// <summary>
        /// sort by checkTime 
        /// </summary>
        List<FileChangeEvent> queue = new List<FileChangeEvent>();

        /// <summary>
        /// 是否要結束 queue 監看的作業
        /// </summary>
        bool isWork = true;
        public EventQueue()
        {
        }

        public void dumpQueue()
        {
            // Runs under the lock so the printed size and rows come from one consistent state.
            lock(this.queue){
                DebugConsole.debug(DebugConsole.debugColor, "EventQueue: size(" + this.queue.Count + ")");
                DebugConsole.debug(DebugConsole.debugColor, "");
                String msg = String.Format("{0, -10} {1, -10} {2}", "State", "TryCount", "CheckTime");
                DebugConsole.debug(DebugConsole.debugColor, msg);
                msg = String.Format("{0, -10} {1, -10} {2}", "==========", "==========", "===================================");
                DebugConsole.debug(DebugConsole.debugColor, msg);

                foreach (FileChangeEvent fc in this.queue)
                {
                    msg = String.Format("{0, -10} {1, -10} {2}", fc.checkState, fc.tryCount, fc.checkTime.ToString());
                    DebugConsole.debug(DebugConsole.debugColor, msg);
                    DebugConsole.debug(DebugConsole.debugColor, fc.fileName);
                }
                DebugConsole.debug(DebugConsole.debugColor, "");
                DebugConsole.debug(DebugConsole.debugColor, "EventQueue: size(" + this.queue.Count + ")");
            }

        }
        /// <summary>
        /// 必須在 addEvent 之前呼叫 initQueue
        /// </summary>
        public void initQueue()
        {
            lock (this.queue)
            {
                // isWork is set back to true here, re-arming a queue that closeQueue shut;
                // addEvent itself does not check isWork.
                isWork = true;
                fileTable.Clear();
                this.queue.Clear();
            }
        }
        /// <summary>
        /// 呼叫 closeQueue 函式，結束等待通知的作業
        /// </summary>
        public void closeQueue()
        {
            lock (this.queue)
            {
                // PulseAll wakes every thread in Monitor.Wait on the list; each one sees isWork
                // false and returns null from waitForLookupQueue.
                isWork = false;
                Monitor.PulseAll(this.queue);
            }
        }
        /// <summary>
        /// 呼叫 releaseQueue 函式，清除所有資料
        /// </summary>
        public void releaseQueue()
        {
            lock (this.queue)
            {
                // Clears data only and leaves isWork unchanged, so a closed queue stays closed.
                fileTable.Clear();
                this.queue.Clear();
            }
        }

        /// <summary>
        /// local notify callback 會呼叫此函示執行作業
        /// 1.檢查是否已存在佇列中，若已存在，不做任何作業，若尚未存在執行第2步驟；
        /// 2.是否有比目前時間大的 event，insert 該 event 在其前面，否則加入最後順位；
        /// 3.執行 Monitor.PulseAll(queue) 通知 Event Queue Thread 有 event。
        /// </summary>
        /// <param name="item"></param>
        public void addEvent(FileChangeEvent item)
        {
            lock (this.queue)
            {
                //相同檔名的異動事件只存在一個事件，並統一處理相關動作。
                if (!fileTable.ContainsKey(item.fileName))
                {
                    Int32 i = 0;
                    bool isInserted = false;
                    foreach (FileChangeEvent fc in this.queue)
                    {
                        // Insertion goes before the first element with a strictly later checkTime,
                        // so equal times keep arrival order. With times 10, 20, 20, 30, a new 20
                        // lands at index 3, before the 30.
                        if (item.checkTime < fc.checkTime)
                        {
                            this.queue.Insert(i, item);
                            fileTable.Add(item.fileName, item);
                            item.checkState = FileChangeEvent.FileChangeState_Init;
                            isInserted = true;
                            break;
                        }
                        i++;
                    }

                    if (!isInserted)
                    {
                        //加入 event
                        this.queue.Add(item);
                        fileTable.Add(item.fileName, item);
                        item.checkState = FileChangeEvent.FileChangeState_Init;
                    }
                }
                //通知其他在 queue 上等待的 thread, 已加入 event.
                Monitor.PulseAll(this.queue);
            }
        }


        #region lookupFirstQueue - 由 waitForLookupQueue 呼叫。

        /// <summary>
        /// 找出可執行的 event；若不能回應 null。
        /// 依序檢查 queue.
        /// </summary>
        /// <returns></returns>
        protected FileChangeEvent lookupFirstQueue()
        {
            // Called only from waitForLookupQueue with the lock held. The list is sorted, so the
            // scan stops at the first future event, and due events that are already Doing are
            // skipped. For example, at 12:00 with 11:59 Doing, 11:59 Init, 12:05 Init, it returns
            // the second event; with 11:59 Doing, 12:05 Init, it returns null.
            foreach (FileChangeEvent fc in this.queue)
            {
                if (!isWork)
                {
                    return null;
                }
                //1.時間小於 now;
                //2.尚未處理
                //3.若大於 now 不做任何事.
                if (fc.checkTime <= DateTime.Now && fc.checkState == FileChangeEvent.FileChangeState_Init)
                {
                    return fc;
                }
                else if (fc.checkTime > DateTime.Now)
                {
                    return null;
                }
            }
            return null;
        }

        #endregion


        /// <summary>
        /// 等待取得一個 event 實體回應，實體時間未到的情況會等在這裡
        /// </summary>
        /// <returns></returns>
        public FileChangeEvent waitForLookupQueue()
        {
            lock (this.queue)
            {
                // With an empty list the wait has no timeout and depends on a pulse from addEvent,
                // updateEvent, removeEvent or closeQueue. Monitor.Wait releases the lock meanwhile
                // so those can run.
                while (this.queue.Count == 0)
                {
                    Monitor.Wait(this.queue);
                    if (!isWork)
                    {
                        return null;
                    }
                }
                
                FileChangeEvent event1 = lookupFirstQueue();
                //找到第一個相應的 event 等待執行。
                while (isWork && event1 == null)
                {
                    // The timed wait lets a future event become due without any pulse; each wake
                    // rescans from the head.
                    Monitor.Wait(this.queue, MonitorConfig.EventQueueCtrl_CheckQueueInterval);
                    event1 = lookupFirstQueue();
                    if (!isWork)
                    {
                        return null;
                    }
                }
                // Also covers a queue closed before entry: lookupFirstQueue returns null, the loop
                // is skipped, and this check returns null.
                if (!isWork)
                {
                    return null;
                }
                //修改 event checkState 為執行，以便下次查詢不會搜尋到相同的 event，而且讓相同檔案的 event 不會重複執行.
                event1.checkState = FileChangeEvent.FileChangeState_Doing;
                // The event stays in the list and in fileTable, so further changes to that file
                // are dropped by addEvent until removeEvent or updateEvent runs.
                return event1;
            }
        }


        /// <summary>
        /// 找到最後要被刪除的檔案時形成 event，將 event 先加入 queue, 然後呼叫 removeEvent 函式移除該事件
        /// </summary>
        /// <param name="fcEvent"></param>
        public void removeEvent(FileChangeEvent fcEvent)
        {
            lock (this.queue)
            {
                // Removes the event by object from the list and by name from fileTable, freeing
                // the name for the next addEvent; the pulse lets a waiting worker rescan.
                this.queue.Remove(fcEvent);
                fileTable.Remove(fcEvent.fileName);

                Monitor.PulseAll(this.queue);
            }
        }

        /// <summary>
        /// local notify 會呼叫此函式，呼叫流程如下：
        /// 1. 若該 event 不存在佇列中執行 addEvent(item)；
        /// 2. 若已存在佇列中,移除結点, 依 checkTime 將結點重新加入 queue，並設定為 init
        /// </summary>
        /// <param name="item"></param>
        public void updateEvent(FileChangeEvent item)
        {
            lock (this.queue)
            {
                // Membership is tested by the event object among fileTable's values. If absent, it
                // falls back to addEvent, which re-enters this lock (Monitor locks are reentrant)
                // and keeps the one-per-name rule.
                if (!fileTable.ContainsValue(item))
                {
                    addEvent(item);
                    return;
                }
                // The event is pulled out and reinserted by its current checkTime, using the same
                // before-first-later rule as addEvent. fileTable is left unchanged because the
                // name is already mapped, and resetting to Init lets lookupFirstQueue hand the
                // event out again once it is due.
                this.queue.Remove(item);
                Int32 i = 0;
                bool isInserted = false;
                foreach (FileChangeEvent fc in this.queue)
                {
                    if (item.checkTime < fc.checkTime)
                    {
                        this.queue.Insert(i, item);
                        item.checkState = FileChangeEvent.FileChangeState_Init;
                        isInserted = true;
                        break;
                    }
                    i++;
                }
                if (!isInserted)
                {
                    this.queue.Add(item);
                    item.checkState = FileChangeEvent.FileChangeState_Init;
                }

                Monitor.PulseAll(this.queue);
            }
        }


    }

}
