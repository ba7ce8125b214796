/*
 * Counts how long the agent stays idle, meaning no policy process is running. It warns at ten,
 * three and one minutes before the configured timeout, then shows a message and logs the user out.
 * startIdleCheck starts one worker thread running checkIdleTime, which switches between counting
 * in idleTimeHandle and waiting while a policy process runs, and each new idle period counts from
 * zero. stopIdleCheck and notifyPolicyProcessChange wake sleeping waits through countTimeEvent.
 * Taskbar notices open the confirmation form through IdleTimeOutMsg, and that form calls back
 * through AgentCheckTimeOutFormOwner.
 */
using System;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.agent.form;
using DSLib.com.lanmeno.dslib.form.retry;
using DSShared.com.lanmeno.dsclient.util;
using DSAgent.com.lanmeno.dsclient.agent.Policy.process;
using D_Interface;
using System.Diagnostics;
using System.Windows.Forms;
using DSAgent.com.lanmeno.dsclient.form.util;

namespace DSAgent.com.lanmeno.dsclient.agent.mode.idle
{
    public class IdleCheckCtrl
    {
        /// <summary>
        /// Timeout in milliseconds, 30 minutes by default, replaced from AgentMgr on start, where
        /// -1 turns checking off; static, so every instance shares it.
        /// </summary>
        public static long IdleTimeOut = 1800000;

        /// <summary>
        /// Remaining-time thresholds in milliseconds for the ten-, three- and one-minute notices,
        /// compared against getExpireTime.
        /// </summary>
        public static long IdleTimeOut_Notify_10 = 600000;

        public static long IdleTimeOut_Notify_3 = 180000;

        public static long IdleTimeOut_Notify_1 = 60000;

        private System.Threading.Thread thread;

        public AgentCheckTimeOutFormOwner formOwner;

        public CheckTimeOutForm checkTimeOutForm;

        public int checkCountTimeDuration = 1000;

        /// <summary>
        /// Cleared by stopIdleCheck; every loop in the worker thread tests it so the thread can
        /// leave its waits.
        /// </summary>
        private Boolean isWork = false;

        //元件動作。
        public System.Threading.AutoResetEvent countTimeEvent = new System.Threading.AutoResetEvent(false);

        /// <summary>
        /// Set once a notice has been shown in the current idle period, so each notice appears at
        /// most once per period.
        /// </summary>
        private bool tenNotifyFlag = false;
        private bool threeNotifyFlag = false;
        private bool oneNotifyFlag = false;

        //判斷閒暇時間。
        private long idleTime = 0;

        public IdleCheckCtrl()
        {

        }

        public void startIdleCheck()
        {
            IdleTimeOut = AgentMgr.getInstance().getAgentTimeOut();
            // -1 means no timeout, so no worker thread is started.
            if (IdleTimeOut == -1)
                return;


            if (formOwner == null)
                formOwner = new AgentCheckTimeOutFormOwner(this);
            isWork = true;
            // Clears any signal left by an earlier stop so the first wait does not return at once.
            countTimeEvent.Reset();
            if (thread == null)
            {
                thread = new System.Threading.Thread(new System.Threading.ThreadStart(this.checkIdleTime));
                thread.Start();
            }
        }

        public void stopIdleCheck()
        {
            isWork = false;
            // Wakes a thread blocked in WaitOne so it sees isWork false before the thread is
            // aborted.
            countTimeEvent.Set();
            if (thread != null)
            {
                thread.Abort();
                thread = null;
            }
        }

        public void setIdleTimeReset()
        {
            // Restarts, and so resets the count, only when the configured timeout differs from the
            // one in use.
            if (AgentMgr.getInstance().getAgentTimeOut() == IdleTimeOut)
                return;

            stopIdleCheck();
            startIdleCheck();
        }

        public void notifyPolicyProcessChange()
        {
            IdleTimeOut = AgentMgr.getInstance().getAgentTimeOut();
            if (IdleTimeOut == -1)
                return;

            if (thread == null)
                startIdleCheck();

            // Wakes the worker so it re-checks havePolicyProcessRun now instead of after its
            // current wait.
            countTimeEvent.Set();
        }

        public void checkIdleTime()
        {
            while (isWork)
            {
                if (!isWork)
                    break;

                // Non-zero only after expiry, which ends the thread; zero means a policy process
                // started or checking stopped.
                if (idleTimeHandle() != 0)
                    break;

                // While a policy process runs, idle time is not counted; the thread polls every
                // checkCountTimeDuration ms or wakes early on countTimeEvent.
                while (isWork
                    && AgentMgr.getInstance().policyMgr.havePolicyProcessRun()
                )
                {
                    countTimeEvent.WaitOne(checkCountTimeDuration);
                }
            }

            // Lets startIdleCheck or notifyPolicyProcessChange create a new thread after expiry.
            thread = null;
        }

        /// <summary>
        /// 取得到期時間。
        /// </summary>
        /// <returns></returns>
        public long getExpireTime()
        {
            // Remaining milliseconds; this goes negative once idleTime passes IdleTimeOut, e.g.
            // 1800000 - 1801000 = -1000.
            return IdleTimeOut - idleTime;
        }

        public long getIdleTime()
        {
            return idleTime;
        }

        /// <summary>
        /// 處理閒暇非作業。
        /// </summary>
        /// <returns></returns>
        public int idleTimeHandle()
        {

            idleTime = 0;

            // Thresholds at or above the timeout count as already shown, e.g. with a 300000 ms
            // timeout the ten-minute notice is skipped, but the three- and one-minute notices
            // still fire.
            tenNotifyFlag = IdleTimeOut < 600000;

            threeNotifyFlag = IdleTimeOut < 180000;

            oneNotifyFlag = IdleTimeOut < 60000;

            // Step added to idleTime on each pass; after the one- or three-minute notice it is
            // fixed at 1000 ms.
            long duration = checkCountTimeDuration;

            while (isWork
                && AgentMgr.getInstance().policyMgr.havePolicyProcessRun() == false
            )
            {
                long expTime = getExpireTime();

                if (expTime < 0)
                {
                    expireIdleCheck();
                    return -1;
                }
                else if (!oneNotifyFlag
                    && expTime < IdleTimeOut_Notify_1
                )
                {
                    expireIdleCheck_OneNotify();
                    oneNotifyFlag = true;
                    duration = 1000;
                }
                else if (!threeNotifyFlag
                    && expTime < IdleTimeOut_Notify_3
                    )
                {
                    expireIdleCheck_ThreeNotify();
                    threeNotifyFlag = true;
                    duration = 1000;
                }
                else if (!tenNotifyFlag
                        && expTime < IdleTimeOut_Notify_10
                    )
                {
                    expireIdleCheck_TenNotify();
                    tenNotifyFlag = true;
                }

                // Idle time grows by the step size, not by measured clock time: with a 1800000 ms
                // timeout and 1000 ms steps, the ten-minute notice fires at idleTime 1201000 and
                // expiry at 1801000.
                idleTime = idleTime + duration;

                countTimeEvent.WaitOne((int)duration);
            }
            // Leaving because a policy process started drops the count, so the next idle period
            // starts from zero.
            idleTime = 0;
            return 0;
        }

        /// <summary>
        /// 顯示確認是否Timeout提示視窗。
        /// </summary>
        public void showCheckTimeOutForm()
        {
            if (IdleTimeOut == -1)
                return;
            // Only one confirmation form exists at a time; later calls bring it to the front until
            // closeForm clears the field.
            if (checkTimeOutForm == null)
            {
                checkTimeOutForm = new CheckTimeOutForm();
                checkTimeOutForm.initForm(
                    GUICtrl.getInstance().dsFormLib
                    , formOwner
                                );

                // The form's Show method is handed to the main form's clickMenu instead of being
                // called directly here.
                GUICtrl.getInstance().mainForm.clickMenu(new Form1.DoVoidFunc(checkTimeOutForm.Show));
            }
            else
                checkTimeOutForm.Activate();
        }

        /// <summary>
        /// 使用者登出。
        /// </summary>
        public void userLogout()
        {
            try
            {
                // Argument 0 here, against 1 on expiry; a failure is logged and not rethrown.
                CysatoDSClient.getInstance(AgentMgr.getInstance().dsSettingCtrl.init_UIRemotePortStr).trigger_do_logout(0);
            }
            catch (Exception exp)
            {
                Logger.getInstance().logException(exp);
            }
        }

        /// <summary>
        /// 超過User Timeout的之後的動作。
        /// </summary>
        public void expireIdleCheck()
        {
            Process process = new Process();
            // Starts the message program with the localized expiry text, quoted so it stays a
            // single argument; only the logout call below is guarded.
            ProcessStartInfo ps = new ProcessStartInfo(Global.DSMessageExe)
                {
                    WorkingDirectory = Global.CurrentDirectory, 
                    Arguments = "\"" + GUICtrl.getInstance().getResString("InfoMsg_IdleCheckCtrl_Msg4") + "\""
                };


            process.StartInfo = ps;
            process.Start();

            try
            {
                CysatoDSClient.getInstance(AgentMgr.getInstance().dsSettingCtrl.init_UIRemotePortStr).trigger_do_logout(1);
            }
            catch (Exception exp)
            {
                Logger.getInstance().logException(exp);
            }
        }

        /// <summary>
        /// 十分鐘提示。
        /// </summary>
        public void expireIdleCheck_TenNotify()
        {
            // Each notice builds a new IdleTimeOutMsg, so a click on it can open the confirmation
            // form through this controller.
            IdleTimeOutMsg idToMsg = new IdleTimeOutMsg(
                this
                , GUICtrl.getInstance().getResString("Agent_Sys_Title")
                , GUICtrl.getInstance().getResString("InfoMsg_IdleCheckCtrl_Msg1")
                );
            GUICtrl.getInstance().showTaskbarMsg(idToMsg);
        }

        /// <summary>
        /// 三分鐘提示。
        /// </summary>
        public void expireIdleCheck_ThreeNotify()
        {
            IdleTimeOutMsg idToMsg = new IdleTimeOutMsg(
                this
                , GUICtrl.getInstance().getResString("Agent_Sys_Title")
                , GUICtrl.getInstance().getResString("InfoMsg_IdleCheckCtrl_Msg2")
                );
            GUICtrl.getInstance().showTaskbarMsg(idToMsg);
        }

        /// <summary>
        /// 一分鐘提示。
        /// </summary>
        public void expireIdleCheck_OneNotify()
        {
            IdleTimeOutMsg idToMsg = new IdleTimeOutMsg(
                this
                , GUICtrl.getInstance().getResString("Agent_Sys_Title")
                , GUICtrl.getInstance().getResString("InfoMsg_IdleCheckCtrl_Msg3")
                );
            GUICtrl.getInstance().showTaskbarMsg(idToMsg);
        }
    }
}
