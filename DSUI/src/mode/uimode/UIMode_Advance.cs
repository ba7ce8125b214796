/*
 * Mode 3 shows the work directory menu after login and switches the feature controllers into their
 * logged-in state. Which controllers and which online or offline variant it uses depends on
 * whether the ModeCtrl is online or offline. When Vault support is enabled in ConfigListCtrl, the
 * start check requires a running Vault kernel except on XP, and login registers the current
 * process with the Vault. Version, download and URL lookups use the advance client 5 entries for
 * both x86 and x64. verifyUIMode passes only when the WMI check does.
 */
using System;
using DSLib.com.lanmeno.dslib.form.sysinfo.data;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.mode.offline;
using DSUI.com.lanmeno.dsclient.ui.mode.online;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSUI.com.lanmeno.dsclient.ui.property;
using DSUI.com.lanmeno.dsclient.ui.system;
using DSUI.com.lanmeno.dsclient.ui.system.platform;
using DSUI.com.lanmeno.dsclient.verify;

namespace DSUI.com.lanmeno.dsclient.ui.mode.uimode
{
     public class UIMode_Advance : UIMode
     {
          public const int MODE = 3;

          public override string getUIModeName()
          {
               return "進階模式";
          }

          public override int getUIMode()
          {
               return MODE;
          }


          /// <summary>
          /// The online path switches the include list when it exists, and six feature controllers
          /// to their online logged-in state. The offline path below does not touch
          /// offlineAgentCtrl.
          /// </summary>
          protected void setLoginSuccessUI_Online(OnlineMC modeCtrl)
          {
               if (modeCtrl.includeListCtrl != null)
               {
                    DSDebug.getInstance().logDebug("UIMode_Advance.setLoginSuccessUI_Online", "include list ctrl.setLoginSuccessUI()");
                    modeCtrl.includeListCtrl.setLoginSuccessUI();
               }
               else
               {
                    DSDebug.getInstance().logDebug("UIMode_Advance.setLoginSuccessUI_Online", "not found include list ctrl.");
               }


               modeCtrl.authorizeCtrl.online_setLoginSuccessUI();
               modeCtrl.exchangeCtrl.online_setLoginSuccessUI();
               modeCtrl.encryptCtrl.online_setLoginSuccessUI();
               modeCtrl.decryptCtrl.online_setLoginSuccessUI();
               modeCtrl.offlineAgentCtrl.online_setLoginSuccessUI();

               modeCtrl.reviewCtrl.online_setLoginSuccessUI();
          }


          /// <summary>
          /// Here encrypt and authorize use their online_ variants, while decrypt, exchange and
          /// review use offline_. This is the order the offline controller receives them in.
          /// </summary>
          protected void setLoginSuccessUI_Offline(OfflineMC modeCtrl)
          {
               if (modeCtrl.includeListCtrl != null)
               {
                    DSDebug.getInstance().logDebug("UIMode_Advance.setLoginSuccessUI_Offline", "include list ctrl.setLoginSuccessUI()");
                    modeCtrl.includeListCtrl.setLoginSuccessUI();
               }
               else
               {
                    DSDebug.getInstance().logDebug("UIMode_Advance.setLoginSuccessUI_Offline", "not found include list ctrl.");
               }

               modeCtrl.encryptCtrl.online_setLoginSuccessUI();
               modeCtrl.authorizeCtrl.online_setLoginSuccessUI();
               modeCtrl.decryptCtrl.offline_setLoginSuccessUI();
               modeCtrl.exchangeCtrl.offline_setLoginSuccessUI();

               modeCtrl.reviewCtrl.offline_setLoginSuccessUI();
          }



          public override void setLoginSuccessUI(ModeCtrl modeCtrl)
          {
               base.setLoginSuccessUI(modeCtrl);

               DSDebug.getInstance().logDebug("UIMode_Advance.setLoginSuccessUI", "setLoginSuccessUI()");



               // The work directory menu is shown and enabled for this mode. UIMode_LogOnly hides
               // it.
               Form1 form1 = GUICtrl.getInstance().mainForm;

               form1.workDirMI.Visible = true;
               form1.workDirMI.Enabled = true;


               // Only OnlineMC and OfflineMC are handled. Any other ModeCtrl gets the menu change
               // above and the Vault step below, but no controller updates.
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
                    DSDebug.getInstance().logDebug("UIMode_Advance.setLoginSuccessUI", "the UIMode_Advance can not support this ModeCtrl.");
               }

               // With Vault enabled, the Vault controller switches to logged-in state. The current
               // process ID is then added through DSVault_SecuPidAdd, and the return value is only
               // logged, not checked.
               if (isSupportVault())
               {
                    modeCtrl.vaultCtrl.online_setLoginSuccessUI();

                    long vaultRet = DSClibInterface.getInstance().DSVault_SecuPidAdd(System.Diagnostics.Process.GetCurrentProcess().Id);
                    Logger.getInstance().logMsg("[DSUI] [UIMode_Advance] DSVault_SecuPidAdd(" + System.Diagnostics.Process.GetCurrentProcess().Id + ") - ret:" + vaultRet);
               }
          }

          /// <summary>
          /// On logout only the include list is switched back, and only when it exists. The other
          /// controllers are left as they are.
          /// </summary>
          protected void setLogoutSuccessUI_Online(OnlineMC modeCtrl)
          {
               if (modeCtrl.includeListCtrl != null)
               {
                    modeCtrl.includeListCtrl.setLogoutSuccessUI();
               }
          }

          protected void setLogoutSuccessUI_Offline(OfflineMC modeCtrl)
          {
               if (modeCtrl.includeListCtrl != null)
               {
                    modeCtrl.includeListCtrl.setLogoutSuccessUI();
               }
          }


          public override void setLogoutSuccessUI(ModeCtrl modeCtrl)
          {
               base.setLogoutSuccessUI(modeCtrl);

               if (modeCtrl is OnlineMC)
               {
                    setLogoutSuccessUI_Online(modeCtrl as OnlineMC);
               }
               else if (modeCtrl is OfflineMC)
               {
                    setLogoutSuccessUI_Offline(modeCtrl as OfflineMC);
               }
          }

          /// <summary>
          /// Each x86/x64 pair below calls the same advance client 5 method, so both architectures
          /// get the same version, file and URL.
          /// </summary>
          public override string getServerClientVersion()
          {
               return NetCtrl.getInstance().getAdvanceClient5Version();
          }

          public override string getServerClientVersionX64()
          {
               return NetCtrl.getInstance().getAdvanceClient5Version();
          }

          public override string downloadDSFile(string destPath)
          {
               return NetCtrl.getInstance().downloadAdvanceDS5File(destPath);
          }

          public override string downloadDSFileX64(string destPath)
          {
               return NetCtrl.getInstance().downloadAdvanceDS5File(destPath);
          }

          public override string getDownloadClientURL()
          {
               return NetCtrl.getInstance().getDownloadAdvanceClient5Url();
          }

          public override string getDownloadClientURLX64()
          {
               return NetCtrl.getInstance().getDownloadAdvanceClient5Url();
          }

          public override int verifyUIMode()
          {
               // Any non-zero WMI result is returned unchanged as the failure code.
               int ret = VerifyCtrl.thisInstance.verifyWMI();
               if (ret != 0)
               {
                    return ret;
               }

               return 0;
          }

          /// <summary>
          /// The kernel check is skipped entirely in debug mode or when Vault is not supported. In
          /// those cases start-up always continues with 0.
          /// </summary>
          public override int uiModeStartCheck()
          {
               // 檢查 Vault Kernel 狀態
               if (DSSettingCtrl.getInstance().isDebug() == false && isSupportVault())
               {
                    // On the XP platform, start-up passes without querying the Vault kernel.
                    if (SystemCtrl.getInstance().platform is WP_XP)
                    {
                         return 0;
                    }

                    // A non-zero result means the kernel is not running. The user sees the
                    // ErrorMsg_Program_Msg3 resource text with the product name, and -1 stops the
                    // login.
                    int kernelAlive = DSClibInterface.getInstance().DSVault_KernelAlive();
                    if (kernelAlive != 0)
                    {
                         Logger.getInstance().logMsg("[UIMode_Advance] 偵測到 Vault Kernel 尚未啟動, 無法登入 D-Security. (ret:" + kernelAlive + ")");
                         String msg = String.Format(GUICtrl.getInstance().getResString("ErrorMsg_Program_Msg3"), GUICtrl.getInstance().getProductName());
                         GUICtrl.getInstance().showSystemMsgBox(msg);
                         return -1;
                    }
               }

               return 0;
          }

          public override bool isSupportVault()
          {
               return ConfigListCtrl.getInstance().isSupportValut();
          }
     }
}
