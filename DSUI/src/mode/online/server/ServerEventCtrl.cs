/*
 * Turns server-pushed DSEvent records into ServerEvent objects and runs them one at a time on a
 * background worker. Producers call putEventToQueue, which keeps at most one queued event per
 * eventType and pulses eventQueueLock. The worker started by initServerEventThread loops in
 * doInQueueEvent, takes the first event still in EventState_Init and passes it to doEvent. doEvent
 * records the event in historyList, refreshes the history form on the main form's UI thread, and
 * then runs the event. closeServerEventCtrl stops the loop, cancels pending events, clears history
 * and resets the thread field so a new worker can be started.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using ClientStub_CSharp;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.form.history;
using DSUI.com.lanmeno.dsclient.ui.mode.online.server.events;

namespace DSUI.com.lanmeno.dsclient.ui.mode.online.server
{
    public class ServerEventCtrl
    {

        /// <summary>
        /// Loop flag for the worker. initServerEventThread sets it and closeServerEventCtrl clears
        /// it. doInQueueEvent exits once it reads false, and peekInitEventFromQueue does not wait
        /// while it is false.
        /// </summary>
        public bool isWork = false;

        public Thread doEventQueueThread = null;

        /// <summary>
        /// Pending events, guarded by eventQueueLock. An event stays here while it is being
        /// processed, because peekInitEventFromQueue does not remove it.
        /// </summary>
        public List<ServerEvent> eventQueue = new List<ServerEvent>();

        private Object eventQueueLock = new Object();

        public List<ServerEvent> historyList = new List<ServerEvent>();

        public DateTime showHistorySETimeStamp = DateTime.Now;

        public ServerEventCtrl()
        { 
        }

        /// <summary>
        /// Picks a ServerEvent subclass from info.Type, and each subclass shown sets eventType to
        /// the number that selects it; for example, Type 12 gives EnforceLogoutEvent with eventType
        /// 12. Types 0, 7, 8, 9, 11, 12 and 13 also pass info.Message into the event. Any other
        /// Type returns null, so callers must check the result before calling putEventToQueue,
        /// which reads e.eventType.
        /// </summary>
        public ServerEvent factoryEventByDSEventInfo(DSEvent info)
        {
            switch (info.Type)
            {
                case 4:
                    return new ManagerApproveAutoDecryptEvent(this);
                case 5:
                    return new ManagerApproveDecryptEvent(this);
                case 6:
                    return new ManagerApproveExchangeEvent(this);
                case 1:
                    return new ReLoginEvent(this);
                case 2:
                    return new ManagerApproveOfflineAgentEvent(this);
                case 3:
                    return new ManagerApproveOfflineAgentRelayEvent(this);
                case 0:
                    return new BroadcastMsgEvent(this, info.Message);
                case 7:
                    return new ManagerNotifyOfflineAgentReviewEvent(this, info.Message);
                case 8:
                    return new ManagerNotifyDecryptFilesReviewEvent(this, info.Message);
                case 9:
                    return new ManagerNotifyExchangeReviewEvent(this, info.Message);
                case 10:
                    return new AccountDeleteEvent(this);
                case 11:
                    return new EnforceReLoginEvent(this, info.Message);
                case 12:
                    return new EnforceLogoutEvent(this, info.Message);
                case 13:
                    return new EnforceLogoutEvent_LicenseOverflow(this, info.Message);
                default:
                    return null;
            }
        }

        public virtual bool isOldMode()
        {
            return false;
        }

        /// <summary>
        /// Starts a worker only while doEventQueueThread is null, so repeat calls do nothing until
        /// closeServerEventCtrl resets the field. isWork is set before Start so that doInQueueEvent
        /// does not exit at once.
        /// </summary>
        public void initServerEventThread()
        {
            if (this.doEventQueueThread == null)
            {
                this.isWork = true;
                this.doEventQueueThread = GUICtrl.getInstance().newThread(new ThreadStart(this.doInQueueEvent));
                this.doEventQueueThread.Start();
            }
        }

        public void cleanHistoryList()
        {
            foreach (ServerEvent e in this.historyList)
            {
                // Each cleanEvent call is wrapped on its own, so a failing event is logged and the
                // rest are still cleaned before the list is cleared.
                try {
                    e.cleanEvent();
                } catch (Exception ex) {
                    Logger.getInstance().logException(ex);
                }
            }
            this.historyList.Clear();
        }

        public void closeServerEventCtrl()
        {
            if (this.doEventQueueThread != null)
            {
                // Cleared before the pulse below. A worker woken from Wait therefore gets null
                // back, reads isWork as false and leaves its loop.
                isWork = false;
                lock (this.eventQueueLock)
                {
                    foreach (ServerEvent item in this.eventQueue)
                    {
                        item.cancelEvent();
                    }
                    this.eventQueue.Clear();
                    System.Threading.Monitor.Pulse(this.eventQueueLock);
                }
            } 
            this.cleanHistoryList();
            // Reset even when no worker existed, so a later initServerEventThread starts a fresh
            // thread. The old thread is not joined here.
            this.doEventQueueThread = null;
        }

        /// <summary>
        /// Drops e when any queued event, in any state, has the same eventType. With a type 5 event
        /// queued, a second type 5 is ignored and a type 6 is appended. The count is always above
        /// zero at this point, so the pulse always wakes a waiting worker.
        /// </summary>
        public void putEventToQueue(ServerEvent e)
        {
            lock (this.eventQueueLock)
            {
                bool isExist = false;
                foreach (ServerEvent item in this.eventQueue)
                {
                    if (item.eventType == e.eventType)
                    {
                        isExist = true;
                        break;
                    }
                }
                if (!isExist)
                {
                    this.eventQueue.Add(e);
                }
                if (this.eventQueue.Count > 0)
                {
                    System.Threading.Monitor.Pulse(this.eventQueueLock);
                }
            }
        }

        public void removeEventFromQueue(ServerEvent e)
        {
            lock (this.eventQueueLock)
            {
                this.eventQueue.Remove(e);
                if (this.eventQueue.Count > 0)
                {
                    System.Threading.Monitor.Pulse(this.eventQueueLock);
                }
            }
        }

        /// <summary>
        /// Returns the first queued event still in state 0 without removing it. If there is none,
        /// it waits for a pulse while isWork is set and returns null so the caller loops and checks isWork again.
        /// </summary>
        private ServerEvent peekInitEventFromQueue()
        {
            lock (this.eventQueueLock)
            {
                foreach (ServerEvent e in this.eventQueue)
                {
                    if (e.eventState == ServerEvent.EventState_Init)
                    {
                        return e;
                    }
                }
                if (this.isWork)
                {
                    System.Threading.Monitor.Wait(this.eventQueueLock);
                }
                return null;
            }
        }

        /// <summary>
        /// Because peek does not dequeue, an event still queued in EventState_Init after doEvent
        /// returns is picked again on the next pass. A null from peek simply restarts the loop so
        /// that isWork is checked again.
        /// </summary>
        public void doInQueueEvent()
        {
            while (this.isWork)
            {
                ServerEvent e = this.peekInitEventFromQueue();
                if (e == null)
                    continue;
                this.doEvent(e);
            }
        }

        /// <summary>
        /// Adds se to historyList before notifyUI, so the reloaded form already lists it.
        /// se.doEvent then runs on the calling thread, which is the worker when reached from
        /// doInQueueEvent.
        /// </summary>
        public virtual void doEvent(ServerEvent se)
        {
            if (se != null)
            {
                this.historyList.Add(se);
                this.notifyUI();
                se.doEvent();
            }
        }

        /// <summary>
        /// While no history form exists, also signals the tray icon. notifyHistorySEForm runs
        /// through Invoke, which blocks the worker until the UI thread has finished it. Because
        /// that call creates the form, the icon branch runs only until the first notification.
        /// </summary>
        public void notifyUI()
        {
            if (GUICtrl.getInstance().historySEForm == null)
            {
                GUICtrl.getInstance().iconCtrl.notifyInMsg();
                GUICtrl.getInstance().mainForm.Invoke((MethodInvoker)delegate
                {
                    notifyHistorySEForm();
                });
            }
            else
            {
                GUICtrl.getInstance().mainForm.Invoke((MethodInvoker)delegate
                {
                    notifyHistorySEForm();
                });
            }
        }

        public void userOpenEvent(ServerEvent se)
        {
            se.isNewEvent = false;
        }

        /// <summary>
        /// Creates and initialises the shared form on first use, reloads it from this controller
        /// and shows it. Errors are logged and shown in a message box rather than thrown.
        /// </summary>
        public void showHistorySEForm()
        {
            try
            {
                if (GUICtrl.getInstance().historySEForm == null)
                {
                    GUICtrl.getInstance().historySEForm = new HistoryServerEventForm();
                    GUICtrl.getInstance().historySEForm.initForm(this);
                }
                GUICtrl.getInstance().historySEForm.reloadHistory(this);
                GUICtrl.getInstance().historySEForm.formFlashCtrl.ShowForm();
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
                GUICtrl.getInstance().dsFormLib.showExceptionMsgBox(ex);
            }
        }

        public void notifyHistorySEForm()
        {
            try
            {
                if (GUICtrl.getInstance().historySEForm == null)
                {
                    GUICtrl.getInstance().historySEForm = new HistoryServerEventForm();
                    GUICtrl.getInstance().historySEForm.initForm(this);
                }
                GUICtrl.getInstance().historySEForm.reloadHistory(this);
                GUICtrl.getInstance().historySEForm.formFlashCtrl.NotifyForm();
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
                GUICtrl.getInstance().dsFormLib.showExceptionMsgBox(ex);
            }
        }
    }
}
