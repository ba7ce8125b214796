using DSLib.com.lanmeno.dslib.form.retry.data;

namespace DSLib.com.lanmeno.dslib.form.retry
{
    /// <summary>
    /// Countdown to a forced sign-out, driven by EnforceLogoutCtrl: the time left, a sign-out-now
    /// button, and a reminder that hides the window until the chosen number of minutes remain.
    /// </summary>
    public class EnforceLogoutForm : CountdownForm, IEnforceForm
    {
        private EnforceLogoutCtrl ctrl;

        public EnforceLogoutForm() : base("EnforceLogoutForm", " 強制登出 ", "系統將在倒數結束時強制登出，請先儲存您的工作。", 48)
        {
            addEnforceRow(delegate(int minutes) { ctrl.setReNotifyTime(minutes); }, "logoutJB", "立即登出", delegate
            {
                IEnforceLogoutFormOwner owner = ctrl.owner;
                ctrl.cancelCtrl();
                owner.userLogout();
            });
        }

        /// <summary>
        /// afterTime is in minutes. Called again when the countdown restarts on an open window.
        /// </summary>
        public void initForm(DSFormLib lib, EnforceLogoutCtrl c, int afterTime)
        {
            ctrl = c;
            initCountdown(lib, afterTime * 60 * 1000);
        }

        protected override void setOwnerTexts()
        {
            msgTF.Text = ctrl.getEnforceReason();
        }
    }
}
