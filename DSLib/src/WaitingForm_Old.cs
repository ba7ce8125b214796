/*
 * Shows a delayed modal progress dialog on the calling thread, which blocks in ShowWatingForm
 * until the form closes. It first waits on stopEvent for the configured delay. Then, under
 * lockObj, it either returns because a close was requested or marks isShowWaitingForm and enters
 * the modal dialog. TriggerShowNow sets stopEvent to end the delay and pumps messages until the
 * Shown handler sets isShown. CloseWaitingForm sets the close flag and stopEvent; if showing was
 * committed, it waits for isShown before closing the form across threads. The Shown handler closes
 * any form whose close was requested first.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib.util;

namespace DSLib.com.lanmeno.dslib.form {
  public partial class WaitingForm_Old : Form, ILanguageForm, IWaitingForm {
    public DateTime workTime_Start;
    public DateTime workTime_End;
    public TimeSpan workTime;
    private DSFormLib dsLib;
    private Thread ownerThread;
    public Thread showDialogThread;
    private DateTime msgSetTime = DateTime.MinValue;
    private string titleTag;
    private string msg;
    /// <summary>
    /// Ends the delay wait early; it is set by both TriggerShowNow and CloseWaitingForm.
    /// </summary>
    public ManualResetEvent stopEvent = new ManualResetEvent(false);
    private object lockObj = new object();
    /// <summary>
    /// Close requested; it is checked under lockObj by ShowWatingForm and again by the Shown
    /// handler.
    /// </summary>
    private bool isCloseWaitingForm;
    /// <summary>
    /// True once ShowWatingForm has committed to showing, which tells CloseWaitingForm that it has
    /// to wait for the form.
    /// </summary>
    private bool isShowWaitingForm = false;
    public IWin32Window thisOwner;
    public bool isShown;

    public WaitingForm_Old(DSFormLib lib) {
      this.dsLib = lib;
      this.InitializeComponent();
      this.dsLib.RTLComponent(this);
      this.dsLib.setPictureBoxImage(this.pictureBox1, "Logo_Bar");
      this.workTime_Start = DateTime.Now;
    }

    void ILanguageForm.changeLanguage(CultureInfo info) {
      if (ownerThread != null) {
        this.ownerThread.CurrentCulture = info;
        this.ownerThread.CurrentUICulture = info;
      }
      ComponentResourceManager resources = new ComponentResourceManager(typeof(WaitingForm_Old));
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
      // Ignores messages less than 15 ms after the last accepted one; for example, calls at 0 ms
      // and 10 ms keep the first text.
      if ((!DateTime.Now.Subtract(msgSetTime).TotalMilliseconds.Equals(Double.NaN)) && ( DateTime.Now.Subtract(msgSetTime).TotalMilliseconds < 15)) {
        return;
      }
      msgSetTime = DateTime.Now;
      this.msg = m;
      if (this.msgTF.InvokeRequired) {
        MethodInvoker inv = delegate { this.msgTF.Text = m; };
        this.msgTF.BeginInvoke(inv);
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

    public void ShowWatingForm() {
    
      if (!dsLib.getFormOwner().isUIDebug()) {
        // Blocks the caller for the delay plus 15 ms unless stopEvent is set first; UI debug mode
        // skips the wait.
        this.stopEvent.WaitOne(dsLib.getFormOwner().getWorkingDialogDelaySecond() * 1000 + 15);
      }
      lock (lockObj) {
        if (this.isCloseWaitingForm) {
          return;
        }
        isShowWaitingForm = true;
      }

      if (this.thisOwner == null) {
        this.ShowDialog();
      } else {
        this.ShowDialog(thisOwner);
      }
    }

    /// <summary>
    /// Setting stopEvent under the lock ends the delay; if a close was already requested, the
    /// method returns without waiting.
    /// </summary>
    public void TriggerShowNow() {
      lock (lockObj) {
        this.stopEvent.Set();
        if (this.isCloseWaitingForm) {
          return;
        }
      }
      // Pumps messages every 100 ms until the Shown handler runs or a close is requested.
      while (!isShown && !isCloseWaitingForm) {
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

      lock (lockObj){
        this.isCloseWaitingForm = true;
        this.stopEvent.Set();

        // Without a committed show, ShowWatingForm will see the close flag and return, so nothing
        // is closed here.
        if (isShowWaitingForm) {
          DateTime start = DateTime.Now;
          TimeSpan v = DateTime.Now.Subtract(start);
          // Holds lockObj while pumping messages every 50 ms for up to 3000 ms, until the form is
          // shown.
          while (!isShown && v.TotalMilliseconds < 3000) {
            Application.DoEvents();
            Thread.Sleep(50);
            v = DateTime.Now.Subtract(start);
          }
          // Gives up after 3 seconds with true; the Shown handler then closes the form when it
          // finally appears.
          if (!isShown) {
            return true;
          }

          ISynchronizeInvoke sync = (ISynchronizeInvoke) this;
          if (sync.InvokeRequired) {
            MethodInvoker inv = delegate { this.Close(); };
            sync.BeginInvoke(inv, null);
          } else {
            this.Close();
          }
        }
        // Returns false both after a posted close and when no show was committed.
        return false;
      }
    }

    void WaitingForm_Load(object sender, EventArgs e) {
      // Records the thread running the dialog so that changeLanguage can set its culture.
      this.ownerThread = Thread.CurrentThread;
      dsLib.getGUtilCtrl().disableCloseButton(this.Handle.ToInt32());
      dsLib.putToLangUIList(this);
    }

    void WaitingForm_FormClosed(object sender, FormClosedEventArgs e) {
      dsLib.removeFromLangUIList(this);
      workTime_End = DateTime.Now;
      workTime = workTime_End.Subtract(workTime_Start);
    }

    void WaitingForm_Shown(object sender, EventArgs e) {
      this.isShown = true;
      // Handles a close requested before the form appeared, including one that CloseWaitingForm
      // gave up on.
      if (isCloseWaitingForm) {
        this.Close();
        return;
      }
      this.dsLib.formShown(this);
    }

    void pictureBox1_Paint(object sender, PaintEventArgs e) {
      GUIUtil.PictureBox_Fix_DPI_Paint(sender, e);
    }
  }
}
