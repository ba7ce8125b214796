/*
 * Maps the configured interface mode number to a concrete mode object and to a PSAgent auto-join
 * type, and gives every mode the default behaviour it can override. The mode number comes either
 * from DSSetting through dsSettingCtrl, from an explicit argument, or from NetCtrl after login.
 * Static helpers build a temporary mode object from a number and forward to its instance method,
 * so the result always follows the subclass override. Instance methods cover start checks,
 * command-line handling, login and logout UI hooks, client version and download lookups, and
 * loading session details into an info list.
 */
using System.Collections.Generic;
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
     /// <summary>
     /// Base mode. It is not abstract, but getUIMode returns -1 here, so only subclass instances
     /// carry a real mode number. Subclasses override only the parts that differ for their mode.
     /// </summary>
     public class UIMode
     {
          /*---------------------------------------------------------------------------------------------------*/
          /* static method */
          /*---------------------------------------------------------------------------------------------------*/
          public static int getPSAgentTypeByINI()
          {
               // UIMode_Current and UIMode_Adp have no case here. They fall through to
               // AUTO_JOIN_CURRENT_CLIENT, as does any unknown value.
               int uiMode = GUICtrl.getInstance().dsSettingCtrl.getUIMode();
               switch (uiMode)
               {
                    case UIMode_Full.MODE:
                         return PSAgent.AUTO_JOIN_FULL_CLIENT;
                    case UIMode_ReadOnly.MODE:
                         return PSAgent.AUTO_JOIN_READ_ONLY_CLIENT;
                    case UIMode_Advance.MODE:
                         return PSAgent.AUTO_JOIN_ADVANCE_CLIENT;
                    case UIMode_LogOnly.MODE:
                         return PSAgent.AUTO_JOIN_LOG_ONLY_CLIENT;
                    case UIMode_Vault.MODE:
                         return PSAgent.AUTO_JOIN_VAULT_CLIENT;
                    case UIMode_ProtectOnly.MODE:
                         return PSAgent.AUTO_JOIN_PROTECT_CLIENT;
                    default:
                         return PSAgent.AUTO_JOIN_CURRENT_CLIENT;
               }
          }

          /// <summary>
          /// Reads the mode from the settings each time and returns a new instance, so two calls
          /// never share an object.
          /// </summary>
          public static UIMode factoryUIMode()
          {
               int uiMode = GUICtrl.getInstance().dsSettingCtrl.getUIMode();
               switch (uiMode)
               {
                    case UIMode_Full.MODE:
                         return new UIMode_Full();
                    case UIMode_Current.MODE:
                         return new UIMode_Current();
                    case UIMode_ReadOnly.MODE:
                         return new UIMode_ReadOnly();
                    case UIMode_Advance.MODE:
                         return new UIMode_Advance();
                    case UIMode_Adp.MODE:
                         return new UIMode_Adp();
                    case UIMode_LogOnly.MODE:
                         return new UIMode_LogOnly();
                    case UIMode_Vault.MODE:
                         return new UIMode_Vault();
                    case UIMode_ProtectOnly.MODE:
                         return new UIMode_ProtectOnly();
                    default:
                         // For an unknown mode it logs, shows a message box asking the user to
                         // check the version with the administrator, and calls guiExit. Control
                         // still reaches the null return below.
                         DSDebug.getInstance().logDebug("UIMode.factoryUIMode", "find unknown UIMode in DSSetting.ini(uiMode:" + GUICtrl.getInstance().dsSettingCtrl.getUIMode() + ")");
                         GUICtrl.getInstance().showSystemMsgBox("該 DSUI 尚未支援所設定的介面模式(UIMode:" + GUICtrl.getInstance().dsSettingCtrl.getUIMode() + "), 請洽系統管理員確認, 是否為正確的版本.");
                         GUICtrl.getInstance().guiExit("");
                         break;
               }

               return null;
          }


          /// <summary>
          /// Does the same mapping as the parameterless overload, but for a caller-supplied number.
          /// The unknown branch still logs and shows the value read from the settings.
          /// </summary>
          public static UIMode factoryUIMode(int uiMode)
          {
               switch (uiMode)
               {
                    case UIMode_Full.MODE:
                         return new UIMode_Full();
                    case UIMode_Current.MODE:
                         return new UIMode_Current();
                    case UIMode_ReadOnly.MODE:
                         return new UIMode_ReadOnly();
                    case UIMode_Advance.MODE:
                         return new UIMode_Advance();
                    case UIMode_Adp.MODE:
                         return new UIMode_Adp();
                    case UIMode_LogOnly.MODE:
                         return new UIMode_LogOnly();
                    case UIMode_Vault.MODE:
                         return new UIMode_Vault();
                    case UIMode_ProtectOnly.MODE:
                         return new UIMode_ProtectOnly();
                    default:
                         DSDebug.getInstance().logDebug("UIMode.factoryUIMode", "find unknown UIMode in DSSetting.ini(uiMode:" + GUICtrl.getInstance().dsSettingCtrl.getUIMode() + ")");
                         GUICtrl.getInstance().showSystemMsgBox("該 DSUI 尚未支援所設定的介面模式(UIMode:" + GUICtrl.getInstance().dsSettingCtrl.getUIMode() + "), 請洽系統管理員確認, 是否為正確的版本.");
                         GUICtrl.getInstance().guiExit("");
                         break;
               }

               return null;
          }


          /// <summary>
          /// Picks the mode the server reports through NetCtrl after connecting. When the server
          /// value has no case here, it falls back to the mode from the settings.
          /// </summary>
          public static UIMode factoryUIModeByPSAgentType(UIMode currentUIMode)
          {
               // A Vault mode already in use is returned unchanged. It is never replaced by what
               // the server reports.
               if (currentUIMode != null && currentUIMode.getUIMode() == UIMode_Vault.MODE)
               {
                    return currentUIMode;
               }

               int uiMode = NetCtrl.getInstance().getUIMode();

               DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("UIMode.factoryUIModeByPSAgentType", "NetCtrl.getInstance().getUIMode() ret:" + uiMode);
               switch (uiMode)
               {
                    case UIMode_ReadOnly.MODE:
                         return new UIMode_ReadOnly();
                    case UIMode_Advance.MODE:
                         return new UIMode_Advance();
                    // The full mode is matched by the PSAgent constant, not by UIMode_Full.MODE.
                    // Every other case uses a mode number.
                    case PSAgent.AUTO_JOIN_FULL_CLIENT:
                         return new UIMode_Full();
                    case UIMode_LogOnly.MODE:
                         return new UIMode_LogOnly();
                    case UIMode_Vault.MODE:
                         return new UIMode_Vault();
                    case UIMode_ProtectOnly.MODE:
                         return new UIMode_ProtectOnly();
                    default:
                         // UIMode_Current, UIMode_Adp and any other value end up here and get a
                         // fresh instance built from the settings.
                         return UIMode.factoryUIMode();
               }
          }


          /// <summary>
          /// Unlike getPSAgentTypeByINI, the default here is -1, not AUTO_JOIN_CURRENT_CLIENT. So a
          /// UIMode_Current or UIMode_Adp object yields -1. A null argument throws on the getUIMode
          /// call.
          /// </summary>
          public static int getPSAgentTypeByUIMode(UIMode uiMode)
          {
               switch (uiMode.getUIMode())
               {
                    case UIMode_Full.MODE:
                         return PSAgent.AUTO_JOIN_FULL_CLIENT;
                    case UIMode_Advance.MODE:
                         return PSAgent.AUTO_JOIN_ADVANCE_CLIENT;
                    case UIMode_ReadOnly.MODE:
                         return PSAgent.AUTO_JOIN_READ_ONLY_CLIENT;
                    case UIMode_LogOnly.MODE:
                         return PSAgent.AUTO_JOIN_LOG_ONLY_CLIENT;
                    case UIMode_Vault.MODE:
                         return PSAgent.AUTO_JOIN_VAULT_CLIENT;
                    case UIMode_ProtectOnly.MODE:
                         return PSAgent.AUTO_JOIN_PROTECT_CLIENT;
                    default:
                         return -1;
               }
          }

          /// <summary>
          /// This and the three static helpers below build a throwaway instance from the number and
          /// return whatever that subclass's override returns. For example, 1 gives UIMode_Current,
          /// whose isSupportMultiSession returns true regardless of the setting.
          /// </summary>
          public static bool isSupportMultiSession(int uiModeInt)
          {
               UIMode uiMode = factoryUIMode(uiModeInt);

               return uiMode.isSupportMultiSession();
          }

          public static int uiModeStartCheck(int uiModeInt)
          {
               UIMode uiMode = factoryUIMode(uiModeInt);

               return uiMode.uiModeStartCheck();
          }

          public static int handleCmdArgs(int uiModeInt, string[] args)
          {
               UIMode uiMode = factoryUIMode(uiModeInt);

               return uiMode.handleCmdArgs(args);
          }

          public static string getHostGUID(int uiModeInt)
          {
               UIMode uiMode = factoryUIMode(uiModeInt);

               return uiMode.getHostGUID();
          }


          /*---------------------------------------------------------------------------------------------------*/
          /* object method */
          /*---------------------------------------------------------------------------------------------------*/
          public virtual string getHostGUID()
          {
               // UIMode_Adp overrides this with a host name plus MAC address value. Every other
               // mode uses the GUID from the settings.
               return DSSettingCtrl.getInstance().getHostGUID();
          }

          public virtual bool isSupportMultiSession()
          {
               // The default follows the settings flag. UIMode_Current and UIMode_Adp return true
               // regardless.
               return GUICtrl.getInstance().dsSettingCtrl.isSupportMultiSession();
          }

          /// <summary>
          /// Returning 0 lets start-up continue. UIMode_Advance returns -1 when the Vault kernel is
          /// not running.
          /// </summary>
          public virtual int uiModeStartCheck()
          {
               return 0;
          }

          /// <summary>
          /// Returning 0 means the arguments were accepted. UIMode_Adp returns -1 when too few
          /// arguments are given.
          /// </summary>
          public virtual int handleCmdArgs(string[] args)
          {
               return 0;
          }

          public virtual string getUIModeName()
          {
               return "未知模式";
          }

          public virtual int getPSAgentType()
          {
               return PSAgent.AUTO_JOIN_CURRENT_CLIENT;
          }

          /// <summary>
          /// Returns -1 here. Each subclass returns its own MODE constant, and
          /// factoryUIModeByPSAgentType and getPSAgentTypeByUIMode compare against that value.
          /// </summary>
          public virtual int getUIMode()
          {
               return -1;
          }

          /// <summary>
          /// UIMode_LogOnly, and so UIMode_ProtectOnly, return false to suppress the message after
          /// decryption.
          /// </summary>
          public virtual bool isShowAfterDecryptMsg()
          {
               return true;
          }

          /// <summary>
          /// These hooks are empty here. Subclasses call the base first and then adjust the main
          /// form and the feature controllers.
          /// </summary>
          public virtual void initModeUI()
          {
          }


          public virtual void setLoginSuccessUI(ModeCtrl modeCtrl)
          {
          }


          public virtual void setLogoutSuccessUI(ModeCtrl modeCtrl)
          {
          }

          /// <summary>
          /// These version and download lookups use the general client entries in NetCtrl.
          /// UIMode_Advance and UIMode_LogOnly redirect them, for both x86 and x64, to their own
          /// client 5 entries.
          /// </summary>
          public virtual string getServerClientVersion()
          {
               return NetCtrl.getInstance().getClientVersion();
          }

          public virtual string getServerClientVersionX64()
          {
               return NetCtrl.getInstance().getClientVersionX64();
          }

          public virtual string downloadDSFile(string destPath)
          {
               return NetCtrl.getInstance().downloadDSFile(destPath);
          }

          public virtual string downloadDSFileX64(string destPath)
          {
               return NetCtrl.getInstance().downloadDSFileX64(destPath);
          }

          public virtual string getDownloadClientURL()
          {
               return NetCtrl.getInstance().getDownloadClientURL();
          }

          public virtual string getDownloadClientURLX64()
          {
               return NetCtrl.getInstance().getDownloadClientURLX64();
          }

          public virtual int verifyUIMode()
          {
               return 0;
          }


          /// <summary>
          /// Appends session details to infoList in a fixed order: secure level, user tokens, role
          /// tokens, ACL, watermark, screen watermark, app pack. UIMode_LogOnly overrides this with
          /// a shorter list.
          /// </summary>
          public virtual void loadModeInfo(ModeCtrl modeCtrl, List<InfoData> infoList)
          {
               modeCtrl.loadUserSecureLevelInfo(infoList, NetCtrl.getInstance().sessionData.userTokens);
               modeCtrl.loadUserTokenInfo(infoList, NetCtrl.getInstance().sessionData.userTokens);
               modeCtrl.loadRoleTokenInfo(infoList, NetCtrl.getInstance().sessionData.roleTokenList);
               modeCtrl.loadUserACL(infoList, NetCtrl.getInstance().sessionData);
               modeCtrl.loadWatermarkInfo(infoList, NetCtrl.getInstance().sessionData.userSetting.WMInfo);

               // Screen watermark details are added only when the session has it enabled.
               // Otherwise that entry is left out of the list.
               if (NetCtrl.getInstance().sessionData.enableScreenWatermark == true)
               {
                    modeCtrl.loadScreenWMInfo(infoList, NetCtrl.getInstance().sessionData.screenWMInfo);
               }

               modeCtrl.loadAppPackInfo(infoList, NetCtrl.getInstance().sessionData.appPackName);
          }

          /// <summary>
          /// Vault support is off by default. UIMode_Advance reads it from ConfigListCtrl.
          /// </summary>
          public virtual bool isSupportVault()
          {
               return false;
          }
     }
}
