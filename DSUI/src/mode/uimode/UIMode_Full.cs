/*
 * Supplies the full-client behaviour of a UI mode: its name and number, the screen and controller
 * state after a successful login, start-up checks, and the version and download calls for the
 * client package. setLoginSuccessUI runs the base handling, hands the mode controller to the
 * online or offline helper by its runtime type, then does optional vault registration and clears
 * the available-file list. uiModeStartCheck and verifyUIMode return 0 on success and a non-zero
 * code otherwise. Vault support is looked up in the config list on every call to isSupportVault.
 */
using System;
using System.IO;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.mode.offline;
using DSUI.com.lanmeno.dsclient.ui.mode.online;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSUI.com.lanmeno.dsclient.ui.system;
using DSUI.com.lanmeno.dsclient.ui.system.platform;
using DSUI.com.lanmeno.dsclient.verify;
using DSUI.com.lanmeno.dsclient.ui.property;

namespace DSUI.com.lanmeno.dsclient.ui.mode.uimode
{
     /// <summary>
     /// Full mode: all function screens, hidden work-directory menu, and the full client downloads
     /// for both architectures.
     /// </summary>
     public class UIMode_Full : UIMode
     {
          public const int MODE = 0;

          public override string getUIModeName()
          {
               return "一般模式";
          }

          public override int getUIMode()
          {
               return MODE;
          }





          /// <summary>
          /// In this mode the include list gets its logout state on login, as the log text also
          /// says.
          /// </summary>
          protected void setLoginSuccessUI_Online(OnlineMC modeCtrl)
          {
               if (modeCtrl.includeListCtrl != null)
               {
                    DSDebug.getInstance().logDebug("UIMode_Full.setLoginSuccessUI_Online", "include list ctrl.setLogoutSuccessUI()");
                    modeCtrl.includeListCtrl.setLogoutSuccessUI();
               }
               else
               {
                    DSDebug.getInstance().logDebug("UIMode_Full.setLoginSuccessUI_Online", "not found include list ctrl.");
               }


               // These controllers are used without null checks, unlike the include list, so each
               // must be set on the OnlineMC or a NullReferenceException escapes here.
               modeCtrl.authorizeCtrl.online_setLoginSuccessUI();
               modeCtrl.exchangeCtrl.online_setLoginSuccessUI();
               modeCtrl.encryptCtrl.online_setLoginSuccessUI();
               modeCtrl.decryptCtrl.online_setLoginSuccessUI();
               modeCtrl.offlineAgentCtrl.online_setLoginSuccessUI();

               modeCtrl.reviewCtrl.online_setLoginSuccessUI();
          }


          /// <summary>
          /// Unlike the online helper, this one leaves offlineAgentCtrl alone and uses the offline
          /// variants for decrypt, exchange and review.
          /// </summary>
          protected void setLoginSuccessUI_Offline(OfflineMC modeCtrl)
          {
               if (modeCtrl.includeListCtrl != null)
               {
                    DSDebug.getInstance().logDebug("UIMode_Full.setLoginSuccessUI_Offline", "include list ctrl.setLogoutSuccessUI()");
                    modeCtrl.includeListCtrl.setLogoutSuccessUI();
               }
               else
               {
                    DSDebug.getInstance().logDebug("UIMode_Full.setLoginSuccessUI_Offline", "not found include list ctrl.");
               }

               // Encrypt and authorize use their online state even when offline.
               modeCtrl.encryptCtrl.online_setLoginSuccessUI();
               modeCtrl.authorizeCtrl.online_setLoginSuccessUI();
               modeCtrl.decryptCtrl.offline_setLoginSuccessUI();
               modeCtrl.exchangeCtrl.offline_setLoginSuccessUI();

               modeCtrl.reviewCtrl.offline_setLoginSuccessUI();
          }



          public override void setLoginSuccessUI(ModeCtrl modeCtrl)
          {
               // Base handling runs first, so any state it puts on workDirMI is overwritten by the
               // lines below.
               base.setLoginSuccessUI(modeCtrl);

               Form1 form1 = GUICtrl.getInstance().mainForm;

               // Work-directory menu stays hidden in this mode.
               form1.workDirMI.Visible = false;
               form1.workDirMI.Enabled = false;


               // A controller that is neither OnlineMC nor OfflineMC is only logged; the vault
               // step and file cleanup below still run for it.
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
                    DSDebug.getInstance().logDebug("UIMode_Full.setLoginSuccessUI", "the UIMode_Full can not support this ModeCtrl.");
               }


               if (isSupportVault())
               {
                    // Registers this process with the vault driver; the return code is logged, not
                    // checked.
                    modeCtrl.vaultCtrl.online_setLoginSuccessUI();

                    // The process id is read twice, once for the call and once for the log text;
                    // both give the current process.
                    long vaultRet = DSClibInterface.getInstance().DSVault_SecuPidAdd(System.Diagnostics.Process.GetCurrentProcess().Id);
                    Logger.getInstance().logMsg("[DSUI] [UIMode_Full] DSVault_SecuPidAdd(" + System.Diagnostics.Process.GetCurrentProcess().Id + ") - ret:" + vaultRet);
               }


               // Removes the available-file list from the user settings and the working directory;
               // any failure is ignored so login still completes.
               try
               {
                    // Both deletions share one try block, so if this call throws,
                    // workingDir_DeleteAvailableFile is skipped.
                    File.Delete(GUtilCtrl.getInstance().getUserSettingPath("AvailableList.ini"));

                    GUICtrl.getInstance().eventCtrl.workingDir_DeleteAvailableFile();
               }
               catch (Exception)
               {
               }
          }

          public override string getServerClientVersion()
          {
               // This and the X64 variant call the same method, so both architectures get the same
               // full-client version.
               return NetCtrl.getInstance().getFullClient5Version();
          }

          public override string getServerClientVersionX64()
          {
               return NetCtrl.getInstance().getFullClient5Version();
          }

          public override string downloadDSFile(string destPath)
          {
               // Both download methods use downloadFullDS5File and return its result unchanged.
               return NetCtrl.getInstance().downloadFullDS5File(destPath);
          }

          public override string downloadDSFileX64(string destPath)
          {
               return NetCtrl.getInstance().downloadFullDS5File(destPath);
          }

          public override string getDownloadClientURL()
          {
               // The X64 variant returns the same full-client URL.
               return NetCtrl.getInstance().getDownloadFullClient5Url();
          }

          public override string getDownloadClientURLX64()
          {
               return NetCtrl.getInstance().getDownloadFullClient5Url();
          }

          public override int verifyUIMode()
          {
               // A non-zero WMI result is passed to the caller as is; only 0 leads to the final
               // return 0.
               int ret = VerifyCtrl.thisInstance.verifyWMI();
               if (ret != 0)
               {
                    return ret;
               }

               return 0;
          }

          public override int uiModeStartCheck()
          {
               // 檢查 Vault Kernel 狀態
               if (DSSettingCtrl.getInstance().isDebug() == false && isSupportVault())
               {
                    // The kernel check is skipped in debug mode, when vault is unsupported, and on
                    // the XP platform, where this returns 0 at once.
                    if (SystemCtrl.getInstance().platform is WP_XP)
                    {
                         return 0;
                    }

                    // A non-zero return from the driver blocks login with -1 after a message.
                    int kernelAlive = DSClibInterface.getInstance().DSVault_KernelAlive();
                    if (kernelAlive != 0)
                    {
                         Logger.getInstance().logMsg("[UIMode_Full] 偵測到 Vault Kernel 尚未啟動, 無法登入 D-Security. (ret:" + kernelAlive + ")");
                         // The message is the resource string ErrorMsg_Program_Msg3 formatted with
                         // the product name as its argument.
                         String msg = String.Format(GUICtrl.getInstance().getResString("ErrorMsg_Program_Msg3"), GUICtrl.getInstance().getProductName());
                         GUICtrl.getInstance().showSystemMsgBox(msg);
                         return -1;
                    }
               }

               return 0;
          }


          public override bool isSupportVault()
          {
               // The config method name is used as it stands; the value is not cached, so a config
               // change is seen on the next call.
               return ConfigListCtrl.getInstance().isSupportValut();
          }
     }
}
