/*
 * Mode 4: every lifecycle hook only stops the event monitor. Nothing touches the vault, whose
 * support stays at the base value false.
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
    public class UIMode_Ceo : UIMode {
        public override int getUIMode() {
            return 4;
        }

        public override String getUIModeName() {
            return "CEO 模式";
        }

        /// <summary>
        /// startAgent also calls stopMonitor, so entering this mode leaves the monitor stopped.
        /// </summary>
        public override void startAgent() {
			AgentMgr.getInstance().monitorMgr.stopMonitor();
        }

        public override void stopAgent() {
			AgentMgr.getInstance().monitorMgr.stopMonitor();
		}

        public override void settingChangeAgent() {
			AgentMgr.getInstance().monitorMgr.stopMonitor();
        }
    }
}
