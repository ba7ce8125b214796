using System;

namespace DSLib.com.lanmeno.dslib.form.retry
{
    /// <summary>
    /// Idle time-out warning: counts down the owner's remaining time each second, lets the user
    /// sign out now or go on working, and closes by itself when the time is up.
    /// </summary>
    public class CheckTimeOutForm : CountdownForm
    {
        private ICheckTimeOutFormOwner owner;
        private System.Windows.Forms.Timer countTimer;

        public CheckTimeOutForm() : base("CheckTimeOutForm", " 閒置逾時 ", "您已閒置一段時間，系統將在倒數結束時自動登出。", 36)
        {
            addButton("continueJB", "繼續使用", 196, 85, 0, delegate { Close(); });
            addButton("logoutJB", "立即登出", 289, 85, 1, delegate
            {
                owner.userLogout();
                Close();
            });
            countTimer = new System.Windows.Forms.Timer(components);
            countTimer.Interval = 1000;
            countTimer.Tick += new EventHandler(countTimer_Tick);
            Load += delegate { countTimer.Start(); };
            // The owner drops its reference, so the next warning builds a new window.
            FormClosed += delegate
            {
                countTimer.Stop();
                owner.closeForm();
            };
        }

        public void initForm(DSFormLib lib, ICheckTimeOutFormOwner o)
        {
            owner = o;
            initCountdown(lib, owner.getTimeOut());
        }

        /// <summary>
        /// getTimeOut is the time left in milliseconds; at zero or below the window closes.
        /// </summary>
        private void countTimer_Tick(object sender, EventArgs e)
        {
            showTimeLeft(owner.getTimeOut());
            if (owner.getTimeOut() <= 0)
            {
                Close();
            }
        }
    }
}
