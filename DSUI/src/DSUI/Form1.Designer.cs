namespace DSUI
{
    partial class Form1
    {
        /// <summary>
        /// 設計工具所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置受控資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form 設計工具產生的程式碼

        /// <summary>
        /// 此為設計工具支援所必須的方法 - 請勿使用程式碼編輯器修改
        /// 這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.verLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.aboutMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.changeLangMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.langTWMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.langCNMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.langENMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.langJAMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.langFAMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.settingMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.systemInfoMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.systemConfigMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.workDirMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.systemEventMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.importOfflineMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.emailOfflineMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.toolStripSeparator1 = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripSeparator();
            this.buildClientIDMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.exchangeDoMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.exchangeWorkMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.exchangeRequestMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.exchangeQueryMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.encryptDoMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.authroizeDoMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.decryptDoMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.decryptWorkMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.decryptDo2MI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.decryptRequestMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.decryptQueryMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.vaultMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.outofVaultMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.outofVaultDecryptMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.offlineWorkMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.offlineInfoMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.offlineRequestMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.offlineGetMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.offlineReturnMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.changeToOnlineMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.changeToOfflineMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.toolStripSeparator3 = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripSeparator();
            this.offlineOtherMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.offlineDownloadMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.reviewMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.jobListMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.toolStripSeparator2 = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripSeparator();
            this.modifyPasswordMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.loginMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.retryConnectMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.reLoginMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.logoutMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.exitMI = new DSUI.com.lanmeno.dsclient.ui.form.DSToolStripMenuItem();
            this.label3 = new System.Windows.Forms.Label();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.openPLFDialog = new System.Windows.Forms.OpenFileDialog();
            this.buildClientIDDialog = new System.Windows.Forms.SaveFileDialog();
            this.contextMenuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // verLabel
            // 
            resources.ApplyResources(this.verLabel, "verLabel");
            this.verLabel.ForeColor = System.Drawing.Color.SteelBlue;
            this.verLabel.Name = "verLabel";
            this.verLabel.Click += new System.EventHandler(this.verLabel_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Name = "label1";
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.ContextMenuStrip = this.contextMenuStrip1;
            this.label2.Name = "label2";
            this.label2.Click += new System.EventHandler(this.label2_Click);
            // 
            // contextMenuStrip1
            // 
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutMI,
            this.changeLangMI,
            this.settingMI,
            this.systemEventMI,
            this.importOfflineMI,
            this.emailOfflineMI,
            this.toolStripSeparator1,
            this.buildClientIDMI,
            this.exchangeDoMI,
            this.exchangeWorkMI,
            this.encryptDoMI,
            this.authroizeDoMI,
            this.decryptDoMI,
            this.decryptWorkMI,
            this.vaultMI,
            this.offlineWorkMI,
            this.reviewMI,
            this.toolStripSeparator2,
            this.modifyPasswordMI,
            this.loginMI,
            this.retryConnectMI,
            this.reLoginMI,
            this.logoutMI,
            this.exitMI});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Opened += new System.EventHandler(this.contextMenuStrip1_Opened);
            // 
            // aboutMI
            // 
            resources.ApplyResources(this.aboutMI, "aboutMI");
            this.aboutMI.Name = "aboutMI";
            this.aboutMI.Click += new System.EventHandler(this.aboutMI_Click);
            // 
            // changeLangMI
            // 
            resources.ApplyResources(this.changeLangMI, "changeLangMI");
            this.changeLangMI.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.langTWMI,
            this.langCNMI,
            this.langENMI,
            this.langJAMI,
            this.langFAMI});
            this.changeLangMI.Name = "changeLangMI";
            // 
            // langTWMI
            // 
            resources.ApplyResources(this.langTWMI, "langTWMI");
            this.langTWMI.Name = "langTWMI";
            this.langTWMI.Click += new System.EventHandler(this.langTWMI_Click);
            // 
            // langCNMI
            // 
            resources.ApplyResources(this.langCNMI, "langCNMI");
            this.langCNMI.Name = "langCNMI";
            this.langCNMI.Click += new System.EventHandler(this.langCNMI_Click);
            // 
            // langENMI
            // 
            resources.ApplyResources(this.langENMI, "langENMI");
            this.langENMI.Name = "langENMI";
            this.langENMI.Click += new System.EventHandler(this.langENMI_Click);
            // 
            // langJAMI
            // 
            resources.ApplyResources(this.langJAMI, "langJAMI");
            this.langJAMI.Name = "langJAMI";
            this.langJAMI.Click += new System.EventHandler(this.langJAMI_Click);
            // 
            // langFAMI
            // 
            resources.ApplyResources(this.langFAMI, "langFAMI");
            this.langFAMI.Name = "langFAMI";
            this.langFAMI.Click += new System.EventHandler(this.langFAMI_Click);
            // 
            // settingMI
            // 
            resources.ApplyResources(this.settingMI, "settingMI");
            this.settingMI.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.systemInfoMI,
            this.systemConfigMI,
            this.workDirMI});
            this.settingMI.Name = "settingMI";
            // 
            // systemInfoMI
            // 
            resources.ApplyResources(this.systemInfoMI, "systemInfoMI");
            this.systemInfoMI.Name = "systemInfoMI";
            this.systemInfoMI.Click += new System.EventHandler(this.systemInfoMI_Click);
            // 
            // systemConfigMI
            // 
            resources.ApplyResources(this.systemConfigMI, "systemConfigMI");
            this.systemConfigMI.Name = "systemConfigMI";
            this.systemConfigMI.Click += new System.EventHandler(this.systemConfigMI_Click);
            // 
            // workDirMI
            // 
            resources.ApplyResources(this.workDirMI, "workDirMI");
            this.workDirMI.Name = "workDirMI";
            this.workDirMI.Click += new System.EventHandler(this.workDirMI_Click);
            // 
            // systemEventMI
            // 
            resources.ApplyResources(this.systemEventMI, "systemEventMI");
            this.systemEventMI.Name = "systemEventMI";
            this.systemEventMI.Click += new System.EventHandler(this.systemEventMI_Click);
            // 
            // importOfflineMI
            // 
            resources.ApplyResources(this.importOfflineMI, "importOfflineMI");
            this.importOfflineMI.Name = "importOfflineMI";
            this.importOfflineMI.Click += new System.EventHandler(this.importOfflineMI_Click);
            // 
            // emailOfflineMI
            // 
            resources.ApplyResources(this.emailOfflineMI, "emailOfflineMI");
            this.emailOfflineMI.Name = "emailOfflineMI";
            this.emailOfflineMI.Click += new System.EventHandler(this.emailOfflineMI_Click);
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // buildClientIDMI
            // 
            resources.ApplyResources(this.buildClientIDMI, "buildClientIDMI");
            this.buildClientIDMI.Name = "buildClientIDMI";
            this.buildClientIDMI.Click += new System.EventHandler(this.buildClientIDMI_Click);
            // 
            // exchangeDoMI
            // 
            resources.ApplyResources(this.exchangeDoMI, "exchangeDoMI");
            this.exchangeDoMI.Name = "exchangeDoMI";
            this.exchangeDoMI.Click += new System.EventHandler(this.exchangeDoMI_Click);
            // 
            // exchangeWorkMI
            // 
            resources.ApplyResources(this.exchangeWorkMI, "exchangeWorkMI");
            this.exchangeWorkMI.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exchangeRequestMI,
            this.exchangeQueryMI});
            this.exchangeWorkMI.Name = "exchangeWorkMI";
            // 
            // exchangeRequestMI
            // 
            resources.ApplyResources(this.exchangeRequestMI, "exchangeRequestMI");
            this.exchangeRequestMI.Name = "exchangeRequestMI";
            this.exchangeRequestMI.Click += new System.EventHandler(this.exchangeRequestMI_Click);
            // 
            // exchangeQueryMI
            // 
            resources.ApplyResources(this.exchangeQueryMI, "exchangeQueryMI");
            this.exchangeQueryMI.Name = "exchangeQueryMI";
            this.exchangeQueryMI.Click += new System.EventHandler(this.exchangeQueryMI_Click);
            // 
            // encryptDoMI
            // 
            resources.ApplyResources(this.encryptDoMI, "encryptDoMI");
            this.encryptDoMI.Name = "encryptDoMI";
            this.encryptDoMI.Click += new System.EventHandler(this.encryptDoMI_Click);
            // 
            // authroizeDoMI
            // 
            resources.ApplyResources(this.authroizeDoMI, "authroizeDoMI");
            this.authroizeDoMI.Name = "authroizeDoMI";
            this.authroizeDoMI.Click += new System.EventHandler(this.authroizeDoMI_Click);
            // 
            // decryptDoMI
            // 
            resources.ApplyResources(this.decryptDoMI, "decryptDoMI");
            this.decryptDoMI.Name = "decryptDoMI";
            this.decryptDoMI.Click += new System.EventHandler(this.decryptDoMI_Click);
            // 
            // decryptWorkMI
            // 
            resources.ApplyResources(this.decryptWorkMI, "decryptWorkMI");
            this.decryptWorkMI.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.decryptDo2MI,
            this.decryptRequestMI,
            this.decryptQueryMI});
            this.decryptWorkMI.Name = "decryptWorkMI";
            // 
            // decryptDo2MI
            // 
            resources.ApplyResources(this.decryptDo2MI, "decryptDo2MI");
            this.decryptDo2MI.Name = "decryptDo2MI";
            this.decryptDo2MI.Click += new System.EventHandler(this.decryptDo2MI_Click);
            // 
            // decryptRequestMI
            // 
            resources.ApplyResources(this.decryptRequestMI, "decryptRequestMI");
            this.decryptRequestMI.Name = "decryptRequestMI";
            this.decryptRequestMI.Click += new System.EventHandler(this.decryptRequestMI_Click);
            // 
            // decryptQueryMI
            // 
            resources.ApplyResources(this.decryptQueryMI, "decryptQueryMI");
            this.decryptQueryMI.Name = "decryptQueryMI";
            this.decryptQueryMI.Click += new System.EventHandler(this.decryptQueryMI_Click);
            // 
            // vaultMI
            // 
            resources.ApplyResources(this.vaultMI, "vaultMI");
            this.vaultMI.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.outofVaultMI,
            this.outofVaultDecryptMI});
            this.vaultMI.Name = "vaultMI";
            // 
            // outofVaultMI
            // 
            resources.ApplyResources(this.outofVaultMI, "outofVaultMI");
            this.outofVaultMI.Name = "outofVaultMI";
            this.outofVaultMI.Click += new System.EventHandler(this.outofVaultMI_Click);
            // 
            // outofVaultDecryptMI
            // 
            resources.ApplyResources(this.outofVaultDecryptMI, "outofVaultDecryptMI");
            this.outofVaultDecryptMI.Name = "outofVaultDecryptMI";
            this.outofVaultDecryptMI.Click += new System.EventHandler(this.outofVaultDecryptMI_Click);
            // 
            // offlineWorkMI
            // 
            resources.ApplyResources(this.offlineWorkMI, "offlineWorkMI");
            this.offlineWorkMI.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.offlineInfoMI,
            this.offlineRequestMI,
            this.offlineGetMI,
            this.offlineReturnMI,
            this.changeToOnlineMI,
            this.changeToOfflineMI,
            this.toolStripSeparator3,
            this.offlineOtherMI,
            this.offlineDownloadMI});
            this.offlineWorkMI.Name = "offlineWorkMI";
            // 
            // offlineInfoMI
            // 
            resources.ApplyResources(this.offlineInfoMI, "offlineInfoMI");
            this.offlineInfoMI.Name = "offlineInfoMI";
            this.offlineInfoMI.Click += new System.EventHandler(this.offlineInfoMI_Click);
            // 
            // offlineRequestMI
            // 
            resources.ApplyResources(this.offlineRequestMI, "offlineRequestMI");
            this.offlineRequestMI.Name = "offlineRequestMI";
            this.offlineRequestMI.Click += new System.EventHandler(this.offlineRequestMI_Click);
            // 
            // offlineGetMI
            // 
            resources.ApplyResources(this.offlineGetMI, "offlineGetMI");
            this.offlineGetMI.Name = "offlineGetMI";
            this.offlineGetMI.Click += new System.EventHandler(this.offlineGetMI_Click);
            // 
            // offlineReturnMI
            // 
            resources.ApplyResources(this.offlineReturnMI, "offlineReturnMI");
            this.offlineReturnMI.Name = "offlineReturnMI";
            this.offlineReturnMI.Click += new System.EventHandler(this.offlineReturnMI_Click);
            // 
            // changeToOnlineMI
            // 
            resources.ApplyResources(this.changeToOnlineMI, "changeToOnlineMI");
            this.changeToOnlineMI.Name = "changeToOnlineMI";
            this.changeToOnlineMI.Click += new System.EventHandler(this.changeToOnlineMI_Click);
            // 
            // changeToOfflineMI
            // 
            resources.ApplyResources(this.changeToOfflineMI, "changeToOfflineMI");
            this.changeToOfflineMI.Name = "changeToOfflineMI";
            this.changeToOfflineMI.Click += new System.EventHandler(this.changeToOfflineMI_Click);
            // 
            // toolStripSeparator3
            // 
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            // 
            // offlineOtherMI
            // 
            resources.ApplyResources(this.offlineOtherMI, "offlineOtherMI");
            this.offlineOtherMI.Name = "offlineOtherMI";
            this.offlineOtherMI.Click += new System.EventHandler(this.offlineOtherMI_Click);
            // 
            // offlineDownloadMI
            // 
            resources.ApplyResources(this.offlineDownloadMI, "offlineDownloadMI");
            this.offlineDownloadMI.Name = "offlineDownloadMI";
            this.offlineDownloadMI.Click += new System.EventHandler(this.offlineDownloadMI_Click);
            // 
            // reviewMI
            // 
            resources.ApplyResources(this.reviewMI, "reviewMI");
            this.reviewMI.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.jobListMI});
            this.reviewMI.Name = "reviewMI";
            // 
            // jobListMI
            // 
            resources.ApplyResources(this.jobListMI, "jobListMI");
            this.jobListMI.Name = "jobListMI";
            this.jobListMI.Click += new System.EventHandler(this.jobListMI_Click);
            // 
            // toolStripSeparator2
            // 
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // modifyPasswordMI
            // 
            resources.ApplyResources(this.modifyPasswordMI, "modifyPasswordMI");
            this.modifyPasswordMI.Name = "modifyPasswordMI";
            this.modifyPasswordMI.Click += new System.EventHandler(this.modifyPasswordMI_Click);
            // 
            // loginMI
            // 
            resources.ApplyResources(this.loginMI, "loginMI");
            this.loginMI.Name = "loginMI";
            this.loginMI.Click += new System.EventHandler(this.loginMI_Click);
            // 
            // retryConnectMI
            // 
            resources.ApplyResources(this.retryConnectMI, "retryConnectMI");
            this.retryConnectMI.Name = "retryConnectMI";
            this.retryConnectMI.Click += new System.EventHandler(this.retryConnectMI_Click);
            // 
            // reLoginMI
            // 
            resources.ApplyResources(this.reLoginMI, "reLoginMI");
            this.reLoginMI.Name = "reLoginMI";
            this.reLoginMI.Click += new System.EventHandler(this.reLoginMI_Click);
            // 
            // logoutMI
            // 
            resources.ApplyResources(this.logoutMI, "logoutMI");
            this.logoutMI.Name = "logoutMI";
            this.logoutMI.Click += new System.EventHandler(this.logoutMI_Click);
            // 
            // exitMI
            // 
            resources.ApplyResources(this.exitMI, "exitMI");
            this.exitMI.Name = "exitMI";
            this.exitMI.Click += new System.EventHandler(this.exitMI_Click);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.ForeColor = System.Drawing.Color.SteelBlue;
            this.label3.Name = "label3";
            this.label3.Click += new System.EventHandler(this.label3_Click);
            // 
            // notifyIcon
            // 
            resources.ApplyResources(this.notifyIcon, "notifyIcon");
            this.notifyIcon.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon.Click += new System.EventHandler(this.notifyIcon_Click);
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox1_Paint);
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            this.pictureBox2.Click += new System.EventHandler(this.pictureBox2_Click);
            this.pictureBox2.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox2_Paint);
            // 
            // openPLFDialog
            // 
            this.openPLFDialog.DefaultExt = "plf";
            resources.ApplyResources(this.openPLFDialog, "openPLFDialog");
            this.openPLFDialog.InitialDirectory = "Desktop";
            // 
            // buildClientIDDialog
            // 
            this.buildClientIDDialog.DefaultExt = "key";
            resources.ApplyResources(this.buildClientIDDialog, "buildClientIDDialog");
            this.buildClientIDDialog.InitialDirectory = "Desktop";
            // 
            // Form1
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.verLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "Form1";
            this.ShowInTaskbar = false;
            this.Click += new System.EventHandler(this.Form1_Click);
            this.contextMenuStrip1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public System.Windows.Forms.Label verLabel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        public System.Windows.Forms.NotifyIcon notifyIcon;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem aboutMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem changeLangMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem exitMI;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem langTWMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem langCNMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem langENMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem modifyPasswordMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem loginMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem logoutMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem offlineWorkMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem offlineInfoMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem offlineRequestMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem offlineGetMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem offlineReturnMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem offlineOtherMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem offlineDownloadMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripSeparator toolStripSeparator2;
        public com.lanmeno.dsclient.ui.form.DSToolStripSeparator toolStripSeparator3;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem changeToOnlineMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem changeToOfflineMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem importOfflineMI;
        public System.Windows.Forms.OpenFileDialog openPLFDialog;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem decryptDoMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem encryptDoMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem decryptWorkMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem decryptRequestMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem decryptQueryMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem exchangeDoMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem exchangeWorkMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem exchangeRequestMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem exchangeQueryMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem authroizeDoMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem settingMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem systemConfigMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem workDirMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem systemInfoMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem retryConnectMI;
        public System.Windows.Forms.SaveFileDialog buildClientIDDialog;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem buildClientIDMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem decryptDo2MI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem reLoginMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripSeparator toolStripSeparator1;
        public System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem emailOfflineMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem langJAMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem langFAMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem systemEventMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem reviewMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem jobListMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem outofVaultMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem vaultMI;
        public com.lanmeno.dsclient.ui.form.DSToolStripMenuItem outofVaultDecryptMI;
    }
}
