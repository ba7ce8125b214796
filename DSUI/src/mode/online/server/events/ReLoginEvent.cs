/*
 * Asks the user to log in again after a server request. The event shows a taskbar message, marks
 * itself opened, then loops over a modal confirm form. Accepting triggers a relogin through the
 * menu handler, a delay choice blocks the event thread for that many minutes before asking again,
 * and the last choice ends the event at once. cleanEvent stops the loop from another thread by
 * clearing isWork, closing any open form and waking the wait.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib.form.retry;
using DSLib.com.lanmeno.dslib.form;

namespace DSUI.com.lanmeno.dsclient.ui.mode.online.server.events
{
    public class ReLoginEvent : ServerEvent
    {
        /// <summary>
        /// Form currently on screen, or null between dialogs, so that cleanEvent can close it.
        /// </summary>
        public ConformReloginForm showForm;

        public override string getEventType()
        {
            return GUICtrl.getInstance().getResString("SysEvent_ReLoginEvent");
        }

        public override String getEventMsg()
        {
            return GUICtrl.getInstance().getResString("ReLoginEvent_Msg1");
        }

        public ManualResetEvent waitTBMsgShow = new ManualResetEvent(false);
        public AutoResetEvent waitNotify = new AutoResetEvent(false);
        bool isWork = true;

        public ReLoginEvent(ServerEventCtrl ctrl)
            :base(ctrl)
        {
            eventType = 1;
        }

        protected override void doEventRun()
        {
            waitTBMsgShow.Reset();
            ReLoginEventTN_Msg showMsg = new ReLoginEventTN_Msg(this);
            GUICtrl.getInstance().dsFormLib.showTaskbarMsg(showMsg);

            seCtrl.userOpenEvent(this);

            bool isOK = false;
            int selectIndex = 0;
            bool isShowWindow = true;

            while (isWork)
            {
                if (isShowWindow)
                {
                    ConformReloginForm confirm = new ConformReloginForm();
                    confirm.initForm(GUICtrl.getInstance().dsFormLib);
                    showForm = confirm;
                    // ShowDialog blocks this thread until the user answers or cleanEvent closes
                    // the form.
                    confirm.ShowDialog();
                    showForm = null;
                    isOK = confirm.isOK;
                    selectIndex = confirm.comboBox1.SelectedIndex;
                }

                // Reached after cleanEvent closed the dialog or woke the wait; the loop ends
                // before the form's result is used.
                if (isWork == false)
                {
                    break;
                }

                if (isOK == true)
                {
                    doUpdate();
                    break;
                }
                else
                {
                    // Index 5 returns here, without calling base.doEventRun, unlike the relogin
                    // path.
                    if (selectIndex == 5)
                    {
                        //不再提醒 ..
                        return;
                    }

                    doWait(selectIndex);

                    isShowWindow = true;
                    continue;
                }
            }
            base.doEventRun();
        }

        protected void doUpdate()
        {
            GUICtrl.getInstance().menuRelogin(false, false);
        }

        /// <summary>
        /// Blocks for the chosen delay; index 2, for example, waits 60 * 60 * 1000 = 3600000 ms
        /// unless cleanEvent sets waitNotify first. Reset drops any signal left from before.
        /// </summary>
        protected void doWait(int selectIndex)
        {
            waitNotify.Reset();
            switch (selectIndex)
            {
                case 0:
                    waitNotify.WaitOne(10 * 60 * 1000);        //10 Min ...
                    break;
                case 1:
                    waitNotify.WaitOne(30 * 60 * 1000);        //30 Min ...
                    break;
                case 2:
                    waitNotify.WaitOne(60 * 60 * 1000);        //60 Min ...
                    break;
                case 3:
                    waitNotify.WaitOne(120 * 60 * 1000);        //120 Min ...
                    break;
                case 4:
                    waitNotify.WaitOne(240 * 60 * 1000);        //240 Min ...
                    break;
            }
        }

        /// <summary>
        /// Nothing to do; the user's answer is handled inside the dialog loop of doEventRun.
        /// </summary>
        public override void eventAction()
        {
            return;
        }

        /// <summary>
        /// isWork is cleared before the form closes and the wait wakes, so the loop in doEventRun
        /// sees it and exits instead of showing the form again.
        /// </summary>
        public override void cleanEvent()
        {
            isWork = false;
            if (showForm != null)
            {
                showForm.Close();
                showForm = null;
            }
            waitNotify.Set();
        }
    }

    //=========================
    public class ReLoginEventTN_Msg : TaskbarNotifierMsg
    {
        ReLoginEvent rlEvent;
        public bool isMsgClick = false;
        
        public ReLoginEventTN_Msg(ReLoginEvent e)
            : base(GUICtrl.getInstance().dsFormLib)
        {
            rlEvent = e;

            title = GUICtrl.getInstance().getResString("SystemMsg_Title");
            content = GUICtrl.getInstance().getResString("ReLoginEvent_Msg1");
        }

        public override void msgClick()
        {
            // The click is recorded before it is handed to the event's messageAction.
            isMsgClick = true;
            rlEvent.messageAction();
        }

        public override void msgHide()
        {

        }
    }
}
