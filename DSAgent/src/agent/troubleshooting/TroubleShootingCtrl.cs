/*
 * Sends agent troubleshooting output to the trace listeners and exposes the agent's debug switches
 * as one flag object. dbgView_DSMsg drops a message unless troubleshooting is enabled and its
 * level is at or below the configured level, then tags it with the level and the DSAgent
 * component. ts_flag_get and ts_flag_set copy switches between DSAgentTSFlag and process-wide
 * state: the static AgentDebugConfig fields, the monitor manager and the log manager. The instance
 * itself is held by AgentMgr.
 */
using DSAgent.com.lanmeno.dsclient.agent.log;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSShared.com.lanmeno.dsclient.property;
using DSShared.com.lanmeno.dsclient.remote;
using System;
using System.Diagnostics;

namespace DSAgent.com.lanmeno.dsclient.agent.troubleshooting
{
    // default msg warning level.
    // 1. error
    // 2. warning
    // 3. info
    // 4. trace
    public class TroubleShootingCtrl
    {
        public const String DSMsg_Prefix_String = "$#@";

        public const String DSMsg_Format = "$#@({0})({1}){2}";

        public const String Support_Component_DSAgent = "DSAgent";
        public const String DSMsg_Format_DSAgent = "$#@({0})(DSAgent){1}";



        /// <summary>
        /// Lower numbers are more severe. A message passes when its level is at most ts_MsgLevel,
        /// so a setting of 200 lets Error and Warning through and drops Info and Trace.
        /// </summary>
        public const int Level_Error = 100;
        public const int Level_Warning = 200;
        public const int Level_Info = 300;
        public const int Level_Trace = 400;

        private DSSettingCtrl dsSettingCtrl;


        #region -- single.class --
        public static TroubleShootingCtrl getInstance()
        {
            return AgentMgr.getInstance().tsCtrl;
        }
        #endregion



        #region -- constructor --
        public TroubleShootingCtrl(DSSettingCtrl ctrl)
        {
            this.dsSettingCtrl = ctrl;

            // The setting can only switch troubleshooting on. If ts_Enable is already nonzero, the
            // existing level is kept and the setting is ignored.
            if ( AgentDebugConfig.ts_Enable == 0 && dsSettingCtrl.init_DSTroubleShooting_Debug > 0 )
            {
                AgentDebugConfig.ts_Enable      = 1;
                AgentDebugConfig.ts_MsgLevel    = dsSettingCtrl.init_DSTroubleShooting_Debug;
            }


        }
        #endregion


        #region -- Function --
        /// <summary>
        /// Messages without an explicit level are logged at Warning, so they are dropped when
        /// ts_MsgLevel allows Error only.
        /// </summary>
        public void dbgView_DSMsg(String str, params Object[] arg)
        {
            dbgView_DSMsg(Level_Warning, str, arg);
        }


        public void dbgView_DSMsg(int level, String str, params Object[] arg)
        {
            if ( AgentDebugConfig.ts_Enable == 0 )
            {
                return;
            }

            if ( level > AgentDebugConfig.ts_MsgLevel )
            {
                return;
            }

            try
            {
                // For example, level 300 with "loaded {0}" and argument 5 writes
                // $#@(300)(DSAgent)loaded 5. If the format string and arguments do not match,
                // String.Format throws and the raw string is written without the prefix.
                String str_format = String.Format(str, arg);
                Trace.WriteLine(String.Format(DSMsg_Format_DSAgent, level, str_format));
            }
            catch ( Exception )
            {
                Trace.WriteLine(str);
            }
        }


        public DSAgentTSFlag ts_flag_get()
        {
            // Only a stored value of exactly 1 reads as true; any other number, including 2, reads
            // as false.
            DSAgentTSFlag flag = new DSAgentTSFlag();
            flag.load_DSLoader              = AgentDebugConfig.load_DSLoaderDebug == 1;
            flag.load_DSCore                = AgentDebugConfig.load_LoadDSCore == 1;
            flag.load_DSHook                = AgentDebugConfig.load_LoadDSHook == 1;

            flag.flag_EnableGlobalHook      = AgentDebugConfig.flag_EnableGlobalHook == 1;
            flag.flag_AutoSyncPolicy        = AgentDebugConfig.flag_AutoSyncPolicy == 1;

            flag.hook_SocketDebug           = AgentDebugConfig.hook_SocketDebug == 1;
            flag.hook_DebugTrigger          = AgentDebugConfig.hook_debug_trigger == 1;
            flag.hook_DebugClipboard        = AgentDebugConfig.hook_debug_clipboard == 1;
            flag.hook_DebugNotify           = AgentDebugConfig.hook_debug_notify == 1;
            flag.hook_DisableMenuCheck      = AgentDebugConfig.hook_DisableMenuCheck == 1;

            flag.watermark_AgentEnableSW    = AgentDebugConfig.watermark_AgentEnableSW == 1;

            flag.monitor_Enable             = AgentMgr.getInstance().monitorMgr.isEnableMonitorMgr;

            flag.log_Enable                 = LogMgr.getInstance().enableLogMgr;
            flag.log_Debug                  = LogMgr.getInstance().logDebug;

            flag.socket_Debug               = AgentDebugConfig.socket_Debug == 1;


            return flag;
        } // ts_flag_get


        /// <summary>
        /// Writes every switch back, mapping true to 1 and false to 0. The troubleshooting enable
        /// flag and level are not part of DSAgentTSFlag and stay unchanged.
        /// </summary>
        public void ts_flag_set(DSAgentTSFlag flag)
        {
            AgentDebugConfig.load_DSLoaderDebug         = flag.load_DSLoader ? 1 : 0;
            AgentDebugConfig.load_LoadDSCore            = flag.load_DSCore ? 1 : 0;
            AgentDebugConfig.load_LoadDSHook            = flag.load_DSHook ? 1 : 0;

            AgentDebugConfig.flag_EnableGlobalHook      = flag.flag_EnableGlobalHook ? 1 : 0;
            AgentDebugConfig.flag_AutoSyncPolicy        = flag.flag_AutoSyncPolicy ? 1 : 0;
            AgentDebugConfig.hook_SocketDebug           = flag.hook_SocketDebug ? 1 : 0;
            AgentDebugConfig.hook_debug_trigger         = flag.hook_DebugTrigger ? 1 : 0;
            AgentDebugConfig.hook_debug_clipboard       = flag.hook_DebugClipboard ? 1 : 0;
            AgentDebugConfig.hook_debug_notify          = flag.hook_DebugNotify ? 1 : 0;
            AgentDebugConfig.hook_DisableMenuCheck      = flag.hook_DisableMenuCheck ? 1 : 0;

            AgentDebugConfig.watermark_AgentEnableSW    = flag.watermark_AgentEnableSW ? 1 : 0;

            // The monitor switch is passed as text under the key "Enable", with true becoming
            // "True" and false becoming "False".
            AgentMgr.getInstance().monitorMgr.setMonitorFalg("Enable", flag.monitor_Enable.ToString());

            LogMgr.getInstance().enableLogMgr           = flag.log_Enable;
            LogMgr.getInstance().logDebug               = flag.log_Debug;

            AgentDebugConfig.socket_Debug               = flag.socket_Debug ? 1 : 0;
        } // ts_flag_set
        #endregion

    } // TroubleShootingCtrl
}
