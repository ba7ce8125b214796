/*
 * Shows a modal progress dialog on its own thread after a configurable delay, and lets other
 * threads hurry, close or re-show it. ShowWatingForm starts a thread that waits on showEvent.
 * Under lockObj, that thread then either gives up because closeEvent is already set, or sets
 * showEvent and enters the modal loop. TriggerShowNow sets showEvent early, and CloseWaitingForm
 * sets closeEvent; both pump messages while polling isShown, which the Shown handler sets.
 * CloseWaitingForm then closes the form across threads, retries for up to 3 seconds while watching
 * isClosed, and aborts showDialogThread if the form stays open.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib.util;
using System.Threading;

namespace DSLib.com.lanmeno.dslib.form {
  public partial class WaitingForm : Form, ILanguageForm, IWaitingForm {
    public DateTime workTime_Start;
    public DateTime workTime_End;
    public TimeSpan workTime;
    private DSFormLib dsLib;
    private Thread ownerThread;
    public Thread showDialogThread;
    /// <summary>
    /// Time of the last accepted setMsg; starting at MinValue lets the first call pass the 15 ms
    /// throttle.
    /// </summary>
    private DateTime msgSetTime = DateTime.MinValue;
    private String titleTag;
    private String msg;
    /// <summary>
    /// Ends the show thread's delay early when set, and once set tells CloseWaitingForm that it
    /// must wait for isShown instead of returning at once.
    /// </summary>
    public ManualResetEvent showEvent = new ManualResetEvent(false);
    /// <summary>
    /// Set by CloseWaitingForm; a show thread that finds it set after its delay returns without
    /// displaying the form.
    /// </summary>
    public ManualResetEvent closeEvent = new ManualResetEvent(false);
    protected Boolean isClosed;
    /// <summary>
    /// Makes the show thread's check of closeEvent and its setting of showEvent one step, so a
    /// close request cannot slip between them.
    /// </summary>
    private object lockObj = new object();
    public Boolean isShown;
    public IWin32Window thisOwner;

    /// <summary>
    /// Under Mono the dialog's own thread runs it in a plain message loop: Mono's ShowDialog
    /// disables every open form of every thread from the dialog's thread and, at close,
    /// re-enables and repaints them there, racing their own threads in its X11 driver (the
    /// "Collection was modified" of Hwnd.AddInvalidArea, native crashes). .NET's modal loop
    /// touches only the windows of its own thread, which here hold just this dialog.
    /// </summary>
    internal static readonly bool RunsOwnLoop = Type.GetType("Mono.Runtime") != null;

    public WaitingForm(DSFormLib lib) {
      this.dsLib = lib;
      this.InitializeComponent();      
      this.dsLib.RTLComponent(this);
      this.dsLib.setPictureBoxImage(this.pictureBox1, "Logo_Bar");
      this.workTime_Start = DateTime.Now;
    }

    /// <summary>
    /// Sets the dialog thread's culture, reapplies localized resources, and re-resolves the stored
    /// title tag and message; the re-sent message still passes through setMsg's 15 ms throttle.
    /// </summary>
    void ILanguageForm.changeLanguage(CultureInfo info) {
      if (ownerThread != null) {
        this.ownerThread.CurrentCulture = info;
        this.ownerThread.CurrentUICulture = info;
      }
      ComponentResourceManager resources = new ComponentResourceManager(typeof(WaitingForm));
      resources.ApplyResources(this, "$this");
      this.dsLib.ApplyResouce(this, resources);
      this.dsLib.ApplyResouce(this.components, resources);
      if (titleTag != null) {
        this.setTitleTag(titleTag);
      }
      if (msg != null) {
        this.setMsg(msg);
      }
      this.dsLib.RTLComponent(this);
    }

    public void setVisible(bool isVisible) {
      this.Visible = isVisible;
    }

    public void setShowDialogThread(Thread t) {
      this.showDialogThread = t;
    }
    public void setTitleTag(String t) {
      this.titleTag = t;
      this.Text = dsLib.getResString(titleTag);
    }

    public void setMsg(String m) {
      // Drops messages that arrive less than 15 ms after the last accepted one, without storing
      // them; for example, with calls at 0 ms and 10 ms, the first text stays shown and msg is
      // unchanged.
      if ((!DateTime.Now.Subtract(msgSetTime).TotalMilliseconds.Equals(Double.NaN)) && (DateTime.Now.Subtract(msgSetTime).TotalMilliseconds < 15)) {
        return;
      }
      msgSetTime = DateTime.Now;
      this.msg = m;
      // From a thread other than the dialog's, the label update is queued to the form's thread
      // with the captured text.
      if (this.InvokeRequired) {
        this.BeginInvoke((MethodInvoker)delegate { this.msgTF.Text = m; });
      } else {
        this.msgTF.Text = msg;
      }
    }

    public void setMsg(String format, params Object[] args) {
      this.setMsg(String.Format(format, args));
    }

    public Boolean IsCancel {
      get {
        return false;
      }
    }

    /// <summary>
    /// Returns at once; the showing runs on a new thread that takes the form owner's culture.
    /// </summary>
    public void ShowWatingForm() {
      

      Thread t = dsLib.newThread(new ThreadStart(ShowWatingForm_Thread));
      if (dsLib.getFormOwner() != null) {
        t.CurrentCulture = dsLib.getFormOwner().getCurrentCultureInfo();
        t.CurrentUICulture = dsLib.getFormOwner().getCurrentCultureInfo();
      }
      t.Start();
    }

    public void ShowWatingForm_Thread() {
      try {
        // Waits the configured delay plus 15 ms (2 seconds gives 2015 ms) unless TriggerShowNow
        // sets showEvent first; UI debug mode shows without the delay.
        if (!dsLib.getFormOwner().isUIDebug()) {
          this.showEvent.WaitOne(dsLib.getFormOwner().getWorkingDialogDelaySecond() * 1000 + 15);
        }
        lock (lockObj) {
          // A close requested before this point skips the dialog; setting isShown and isClosed
          // ends the polling loops in TriggerShowNow and CloseWaitingForm.
          if (this.closeEvent.WaitOne(0)) {
            isShown = true;
            isClosed = true;
            return;
          }
          this.showEvent.Set();
        }

        if (RunsOwnLoop) {
          Application.Run(this);
        } else if (this.thisOwner == null) {
          this.ShowDialog();
        } else {
          this.ShowDialog(thisOwner);
        }
        // Reached when the modal loop ends; this is what CloseWaitingForm's retry loop waits for.
        isClosed = true;
      } catch (Exception e) {
        this.showEvent.Reset();
        isShown = true;
        dsLib.writeException(e);
      }
    }
    /// <summary>
    /// Blocks the caller, pumping its messages every 100 ms, until the dialog is shown or the show
    /// thread has given up.
    /// </summary>
    public void TriggerShowNow() {
      lock (lockObj) {
        this.showEvent.Set();
      }
      while (!isShown) {
        Application.DoEvents();
        Thread.Sleep(100);
      }
    }

    public void TriggerReShowNow() {
      dsLib.newThread(new ThreadStart(TriggerReShowNow_Thread)).Start();
    }
    public void TriggerReShowNow_Thread() {
      if (this.thisOwner == null) {
        this.ShowDialog();
      } else {
        this.ShowDialog(thisOwner);
      }
    }

    public void setOwner(IWin32Window o) {
      this.thisOwner = o;
    }

    public Boolean CloseWaitingForm() {
      lock (lockObj) {
        this.closeEvent.Set();
        // An unset showEvent means the show thread has not committed and will find closeEvent set,
        // so there is nothing to close.
        if (!this.showEvent.WaitOne(0)) {
          return true;
        }
      }

      while (!isShown) {
        Application.DoEvents();
        Thread.Sleep(100);
      }

      // Close has to run on the form's thread, so from any other thread it is posted there.
      ISynchronizeInvoke sync = (ISynchronizeInvoke)this;
      if (sync.InvokeRequired) {
        MethodInvoker inv = delegate { this.Close(); };
        sync.BeginInvoke(inv, null);
      } else {
        this.Close();
      }

      // Retries the close every 100 ms for up to 3000 ms, until the modal loop ends and sets
      // isClosed.
      DateTime start = DateTime.Now;
      while (!isClosed && (DateTime.Now.Subtract(start).TotalMilliseconds < 3000)) {
        Application.DoEvents();
        Thread.Sleep(100);
        // Mono reports InvokeRequired for a closed form whose window is gone, and its
        // BeginInvoke then throws, so a close that finished during the pause stops here.
        if (isClosed)
          break;
        sync = (ISynchronizeInvoke)this;
        if (sync.InvokeRequired) {
          MethodInvoker inv = delegate { this.Close(); };
          sync.BeginInvoke(inv, null);
        } else {
          this.Close();
        }
      }
      // A dialog still open after 3 seconds has its showDialogThread aborted, and any exception
      // from Abort is ignored.
      if (!isClosed) {
        try {
          this.showDialogThread.Abort();
        } catch (Exception) {

        }
      }

      return true;
    }

    private void WaitingForm_Load(object sender, EventArgs e) {
      // Records the thread running the dialog so that changeLanguage can set its culture.
      this.ownerThread = Thread.CurrentThread;
      dsLib.getGUtilCtrl().disableCloseButton(this.Handle.ToInt32());
      dsLib.putToLangUIList(this);
    }

    private void WaitingForm_FormClosed(object sender, FormClosedEventArgs e) {
      dsLib.removeFromLangUIList(this);
      workTime_End = DateTime.Now;
      workTime = workTime_End.Subtract(workTime_Start);
    }

    private void WaitingForm_Shown(object sender, EventArgs e) {
      this.dsLib.formShown(this);
      // Releases the polling loops in TriggerShowNow and CloseWaitingForm.
      this.isShown = true;
    }

    private void pictureBox1_Paint(object sender, PaintEventArgs e) {
      global::DSLib.com.lanmeno.dslib.util.GUIUtil.PictureBox_Fix_DPI_Paint(sender, e);
    }
  }
}
