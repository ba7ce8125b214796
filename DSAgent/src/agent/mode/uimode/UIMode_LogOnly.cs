/*
 * Mode 6: each lifecycle hook only stops the event monitor, and vault support keeps the base value
 * false. UIMode_ProtectOnly inherits all of this behaviour.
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
    public class UIMode_LogOnly : UIMode {
        public override int getUIMode() {
            return 6;
        }

        public override String getUIModeName() {
            return "Log Only 模式";
        }

        /// <summary>
        /// stopMonitor is called on start as well as on stop, so the monitor is not running in this
        /// mode.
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
