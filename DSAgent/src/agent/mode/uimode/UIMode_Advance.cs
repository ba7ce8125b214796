/*
 * Mode 3, the only mode here that starts the event monitor, on start and on setting changes. When
 * the config list reports vault support, start pushes the policy to the vault outside
 * multi-session, then loads and starts the vault. Stop clears the vault policy before stopping the
 * vault.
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
    public class UIMode_Advance : UIMode {
        public override int getUIMode() {
            return 3;
        }

        public override String getUIModeName() {
            return "進階模式";
        }

        public override void startAgent() {
            
		    //偵測事件驅動
                AgentMgr.getInstance().monitorMgr.startMonitor();
            //啟用保險櫃
                if (isSupportVault()) {
                    // 只有非 multiSession 需要執行
                    if(!AgentMgr.getInstance().sessionCtrl.isMultiSession()) {
                        // In multi-session this step is skipped, but the vault is still loaded and
                        // started below.
                        AgentMgr.getInstance().vaultMgr.setPolicyToDSVault();
                    }
                    AgentMgr.getInstance().vaultMgr.loadVault();
                    AgentMgr.getInstance().vaultMgr.startVault();
                }
        }

        public override void stopAgent() {
            //偵測事件驅動
            AgentMgr.getInstance().monitorMgr.stopMonitor();

			//Vault的操作
			if (isSupportVault()) {
                //斷線清理
                AgentMgr.getInstance().vaultMgr.cleanDSVaultPolicy();
                //停止檔控
                AgentMgr.getInstance().vaultMgr.stopVault();
            }
        }

        /// <summary>
        /// Unlike startAgent, this only refreshes the vault policy and never loads or starts the
        /// vault.
        /// </summary>
        public override void settingChangeAgent() {
            //偵測事件驅動
            AgentMgr.getInstance().monitorMgr.startMonitor();
            //保險櫃
            if (isSupportVault() && !AgentMgr.getInstance().sessionCtrl.isMultiSession()) {
                AgentMgr.getInstance().vaultMgr.setPolicyToDSVault();
            }
        }
		
		/// <summary>
		/// The config list is asked on each call, so the answer can differ between start and stop.
		/// </summary>
		public override bool isSupportVault() {
			return ConfigListCtrl.getInstance().isSupportValut();
		}
    }
}
