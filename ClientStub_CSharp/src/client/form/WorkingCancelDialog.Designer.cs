using System;
using System.Windows.Forms;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client.form
{
    partial class WorkingCancelDialog
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkingCancelDialog));
            this.cancelJB = new System.Windows.Forms.Button();
            this.msgLB = new System.Windows.Forms.Label();
            this.downloadBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // cancelJB
            // 
            this.cancelJB.Location = new System.Drawing.Point(254, 75);
            this.cancelJB.Name = "cancelJB";
            this.cancelJB.Size = new System.Drawing.Size(75, 23);
            this.cancelJB.TabIndex = 6;
            this.cancelJB.Text = "Cancel";
            this.cancelJB.UseVisualStyleBackColor = true;
            this.cancelJB.Click += new System.EventHandler(this.cancelJB_Click);
            // 
            // msgLB
            // 
            this.msgLB.Location = new System.Drawing.Point(12, 9);
            this.msgLB.Name = "msgLB";
            this.msgLB.Size = new System.Drawing.Size(317, 26);
            this.msgLB.TabIndex = 5;
            this.msgLB.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // downloadBar
            // 
            this.downloadBar.Location = new System.Drawing.Point(12, 38);
            this.downloadBar.Name = "downloadBar";
            this.downloadBar.Size = new System.Drawing.Size(317, 20);
            this.downloadBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.downloadBar.TabIndex = 4;
            // 
            // WorkingCancelDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(341, 110);
            this.Controls.Add(this.cancelJB);
            this.Controls.Add(this.msgLB);
            this.Controls.Add(this.downloadBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "WorkingCancelDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Working";
            this.Shown += new System.EventHandler(this.WorkingCancelDialog_Shown);
            this.ResumeLayout(false);

        }

        #endregion

        private Button cancelJB;
        private Label msgLB;
        private ProgressBar downloadBar;
    }
}
