using System;
using System.ComponentModel;
using System.Windows.Forms;
using DSUI.com.lanmeno.dsclient.ui;
using DSUI.com.lanmeno.dsclient.ui.form;
using DSUI.com.lanmeno.dsclient.ui.property;
using System.Threading;
using DSLib.com.lanmeno.dslib.util;

namespace DSUI
{
    public partial class Form1 : Form, ILanguageForm
    {
        /// <summary>
        /// Stays null unless initIconForm creates it, and saveUI_Info checks for that null before
        /// forwarding.
        /// </summary>
        public IconForm iconForm;

        /// <summary>
        /// Set in startShow and read in startHide, which subtracts the time already passed from the
        /// configured logo duration.
        /// </summary>
        private DateTime startTime;

        /// <summary>
        /// InitializeComponent must run first, because the lines after it write to the controls it
        /// creates; the two labels then take their text from the settings instead of from the
        /// resource file.
        /// </summary>
        public Form1()
        {
            InitializeComponent();

            verLabel.Text = DSSettingCtrl.getInstance().init_AgentVersion;
            label1.Text = DSSettingCtrl.getInstance().init_CopyRight;
            GUICtrl.getInstance().dsFormLib.newTaskbarNotifier();
            GUICtrl.getInstance().langCtrl.initMenuItem(this);

            GUICtrl.getInstance().setPictureBoxImage(pictureBox2, "Logo_Bar");
            GUICtrl.getInstance().setPictureBoxImage(pictureBox1, "Information_BG");
        }

        /// <summary>
        /// Creates the icon form only when init_UseIconForm equals 1, and any other value leaves
        /// iconForm null. initForm runs before Show and initShowForm runs after it, in the order
        /// written here.
        /// </summary>
        public void initIconForm(DSSettingCtrl dsSettingCtrl, UISettingCtrl uiSettingCtrl)
        {
            if (dsSettingCtrl.init_UseIconForm == 1) {
                iconForm = new IconForm();
                iconForm.initForm(this);
                iconForm.Show();
                iconForm.initShowForm(uiSettingCtrl);
            }
        }

        /// <summary>
        /// Forwards to the icon form when one exists; without one the call does nothing.
        /// </summary>
        public void saveUI_Info(UISettingCtrl uiSettingCtrl)
        {
            if (iconForm != null) {
                iconForm.saveUI_Info(uiSettingCtrl);
            }
        }

        /// <summary>
        /// contextMenuStrip1 is also the notify icon's menu, so disabling it here disables the tray
        /// menu too.
        /// </summary>
        public void disableMenu()
        {
            contextMenuStrip1.Enabled = false;
        }

        public void enableMenu()
        {
            contextMenuStrip1.Enabled = true;
        }


        #region ILanguageForm 成員

        /// <summary>
        /// Builds a fresh resource manager for the culture now in effect and re-applies the form's
        /// own "$this" entry. GUICtrl then applies the resources to the controls and to the
        /// components container, which holds the context menu and notify icon. The two file dialogs
        /// are handled on their own lines.
        /// </summary>
        void ILanguageForm.changeLanguage(System.Globalization.CultureInfo info)
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            resources.ApplyResources(this, "$this");
            GUICtrl.getInstance().ApplyResouce(this, resources);
            GUICtrl.getInstance().ApplyResouce(components, resources);
            resources.ApplyResources(this.openPLFDialog, "openPLFDialog");
            resources.ApplyResources(this.buildClientIDDialog, "buildClientIDDialog");
            verLabel.Text = DSSettingCtrl.getInstance().init_AgentVersion;
            label1.Text = DSSettingCtrl.getInstance().init_CopyRight;

            GUICtrl.getInstance().setPictureBoxImage(pictureBox2, "Logo_Bar");
            GUICtrl.getInstance().setPictureBoxImage(pictureBox1, "Information_BG");
            // Forces an immediate repaint so the newly set background image shows.
            pictureBox1.Refresh();

            // Only the left-to-right case is set here. For a right-to-left language the form's
            // RightToLeft properties stay as the resource pass left them.
            if (!GUICtrl.getInstance().langCtrl.getSelectLang().isRightToLeft()) {
                this.RightToLeft = System.Windows.Forms.RightToLeft.No;
                this.RightToLeftLayout = false;
            }

            // Runs for every language, including left-to-right ones, so the context menu layout
            // follows the selected language.
            GUICtrl.getInstance().RTLComponent(contextMenuStrip1);
        }

        #endregion

        /// <summary>
        /// Accepts the call and does nothing. The form's visibility is driven by startShow,
        /// startHide and cancelForm.
        /// </summary>
        public void setVisible(bool isVisible)
        {
        }

        /// <summary>
        /// False from startShow until startHide finishes. While it is false, cancelForm ignores
        /// clicks and startHide does its work.
        /// </summary>
        public bool isCanCancel = true;

        /// <summary>
        /// Hides the form and the local taskbar message, but only outside the startup period.
        /// </summary>
        public void cancelForm()
        {
            if (isCanCancel) {
                this.Hide();
                GUICtrl.getInstance().dsFormLib.hideTaskbarMsg();
            }
        }

        /// <summary>
        /// Records the start time and blocks cancelling and the menu. When init_showLogo is 1 the
        /// form is shown through dsFormLib; otherwise only the window handle is created, which the
        /// InvokeRequired check and Invoke in startHide rely on.
        /// </summary>
        public void startShow()
        {
            startTime = DateTime.Now;
            isCanCancel = false;
            contextMenuStrip1.Enabled = false;
            if (DSSettingCtrl.getInstance().init_showLogo == 1) {
                GUICtrl.getInstance().dsFormLib.showForm(this, null);
            } else {
                if (!this.IsHandleCreated) {
                    this.CreateHandle();
                }
            }
        }

        /// <summary>
        /// If isCanCancel is already true, the method returns at once, so a second call, or a call
        /// with no startShow before it, changes nothing.
        /// </summary>
        public void startHide()
        {
            if (isCanCancel) {
                return;
            }

            if (DSSettingCtrl.getInstance().init_showLogo == 1) {
                // Example: with init_showLogoTime 3000 and 1200 ms passed, sleepTime is 1800 and
                // the calling thread sleeps that long; with 3500 ms passed, sleepTime is -500 and
                // the sleep is skipped.
                TimeSpan span = DateTime.Now - startTime;
                int sleepTime = DSSettingCtrl.getInstance().init_showLogoTime - (int)span.TotalMilliseconds;
                if (sleepTime > 0) {
                    Thread.Sleep(sleepTime);
                }
                // Called from another thread (GUICtrl's), the wait is over there and the UI thread
                // has drawn the splash meanwhile; the hide runs on the thread that owns the window.
                if (this.InvokeRequired) {
                    // The re-entered call on the UI thread still finds isCanCancel false, so it
                    // gets past the first check, and by now the elapsed time exceeds the logo
                    // time, so it does not sleep again.
                    this.Invoke((MethodInvoker)startHide);
                    return;
                }

                this.Hide();
                GUICtrl.getInstance().dsFormLib.hideTaskbarMsg();
            }
            // When init_showLogo is not 1, the method jumps straight here, and the form, which was
            // never shown, is left alone.
            isCanCancel = true;
            contextMenuStrip1.Enabled = true;
        }

        /// <summary>
        /// Like most menu handlers below, enableMenu runs only after the GUICtrl call returns, so
        /// the menu stays disabled for as long as that action runs.
        /// </summary>
        private void exitMI_Click(object sender, EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuExit(true);
            enableMenu();
        }

        /// <summary>
        /// Each language item passes itself to langCtrl.clickMenuItem.
        /// </summary>
        private void langTWMI_Click(object sender, EventArgs e)
        {
            GUICtrl.getInstance().langCtrl.clickMenuItem(langTWMI);
        }

        private void langCNMI_Click(object sender, EventArgs e)
        {
            GUICtrl.getInstance().langCtrl.clickMenuItem(langCNMI);
        }

        private void langENMI_Click(object sender, EventArgs e)
        {
            GUICtrl.getInstance().langCtrl.clickMenuItem(langENMI);
        }

        private void langJAMI_Click(object sender, System.EventArgs e)
        {
            GUICtrl.getInstance().langCtrl.clickMenuItem(langJAMI);
        }

        private void langFAMI_Click(object sender, System.EventArgs e)
        {
            GUICtrl.getInstance().langCtrl.clickMenuItem(langFAMI);
        }

        private void aboutMI_Click(object sender, EventArgs e)
        {
            GUICtrl.getInstance().menuAbout();
        }

        /// <summary>
        /// Clicks on the form background, the labels and both pictures all go to cancelForm, which
        /// does nothing during the startup period.
        /// </summary>
        private void Form1_Click(object sender, EventArgs e)
        {
            cancelForm();
        }

        private void pictureBox2_Click(object sender, System.EventArgs e)
        {
            cancelForm();
        }

        private void verLabel_Click(object sender, System.EventArgs e)
        {
            cancelForm();
        }

        private void label3_Click(object sender, System.EventArgs e)
        {
            cancelForm();
        }

        private void pictureBox1_Click(object sender, System.EventArgs e)
        {
            cancelForm();
        }

        private void label1_Click(object sender, System.EventArgs e)
        {
            cancelForm();
        }

        private void label2_Click(object sender, System.EventArgs e)
        {
            cancelForm();
        }

        private void systemConfigMI_Click(object sender, EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuModifySystemConfig2();
            enableMenu();
        }

        private void loginMI_Click(object sender, EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuLogin();
            enableMenu();
        }

        private void logoutMI_Click(object sender, System.EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuLogout(true);
            enableMenu();
        }

        private void modifyPasswordMI_Click(object sender, EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuModifyPassword();
            enableMenu();
        }

        private void offlineRequestMI_Click(object sender, System.EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuRequestOfflineAgent();
            enableMenu();
        }

        private void offlineGetMI_Click(object sender, System.EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuGetOfflineAgent();
            enableMenu();
        }

        private void offlineReturnMI_Click(object sender, System.EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuReturnOfflineAgent();
            enableMenu();
        }

        private void offlineInfoMI_Click(object sender, System.EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuShowOfflineInfo();
            enableMenu();
        }

        private void changeToOnlineMI_Click(object sender, System.EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuChangeToOnline(true);
            enableMenu();
        }

        private void changeToOfflineMI_Click(object sender, System.EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuChangeToOffline(true);
            enableMenu();
        }

        private void offlineOtherMI_Click(object sender, System.EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuOfflineOtherMI();
            enableMenu();
        }

        private void offlineDownloadMI_Click(object sender, System.EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuOfflineDownloadMI();
            enableMenu();
        }

        private void importOfflineMI_Click(object sender, System.EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuImportOffline();
            enableMenu();
        }

        private void decryptDoMI_Click(object sender, System.EventArgs e)
        {
            this.Hide();
            disableMenu();
            // When Ctrl and Shift are both held at the moment of the click, SetGodMode(true) is
            // called before menuDecryptDo; otherwise it is set to false. The flag is set on every
            // click through this item.
            if ((Control.ModifierKeys & Keys.Control) != 0 && (Control.ModifierKeys & Keys.Shift) != 0) {
                GUICtrl.getInstance().SetGodMode(true);
            } else {
                GUICtrl.getInstance().SetGodMode(false);
            }
            GUICtrl.getInstance().menuDecryptDo();
            enableMenu();
        }

        private void encryptDoMI_Click(object sender, System.EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuEncryptDo();
            enableMenu();
        }

        private void decryptRequestMI_Click(object sender, System.EventArgs e)
        {
            this.Hide();
            disableMenu();
            // With Ctrl and Shift held, this item runs menuDecryptDo instead of
            // menuDecryptRequest, after setting the same flag as decryptDoMI.
            if ((Control.ModifierKeys & Keys.Control) != 0 && (Control.ModifierKeys & Keys.Shift) != 0) {
                GUICtrl.getInstance().SetGodMode(true);
                GUICtrl.getInstance().menuDecryptDo();
            } else {
                GUICtrl.getInstance().SetGodMode(false);
                GUICtrl.getInstance().menuDecryptRequest();
            }
            enableMenu();
        }

        private void decryptQueryMI_Click(object sender, System.EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuDecryptQuery();
            enableMenu();
        }

        private void exchangeDoMI_Click(object sender, System.EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuExchangeDo();
            enableMenu();
        }

        private void exchangeRequestMI_Click(object sender, System.EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuExchangeRequest();
            enableMenu();
        }

        private void exchangeQueryMI_Click(object sender, System.EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuExchangeQuery();
            enableMenu();
        }

        private void authroizeDoMI_Click(object sender, System.EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuAuthorizeDo();
            enableMenu();
        }

        private void workDirMI_Click(object sender, EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuSetWorkDir();
            enableMenu();
        }

        private void systemInfoMI_Click(object sender, EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuSystemInfo();
            enableMenu();
        }

        private void retryConnectMI_Click(object sender, EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuRetryConnect();
            enableMenu();
        }

        private void buildClientIDMI_Click(object sender, System.EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuBuildClientID();
            enableMenu();
        }

        /// <summary>
        /// Calls menuDecryptDo without calling SetGodMode, so the flag keeps whatever value an
        /// earlier decrypt click left.
        /// </summary>
        private void decryptDo2MI_Click(object sender, System.EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuDecryptDo();
            enableMenu();
        }

        private void reLoginMI_Click(object sender, System.EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuRelogin(true, false);
            enableMenu();
        }

        /// <summary>
        /// Both picture boxes paint through GUIUtil.PictureBox_Fix_DPI_Paint.
        /// </summary>
        private void pictureBox2_Paint(object sender, PaintEventArgs e)
        {
            GUIUtil.PictureBox_Fix_DPI_Paint(sender, e);
        }

        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {
            GUIUtil.PictureBox_Fix_DPI_Paint(sender, e);
        }

        /// <summary>
        /// When the menu opens, the local taskbar message is hidden. The message in the agent is
        /// also hidden through the remote adapter, but only when checkDSAgent returns true.
        /// </summary>
        private void contextMenuStrip1_Opened(object sender, EventArgs e)
        {
            GUICtrl.getInstance().dsFormLib.hideTaskbarMsg();
            if (GUICtrl.getInstance().agentBroker.checkDSAgent()) {
                GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().hideTaskbarMsg();
            }
        }

        private void emailOfflineMI_Click(object sender, EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuEmailOffline();
            enableMenu();
        }

        private void systemEventMI_Click(object sender, EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuHistoryServerEvent();
            enableMenu();
        }

        /// <summary>
        /// A click on the tray icon is handed to iconCtrl; the menu on that icon is
        /// contextMenuStrip1, set in the designer.
        /// </summary>
        private void notifyIcon_Click(object sender, EventArgs e)
        {
            GUICtrl.getInstance().iconCtrl.clickNotifyIcon();
        }

        private void jobListMI_Click(object sender, EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuJobList();
            enableMenu();
        }

        private void outofVaultMI_Click(object sender, EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuOutofVaultDo();
            enableMenu();
        }

        private void outofVaultDecryptMI_Click(object sender, EventArgs e)
        {
            this.Hide();
            disableMenu();
            GUICtrl.getInstance().menuOutofVaultDecrypt();
            enableMenu();
        }
    }
}
