using System;
using System.Drawing;
using System.Windows.Forms;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client.form
{
    /// <summary>
    /// Shows the progress of an IUploadDialogOwner's uploadAsync and closes when it completes; Cancel
    /// asks the owner to cancel.
    /// </summary>
    public class UploadDialog : Form
    {
        private IUploadDialogOwner uploadAPI;
        private Label msgLB;
        private ProgressBar uploadBar;
        private Button cancelJB;

        public UploadDialog()
        {
            this.msgLB = new Label();
            this.msgLB.Location = new Point(12, 9);
            this.msgLB.Size = new Size(317, 26);
            this.msgLB.TextAlign = ContentAlignment.BottomLeft;
            this.uploadBar = new ProgressBar();
            this.uploadBar.Location = new Point(12, 38);
            this.uploadBar.Size = new Size(317, 20);
            this.cancelJB = new Button();
            this.cancelJB.Location = new Point(254, 75);
            this.cancelJB.Size = new Size(75, 23);
            this.cancelJB.Text = "Cancel";
            this.cancelJB.Click += new EventHandler(this.cancelJB_Click);
            this.ClientSize = new Size(341, 110);
            this.Controls.Add(this.msgLB);
            this.Controls.Add(this.uploadBar);
            this.Controls.Add(this.cancelJB);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Upload";
            this.Shown += new EventHandler(this.UploadDialog_Shown);
        }

        public void setUploadAPI(IUploadDialogOwner api)
        {
            this.uploadAPI = api;
            this.uploadAPI.uploadProgressChangedEventHandler += new UploadProgressChangedEventHandler(this.uploadProgressChanged);
            this.uploadAPI.uploadFileCompletedEventHandler += new UploadFileCompletedEventHandler(this.uploadFileCompleted);
        }

        private void UploadDialog_Shown(object sender, EventArgs e)
        {
            this.uploadAPI.uploadAsync();
        }

        // Raised on the upload thread.
        private void uploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
        {
            this.BeginInvoke((MethodInvoker)delegate
            {
                this.msgLB.Text = e.uploadFile;
                this.uploadBar.Value = Math.Max(0, Math.Min(100, e.progressPercentage));
            });
        }

        private void uploadFileCompleted(object sender, UploadFilecompletedEventArgs e)
        {
            if (e.ex != null)
                ClientStub.log(e.ex);
            this.BeginInvoke((MethodInvoker)delegate { this.Close(); });
        }

        private void cancelJB_Click(object sender, EventArgs e)
        {
            this.uploadAPI.cancelAsync();
        }
    }
}
