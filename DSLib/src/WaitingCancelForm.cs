/*
 * A waiting dialog with a marquee bar, a message label and a cancel button. It is shown on its own
 * thread after a configurable delay and closed from whichever thread did the work. ShowWatingForm
 * starts that thread, which waits on showEvent for the delay and then shows the dialog unless
 * closeEvent is already set. TriggerShowNow sets showEvent to cut the delay short.
 * CloseWaitingForm sets closeEvent, and if the dialog was already committed, it waits for Shown
 * and posts Close to the form's thread. lockObj makes the show thread's "check closeEvent, set
 * showEvent" step and CloseWaitingForm's "set closeEvent, test showEvent" step exclusive, so
 * exactly one side decides whether the dialog appears.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using DSLib.com.lanmeno.dslib.util;
using DSLib.com.lanmeno.dslib;
using System.Globalization;

namespace DSLib.com.lanmeno.dslib.form {
    public partial class WaitingCancelForm : Form, ILanguageForm, IWaitingForm {
        /// <summary>
        /// Set in the constructor and ended in FormClosed, so workTime includes the show delay and
        /// not only the time the dialog was visible.
        /// </summary>
        public System.DateTime workTime_Start;

        public System.DateTime workTime_End;

        public System.TimeSpan workTime;

        private DSFormLib dsLib = null;

        private Thread ownerThread = null;
        /// <summary>
        /// When false, cancel only disables the button and sets isCancel; closing is then left to
        /// whoever reads IsCancel.
        /// </summary>
        private bool _cancelImmediate = false;
        public bool isCancel = false;

        /// <summary>
        /// showEvent both ends the delay early and, once the show thread sets it under lockObj,
        /// marks that the dialog will be shown. closeEvent is set only by CloseWaitingForm and is
        /// checked after the wait.
        /// </summary>
        public ManualResetEvent showEvent = new ManualResetEvent(false);
        public ManualResetEvent closeEvent = new ManualResetEvent(false);

        private object lockObj = new object();

        /// <summary>
        /// dsLib is used right away here, so it must not be null.
        /// </summary>
        public WaitingCancelForm(DSFormLib lib) {
            dsLib = lib;
            InitializeComponent();
            dsLib.RTLComponent(this);

            dsLib.setPictureBoxImage(pictureBox1, "Logo_Bar");
            workTime_Start = System.DateTime.Now;
        }

        #region ILanguageForm 成員

        /// <summary>
        /// The stored title tag and message are reapplied so that they are resolved again in the
        /// new culture.
        /// </summary>
        void ILanguageForm.changeLanguage(CultureInfo info) {

            if (ownerThread != null) {
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }

            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WaitingCancelForm));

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

        public bool IsCancel {
            get {
                return isCancel;
            }
        }

        /// <summary>
        /// Runs on the form's thread from a click or Escape. Disabling the button keeps a second
        /// press from repeating the request.
        /// </summary>
        private void cancelJB_Click(object sender, EventArgs e) {
            cancelJB.Enabled = false;
            isCancel = true;
            if (_cancelImmediate) {
                Close();
            }
        }

        private void WaitingCancelForm_FormClosing(object sender, FormClosingEventArgs e) {
        }

        string titleTag;
        /// <summary>
        /// The tag is kept so that changeLanguage can look up the text again.
        /// </summary>
        public void setTitleTag(string t) {
            titleTag = t;
            this.Text = dsLib.getResString(titleTag);
        }

        string msg;
        System.DateTime msgSetTime = System.DateTime.MinValue;
        /// <summary>
        /// A call within 15 ms of the last accepted one is dropped. For example, calls at 0, 10 and
        /// 20 ms show the first and third messages. msgSetTime starts at MinValue, so the first
        /// call always passes. From another thread, the text is posted with BeginInvoke and the
        /// caller does not wait.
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
        /// Updates the message with no throttle, but it still resets msgSetTime, so a setMsg within
        /// 15 ms after it is dropped.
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


        /// <summary>
        /// Returns at once. The new thread takes the owner's culture so that resources load in the
        /// current language.
        /// </summary>
        public void ShowWatingForm() {
            showDialogThread = dsLib.newThread(new ThreadStart(ShowWatingForm_Thread));
            if (dsLib.getFormOwner() != null) {
                showDialogThread.CurrentCulture = dsLib.getFormOwner().getCurrentCultureInfo();
                showDialogThread.CurrentUICulture = dsLib.getFormOwner().getCurrentCultureInfo();
            }
            showDialogThread.Start();
        }

        public Thread showDialogThread = null;
        /// <summary>
        /// The wait is the delay in seconds times 1000 plus 15 ms; for example, a delay of 2 waits
        /// up to 2015 ms. In UI debug mode there is no wait. CloseWaitingForm does not set
        /// showEvent, so a close during the wait is only seen when the wait ends.
        /// </summary>
        public void ShowWatingForm_Thread() {

            try {

                if (!dsLib.getFormOwner().isUIDebug())
                    showEvent.WaitOne(dsLib.getFormOwner().getWorkingDialogDelaySecond() * 1000 + 15);

                lock (lockObj) {
                    // When the close came first, no dialog is shown. isShown and isClosed are set
                    // so that the polling loops in TriggerShowNow and CloseWaitingForm end.
                    if (closeEvent.WaitOne(0)) {
                        isShown = true;
                        isClosed = true;
                        return;
                    }
                    showEvent.Set();
                }
                if (WaitingForm.RunsOwnLoop) {
                    // As WaitingForm: Mono's ShowDialog would race the other threads' forms.
                    Application.Run(this);
                } else if (thisOwner != null) {
                    ShowDialog(thisOwner);
                } else {
                    ShowDialog();
                }

                // Reached when the dialog's loop returns, that is, after the form has closed.
                isClosed = true;

            } catch (Exception e) {
                // Marking the form as shown and closed releases both polling loops even though no
                // dialog ran.
                showEvent.Reset();
                isShown = true;
                dsLib.writeException(e);
                isClosed = true;
            }
        }

        /// <summary>
        /// Pumps messages until Shown fires, or the show thread fails or skips the dialog for a
        /// close. There is no timeout.
        /// </summary>
        public void TriggerShowNow() {
            lock (lockObj) {
                showEvent.Set();
            }
            while (!isShown) {
                Application.DoEvents();
                Thread.Sleep(100);
            }
        }

        public IWin32Window thisOwner = null;
        public void setOwner(IWin32Window o) {
            thisOwner = o;
        }

        public bool isShown = false;
        protected bool isClosed = false;


        /// <summary>
        /// If showEvent is still unset, the show thread has not committed. It will see closeEvent
        /// after its wait and skip the dialog, so there is nothing to close. showEvent may also be
        /// set by TriggerShowNow before the thread commits; that case takes the waiting path and
        /// ends when the thread sets isShown on skipping.
        /// </summary>
        public bool CloseWaitingForm() {
            lock (lockObj) {
                closeEvent.Set();
                if (!showEvent.WaitOne(0))
                    return true;
            }

            // Close is only sent once Shown has run, or once the show thread has set isShown after
            // skipping or failing.
            while (!isShown) {
                Application.DoEvents();
                Thread.Sleep(100);
            }

            ISynchronizeInvoke i = (ISynchronizeInvoke)this;
            if (i.InvokeRequired) {
                MethodInvoker method = new MethodInvoker(Close);
                i.BeginInvoke(method, null);
            } else {
                Close();
            }

            DateTime tt = DateTime.Now;
            // Close is retried about every 100 ms for up to 3000 ms, roughly 30 attempts, until
            // the show thread reports isClosed. The method returns true on every path.
            while (!isClosed && (DateTime.Now - tt).TotalMilliseconds < 3000) {
                Application.DoEvents();
                Thread.Sleep(100);
                // Mono reports InvokeRequired for a closed form whose window is gone, and its
                // BeginInvoke then throws, so a close that finished during the pause stops here.
                if (isClosed)
                    break;
                i = (ISynchronizeInvoke)this;
                if (i.InvokeRequired) {
                    MethodInvoker method = new MethodInvoker(Close);
                    i.BeginInvoke(method, null);
                } else {
                    Close();
                }
            }
            if (!isClosed) {
                // 아마 ShowDialog가 실행되지 않아 Close가 안닫히는 상황일 수 있음
                // 따라서 강제 종료해버림
                try {
                    showDialogThread.Abort();
                } catch (Exception) {

                }
            }

            return true;
        }

        /// <summary>
        /// This runs on the show thread, so ownerThread becomes that thread. The window handle is
        /// passed to disable the close button.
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
        /// isShown is set after formShown, so the waiting loops go on only once that call has
        /// finished.
        /// </summary>
        private void WaitingCancelForm_Shown(object sender, EventArgs e) {
            dsLib.formShown(this);
            isShown = true;
        }

        private void WaitingCancelForm_KeyDown(object sender, KeyEventArgs e) {
            // KeyPreview is on, so Escape reaches the form even when a child control has focus.
            if (e.KeyCode == Keys.Escape) {
                cancelJB_Click(sender, null);
            }
        }

        private void pictureBox1_Paint(object sender, PaintEventArgs e) {
            global::DSLib.com.lanmeno.dslib.util.GUIUtil.PictureBox_Fix_DPI_Paint(sender, e);
        }
    }
}
