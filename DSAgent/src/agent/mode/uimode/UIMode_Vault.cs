/*
 * Mode 8, a UIMode_Full variant that treats the vault as always supported, so its hooks run the
 * vault steps without asking the config list. The monitor is stopped on start and stop. A setting
 * change pushes the vault policy again outside multi-session and leaves the monitor alone.
 */
using System;
using System.Windows.Forms;
using DSShared.com.lanmeno.dsclient.property;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.util;
using LorviTo;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.ui;

namespace DSAgent.com.lanmeno.dsclient.agent.mode.uimode
{
    public class UIMode_Vault : UIMode_Full {
        public override int getUIMode() {
            return 8;
        }

        public override String getUIModeName() {
            return "保險櫃模式";
        }

        /// <summary>
        /// The policy is pushed only outside multi-session, but loadVault and startVault run in
        /// both cases.
        /// </summary>
        public override void startAgent() {
            //偵測事件驅動
			AgentMgr.getInstance().monitorMgr.stopMonitor();

			//啟用保險櫃
			if (!AgentMgr.getInstance().sessionCtrl.isMultiSession()) {
                AgentMgr.getInstance().vaultMgr.setPolicyToDSVault();
            }
            AgentMgr.getInstance().vaultMgr.loadVault();
            AgentMgr.getInstance().vaultMgr.startVault();
        }

        public override void stopAgent() {
            //偵測事件驅動
			AgentMgr.getInstance().monitorMgr.stopMonitor();

			//斷線清理
			AgentMgr.getInstance().vaultMgr.cleanDSVaultPolicy();
            //停止檔控
            AgentMgr.getInstance().vaultMgr.stopVault();
        }
		
		/// <summary>
		/// Always true; canUseSnapShot and getHostGUID keep the base class behaviour.
		/// </summary>
		public override bool isSupportVault() {
			return true;
		}

		public override void settingChangeAgent() {
            if (!AgentMgr.getInstance().sessionCtrl.isMultiSession()) {
                AgentMgr.getInstance().vaultMgr.setPolicyToDSVault();
            }
        }
    }
}
