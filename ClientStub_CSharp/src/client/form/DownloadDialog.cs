using System;
using System.ComponentModel;
using System.Net;
using System.Windows.Forms;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client.form
{
    /// <summary>
    /// Shows the progress of a BaseDownloadFileAPI.downloadAsync and closes when it ends; Cancel stops it
    /// and sets isCancel.
    /// </summary>
    public class DownloadDialog : ProgressDialog
    {
        public bool isCancel;

        private BaseDownloadFileAPI downloadAPI;

        public DownloadDialog()
            : base("Download")
        {
            this.cancelJB.Click += new EventHandler(this.cancelJB_Click);
            this.Shown += new EventHandler(this.DownloadDialog_Shown);
        }

        public void setDownloadAPI(BaseDownloadFileAPI api)
        {
            this.downloadAPI = api;
        }

        public void setDownloadFilename(string filename)
        {
            this.msgLB.Text = filename;
        }

        private void DownloadDialog_Shown(object sender, EventArgs e)
        {
            this.downloadAPI.downloadAsync(this);
        }

        public void downloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            this.progressBar.Value = Math.Max(0, Math.Min(100, e.ProgressPercentage));
        }

        public void downloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Cancelled)
                this.isCancel = true;
            else if (e.Error != null)
                ClientStub.log(e.Error);
            this.Close();
        }

        private void cancelJB_Click(object sender, EventArgs e)
        {
            this.isCancel = true;
            this.downloadAPI.cancelAsync();
            this.Close();
        }
    }
}
