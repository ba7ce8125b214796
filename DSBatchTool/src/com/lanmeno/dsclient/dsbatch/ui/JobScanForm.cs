using System;
using System.Windows.Forms;
using DSBatchTool.com.lanmeno.dsclient.dsbatch.scan;

namespace DSBatchTool.com.lanmeno.dsclient.dsbatch.ui
{
    /// <summary>
    /// The scan window: the current job, its progress over the job's files, the file being
    /// worked on and the results so far. In window mode the scan starts when the window shows
    /// and the window closes when it ends; handleScan runs the same scan without a window.
    /// Cancel is shown only when the settings file allows it.
    /// </summary>
    public partial class JobScanForm : Form
    {
        public JobScanThread scanThread;

        public JobScanForm()
        {
            InitializeComponent();
        }

        public void initForm()
        {
            this.Text = GUICtrl.getInstance().getResString("JobScanForm_Title");
            this.btnCancel.Text = GUICtrl.getInstance().getResString("JobScanForm_Cancel");
            this.btnCancel.Visible = GUICtrl.getInstance().iniCtrl.canCancel;

            scanThread = new JobScanThread(this);
        }

        /// <summary>
        /// Runs the whole scan on the calling thread.
        /// </summary>
        public void handleScan()
        {
            scanThread.run();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            scanThread.startThread();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            scanThread.cancel();
            base.OnFormClosing(e);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            btnCancel.Enabled = false;
            scanThread.cancel();
        }

        /// <summary>
        /// Runs the update on the window's thread once the window is there, at once otherwise.
        /// </summary>
        private void onUI(MethodInvoker update)
        {
            if (this.IsHandleCreated && this.InvokeRequired)
                this.BeginInvoke(update);
            else
                update();
        }

        public void setJob(string jobName, int total)
        {
            onUI(delegate
            {
                lblJob.Text = String.Format(GUICtrl.getInstance().getResString("JobScanForm_Job"), jobName);
                progressBar.Maximum = Math.Max(total, 1);
                progressBar.Value = 0;
                lblCount.Text = String.Format(GUICtrl.getInstance().getResString("JobScanForm_Count"), 0, total);
            });
        }

        public void setFile(string filename)
        {
            onUI(delegate { lblFile.Text = filename; });
        }

        public void setProgress(int count, int total, int[] resultCount)
        {
            int[] r = (int[])resultCount.Clone();
            onUI(delegate
            {
                progressBar.Value = Math.Min(count, progressBar.Maximum);
                lblCount.Text = String.Format(GUICtrl.getInstance().getResString("JobScanForm_Count"), count, total);
                lblResult.Text = String.Format(GUICtrl.getInstance().getResString("JobScanForm_Result"), r[0], r[1], r[2], r[3]);
            });
        }

        /// <summary>
        /// Called by the scan when every job is done or the scan was cancelled.
        /// </summary>
        public void scanFinished(bool isCancel)
        {
            onUI(delegate
            {
                lblFile.Text = GUICtrl.getInstance().getResString(isCancel ? "JobScanForm_Cancelled" : "JobScanForm_Completed");
                if (this.Visible) this.Close();
            });
        }
    }
}
