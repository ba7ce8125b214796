/*
 * Handles debug commands sent to the UI as a command name plus arguments, and prints the results
 * through GUICtrl's agent debug output. doUICmd routes "UICmd_SettingChange" to cmd_settingChange,
 * which picks the help, update, history, alert or test handler by the first argument. It routes
 * "UICmd_Set_Flag" to UIDebugConfig.setFlag. UIDebugConfig holds two static integer flags that are
 * loaded from an ini file and can be changed at runtime. The handlers read state from the GUICtrl
 * singleton, mainly modeCtrl, when they are called.
 */
using System;
using DSUI.com.lanmeno.dsclient.ui.mode.online.server;
using System.IO;
using DSUI.com.lanmeno.dsclient.ui.mode.online;
using DSUI.com.lanmeno.dsclient.ui.mode.adp;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.policy;
using DSUI.com.lanmeno.dsclient.ui.tray;
using D_Interface;
using System.ServiceProcess;
using DSUI.com.lanmeno.dsclient.ui.alert;
using System.Runtime.Remoting;

namespace DSUI.com.lanmeno.dsclient.ui.command
{
    public class UICmdMgr
    {
        public UICmdMgr() { }

        /// <summary>
        /// Returns null on every path, including unknown commands and failures. An exception goes
        /// to the agent debug output and the logger instead of the caller, for example when
        /// "UICmd_Set_Flag" gets fewer than two args or a non-numeric value.
        /// </summary>
        public String doUICmd(String cmd, params String[] args) 
        {
            try
            {
                if (cmd == null)
                    return null;

                if (cmd == "UICmd_SettingChange")
                    cmd_settingChange(args);
                else if (cmd == "UICmd_Set_Flag")
                    UIDebugConfig.setFlag(args[0], args[1]);

                return null;
            }
            catch (Exception e)
            {
                GUICtrl.getInstance().agent_Debug("[DSUI] 執行 UICmd(" + cmd + "), 出現 exception.");
                GUICtrl.getInstance().agent_WriteException(e);
                Logger.getInstance().logException(e);
                return null;
            }
        }

        public void cmd_ui_help() 
        {
            String str;
            // Without a mode controller only a note is printed, but the command list below is
            // still shown; uiSettingCtrl is read only in the other branch.
            if (GUICtrl.getInstance().modeCtrl == null)
            {
                GUICtrl.getInstance().agent_Debug("[DSUI] 無 ModeCtrl, 無 SettingChange 資訊.");
            }
            else
            {
                // Each stamp is passed to new DateTime(long), so it is read as ticks; a stamp of 0
                // prints as midnight on 1 January of year 1.
                Int64 server_stamp = GUICtrl.getInstance().uiSettingCtrl.Server_Sync_Time_Stamp;
                Int64 ui_stamp = GUICtrl.getInstance().uiSettingCtrl.UI_Sync_Time_Stamp;
                Int64 agent_stamp = GUICtrl.getInstance().uiSettingCtrl.Agent_Sync_Time_Stamp;
                // Prints True only when the flag equals exactly 1; 0 or 2 both print False.
                GUICtrl.getInstance().agent_Debug("[DSUI] SettingChange 是否啟動: " + (UIDebugConfig.flag_AutoSyncPolicy == 1));
                GUICtrl.getInstance().agent_Debug("[DSUI] SettingChange Server Stamp: " + new DateTime(server_stamp).ToString());
                GUICtrl.getInstance().agent_Debug("[DSUI] SettingChange UI Stamp: " + new DateTime(ui_stamp).ToString());
                GUICtrl.getInstance().agent_Debug("[DSUI] SettingChange Agent Stamp: " + new DateTime(agent_stamp).ToString());
                GUICtrl.getInstance().agent_Debug("[DSUI] SettingChange 更新時間: " + GUICtrl.getInstance().modeCtrl.settingChangeTime.ToString());
                GUICtrl.getInstance().agent_Debug("[DSUI] SettingChange 更新狀態: " + GUICtrl.getInstance().modeCtrl.settingChangeInfo);
            }

            GUICtrl.getInstance().agent_Debug("");
            GUICtrl.getInstance().agent_Debug("列出所有 UI 支援的命令");
            GUICtrl.getInstance().agent_Debug("");

            // The name column is padded to 20 characters so the descriptions line up in a second
            // column.
            str = String.Format("{0, -20} {1}", "命令名稱", "命令描述");
            GUICtrl.getInstance().agent_Debug(str);
            str = String.Format("{0, -20} {1}", "====================", "===================================");
            GUICtrl.getInstance().agent_Debug(str);
            str = String.Format("{0, -20} {1}", "ui update", "立刻更新 Policy.");
            GUICtrl.getInstance().agent_Debug(str);
            str = String.Format("{0, -20} {1}", "ui history", "dump DSEvent history.");
            GUICtrl.getInstance().agent_Debug(str);
            str = String.Format("{0, -20} {1}", "ui alert", "Client Alert 相關設定.");
            GUICtrl.getInstance().agent_Debug(str);
        }

        /// <summary>
        /// Only args[0] picks the handler; the full array is passed on to the alert and test
        /// handlers. Exceptions are written to the logger alone, so a failing subcommand shows
        /// nothing on the agent console.
        /// </summary>
        public void cmd_settingChange(params String[] args) 
        {
            try
            {

                if (args == null || args.Length == 0)
                {
                    cmd_ui_help();
                }
                else if (args[0] == "update")
                {
                    cmd_ui_update();
                }
                else if (args[0] == "history")
                {
                    cmd_ui_history();
                }
                else if (args[0] == "alert")
                {
                    cmd_ui_alert(args);
                }
                else if (args[0] == "test")
                {
                    cmd_ui_test(args);
                }
                else
                {
                    // Rebuilds the typed command for the message, e.g. args {"foo","bar"} gives
                    // "ui foo bar".
                    String cmd = "ui";
                    foreach (String arg in args)
                    {
                        cmd += " " + arg;
                    }
                    GUICtrl.getInstance().agent_Debug("Command '" + cmd + "' not found. Please use 'help' to find help.");
                }

            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }

        public void cmd_ui_update() 
        {
            Logger.getInstance().logMsg("[UICmdMgr] - wait(Global_Lock_SettingChange) - GUICtrl.getInstance().modeCtrl.settingChange()");
            // Holding Global_Lock_SettingChange keeps this settingChange call from overlapping
            // other code that takes the same lock; the return inside the block still releases it.
            lock (GUICtrl.Global_Lock_SettingChange)
            {

                if (GUICtrl.getInstance().modeCtrl != null)
                {
                    Logger.getInstance().logMsg("[UICmdMgr] GUICtrl.getInstance().modeCtrl.settingChange().");
                    GUICtrl.getInstance().modeCtrl.settingChange();
                    return;
                }
                Logger.getInstance().logMsg("[UICmdMgr] check GUICtrl.getInstance().modeCtrl is null.");
            }
        }

        public void cmd_ui_history() 
        {
            ServerEventCtrl serverEventCtrl = null;
            // Only OnlineMC and AdpMC supply a serverEventCtrl; any other mode, or a null
            // modeCtrl, leaves it null, and the command ends with a message.
            if (GUICtrl.getInstance().modeCtrl as OnlineMC != null)
                serverEventCtrl = (GUICtrl.getInstance().modeCtrl as OnlineMC).serverEventCtrl;
            else if (GUICtrl.getInstance().modeCtrl as AdpMC != null)
                serverEventCtrl = (GUICtrl.getInstance().modeCtrl as AdpMC).serverEventCtrl;

            if (serverEventCtrl == null)
            {
                GUICtrl.getInstance().agent_Debug("[DSUI] 此模式下無 ServerEvent.");
                return;
            }

            GUICtrl.getInstance().agent_Debug("[DSUI] ServerEvent History - Count:{0}", serverEventCtrl.historyList.Count);
            int count = 0;
            foreach (ServerEvent serverEvent in serverEventCtrl.historyList)
            {
                // The separator is printed once, before the first entry; count++ inside the format
                // call numbers entries from 0, so three events print as 0, 1 and 2.
                if (count == 0)
                    GUICtrl.getInstance().agent_Debug("-----------------------------");

                String line = String.Format("  {0}. [{1}] ({2}) {3}",
                    count++,
                    serverEvent.eventTime,
                    serverEvent.getEventType(),
                    serverEvent.getEventMsg());

                GUICtrl.getInstance().agent_Debug(line);
            }
        }

        public void cmd_ui_alert(String[] args) 
        {
            // A recognized second word runs its action first. The alert help table is printed
            // afterwards in every case, including when args has one item or the word is not
            // recognized.
            if (args.Length >= 2)
            {
                if (args[1] == "rule")
                    GUICtrl.getInstance().modeCtrl.alertMgr.dumpAlertRule();
                else if (args[1] == "lock")
                    GUICtrl.getInstance().modeCtrl.alertMgr.dumpAlertLock();
                else if (args[1] == "unlock")
                    GUICtrl.getInstance().modeCtrl.alertMgr.forceUnlockAll();
            }

            GUICtrl.getInstance().agent_Debug("");
            String str = String.Format("{0, -20} {1}", "命令名稱", "命令描述");
            GUICtrl.getInstance().agent_Debug(str);
            str = String.Format("{0, -20} {1}", "====================", "===================================");
            GUICtrl.getInstance().agent_Debug(str);
            str = String.Format("{0, -20} {1}", "alert", "列出 Client Alert 相關資訊.");
            GUICtrl.getInstance().agent_Debug(str);
            str = String.Format("{0, -20} {1}", "", "[rule] 列出 Client Alert Rules");
            GUICtrl.getInstance().agent_Debug(str);
            str = String.Format("{0, -20} {1}", "", "[lock] 列出 Client Alert Locks");
            GUICtrl.getInstance().agent_Debug(str);
        }

        public void cmd_ui_test(String[] args) 
        {
            // The vault list comes from the remote object reached through the UI remote port
            // setting; a null list ends the command before the vault checks run.
            String[] vaultList = CysatoDSClient.getInstance(GUICtrl.getInstance().dsSettingCtrl.init_UIRemotePortStr).remoteObject.queryVaultList();
            if (vaultList == null)
            {
                GUICtrl.getInstance().agent_Debug("[DSUI] queryVaultList 傳回 null.");
                return;
            }

            GUICtrl.getInstance().agent_Debug("[DSUI] queryVaultList.Length:" + vaultList.Length);
            int i = 0;
            foreach (String vault in vaultList)
            {
                GUICtrl.getInstance().agent_Debug("[DSUI] (" + (i++) + ") - " + vault);
            }

            // Asks canOutofVault about two fixed paths, each with a second argument of 0, and
            // prints the value returned.
            GUICtrl.getInstance().agent_Debug("[DSUI] canOutofVault( R:\\temp\\aaa.docx ) :" + CysatoDSClient.getInstance(GUICtrl.getInstance().dsSettingCtrl.init_UIRemotePortStr).remoteObject.canOutofVault(@"R:\temp\aaa.docx",0));
            GUICtrl.getInstance().agent_Debug("[DSUI] canOutofVault( C:\\temp\\aaa.docx ) :" + CysatoDSClient.getInstance(GUICtrl.getInstance().dsSettingCtrl.init_UIRemotePortStr).remoteObject.canOutofVault(@"C:\temp\aaa.docx",0));
        }

    }

    /// <summary>
    /// Static debug switches shared by the whole process; loadDefaultConfig, setFlag and
    /// resetDebugConfigAtDSAgentClose change them.
    /// </summary>
    public class UIDebugConfig
    {
        public static Int32 flag_AutoSyncPolicy = 1;
        public static Int32 net_Debug = 0;

        /// <summary>
        /// Each ini read passes the current value as its default, so a missing key keeps that
        /// value; if the file does not exist, both fields stay unchanged.
        /// </summary>
        public static void loadDefaultConfig()
        {
            String filename = Global.getWorkingConfigDirFile(Global.AgentDebugConfigIniFile);
            if (File.Exists(filename))
            {
                flag_AutoSyncPolicy = NativeMethods.getPrivateProfileInt("flag", "AutoSyncPolicy", flag_AutoSyncPolicy, filename);
                net_Debug = NativeMethods.getPrivateProfileInt("net", "Debug", net_Debug, filename);
            }
        }

        /// <summary>
        /// Clears only net_Debug; flag_AutoSyncPolicy keeps its current value.
        /// </summary>
        public static void resetDebugConfigAtDSAgentClose()
        {
            net_Debug = 0;
        }

        /// <summary>
        /// The accepted names are "AutoSyncPolicy" and "net_Debug", which differ from the ini keys.
        /// Convert.ToInt32 gives 0 for null and throws FormatException on non-numeric text. An
        /// unknown name changes nothing and prints a message instead of the confirmation.
        /// </summary>
        public static void setFlag(String name, String value)
        {
            if (name == "AutoSyncPolicy")
            {
                flag_AutoSyncPolicy = Convert.ToInt32(value);
            }
            else if (name == "net_Debug")
            {
                net_Debug = Convert.ToInt32(value);
            }
            else 
            {
                GUICtrl.getInstance().agent_Debug("[DSUI] can not find the flag '" + name + "', and can not set to '" + value + "'.");
                return;
            }
            GUICtrl.getInstance().agent_Debug("[DSUI] set flag '" + name + "' to '" + value + "'.");
        }
    }
}
