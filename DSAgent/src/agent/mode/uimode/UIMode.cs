/*
 * Base of the UI-mode strategy. A factory turns a numeric mode code into a subclass whose
 * startAgent, stopAgent and settingChangeAgent turn monitoring and the vault on or off for that
 * mode. Any unrecognised code gets this base class: its hooks do nothing and its code is -1. It
 * reads the host GUID from the setting controller and asks the policy manager whether snapshots
 * may be used.
 */
using System;
using System.Windows.Forms;
using DSShared.com.lanmeno.dsclient.property;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.util;
using LorviTo;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.ui;
using System.Text;

namespace DSAgent.com.lanmeno.dsclient.agent.mode.uimode {
    public class UIMode {
        /// <summary>
        /// Code 7 is unmapped, as in the int overload.
        /// </summary>
        public static UIMode factoryUIMode(DSSettingCtrl dsSettingCtrl) {
            switch (dsSettingCtrl.getUIMode()) {
                case 0:
                    return new UIMode_Full();
                case 1:
                    return new UIMode_Current();
                case 2:
                    return new UIMode_ReadOnly();
                case 3:
                    return new UIMode_Advance();
                case 4:
                    return new UIMode_Ceo();
                case 5:
                    return new UIMode_Adp();
                case 6:
                    return new UIMode_LogOnly();
                case 8:
                    return new UIMode_Vault();
                case 9:
                    return new UIMode_ProtectOnly();
                default:
                    return new UIMode();
            }
        }

        /// <summary>
        /// Uses the same table as the settings overload, for callers that hold a raw code; for
        /// example, 3 yields UIMode_Advance.
        /// </summary>
        public static UIMode factoryUIMode(int uiModeType) {
            switch (uiModeType) {
                case 0:
                    return new UIMode_Full();
                case 1:
                    return new UIMode_Current();
                case 2:
                    return new UIMode_ReadOnly();
                case 3:
                    return new UIMode_Advance();
                case 4:
                    return new UIMode_Ceo();
                case 5:
                    return new UIMode_Adp();
                case 6:
                    return new UIMode_LogOnly();
                case 8:
                    return new UIMode_Vault();
                case 9:
                    return new UIMode_ProtectOnly();
                default:
                    return new UIMode();
            }
        }
        
        public virtual int getUIMode() {
            return -1;
        }

        public virtual String getUIModeName() {
            return "未知模式";
        }

        public virtual void startAgent() {
        }

        public virtual void stopAgent() {
        }

        public virtual void settingChangeAgent() {
        }

        /// <summary>
        /// Creates a mode instance only to dispatch to its override. Code 5 therefore builds the
        /// host-name-and-MAC form, while other codes read the setting.
        /// </summary>
        public static String getHostGUID(int uiModeInt)
        {
            return factoryUIMode(uiModeInt).getHostGUID();
        }

        public virtual String getHostGUID() {
            return AgentMgr.getInstance().dsSettingCtrl.getHostGUID();
        }

        /// <summary>
        /// None of the subclasses here override this, so every mode defers to the policy manager.
        /// </summary>
        public virtual bool canUseSnapShot(bool showDebugMsg, StringBuilder debugStr) {
            return AgentMgr.getInstance().policyMgr.canUseSnapShot_ProcessNPolicy(showDebugMsg, debugStr);
        }

        public virtual bool isSupportVault() {
            return false;
        }
    }
}
