namespace DSLib.com.lanmeno.dslib.form.web {
  partial class DLPBrowser {
    private System.ComponentModel.IContainer components = null;
    private MyWebBrowser webBrowser1;

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DLPBrowser));
      this.webBrowser1 = new MyWebBrowser();
      this.SuspendLayout();
      // 
      // webBrowser1
      // 
      this.webBrowser1.AllowWebBrowserDrop = false;
      this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.webBrowser1.IsWebBrowserContextMenuEnabled = false;
      this.webBrowser1.Location = new System.Drawing.Point(0, 0);
      this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
      this.webBrowser1.Name = "webBrowser1";
      this.webBrowser1.ScriptErrorsSuppressed = true;
      this.webBrowser1.Size = new System.Drawing.Size(792, 573);
      this.webBrowser1.TabIndex = 0;
      // 
      // DLPBrowser
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(792, 573);
      this.Controls.Add(this.webBrowser1);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "DLPBrowser";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "D-Security";
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DLPBrowser_FormClosed);
      this.ResumeLayout(false);
    }
  }
}
