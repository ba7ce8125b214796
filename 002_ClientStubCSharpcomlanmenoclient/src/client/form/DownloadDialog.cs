using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client.form
{
    /// <summary>
    /// Shows the progress of a BaseDownloadFileAPI.downloadAsync and closes when it ends; Cancel stops it
    /// and sets isCancel.
    /// </summary>
    public class DownloadDialog : Form
    {
        public bool isCancel;

        private BaseDownloadFileAPI downloadAPI;
        private Label msgLB;
        private ProgressBar downloadBar;
        private Button cancelJB;

        public DownloadDialog()
        {
            this.msgLB = new Label();
            this.msgLB.Location = new Point(12, 9);
            this.msgLB.Size = new Size(317, 26);
            this.msgLB.TextAlign = ContentAlignment.BottomLeft;
            this.downloadBar = new ProgressBar();
            this.downloadBar.Location = new Point(12, 38);
            this.downloadBar.Size = new Size(317, 20);
            this.cancelJB = new Button();
            this.cancelJB.Location = new Point(254, 75);
            this.cancelJB.Size = new Size(75, 23);
            this.cancelJB.Text = "Cancel";
            this.cancelJB.Click += new EventHandler(this.cancelJB_Click);
            this.ClientSize = new Size(341, 110);
            this.Controls.Add(this.msgLB);
            this.Controls.Add(this.downloadBar);
            this.Controls.Add(this.cancelJB);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Download";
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
            this.downloadBar.Value = Math.Max(0, Math.Min(100, e.ProgressPercentage));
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
