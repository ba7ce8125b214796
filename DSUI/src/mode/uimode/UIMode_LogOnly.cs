/*
 * Mode 6 offers no file features after login. It hides the work directory menu, resets the feature
 * controllers, and puts the include list into its logged-out state. It also removes the
 * available-file list and shows no message after decryption. Its version and download lookups use
 * the read-only client 5 entries, and loadModeInfo lists only role, watermark and app pack
 * details. UIMode_ProtectOnly inherits all of this.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib.form.sysinfo.data;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.mode.offline;
using DSUI.com.lanmeno.dsclient.ui.mode.online;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSUI.com.lanmeno.dsclient.ui.system;
using DSUI.com.lanmeno.dsclient.ui.system.platform;
using DSUI.com.lanmeno.dsclient.verify;

namespace DSUI.com.lanmeno.dsclient.ui.mode.uimode
{
     public class UIMode_LogOnly : UIMode
     {
          public const int MODE = 6;

          public override string getUIModeName()
          {
               return "Log Only 模式";
          }

          public override int getUIMode()
          {
               return MODE;
          }



          /// <summary>
          /// Even on login, the include list is given setLogoutSuccessUI, so it stays in its
          /// logged-out state for this mode.
          /// </summary>
          protected void setLoginSuccessUI_Online(OnlineMC modeCtrl)
          {
               if (modeCtrl.includeListCtrl != null)
               {
                    DSDebug.getInstance().logDebug("UIMode_LogOnly.setLoginSuccessUI_Online", "include list ctrl.setLogoutSuccessUI()");
                    modeCtrl.includeListCtrl.setLogoutSuccessUI();
               }
               else
               {
                    DSDebug.getInstance().logDebug("UIMode_LogOnly.setLoginSuccessUI_Online", "not found include list ctrl.");
               }

               // Online, the offline agent controller is the only feature controller switched to
               // logged-in state.
               modeCtrl.offlineAgentCtrl.online_setLoginSuccessUI();
          }

          protected void setLoginSuccessUI_Offline(OfflineMC modeCtrl)
          {
               if (modeCtrl.includeListCtrl != null)
               {
                    DSDebug.getInstance().logDebug("UIMode_LogOnly.setLoginSuccessUI_Offline", "include list ctrl.setLogoutSuccessUI()");
                    modeCtrl.includeListCtrl.setLogoutSuccessUI();
               }
               else
               {
                    DSDebug.getInstance().logDebug("UIMode_LogOnly.setLoginSuccessUI_Offline", "not found include list ctrl.");
               }
          }



          public override void setLoginSuccessUI(ModeCtrl modeCtrl)
          {
               base.setLoginSuccessUI(modeCtrl);


               // The work directory menu is hidden and disabled, the opposite of UIMode_Advance.
               Form1 form1 = GUICtrl.getInstance().mainForm;

               form1.workDirMI.Visible = false;
               form1.workDirMI.Enabled = false;


               // All six feature controllers are reset through their static initUI before the
               // online or offline branch runs.
               AuthorizeCtrl.initUI();
               ExchangeCtrl.initUI();
               EncryptCtrl.initUI();
               DecryptCtrl.initUI();
               OfflineAgentCtrl.initUI();
               ReviewCtrl.initUI();


               if (modeCtrl is OnlineMC)
               {
                    setLoginSuccessUI_Online(modeCtrl as OnlineMC);
               }
               else if (modeCtrl is OfflineMC)
               {
                    setLoginSuccessUI_Offline(modeCtrl as OfflineMC);
               }
               else
               {
                    DSDebug.getInstance().logDebug("UIMode_LogOnly.setLoginSuccessUI", "the UIMode_Full can not support this ModeCtrl.");
               }

               // AvailableList.ini is deleted from the user settings path, then the
               // working-directory available file. Any exception is swallowed, so a missing file
               // or a failed delete never aborts the login UI.
               try
               {
                    File.Delete(GUtilCtrl.getInstance().getUserSettingPath("AvailableList.ini"));

                    GUICtrl.getInstance().eventCtrl.workingDir_DeleteAvailableFile();
               }
               catch (Exception)
               {
               }
          }

          /// <summary>
          /// Returns false, so no message is shown after decryption in this mode or in
          /// UIMode_ProtectOnly.
          /// </summary>
          public override bool isShowAfterDecryptMsg()
          {
               return false;
          }

          /// <summary>
          /// The version and download pairs below all use the read-only client 5 entries, the same
          /// for x86 and x64.
          /// </summary>
          public override string getServerClientVersion()
          {
               return NetCtrl.getInstance().getReadOnlyClient5Version();
          }

          public override string getServerClientVersionX64()
          {
               return NetCtrl.getInstance().getReadOnlyClient5Version();
          }

          public override string downloadDSFile(string destPath)
          {
               return NetCtrl.getInstance().downloadReadOnlyDS5File(destPath);
          }

          public override string downloadDSFileX64(string destPath)
          {
               return NetCtrl.getInstance().downloadReadOnlyDS5File(destPath);
          }

          public override string getDownloadClientURL()
          {
               return NetCtrl.getInstance().getDownloadReadOnlyClient5Url();
          }

          public override string getDownloadClientURLX64()
          {
               return NetCtrl.getInstance().getDownloadReadOnlyClient5Url();
          }

          public override int verifyUIMode()
          {
               int ret = VerifyCtrl.thisInstance.verifyWMI();
               if (ret != 0)
               {
                    return ret;
               }

               return 0;
          }


          /// <summary>
          /// Unlike the base, user secure level, user tokens and ACL are not added. Only role
          /// tokens, watermark, the screen watermark when enabled, and the app pack go into
          /// infoList.
          /// </summary>
          public override void loadModeInfo(ModeCtrl modeCtrl, List<InfoData> infoList)
          {
               modeCtrl.loadRoleTokenInfo(infoList, NetCtrl.getInstance().sessionData.roleTokenList);
               modeCtrl.loadWatermarkInfo(infoList, NetCtrl.getInstance().sessionData.userSetting.WMInfo);

               if (NetCtrl.getInstance().sessionData.enableScreenWatermark == true)
               {
                    modeCtrl.loadScreenWMInfo(infoList, NetCtrl.getInstance().sessionData.screenWMInfo);
               }

               modeCtrl.loadAppPackInfo(infoList, NetCtrl.getInstance().sessionData.appPackName);
          }
     }
}
