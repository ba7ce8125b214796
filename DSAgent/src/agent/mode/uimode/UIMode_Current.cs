/*
 * Mode 1: the start, stop and setting-change hooks each only stop the event monitor, and vault
 * support stays false from the base class.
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
    public class UIMode_Current : UIMode {
        public override int getUIMode() {
            return 1;
        }

        public override String getUIModeName() {
            return "流通模式";
        }

        /// <summary>
        /// This stops the monitor rather than starting it, so this mode runs with monitoring off.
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
