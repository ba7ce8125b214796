/*
 * Extends the shared UI settings controller so the GUI can save the current session values. The
 * instance is held by GUICtrl. writeSessionCookie stores eight sc_ fields under the SessionCookie
 * section of the file named by iniFileName.
 */
using DSLib.com.lanmeno.dslib.form;
using DSLib.com.lanmeno.dslib.util;
using DSDebug = DSUI.com.lanmeno.dsclient.ui.DSDebug;
using DSShared.com.lanmeno.dsclient.util;

namespace DSUI.com.lanmeno.dsclient.ui.property
{
    /// <summary>
    /// UI Setting controller of UI.
    /// </summary>
    public class UISettingCtrl : DSShared.com.lanmeno.dsclient.property.UISettingCtrl
    {
        public static UISettingCtrl getInstance()
        {
            // Returns the instance held by GUICtrl rather than creating one.
            return GUICtrl.getInstance().uiSettingCtrl;
        }

        public UISettingCtrl(DSUI.com.lanmeno.dsclient.ui.property.DSSettingCtrl dsCtrl)
            : base (dsCtrl)
        {
        }               
        
        /// <summary>
        /// Each key is written by its own call. Non-string values become text by concatenation with
        /// an empty string, while the viewer URL and login name are written as they are.
        /// </summary>
        public void writeSessionCookie()
        {
            writePrivateProfileString("SessionCookie", "ClientStubProtocolVer",
                "" + sc_ClientStubProtocolVer, iniFileName);

            writePrivateProfileString("SessionCookie", "LoginType",
                "" + sc_LoginType, iniFileName);

            writePrivateProfileString("SessionCookie", "UIMode",
                "" + sc_UIMode, iniFileName);

            writePrivateProfileString("SessionCookie", "IsSlaveServer",
                "" + sc_IsSlaveServer, iniFileName);

            writePrivateProfileString("SessionCookie", "DownloadViewerUrl",
                sc_DownloadViewerUrl, iniFileName);

            writePrivateProfileString("SessionCookie", "CanRequestOfflineAgent",
                "" + sc_CanRequestOfflineAgent, iniFileName);

            writePrivateProfileString("SessionCookie", "CanReturnOfflineAgentLicense",
                "" + sc_CanReturnOfflineAgentLicense, iniFileName);  

            writePrivateProfileString("SessionCookie", "LoginName",
                sc_LoginName, iniFileName);                          
        }        
    }
}
