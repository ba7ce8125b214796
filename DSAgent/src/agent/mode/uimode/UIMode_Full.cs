/*
 * Mode 0, which keeps the event monitor stopped in every hook and runs the vault only when the
 * config list reports support. Start pushes the vault policy except in multi-session, then loads
 * and starts the vault. Stop clears the policy and then stops the vault. A setting change only
 * pushes the policy again. UIMode_Vault derives from this class.
 */
using System;
using System.Windows.Forms;
using DSShared.com.lanmeno.dsclient.property;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.util;
using LorviTo;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.ui;

namespace DSAgent.com.lanmeno.dsclient.agent.mode.uimode {
    public class UIMode_Full : UIMode {
        public override int getUIMode() {
            return 0;
        }

        public override String getUIModeName() {
            return "一般模式";
        }

        public override void startAgent() {
            //偵測事件驅動
			AgentMgr.getInstance().monitorMgr.stopMonitor();

			//啟用保險櫃
			if (isSupportVault()) {
                // 只有非 multiSession 需要執行
                if(!AgentMgr.getInstance().sessionCtrl.isMultiSession()) {
                    AgentMgr.getInstance().vaultMgr.setPolicyToDSVault();
                }
                AgentMgr.getInstance().vaultMgr.loadVault();
                AgentMgr.getInstance().vaultMgr.startVault();
            }
        }

        public override void stopAgent() {
            //偵測事件驅動
			AgentMgr.getInstance().monitorMgr.stopMonitor();

			// The vault policy is cleared first, then the vault is stopped.
			if (isSupportVault()) {
                //斷線清理
                AgentMgr.getInstance().vaultMgr.cleanDSVaultPolicy();
                //停止檔控
                AgentMgr.getInstance().vaultMgr.stopVault();
            }
        }

        public override void settingChangeAgent() {
            //偵測事件驅動
			AgentMgr.getInstance().monitorMgr.stopMonitor();

			//保險櫃
			if (isSupportVault() && !AgentMgr.getInstance().sessionCtrl.isMultiSession()) {
				AgentMgr.getInstance().vaultMgr.setPolicyToDSVault();
			}
        }
		
		/// <summary>
		/// Read from the config list on each call rather than cached.
		/// </summary>
		public override bool isSupportVault() {
			return ConfigListCtrl.getInstance().isSupportValut();
		}
	}
}
