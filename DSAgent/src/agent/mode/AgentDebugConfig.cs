/*
 * Holds the agent's debug and feature switches as static integer fields, seeds them from a debug
 * ini file in the working config directory, and lets a debug console print or change them by
 * section name. loadDefaultConfig replaces the field initializers with whatever the file supplies,
 * so it should run before code that reads the fields. The public dumpFlag and setFlag entry points
 * send a section string such as "hook" or "ts" to a per-section printer or setter. Setters parse
 * the text value with Convert.ToInt32 and report whether the key was known. Several setters also
 * act at once through AgentMgr, such as starting or stopping global hooks, persisting loader
 * settings or forwarding the change to the UI process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using DSAgent.com.lanmeno.dsclient.debug;
using ClientStub_CSharp.com.lanmeno.clientstub.log.ad;
using DSAgent.com.lanmeno.dsclient.agent.platform;

using DSShared.com.lanmeno.dsclient.util;
using DSDeployShared.com.lanmeno.dsclient.schema;
using D_Interface;

namespace DSAgent.com.lanmeno.dsclient.agent.mode
{
    /// <summary>
    /// All members are static, so every caller in the process shares one set of values. Setters
    /// change only the in-memory fields and the ini file is never written here; only the DSLoader
    /// and DSSysHook keys are persisted, through dsSettingCtrl.
    /// </summary>
    public class AgentDebugConfig
    {
        /// <summary>
        /// A field's prefix names the ini section and the setFlag type that reach it:
        /// flag_DllLoadFlag is key DllLoadFlag under [flag]. Per the dump legend, DllLoadFlag 0
        /// means required DLLs must load and 1 means load failures may be ignored; EnableGlobalHook
        /// and AutoSyncPolicy are on when 1.
        /// </summary>
        public static int flag_DllLoadFlag = 0;
        public static int flag_EnableGlobalHook = 1;
        public static int flag_AutoSyncPolicy = 1;

        /// <summary>
        /// The load_ fields are never read from the ini file and change only through
        /// setFlag("load", ...). load_DSLoaderDebug also gates dumpLoad, which hides the four
        /// LoadDS* switches while it is 0.
        /// </summary>
        public static int load_DSLoaderDebug = 0;
        public static int load_LoadDSCore = 1;
        public static int load_LoadDSComTool = 1;
        public static int load_LoadDSHook = 1;
        public static int load_LoadDSSysHook = 1;

        /// <summary>
        /// Hook switches default to 0, which every legend lists as off. The two Disable* keys
        /// invert the sense, so 1 turns the named feature off.
        /// </summary>
        public static int hook_SocketDebug = 0;
        public static int hook_DisableMenuCheck = 0;
        public static int hook_debug_trigger = 0;
        public static int hook_debug_clipboard = 0;
        public static int hook_debug_notify = 0;
        /// <summary>
        /// Changing these two through setHook also starts or stops the live global keyboard or
        /// mouse hook, whereas loading them from the ini only sets the number.
        /// </summary>
        public static int hook_DisableGlobalKBHook = 0;
        public static int hook_DisableGlobalMouseHook = 0;

        /// <summary>
        /// The watermark values can be loaded and set but have no dump section, so
        /// dumpFlag("watermark") prints nothing.
        /// </summary>
        public static int watermark_AgentEnableSW = 1;
        public static int watermark_Debug = 0;

        /// <summary>
        /// Read from [monitor] in loadDefaultConfig but has no set or dump handler in this class.
        /// </summary>
        public static int monitor_FolderActionLogLevel = 2;

        public static int net_Debug = 0;

        public static int socket_Debug = 0;

        /// <summary>
        /// ts_MsgLevel uses the levels listed by dumpTS: 100 error, 200 warning, 300 info, 400
        /// trace. The default of 200 is the warning level.
        /// </summary>
        public static int ts_Enable = 0;
        public static int ts_MsgLevel = 200;

        public static int plugin_Debug = 0;

        public static int ps_Debug = 0;

        /// <summary>
        /// Vault loader switches default to 1. Setting either one to 0 through setVault also turns
        /// on DSLoader debug mode.
        /// </summary>
        public static int vault_Load_DSWndHook = 1;
        public static int vault_Load_VExplorerHook = 1;

        public static int signature_Debug = 0;

        //----------------------------------------------
        public static void loadDefaultConfig()
        {
            // The ini path comes from Global's working config directory. When the file is absent
            // the method returns without touching any field, so every field keeps its initializer.
            String agentDebugConfigFilePath = Global.getWorkingConfigDirFile(Global.AgentDebugConfigIniFile);
            if (File.Exists(agentDebugConfigFilePath))
            {
                // Each read passes the field's present value as the third argument, which is the
                // default position in the GetPrivateProfileInt signature, so a key missing from
                // the file leaves that field as it was.
                flag_DllLoadFlag = NativeMethods.getPrivateProfileInt("flag", "DllLoadFlag", flag_DllLoadFlag, agentDebugConfigFilePath);
                flag_EnableGlobalHook = NativeMethods.getPrivateProfileInt("flag", "EnableGlobalHook", flag_EnableGlobalHook, agentDebugConfigFilePath);
                flag_AutoSyncPolicy = NativeMethods.getPrivateProfileInt("flag", "AutoSyncPolicy", flag_AutoSyncPolicy, agentDebugConfigFilePath);

                // The [hook] section covers six of the seven hook fields; hook_debug_notify is not
                // read here and changes only through setFlag.
                hook_SocketDebug = NativeMethods.getPrivateProfileInt("hook", "SocketDebug", hook_SocketDebug, agentDebugConfigFilePath);
                hook_DisableMenuCheck = NativeMethods.getPrivateProfileInt("hook", "DisableMenuCheck", hook_DisableMenuCheck, agentDebugConfigFilePath);
                hook_debug_trigger = NativeMethods.getPrivateProfileInt("hook", "debug_trigger", hook_debug_trigger, agentDebugConfigFilePath);
                hook_debug_clipboard = NativeMethods.getPrivateProfileInt("hook", "debug_clipboard", hook_debug_clipboard, agentDebugConfigFilePath);
                hook_DisableGlobalKBHook = NativeMethods.getPrivateProfileInt("hook", "DisableGlobalKBHook", hook_DisableGlobalKBHook, agentDebugConfigFilePath);
                hook_DisableGlobalMouseHook = NativeMethods.getPrivateProfileInt("hook", "DisableGlobalMouseHook", hook_DisableGlobalMouseHook, agentDebugConfigFilePath);

                watermark_AgentEnableSW = NativeMethods.getPrivateProfileInt("watermark", "AgentEnableSW", watermark_AgentEnableSW, agentDebugConfigFilePath);
                watermark_Debug = NativeMethods.getPrivateProfileInt("watermark", "Debug", watermark_Debug, agentDebugConfigFilePath);

                monitor_FolderActionLogLevel = NativeMethods.getPrivateProfileInt("monitor", "FolderActionLogLevel", monitor_FolderActionLogLevel, agentDebugConfigFilePath);

                net_Debug = NativeMethods.getPrivateProfileInt("net", "Debug", net_Debug, agentDebugConfigFilePath);

                socket_Debug = NativeMethods.getPrivateProfileInt("socket", "Debug", socket_Debug, agentDebugConfigFilePath);

                ts_Enable = NativeMethods.getPrivateProfileInt("ts", "Enable", ts_Enable, agentDebugConfigFilePath);
                ts_MsgLevel = NativeMethods.getPrivateProfileInt("ts", "MsgLevel", ts_MsgLevel, agentDebugConfigFilePath);

                plugin_Debug = NativeMethods.getPrivateProfileInt("plugin", "Debug", plugin_Debug, agentDebugConfigFilePath);

                ps_Debug = NativeMethods.getPrivateProfileInt("ps", "Debug", ps_Debug, agentDebugConfigFilePath);

                vault_Load_DSWndHook = NativeMethods.getPrivateProfileInt("vault", "Load_DSWndHook", vault_Load_DSWndHook, agentDebugConfigFilePath);
                vault_Load_VExplorerHook = NativeMethods.getPrivateProfileInt("vault", "Load_VExplorerHook", vault_Load_VExplorerHook, agentDebugConfigFilePath);

                signature_Debug = NativeMethods.getPrivateProfileInt("signature", "Debug", signature_Debug, agentDebugConfigFilePath);
            }
        }
        //----------------------------------------------
        public static void dumpFlag(string type)
        {
            // Matching is exact and case-sensitive, and the first matching branch prints and
            // returns. Types without a branch, including watermark, vault and any unknown or null
            // text, fall through and print nothing, with no error message, unlike setFlag.
            if (type == "flag")
            {
                dumpFlag();
                return;
            }

            if (type == "load")
            {
                dumpLoad();
                return;
            }

            if (type == "hook")
            {
                dumpHook();
                return;
            }

            if (type == "net")
            {
                dumpNet();
                return;
            }

            if (type == "socket")
            {
                dumpSocket();
                return;
            }

            if (type == "ts")
            {
                dumpTS();
                return;
            }

            if (type == "plugin")
            {
                dumpPlugin();
                return;
            }

            if (type == "ps")
            {
                dumpPS();
                return;
            }

            if (type == "signature")
            {
                dumpSignature();
                return;
            }
        }

        /// <summary>
        /// Sends one console command to the setter for its section; each setter returns true only
        /// when it recognises name. Conversion happens inside the setters, so a non-numeric value
        /// such as "on" makes Convert.ToInt32 throw out of this method before either message is
        /// printed, while a null value converts to 0.
        /// </summary>
        public static void setFlag(string type, string name, string value)
        {
            // Stays false for an unknown type, so an unknown section and an unknown key inside a
            // known section produce the same "not found" message.
            bool bRet = false;

            if (type == "flag")
            {
                bRet = setFlag(name, value);
            }
            else if (type == "load")
            {
                bRet = setLoad(name, value);
            }
            else if (type == "hook")
            {
                bRet = setHook(name, value);
            }
            else if (type == "watermark")
            {
                bRet = setWatermark(name, value);
            }
            else if (type == "net")
            {
                bRet = setNet(name, value);
            }
            else if (type == "socket")
            {
                bRet = setSocket(name, value);
            }
            else if (type == "ts")
            {
                bRet = setTS(name, value);
            }
            else if (type == "plugin")
            {
                bRet = setPlugin(name, value);
            }
            else if (type == "ps")
            {
                bRet = setPS(name, value);
            }
            else if (type == "vault")
            {
                bRet = setVault(name, value);
            }
            else if (type == "signature")
            {
                bRet = setSignature(name, value);
            }

            if (!bRet)
            {
                DebugConsole.debug(DebugConsole.debugColor, type + " '" + name + "' not found, can not set to '" + value + "'.");
                return;
            }
            DebugConsole.debug(DebugConsole.debugColor, type + " '" + name + "' set to '" + value + "'.");
        }

        /// <summary>
        /// Prints the three [flag] values, each followed by a legend line for 0 and for 1.
        /// </summary>
        protected static void dumpFlag()
        {
            // Every dump line uses "{0, -20} {1}", which left-aligns the first column in 20
            // characters. A longer label such as "DisableGlobalMouseHook" (22 characters) is not
            // cut and pushes its value two places further right.
            string msg = string.Format("{0, -20} {1}", "Flag", "Value");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "====================", "===================================");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "DllLoadFlag", flag_DllLoadFlag);
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [0]", "必要的 dll 一定要載入成功");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [1]", "dll 載入失敗時, 可忽略");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            //-------------
            msg = string.Format("{0, -20} {1}", "EnableGlobalHook", flag_EnableGlobalHook);
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [0]", "停止 Global Hook.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [1]", "開啟 Global Hook.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            //-------------
            msg = string.Format("{0, -20} {1}", "AutoSyncPolicy", flag_AutoSyncPolicy);
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [0]", "停止自動更新 Policy & UserSetting.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [1]", "開啟自動更新 Policy & UserSetting.");
            DebugConsole.debug(DebugConsole.debugColor, msg);
        }

        /// <summary>
        /// Handles the keys DllLoadFlag, EnableGlobalHook and AutoSyncPolicy. Any other name
        /// returns false without changing a field.
        /// </summary>
        protected static bool setFlag(string name, string value)
        {
            if (name == "DllLoadFlag")
            {
                flag_DllLoadFlag = Convert.ToInt32(value);
                return true;
            }

            if (name == "EnableGlobalHook")
            {
                flag_EnableGlobalHook = Convert.ToInt32(value);

                // Any value other than 1 stops the loader monitor, so "2" or "-1" acts like "0"
                // while the field still stores that number. The field is set before the monitor
                // call, so it changes even if that call throws.
                if (flag_EnableGlobalHook == 1)
                    AgentMgr.getInstance().loaderMonitor.startMonitor();
                else
                    AgentMgr.getInstance().loaderMonitor.stopMonitor();

                return true;
            }

            if (name == "AutoSyncPolicy")
            {
                flag_AutoSyncPolicy = Convert.ToInt32(value);

                // The new value is also forwarded to the UI process through CysatoDSClient on the
                // configured remote port, with the key name sent unchanged. Any exception from
                // getting the client or sending the command is only logged.
                try
                {
                    CysatoDSClient dsClient = CysatoDSClient.getInstance(AgentMgr.getInstance().dsSettingCtrl.init_UIRemotePortStr);
                    dsClient.trigger_DSUI_command("UICmd_Set_Flag", new string[] { name, value });
                }
                catch (Exception ex)
                {
                    Logger.getInstance().logException(ex);
                }

                // Returns true even when forwarding failed, because the local field was already
                // set.
                return true;
            }
            return false;
        }

        /// <summary>
        /// While DSLoader debug mode is 0 only that one status line appears; the per-DLL lines
        /// follow only for a nonzero value. The mode line shows the fixed "1, ..." text for any
        /// nonzero value, and each DLL line shows its "1, ..." text only for exactly 1, so a stored
        /// 2 prints with the "0, ..." text.
        /// </summary>
        protected static void dumpLoad()
        {
            string msg = string.Format("{0, -20} {1}", "DSLoader Flag", "Value");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "====================", "===================================");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            if (load_DSLoaderDebug == 0)
            {
                msg = string.Format("{0, -20} {1}", "DSLoader", "0, 未啟用 DSLoader Debug 模式");
                DebugConsole.debug(DebugConsole.debugColor, msg);
                return;
            }

            msg = string.Format("{0, -20} {1}", "DSLoader", "1, 已啟用 DSLoader Debug 模式");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            if (load_LoadDSCore == 1)
            {
                msg = string.Format("{0, -20} {1}", "  [DSCore]", "1, 載入 DSCore.");
            }
            else
            {
                msg = string.Format("{0, -20} {1}", "  [DSCore]", "0, 停止載入 DSCore.");
            }
            DebugConsole.debug(DebugConsole.debugColor, msg);


            if (load_LoadDSComTool == 1)
            {
                msg = string.Format("{0, -20} {1}", "  [DSComTool]", "1, 載入 DSComTool.");
            }
            else
            {
                msg = string.Format("{0, -20} {1}", "  [DSComTool]", "0, 停止載入 DSComTool.");
            }
            DebugConsole.debug(DebugConsole.debugColor, msg);


            if (load_LoadDSHook == 1)
            {
                msg = string.Format("{0, -20} {1}", "  [DSHook]", "1, 載入 DSHook.");
            }
            else
            {
                msg = string.Format("{0, -20} {1}", "  [DSHook]", "0, 停止載入 DSHook.");
            }
            DebugConsole.debug(DebugConsole.debugColor, msg);


            if (load_LoadDSSysHook == 1)
            {
                msg = string.Format("{0, -20} {1}", "  [DSSysHook]", "1, 載入 DSSysHook.");
            }
            else
            {
                msg = string.Format("{0, -20} {1}", "  [DSSysHook]", "0, 停止載入 DSSysHook.");
            }
            DebugConsole.debug(DebugConsole.debugColor, msg);
        }

        /// <summary>
        /// Accepts DSLoader, DSCore, DSComTool, DSHook and DSSysHook; any other name returns false.
        /// </summary>
        protected static bool setLoad(string name, string value)
        {
            if (name == "DSLoader")
            {
                load_DSLoaderDebug = Convert.ToInt32(value);
                // Persisted through dsSettingCtrl as a bool that is true only for exactly 1, so
                // "2" keeps the field at 2 but writes false.
                AgentMgr.getInstance().dsSettingCtrl.write_DSLoaderDebug(load_DSLoaderDebug == 1);
                return true;
            }

            if (name == "DSCore")
            {
                // DSCore, DSComTool and DSHook only change the in-memory field; nothing is
                // persisted or reloaded for them.
                load_LoadDSCore = Convert.ToInt32(value);
                return true;
            }

            if (name == "DSComTool")
            {
                load_LoadDSComTool = Convert.ToInt32(value);
                return true;
            }

            if (name == "DSHook")
            {
                load_LoadDSHook = Convert.ToInt32(value);
                return true;
            }

            if (name == "DSSysHook")
            {
                load_LoadDSSysHook = Convert.ToInt32(value);
                // DSSysHook is persisted inverted, as a disable flag that is true only when the
                // value is 0: "0" writes true, while "1" or "2" writes false.
                AgentMgr.getInstance().dsSettingCtrl.write_DisableDSSysHook(load_LoadDSSysHook == 0);

                return true;
            }

            return false;
        }

        /// <summary>
        /// The labels printed here differ from the field names but match the keys setHook accepts,
        /// for example DebugTrigger for hook_debug_trigger, so a user can type back the label they
        /// read.
        /// </summary>
        protected static void dumpHook()
        {
            string msg = string.Format("{0, -20} {1}", "DSHook Flag", "Value");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "====================", "===================================");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            //---------
            msg = string.Format("{0, -20} {1}", "SocketDebug", hook_SocketDebug);
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [0]", "關閉 Socket Debug.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [1]", "開啟 Socket Debug.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            //-----------------
            msg = string.Format("{0, -20} {1}", "DebugTrigger", hook_debug_trigger);
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [0]", "關閉 DSHook Trigger Debug.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [1]", "開啟 DSHook Trigger Debug.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            //-----------------
            msg = string.Format("{0, -20} {1}", "DebugClipboard", hook_debug_clipboard);
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [0]", "關閉 DSHook Clipboard Debug.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [1]", "開啟 DSHook Clipboard Debug.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            //-----------------
            msg = string.Format("{0, -20} {1}", "DebugNotify", hook_debug_notify);
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [0]", "關閉 DSHook Notify Debug.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [1]", "開啟 DSHook Notify Debug.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            //-----------------
            msg = string.Format("{0, -20} {1}", "DisableMenuCheck", hook_DisableMenuCheck);
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [0]", "啟用 MenuCheck.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [1]", "關閉 MenuCheck, 表示所有 menu 都可使用.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            //-----------------
            msg = string.Format("{0, -20} {1}", "DisableGlobalKBHook", hook_DisableGlobalKBHook);
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [0]", "啟用 Global Keyboard Hook.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [1]", "關閉 Global Keybaord Hook.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            //-----------------
            msg = string.Format("{0, -20} {1}", "DisableGlobalMouseHook", hook_DisableGlobalMouseHook);
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [0]", "啟用 Global Mouse Hook.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [1]", "關閉 Global Mouse Hook.");
            DebugConsole.debug(DebugConsole.debugColor, msg);
        }

        /// <summary>
        /// The first five keys only store the number; the last two also drive the live global hooks
        /// through AgentMgr.
        /// </summary>
        protected static bool setHook(string name, string value)
        {
            if (name == "SocketDebug")
            {
                hook_SocketDebug = Convert.ToInt32(value);
                return true;
            }

            if (name == "DebugTrigger")
            {
                hook_debug_trigger = Convert.ToInt32(value);
                return true;
            }

            if (name == "DebugClipboard")
            {
                hook_debug_clipboard = Convert.ToInt32(value);
                return true;
            }

            if (name == "DebugNotify")
            {
                hook_debug_notify = Convert.ToInt32(value);
                return true;
            }

            if (name == "DisableMenuCheck")
            {
                hook_DisableMenuCheck = Convert.ToInt32(value);
                return true;
            }

            if (name == "DisableGlobalKBHook")
            {
                // Acts only when the value differs from the stored one, so repeating a command
                // does not stop or start the hook twice. Trace: stored 0 and value "1" stops the
                // keyboard hook and stores 1; sending "1" again does nothing; value "2" from 0
                // differs and is not 1, so it starts the hook and stores 2.
                if (hook_DisableGlobalKBHook != Convert.ToInt32(value))
                {
                    if (Convert.ToInt32(value) == 1)
                        AgentMgr.getInstance().stopKBHook();
                    else
                        AgentMgr.getInstance().startKBHook();

                    // The field is updated after the start or stop call, so if that call throws,
                    // the stored value still shows the previous state and the same command will
                    // try the change again.
                    hook_DisableGlobalKBHook = Convert.ToInt32(value);
                }

                return true;
            }

            if (name == "DisableGlobalMouseHook")
            {
                // Same change-only rule as the keyboard branch, applied to the mouse hook.
                if (hook_DisableGlobalMouseHook != Convert.ToInt32(value))
                {
                    if (Convert.ToInt32(value) == 1)
                        AgentMgr.getInstance().stopMouseHook();
                    else
                        AgentMgr.getInstance().startMouseHook();

                    hook_DisableGlobalMouseHook = Convert.ToInt32(value);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Reached through setFlag type "watermark". Both keys only store the number, with no side
        /// effect.
        /// </summary>
        protected static bool setWatermark(string name, string value)
        {
            if (name == "AgentEnableSW")
            {
                watermark_AgentEnableSW = Convert.ToInt32(value);
                return true;
            }

            if (name == "Debug")
            {
                watermark_Debug = Convert.ToInt32(value);
                return true;
            }

            return false;
        }


        protected static void dumpNet()
        {
            string msg = string.Format("{0, -20} {1}", "Net Flag", "Value");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "====================", "===================================");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            //---------
            msg = string.Format("{0, -20} {1}", "Debug", net_Debug);
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [0]", "關閉 ClientStub Debug.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [1]", "開啟 ClientStub Debug.");
            DebugConsole.debug(DebugConsole.debugColor, msg);
        }

        /// <summary>
        /// One key, Debug, which maps to net_Debug; any other name returns false.
        /// </summary>
        protected static bool setNet(string name, string value)
        {
            if (name == "Debug")
            {
                net_Debug = Convert.ToInt32(value);

                try
                {
                    CysatoDSClient dsClient = CysatoDSClient.getInstance(AgentMgr.getInstance().dsSettingCtrl.init_UIRemotePortStr);
                    // Forwarded to the UI process under the name "net_Debug" instead of the bare
                    // "Debug", unlike AutoSyncPolicy, which sends its key unchanged. Errors are
                    // logged and the method still returns true.
                    dsClient.trigger_DSUI_command("UICmd_Set_Flag", new string[] { "net_Debug", value });
                }
                catch (Exception ex)
                {
                    Logger.getInstance().logException(ex);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// After the debug switch and its legend, a blank line separates a second block of live
        /// counts read straight from AgentMgr at the moment of the call.
        /// </summary>
        protected static void dumpSocket()
        {
            string msg = string.Format("{0, -20} {1}", "Socket Flag", "Value");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "====================", "===================================");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            //---------
            msg = string.Format("{0, -20} {1}", "Debug", socket_Debug);
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [0]", "關閉 Socket Command Debug.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [1]", "開啟 Socket Command Debug.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            //----------
            DebugConsole.debug(DebugConsole.debugColor, "");

            // Counts are entries in socketServerMgr.clientList,
            // fileMappingServerMgr.fileCmdHandlerTable and sharedMemMgr.channelHandlers.
            msg = string.Format("{0, -20} {1}", "Socket Handler",
                AgentMgr.getInstance().socketServerMgr.clientList.Count);
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "File Handler",
                AgentMgr.getInstance().fileMappingServerMgr.fileCmdHandlerTable.Count);
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "Channel Handler",
                AgentMgr.getInstance().sharedMemMgr.channelHandlers.Count);
            DebugConsole.debug(DebugConsole.debugColor, msg);
        }

        protected static bool setSocket(string name, string value)
        {
            if (name == "Debug")
            {
                socket_Debug = Convert.ToInt32(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The MsgLevel legend lists four levels, but setTS stores any integer, so a value such as
        /// 250 is accepted as is and printed without a matching legend entry.
        /// </summary>
        protected static void dumpTS()
        {
            string msg = string.Format("{0, -20} {1}", "Trouble-Shooting Flag", "Value");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "====================", "===================================");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            //---------
            msg = string.Format("{0, -20} {1}", "Enable", ts_Enable);
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [0]", "關閉 Trouble-Shooting Debug Msg.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [1]", "開啟 Trouble-Shooting Debug Msg.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            //-----------
            msg = string.Format("{0, -20} {1}", "MsgLevel", ts_MsgLevel);
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [100]", "Error Msg.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [200]", "Warning Msg.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [300]", "Info Msg.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [400]", "Trace Msg.");
            DebugConsole.debug(DebugConsole.debugColor, msg);
        }

        /// <summary>
        /// Both keys store the parsed number without any range check.
        /// </summary>
        protected static bool setTS(string name, string value)
        {
            if (name == "Enable")
            {
                ts_Enable = Convert.ToInt32(value);
                return true;
            }

            if (name == "MsgLevel")
            {
                ts_MsgLevel = Convert.ToInt32(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Prints two live values before the ps_Debug number: the policy manager's canUseSnapShot
        /// result, called with false and null, and whether the platform reports DWM support now.
        /// Both booleans are appended to "" so they print as text, and ps_Debug has no legend
        /// lines.
        /// </summary>
        protected static void dumpPS()
        {
            string msg = string.Format("{0, -20} {1}", "Print-Screen Flag", "Value");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "====================", "===================================");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            //---------
            msg = string.Format("{0, -20} {1}", "CanUseSnapShot",
                AgentMgr.getInstance().policyMgr.canUseSnapShot(false, null)+"");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            //---------
            msg = string.Format("{0, -20} {1}", "DWM",
                PlatformCtrl.getInstance().isSupportDWM_Now() + "");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            //---------
            msg = string.Format("{0, -20} {1}", "Debug", ps_Debug);
            DebugConsole.debug(DebugConsole.debugColor, msg);
        }

        /// <summary>
        /// Public and not reached through dumpFlag, so callers invoke it directly. Each listed
        /// process prints two lines: name and pid with its ACL and policy ACL strings, then a line
        /// with its filename under an empty first column. An empty list prints only the headers.
        /// </summary>
        public static void dumpPS_DenyProc()
        {
            List<LogProcessInfo> infos = AgentMgr.getInstance().policyMgr.listCanNotUseSnapShotProcess_ProcessNPolicy();

            DebugConsole.debug(DebugConsole.debugColor, "列出目前禁止 PrintScreen 的行程:");
            DebugConsole.debug(DebugConsole.debugColor, "");

            string msg = string.Format("{0, -20} {1}", "行程名稱", "Info");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "====================", "===================================");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            foreach (LogProcessInfo info in infos)
            {
                // The process name and pid are joined with "/" in the 20-character first column;
                // the ACL and policy ACL are rendered by Global.getACLDebugStr_Full and joined
                // with ", Policy-".
                msg = string.Format("{0, -20} {1}", info.processName + "/" + info.pid,
                   Global.getACLDebugStr_Full(info.acl)+", Policy-"+Global.getACLDebugStr_Full(info.policy_acl));
                DebugConsole.debug(DebugConsole.debugColor, msg);

                msg = string.Format("{0, -20} {1}", "", info.filename);
                DebugConsole.debug(DebugConsole.debugColor, msg);
            }
        }

        /// <summary>
        /// Passes the whole listing to the RDP frame controller; nothing is formatted here.
        /// </summary>
        public static void dumpPS_RdpFrame()
        {
            AgentMgr.getInstance().rdpCtrl.frameCtrl.dumpCysatoFrameList();
        }

        /// <summary>
        /// One key, Debug, which maps to ps_Debug; any other name returns false.
        /// </summary>
        protected static bool setPS(string name, string value)
        {
            if (name == "Debug")
            {
                ps_Debug = Convert.ToInt32(value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// One plugin key, printed with its 0 and 1 legend lines.
        /// </summary>
        protected static void dumpPlugin()
        {
            string msg = string.Format("{0, -20} {1}", "Plugin Flag", "Value");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "====================", "===================================");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            //---------
            msg = string.Format("{0, -20} {1}", "Debug", plugin_Debug);
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [0]", "關閉 Office.AddIn Debug Msg.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [1]", "開啟 Office.AddIn Debug Msg.");
            DebugConsole.debug(DebugConsole.debugColor, msg);
        }

        /// <summary>
        /// One key, Debug, which maps to plugin_Debug; any other name returns false.
        /// </summary>
        protected static bool setPlugin(string name, string value)
        {
            if (name == "Debug")
            {
                plugin_Debug = Convert.ToInt32(value);
                return true;
            }

            return false;
        }


        /// <summary>
        /// Accepts DSWndHook and VExplorerHook, which map to the vault_Load_ fields. Any other name
        /// returns false before anything changes.
        /// </summary>
        protected static bool setVault(string name, string value)
        {

            if (name == "DSWndHook")
            {
                vault_Load_DSWndHook = Convert.ToInt32(value);
            }
            else if (name == "VExplorerHook")
            {
                vault_Load_VExplorerHook = Convert.ToInt32(value);
            }
            else
            {
                return false;
            }


            // After either change, if either vault hook is now 0, DSLoader debug mode is turned on
            // through setLoad, which also persists it. Trace: DSWndHook "0" stores 0 and enables
            // DSLoader; a later DSWndHook "1", with VExplorerHook still 1, skips this branch and
            // leaves DSLoader on.
            if (vault_Load_DSWndHook == 0 || vault_Load_VExplorerHook == 0)
            {
                setLoad("DSLoader", "1");
            }

            return true;
        }

        /// <summary>
        /// One signature key, printed with its 0 and 1 legend lines.
        /// </summary>
        protected static void dumpSignature()
        {
            string msg = string.Format("{0, -20} {1}", "Signature Flag", "Value");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "====================", "===================================");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "Debug", signature_Debug);
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [0]", "關閉 App-Signature Debug.");
            DebugConsole.debug(DebugConsole.debugColor, msg);

            msg = string.Format("{0, -20} {1}", "    [1]", "開啟 App-Signature Debug.");
            DebugConsole.debug(DebugConsole.debugColor, msg);
        }

        /// <summary>
        /// One key, Debug, which maps to signature_Debug; any other name returns false.
        /// </summary>
        protected static bool setSignature(string name, string value)
        {
            if (name == "Debug")
            {
                signature_Debug = Convert.ToInt32(value);
                return true;
            }

            return false;
        }
    }
}
