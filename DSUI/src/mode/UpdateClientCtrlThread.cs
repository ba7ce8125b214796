/*
 * Carries a server and client version into a separate thread that asks the user about an update
 * and performs it. The thread shows VersionCheckForm modally with the server URL, update URL and
 * both version strings; only when the user confirms does it download the package into the working
 * config directory and run installPatchFile. A download exception, a null result or an install
 * exception all show the same error message.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSUI.com.lanmeno.dsclient.ui.property;
using DSLib.com.lanmeno.dslib.form;
using DSShared.com.lanmeno.dsclient.util;


namespace DSUI.com.lanmeno.dsclient.ui.mode {
    public class UpdateClientCtrlThread {
        /// <summary>
        /// Set once by the constructor and read by uiUpdateClient for the dialog text.
        /// </summary>
        public DSVersion server_version;
        public DSVersion client_version;
        
        public UpdateClientCtrlThread(DSVersion sver, DSVersion cver) {
            this.server_version = sver;
            this.client_version = cver;
        }
        public void startUIUpdate() {
            // The thread comes from GUICtrl.newThread and runs uiUpdateClient.
            Thread thread = GUICtrl.getInstance().newThread(new ThreadStart(uiUpdateClient));
            thread.Start();
        }
        public void uiUpdateClient() {
            VersionCheckForm form = new VersionCheckForm();
            form.initForm(GUICtrl.getInstance().dsFormLib);
            String SERVER_URL = NetCtrl.getInstance().getUpdateClientURL( GUICtrl.getInstance().modeCtrl.uiMode.getUIMode() );

            form.setVerInfo(NetCtrl.getInstance().getServerHttpUrl(), SERVER_URL, server_version.version, client_version.version);
            // ShowDialog blocks only this worker thread until the dialog closes.
            form.ShowDialog();

            // When the user declines or closes the dialog, isOK stays false and nothing is
            // downloaded.
            if (form.isOK == true) {
                WaitingForm waitingForm = GUICtrl.getInstance().showWaitingForm(GUICtrl.getInstance().getResString("InfoMsg_OnlineMC_Msg1"));
                String newUpdateWorkingFile = null;
                try {
                    String updateWorkingConfigDir = Global.getWorkingConfigDirFile("");
                    newUpdateWorkingFile = NetCtrl.getInstance().downloadUpdateClient(GUICtrl.getInstance().modeCtrl.uiMode.getUIMode(), updateWorkingConfigDir);

                } catch (Exception e1) {
                    GUICtrl.getInstance().closeWaitingForm(waitingForm);
                    Logger.getInstance().logException(e1);
                    GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("ErrorMsg_OnlineMC_Msg4"));
                    return;
                }
                GUICtrl.getInstance().closeWaitingForm(waitingForm);

                // A null file path from the download counts as a failed download.
                if (newUpdateWorkingFile != null) {
                    try {
                        GUICtrl.getInstance().serviceCtrl.installPatchFile();
                    } catch (Exception e) {
                        Logger.getInstance().logException(e);
                        GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("ErrorMsg_OnlineMC_Msg4"));
                    }
                } else {
                    GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("ErrorMsg_OnlineMC_Msg4"));
                }
            }
        }
    }
}
