using DSLib.com.lanmeno.dslib.form.retry.data;

namespace DSLib.com.lanmeno.dslib.form.retry
{
    /// <summary>
    /// Countdown to a forced sign-in again, driven by EnforceReloginCtrl: the time left, a
    /// sign-in-now button, and a reminder that hides the window until the chosen number of
    /// minutes remain.
    /// </summary>
    public class EnforceReloginForm : CountdownForm
    {
        private EnforceReloginCtrl ctrl;

        public EnforceReloginForm() : base("EnforceReloginForm", " 重新登入 ", "系統將在倒數結束時要求重新登入，請先儲存您的工作。", 48)
        {
            addEnforceRow(delegate(int minutes) { ctrl.setReNotifyTime(minutes); }, "reloginJB", "立即重新登入", delegate
            {
                IEnforceReloginFormOwner owner = ctrl.owner;
                ctrl.cancelCtrl();
                owner.userRelogin();
            });
        }

        /// <summary>
        /// afterTime is in minutes. Called again when the countdown restarts on an open window.
        /// </summary>
        public void initForm(DSFormLib lib, EnforceReloginCtrl c, int afterTime)
        {
            ctrl = c;
            initCountdown(lib, afterTime * 60 * 1000);
        }

        public void CloseEnforceReloginForm()
        {
            closeEnforceForm();
        }
    }
}
