using System;
using System.Drawing;
using System.Windows.Forms;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client.form
{
    /// <summary>
    /// The layout that DownloadDialog and UploadDialog share with WorkingCancelDialog: a message, a
    /// progress bar and a Cancel button.
    /// </summary>
    public class ProgressDialog : Form
    {
        protected Label msgLB;
        protected ProgressBar progressBar;
        protected Button cancelJB;

        public ProgressDialog(String title)
        {
            this.msgLB = new Label();
            this.msgLB.Location = new Point(12, 9);
            this.msgLB.Size = new Size(317, 26);
            this.msgLB.TextAlign = ContentAlignment.BottomLeft;
            this.progressBar = new ProgressBar();
            this.progressBar.Location = new Point(12, 38);
            this.progressBar.Size = new Size(317, 20);
            this.cancelJB = new Button();
            this.cancelJB.Location = new Point(254, 75);
            this.cancelJB.Size = new Size(75, 23);
            this.cancelJB.Text = "Cancel";
            this.ClientSize = new Size(341, 110);
            this.Controls.Add(this.msgLB);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.cancelJB);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = title;
        }
    }
}
