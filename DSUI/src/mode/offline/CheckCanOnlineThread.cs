/*
 * Runs a background loop that, during an offline session, probes the server connection once per
 * check interval and tells the user through a taskbar message when the server can be reached.
 * Clicking that message opens a retry form: its "now" choice switches the menu to online, and its
 * "later" choice resets the reminder interval that the loop reads. stopThread ends the loop by
 * clearing isWork and signalling the shared event, so a pending wait returns at once.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib.form;
using DSLib.com.lanmeno.dslib.form.retry;
using DSUI.com.lanmeno.dsclient.ui.net;

namespace DSUI.com.lanmeno.dsclient.ui.mode.offline
{
    public class CheckCanOnlineThread
    {
        public ConfirmRetryForm retryForm;
        OfflineSessionMC offlineMC;

        /// <summary>
        /// Milliseconds counted over successful checks since the last reminder. A reminder is shown
        /// only while it is 0, and run starts it at 0.
        /// </summary>
        public long count_notifyTime;
        public bool isNetworkAvailable = false;
        public bool isWork = true;
        public long default_check_network_time = 60000;
        /// <summary>
        /// Reminder period. run resets count_notifyTime to 0 once the count reaches it, so 600000
        /// ms means a reminder every tenth successful 60000 ms check.
        /// </summary>
        public long default_notifyTime = 10 * 60 * 1000;

        public ManualResetEvent checkCanOnlineEvent = new ManualResetEvent(false);

        public CheckCanOnlineThread(OfflineSessionMC mc)
        {
            offlineMC = mc;
            retryForm = new ConfirmRetryForm();
            retryForm.initForm(GUICtrl.getInstance().dsFormLib);
            retryForm.doNow += new ConfirmRetryForm.ConfirmEventHandler(doNow);
            retryForm.doLater += new ConfirmRetryForm.ConfirmEventHandler(doLater);
        }

        public void stopThread()
        {
            isWork = false;
            // Set wakes run out of its WaitOne, so the loop sees isWork false without waiting out
            // the rest of the interval.
            checkCanOnlineEvent.Set();
            retryForm.Close();
        }

        public void doNow(int selectIndex)
        {          
            GUICtrl.getInstance().menuChangeToOnline(false);
        }

        /// <summary>
        /// Called from the retry form with the chosen option. It changes only the threshold, so a
        /// count already in progress keeps its value. Option 5 and any other index use
        /// Int64.MaxValue, which the count never reaches in practice, so no further reminder
        /// appears.
        /// </summary>
        public void doLater(int selectIndex)
        {
            //0.十分鐘後 , 1.半小時, 2.1小時 , 3.2小時 , 4.4小時 , 5.不在提醒..
            switch (selectIndex)
            {
                case 0:
                    default_notifyTime =  10 * 60 * 1000;
                    break;
                case 1:
                    default_notifyTime = 30 * 60 * 1000;
                    break;
                case 2:
                    default_notifyTime = 60 * 60 * 1000;
                    break;
                case 3:
                    default_notifyTime = 120 * 60 * 1000;
                    break;
                case 4:
                    default_notifyTime = 240 * 60 * 1000;
                    break;
                case 5:
                default:
                    default_notifyTime = Int64.MaxValue;
                    break;
            }
        }

        public void run()
        {
            count_notifyTime = 0 ;
            
            while (isWork)
            {
                // initNet is called before every probe rather than once before the loop.
                NetCtrl.getInstance().initNet();

                if (NetCtrl.getInstance().checkConnectDS(false))
                {
                    if (count_notifyTime == 0)
                    {
                        //第一次重試情況下，才通知 ...
                        TaskbarMsg_ServerOnline ms = new TaskbarMsg_ServerOnline(offlineMC,this);
                        GUICtrl.getInstance().dsFormLib.showTaskbarMsg(ms);
                    }

                    isNetworkAvailable = true;

                    // With the defaults, the first success notifies and leaves 60000. After ten
                    // successes the count reaches 600000 and resets to 0, so the eleventh success
                    // notifies again. Failed checks leave the count unchanged.
                    count_notifyTime += default_check_network_time;
                    if(count_notifyTime >= default_notifyTime)
                        count_notifyTime = 0 ; 
                }
                else
                {
                    isNetworkAvailable = false;
                }

                // Skips the wait when stopThread ran during the probe. WaitOne also returns early
                // when the event is set.
                if (isWork)
                {
                    checkCanOnlineEvent.WaitOne((int)default_check_network_time);
                }
            }
        }
    }


    public class TaskbarMsg_ServerOnline : TaskbarNotifierMsg
    {
        OfflineSessionMC offlineMC;
        CheckCanOnlineThread thread;

        public TaskbarMsg_ServerOnline(OfflineSessionMC mc,CheckCanOnlineThread t)
            : base(GUICtrl.getInstance().dsFormLib)
        {           
            offlineMC = mc;
            thread = t;
            title = GUICtrl.getInstance().getResString("SystemMsg_Title");
            content = GUICtrl.getInstance().getResString("InfoMsg_CheckCanOnlineThread_1");
        }

        /// <summary>
        /// A click opens the retry form owned by the check thread instead of switching mode
        /// directly.
        /// </summary>
        public override void msgClick()
        {
            thread.retryForm.Show();
        }
    }
}
