/*
 * Mode 5, in which every lifecycle hook stops the event monitor. The host GUID is built from the
 * Windows host name and MAC address instead of being read from the setting.
 */
using System;
using System.Management;
using System.Windows.Forms;
using DSShared.com.lanmeno.dsclient.property;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.util;
using LorviTo;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.ui;

namespace DSAgent.com.lanmeno.dsclient.agent.mode.uimode {
    public class UIMode_Adp : UIMode {
		/// <summary>
		/// Shared by all instances and computed on first use; for example, host "PC01" with MAC
		/// "AABBCC" gives "PC01_AABBCC". It is not recomputed afterwards.
		/// </summary>
		private static String hostID;

		public override int getUIMode() {
            return 5;
        }

        public override String getUIModeName() {
            return "Adp 模式";
        }

        public override void startAgent() {
			AgentMgr.getInstance().monitorMgr.stopMonitor();
        }

        public override void stopAgent() {
			AgentMgr.getInstance().monitorMgr.stopMonitor();
        }

        public override void settingChangeAgent() {
			AgentMgr.getInstance().monitorMgr.stopMonitor();
        }

		public override String getHostGUID() {
			if (UIMode_Adp.hostID == null) {
				UIMode_Adp.hostID = GUtilCtrl.getInstance().getWindowsHostName() + "_" + GUtilCtrl.getInstance().getMACAddress();
			}
			return UIMode_Adp.hostID;
		}
	}
}
