/*
 * The same waiting dialog, but ShowWatingForm shows it modally on the calling thread and blocks
 * there until it closes. The stopEvent wait and the isShowWaitingForm and isCloseWaitingForm
 * flags, all guarded by lockObj, decide whether the dialog appears at all. FormClosing refuses
 * every close until isClose is set, so closing goes through CloseWaitingForm, which works once
 * only. If the dialog appears only after a close was requested, the Shown handler closes it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using DSLib.com.lanmeno.dslib.util;
using DSLib.com.lanmeno.dslib;
using System.Globalization;

namespace DSLib.com.lanmeno.dslib.form {
    public partial class WaitingCancelForm_Old : Form, ILanguageForm, IWaitingForm {
        /// <summary>
        /// Timed from construction, so workTime also counts the show delay.
        /// </summary>
        public System.DateTime workTime_Start;

        public System.DateTime workTime_End;

        public System.TimeSpan workTime;

        private DSFormLib dsLib = null;

        private Thread ownerThread = null;
        private bool _cancelImmediate = false;
        public Thread showDialogThread = null;
        public bool isCancel = false;

        /// <summary>
        /// This wakes the delay wait in ShowWatingForm; it is set by TriggerShowNow and
        /// CloseWaitingForm.
        /// </summary>
        public ManualResetEvent stopEvent = new ManualResetEvent(false);

        private object lockObj = new object();

        public WaitingCancelForm_Old(DSFormLib lib) {
            dsLib = lib;
            InitializeComponent();
            dsLib.RTLComponent(this);

            dsLib.setPictureBoxImage(pictureBox1, "Logo_Bar");
            workTime_Start = System.DateTime.Now;
        }

        #region ILanguageForm 成員

        /// <summary>
        /// Reapplies the stored title tag and message so that they are resolved again in the new
        /// culture.
        /// </summary>
        void ILanguageForm.changeLanguage(CultureInfo info) {

            if (ownerThread != null) {
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }

            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WaitingCancelForm_Old));

            resources.ApplyResources(this, "$this");
            dsLib.ApplyResouce(this, resources);
            dsLib.ApplyResouce(components, resources); // 直接置換control

            if (titleTag != null) {
                setTitleTag(titleTag);
            }

            if (msg != null) {
                setMsg(msg);
            }

            dsLib.RTLComponent(this);

        }

        #endregion

        public void setVisible(bool isVisible) {
            this.Visible = isVisible;
        }

        public bool CancelImmediate {
            set {
                _cancelImmediate = value;
            }
            get {
                return _cancelImmediate;
            }
        }

        public void setShowDialogThread(Thread t) {
            showDialogThread = t;
        }

        public bool IsCancel {
            get {
                return isCancel;
            }
        }

        /// <summary>
        /// With CancelImmediate, the close goes through CloseWaitingForm. That sets isClose, so the
        /// FormClosing guard lets it pass.
        /// </summary>
        private void cancelJB_Click(object sender, EventArgs e) {
            cancelJB.Enabled = false;
            isCancel = true;
            if (_cancelImmediate) {
                CloseWaitingForm();
            }
        }

        /// <summary>
        /// Until CloseWaitingForm has set isClose, a close from the system menu or any other Close
        /// call is cancelled.
        /// </summary>
        private void WaitingCancelForm_FormClosing(object sender, FormClosingEventArgs e) {
            if (!isClose) {
                e.Cancel = true;
                return;
            }
        }

        string titleTag;
        public void setTitleTag(string t) {
            titleTag = t;
            this.Text = dsLib.getResString(titleTag);
        }

        string msg;
        System.DateTime msgSetTime = System.DateTime.MinValue;
        /// <summary>
        /// A call within 15 ms of the last accepted one is dropped; the first call passes because
        /// msgSetTime starts at MinValue.
        /// </summary>
        public void setMsg(string m) {
            if ((DateTime.Now - msgSetTime).TotalMilliseconds < 15)
                return;
            msgSetTime = System.DateTime.Now;
            msg = m;
            if (msgTF.InvokeRequired) {
                msgTF.BeginInvoke(new MethodInvoker(delegate { msgTF.Text = m; }));
            } else {
                msgTF.Text = msg;
            }
        }

        public void setMsg(string format, params object[] args) {
            setMsg(string.Format(format, args));
        }

        /// <summary>
        /// Not throttled, but it resets msgSetTime, so a setMsg right after it may be dropped.
        /// </summary>
        public void setMsgDontSkip(string m) {
            msgSetTime = System.DateTime.Now;
            msg = m;
            if (msgTF.InvokeRequired) {
                msgTF.BeginInvoke(new MethodInvoker(delegate { msgTF.Text = m; }));
            } else {
                msgTF.Text = msg;
            }
        }

        public void setMsgDontSkip(string format, params object[] args) {
            setMsgDontSkip(string.Format(format, args));
        }

        bool isCloseWaitingForm = false;
        bool isShowWaitingForm = false;
        /// <summary>
        /// The check and set under lockObj ensure that either CloseWaitingForm sees
        /// isShowWaitingForm and waits for Shown, or this method sees isCloseWaitingForm and
        /// returns without showing.
        /// </summary>
        public void ShowWatingForm() {
            if (!dsLib.getFormOwner().isUIDebug())
                stopEvent.WaitOne(dsLib.getFormOwner().getWorkingDialogDelaySecond() * 1000 + 15);

            lock (lockObj) {
                if (isCloseWaitingForm)
                    return;
                isShowWaitingForm = true;                
            }
            if (thisOwner != null) {
                ShowDialog(thisOwner);
            } else {
                ShowDialog();
            }            
        }

        /// <summary>
        /// Pumps the caller's messages until Shown fires or a close is requested. There is no
        /// timeout.
        /// </summary>
        public void TriggerShowNow() {
            lock (lockObj) {
                stopEvent.Set();
                if (isCloseWaitingForm)
                    return;
            }
            while (!isShown && !isCloseWaitingForm) {
                Application.DoEvents();
                Thread.Sleep(100);
            }
        }

        public IWin32Window thisOwner = null;
        public void setOwner(IWin32Window o) {
            thisOwner = o;
        }

        public bool isShown = false;

        private bool isClose = false;
        
        /// <summary>
        /// Returns false on a repeated call. If the show had not committed, it returns false and
        /// ShowWatingForm skips the dialog. If it had, it polls every 50 ms for up to 3000 ms for
        /// Shown while holding lockObj, and returns true only when Shown did not arrive. Because
        /// isCloseWaitingForm is set, the Shown handler then closes the form itself.
        /// </summary>
        public bool CloseWaitingForm() {
            lock (lockObj) {
                if (isClose)
                    return false;
                isCloseWaitingForm = true;                
                stopEvent.Set();
                thisOwner = null;
                isClose = true;

                // When CloseWaitingForm is called now but ShowWatingForm is called some milliseconds later, the thread is suspended.
                // So, in this case, we need to wait until it is shown in ShowWatingForm.                
                if (isShowWaitingForm) {
                    DateTime start_time = DateTime.Now;

                    TimeSpan timed = System.DateTime.Now - start_time;

                    while (!isShown && timed.TotalMilliseconds < 3000) {
                        Application.DoEvents();
                        Thread.Sleep(50);

                        timed = System.DateTime.Now - start_time;
                    }
                    //这个必须等待Dialog 出现!

                    if (!isShown) {
                        return true;
                    }

                    // Close is posted to the dialog's thread when called from elsewhere. isClose
                    // is already true, so FormClosing allows it.
                    ISynchronizeInvoke i = (ISynchronizeInvoke)this;
                    if (i.InvokeRequired) {
                        MethodInvoker method = new MethodInvoker(Close);
                        i.BeginInvoke(method, null);
                    } else {
                        Close();
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Records the thread showing the dialog for changeLanguage, disables the close button
        /// through the handle, and registers for language changes.
        /// </summary>
        private void WaitingCancelForm_Load(object sender, EventArgs e) {
            ownerThread = Thread.CurrentThread;
            dsLib.getGUtilCtrl().disableCloseButton((int)this.Handle);
            dsLib.putToLangUIList(this);
        }

        private void WaitingCancelForm_FormClosed(object sender, FormClosedEventArgs e) {
            dsLib.removeFromLangUIList(this);
            workTime_End = System.DateTime.Now;
            workTime = workTime_End - workTime_Start;
        }

        /// <summary>
        /// A close requested before the dialog appeared is completed here, and formShown is
        /// skipped.
        /// </summary>
        private void WaitingCancelForm_Shown(object sender, EventArgs e) {
            isShown = true;
            if (isCloseWaitingForm) {
                Close();
                return;
            }
            dsLib.formShown(this);
        }

        private void WaitingCancelForm_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Escape) {
                // Escape takes the same path as the cancel button.
                cancelJB_Click(sender, null);
            }
        }

        private void pictureBox1_Paint(object sender, PaintEventArgs e) {
            GUIUtil.PictureBox_Fix_DPI_Paint(sender, e);
        }
    }
}
