using System;
using System.Windows.Forms;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client.form
{
    /// <summary>
    /// Shows the progress of an IUploadDialogOwner's uploadAsync and closes when it completes; Cancel
    /// asks the owner to cancel.
    /// </summary>
    public class UploadDialog : ProgressDialog
    {
        private IUploadDialogOwner uploadAPI;

        public UploadDialog()
            : base("Upload")
        {
            this.cancelJB.Click += new EventHandler(this.cancelJB_Click);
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
                this.progressBar.Value = Math.Max(0, Math.Min(100, e.progressPercentage));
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
