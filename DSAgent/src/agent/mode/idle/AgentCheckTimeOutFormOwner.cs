/*
 * Adapts IdleCheckCtrl to ICheckTimeOutFormOwner, so the timeout form can log the user out, read
 * the remaining milliseconds and detach itself when it closes.
 */
using DSLib.com.lanmeno.dslib.form;
using DSLib.com.lanmeno.dslib.form.retry;
using DSAgent.com.lanmeno.dsclient.debug;

namespace DSAgent.com.lanmeno.dsclient.agent.mode.idle
{
    public class AgentCheckTimeOutFormOwner:ICheckTimeOutFormOwner
    {
        private IdleCheckCtrl idCtrl;

        public AgentCheckTimeOutFormOwner(IdleCheckCtrl ctrl)
        {
            this.idCtrl = ctrl;
        }

        /// <summary>
        /// 使用者登出。
        /// </summary>
        public void userLogout()
        {
            idCtrl.userLogout();
        }

        /// <summary>
        /// 取得Timeout時間。
        /// </summary>
        /// <returns></returns>
        public long getTimeOut()
        {
            return idCtrl.getExpireTime();
        }

        public void closeForm()
        {
            // Clearing the field makes the next showCheckTimeOutForm call build a new form instead
            // of activating this closed one.
            idCtrl.checkTimeOutForm = null;
        }

    }
}
