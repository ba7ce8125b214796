namespace DSBatchTool.com.lanmeno.dsclient.dsbatch.ui
{
    partial class JobScanForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblJob = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.lblCount = new System.Windows.Forms.Label();
            this.lblFile = new System.Windows.Forms.Label();
            this.lblResult = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // lblJob
            //
            this.lblJob.AutoEllipsis = true;
            this.lblJob.Location = new System.Drawing.Point(12, 12);
            this.lblJob.Name = "lblJob";
            this.lblJob.Size = new System.Drawing.Size(410, 20);
            //
            // progressBar
            //
            this.progressBar.Location = new System.Drawing.Point(12, 38);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(410, 20);
            //
            // lblCount
            //
            this.lblCount.Location = new System.Drawing.Point(12, 64);
            this.lblCount.Name = "lblCount";
            this.lblCount.Size = new System.Drawing.Size(410, 20);
            //
            // lblFile
            //
            this.lblFile.AutoEllipsis = true;
            this.lblFile.Location = new System.Drawing.Point(12, 88);
            this.lblFile.Name = "lblFile";
            this.lblFile.Size = new System.Drawing.Size(410, 20);
            //
            // lblResult
            //
            this.lblResult.Location = new System.Drawing.Point(12, 112);
            this.lblResult.Name = "lblResult";
            this.lblResult.Size = new System.Drawing.Size(410, 20);
            //
            // btnCancel
            //
            this.btnCancel.Location = new System.Drawing.Point(347, 140);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            //
            // JobScanForm
            //
            this.ClientSize = new System.Drawing.Size(434, 177);
            this.Controls.Add(this.lblJob);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.lblCount);
            this.Controls.Add(this.lblFile);
            this.Controls.Add(this.lblResult);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "JobScanForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label lblJob;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label lblCount;
        private System.Windows.Forms.Label lblFile;
        private System.Windows.Forms.Label lblResult;
        private System.Windows.Forms.Button btnCancel;
    }
}
