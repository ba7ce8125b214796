/*
 * Decides whether and how to update the client by comparing the version the server advertises for
 * the current UI mode with the installed agent version, under the server's update mode. Mode 0
 * auto-updates on any difference, 1 asks the user through UpdateClientCtrlThread, 2 does nothing
 * and 3 auto-updates only when the server is newer. The automatic path downloads the package into
 * the working config directory and installs it with installPatchFile_NoGUI. Every failure ends
 * with the same error message box.
 */
using System;
using System.Windows.Forms;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSUI.com.lanmeno.dsclient.ui.property;
using DSLib.com.lanmeno.dslib.form;
using DSShared.com.lanmeno.dsclient.util;


namespace DSUI.com.lanmeno.dsclient.ui.mode {
    public class UpdateClientCtrl {
        //Check ClientVersion
        public virtual void checkClientVersion() {
            // An update mode of -1 stops the check before any version is fetched; values outside 0
            // to 3 match no case and do nothing.
            int updateMode = NetCtrl.getInstance().getUpdateMode(GUICtrl.getInstance().modeCtrl.uiMode.getUIMode());
            if(updateMode == -1)
                return;

            DSVersion serverVersion = new DSVersion(NetCtrl.getInstance().getUpdateVersion(GUICtrl.getInstance().modeCtrl.uiMode.getUIMode()));

            // A server version whose major part is -1 is treated as unavailable and ends the
            // check.
            if(serverVersion.major == -1)
                return;

            DSVersion clientVersion = new DSVersion( GUICtrl.getInstance().dsSettingCtrl.init_AgentVersion);

            switch(updateMode) {
                case 0: // auto update
                    // Any difference triggers an update here, so server 1.9 against client 2.0
                    // also updates in mode 0, while mode 3 would skip it because 1.9 is not
                    // greater.
                    if(serverVersion != clientVersion)
                        autoUpdateClient(serverVersion, clientVersion);
                    break;
                case 1:// ui update
                    if(serverVersion != clientVersion)
                        uiUpdateClient(serverVersion, clientVersion);
                    break;
                case 2:// not update
                    break;
                case 3:// auto update only for ver>
                    if(serverVersion > clientVersion)
                        autoUpdateClient(serverVersion, clientVersion);
                    break;
                case -1:// Unknown// not update
                    break;
            }
        }
        /// <summary>
        /// Shows a waiting form while downloading into the working config directory. A download
        /// exception, a null file path or an install exception all end with the same error message;
        /// install runs only once a file was returned.
        /// </summary>
        public virtual void autoUpdateClient(DSVersion server_version, DSVersion client_version) {
            WaitingForm waitingForm = GUICtrl.getInstance().showWaitingForm(GUICtrl.getInstance().getResString("InfoMsg_OnlineMC_Msg1"));
            String newUpdateWorkingFile = null;
            try {
                String updateWorkingConfigDir = Global.getWorkingConfigDirFile("");
                newUpdateWorkingFile = NetCtrl.getInstance().downloadUpdateClient(GUICtrl.getInstance().modeCtrl.uiMode.getUIMode(), updateWorkingConfigDir);
            } catch (Exception e1) {
                Logger.getInstance().logException(e1);
                GUICtrl.getInstance().closeWaitingForm(waitingForm);
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("ErrorMsg_OnlineMC_Msg4"));
                return;
            }
            GUICtrl.getInstance().closeWaitingForm(waitingForm);

            if (newUpdateWorkingFile != null) {
                try {
                    GUICtrl.getInstance().serviceCtrl.installPatchFile_NoGUI();
                } catch (Exception e) {
                    Logger.getInstance().logException(e);
                    GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("ErrorMsg_OnlineMC_Msg4"));
                }
            } else {
                GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("ErrorMsg_OnlineMC_Msg4"));
            }
        }
        /// <summary>
        /// Hands both versions to a new UpdateClientCtrlThread so the dialog and download run on
        /// their own thread instead of the caller's.
        /// </summary>
        public void uiUpdateClient(DSVersion server_version, DSVersion client_version) {
           UpdateClientCtrlThread uuc = new UpdateClientCtrlThread(server_version, client_version);
           uuc.startUIUpdate();
        }
    }
}
