/*
 * Mode 2: start, stop and setting-change each only stop the event monitor, and the vault stays
 * unsupported as in the base class.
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
    public class UIMode_ReadOnly : UIMode {
        public override int getUIMode() {
            return 2;
        }

        public override String getUIModeName() {
            return "唯讀模式";
        }

        /// <summary>
        /// Even on start the monitor is stopped, so this mode runs without event monitoring.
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
