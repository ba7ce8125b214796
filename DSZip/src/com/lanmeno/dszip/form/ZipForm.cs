using System;
using System.Threading;
using System.Windows.Forms;
using DSZip.com.lanmeno.dszip.form.ctrl;
using DSZip.com.lanmeno.dszip.util;

namespace DSZip.com.lanmeno.dszip.form
{
    /// <summary>
    /// The progress window of a pack or unpack: the files and bytes done out of the totals and
    /// the file being worked on. The action runs on its own thread once the window shows; the
    /// window can't be closed while it runs, and shows the result with its Close button after.
    /// </summary>
    public partial class ZipForm : Form
    {
        public ZipCtrl zipCtrl;

        public long totalFileCount = 0;
        public long currentFileCount = 0;
        public long totalCount = 0;
        public long currentCount = 0;

        private bool isWorking = false;

        public ZipForm()
        {
            InitializeComponent();
        }

        public void initZipForm(ZipCtrl ctrl)
        {
            zipCtrl = ctrl;
            zipCtrl.setZipForm(this);

            this.Text = ctrl.getTitle();
            this.lblAction.Text = ctrl.getAction();
            this.lblFiles.Text = GUICtrl.getInstance().getResString("ZipForm_Msg1");
            this.lblBytes.Text = GUICtrl.getInstance().getResString("ZipForm_Msg2");
            this.btnClose.Text = GUICtrl.getInstance().getResString("ZipForm_Msg5");
            this.btnClose.Enabled = false;
            updateFileCount(0);
            updateCount(0);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            isWorking = true;
            ProjectGlobal.getInstance().disableCloseButton(this.Handle.ToInt32());
            Thread t = new Thread(new ThreadStart(run));
            t.IsBackground = true;
            t.Start();
        }

        private void run()
        {
            Exception error = null;
            try
            {
                zipCtrl.doAction();
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
                error = ex;
            }
            this.BeginInvoke(new MethodInvoker(delegate { actionEnd(error); }));
        }

        private void actionEnd(Exception error)
        {
            isWorking = false;
            ProjectGlobal.getInstance().enableCloseButton(this.Handle.ToInt32());
            ProjectGlobal.getInstance().flashWindow(this.Handle, true);
            this.lblStatus.Text = GUICtrl.getInstance().getResString(error == null ? "ZipForm_Msg6" : "ZipForm_Msg7");
            if (error == null)
            {
                this.picStatus.Image = GUICtrl.getInstance().getResImage("ImportCompleted");
            }
            this.btnClose.Enabled = true;
            this.btnClose.Focus();
            if (error != null)
            {
                GUICtrl.getInstance().dsFormLib.showExceptionMsgBox(error);
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (isWorking) e.Cancel = true;
            base.OnFormClosing(e);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void onUI(MethodInvoker update)
        {
            if (this.IsHandleCreated && this.InvokeRequired)
                this.BeginInvoke(update);
            else
                update();
        }

        public void setTotalFileCount(long count)
        {
            totalFileCount = count;
            updateFileCount(currentFileCount);
        }

        public void setTotoalCount(long count)
        {
            totalCount = count;
            updateCount(currentCount);
        }

        public void updateFileCount(long count)
        {
            currentFileCount = count;
            onUI(delegate
            {
                lblFileCount.Text = String.Format(GUICtrl.getInstance().getResString("ZipForm_Msg3"), currentFileCount, totalFileCount);
            });
        }

        /// <summary>
        /// The bytes done; the bar shows them out of the total.
        /// </summary>
        public void updateCount(long count)
        {
            currentCount = count;
            onUI(delegate
            {
                progressBar.Value = (totalCount <= 0) ? 0 : (int)(Math.Min(currentCount, totalCount) * 100 / totalCount);
                lblByteCount.Text = String.Format(GUICtrl.getInstance().getResString("ZipForm_Msg4"), currentCount / 1024, totalCount / 1024);
            });
        }

        public void updateActionName(string name)
        {
            onUI(delegate { lblActionName.Text = name; });
        }
    }
}
