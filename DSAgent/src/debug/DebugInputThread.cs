using System;
using System.Collections.Generic;
using System.Threading;
using ClientStub_CSharp;
using D_Interface;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.form;
using DSAgent.com.lanmeno.dsclient.dscorext;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.debug
{
    /// <summary>
    /// The agent's text commands: typed into the debug console (startThread) or handed on from
    /// DSAgentImpl.ts_command (DSAgentUtil -agentCmd, DSDumpCmd "dump [file]", DSUI's
    /// troubleshooting calls). Output goes to the debug console; "dump" writes a file.
    /// </summary>
    public class DebugInputThread
    {
        private Thread inputThread = null;

        /// <summary>Names a flag group of AgentDebugConfig ("type name value" sets one).</summary>
        private static readonly String[] FlagTypes = { "flag", "load", "hook", "watermark", "net", "socket", "ts", "plugin", "ps", "vault", "signature" };

        public void startThread()
        {
            if (inputThread != null)
            {
                return;
            }
            inputThread = new Thread(new ThreadStart(run));
            inputThread.IsBackground = true;
            inputThread.Start();
        }

        public void run()
        {
            while (true)
            {
                String line = Console.ReadLine();
                if (line == null)
                {
                    break;
                }
                handle_cmd(line);
            }
            inputThread = null;
        }

        public void handle_cmd(String readLine)
        {
            if (readLine == null)
            {
                return;
            }
            readLine = readLine.Trim();
            if (readLine.Length == 0)
            {
                return;
            }
            String[] args = readLine.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                Logger.getInstance().logMsg("[DebugInputThread] cmd: (" + readLine + ")");
                switch (args[0])
                {
                    case "help": cmd_help(); break;
                    case "dump": cmd_dump(readLine.Substring(4).Trim()); break;
                    case "state": AgentMgr.getInstance().dump_AgentState(); break;
                    case "token": cmd_token(readLine); break;
                    case "policy": cmd_policy(readLine, args); break;
                    case "process": cmd_process(args); break;
                    case "log": cmd_log(args); break;
                    case "background": cmd_background(args); break;
                    case "monitor": cmd_monitor(args); break;
                    case "backup": cmd_backup(args); break;
                    case "ui": cmd_ui(args); break;
                    case "debug": cmd_debug(args); break;
                    case "patch": cmd_patch(args); break;
                    case "corext": DSCorExtHelper.DebugCmd(readLine.Substring(6).Trim()); break;
                    case "vault":
                        if (!cmd_vault(args))
                        {
                            cmd_flag(args);
                        }
                        break;
                    case "ps":
                        if (args.Length == 2 && args[1] == "deny")
                            AgentDebugConfig.dumpPS_DenyProc();
                        else if (args.Length == 2 && args[1] == "rdp")
                            AgentDebugConfig.dumpPS_RdpFrame();
                        else
                            cmd_flag(args);
                        break;
                    default:
                        if (Array.IndexOf(FlagTypes, args[0]) >= 0)
                        {
                            cmd_flag(args);
                            break;
                        }
                        DebugConsole.debug(DebugConsole.debugColor, "Command '" + readLine + "' not found. Please use 'help' to find help.");
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                DebugConsole.writeException(e);
            }
        }

        protected void cmd_help()
        {
            String[,] cmds = {
                { "dump [file]", "傾印 DSAgent 狀態至檔案." },
                { "state", "列出 DSAgent 狀態." },
                { "token", "列出使用者金鑰." },
                { "policy [acl|ext|freeviewer|Simulate]", "列出 Policy." },
                { "process [active|enc|backup|watermark|appconfig]", "列出白名單行程." },
                { "log [setting|sync|<flag> <value>]", "Log 同步資訊." },
                { "background [plf|expire] [update]", "背景作業資訊." },
                { "monitor [state|queue|<flag> <value>]", "資料夾監控資訊." },
                { "backup [now]", "備份資訊." },
                { "vault [start vexplorer]", "保險櫃資訊." },
                { "ui [update|history|alert]", "DSUI 命令." },
                { "debug <tool>", "啟動除錯工具 (DSTSTool, AnyDesk, TeamViewer, ...)." },
                { "patch [auto|pdb]", "執行 DSPatcher." },
                { "corext <cmd>", "DSCorExt 命令." },
                { "<flag-type> [name value]", "列出/設定除錯旗標 (" + String.Join(", ", FlagTypes) + ")." },
            };
            DebugConsole.debug(DebugConsole.commentColor, String.Format("{0, -20} {1}", "命令名稱", "命令描述"));
            DebugConsole.debug(DebugConsole.commentColor, String.Format("{0, -20} {1}", "====================", "==================================="));
            for (int i = 0; i < cmds.GetLength(0); i++)
            {
                DebugConsole.debug(DebugConsole.commentColor, String.Format("{0, -20} {1}", cmds[i, 0], cmds[i, 1]));
            }
        }

        /// <summary>
        /// Writes the agent's state to the file given, or to Dump.DSAgent.{date}.txt in the user
        /// log folder.
        /// </summary>
        public void cmd_dump(String filename)
        {
            if (filename == null || filename.Length == 0)
            {
                filename = GUtilCtrl.getInstance().getUserLogPath(String.Format(Global.DSAgentDumpFile, DateTime.Now));
            }
            AgentMgr am = AgentMgr.getInstance();
            DumpFile dumpFile = new DumpFile(filename);
            try
            {
                am.dumpFile_AgentInfo(dumpFile);
                dumpFile.dumpMsg("");
                am.policyMgr.dumpFile(dumpFile);
                dumpFile.dumpMsg("");
                am.backgroundMgr.dumpFile(dumpFile);
                dumpFile.dumpMsg("");
                am.monitorMgr.dumpFile(dumpFile);
                dumpFile.dumpMsg("");
                am.swatermarkCtrl.dumpFile(dumpFile);
            }
            catch (Exception e)
            {
                dumpFile.dumpException(e);
            }
            finally
            {
                dumpFile.close();
            }
            DebugConsole.debug(DebugConsole.debugColor, "己經將 DSAgent 狀態傾印至: " + filename);
        }

        /// <summary>
        /// The user's write and read tokens and roles, by name.
        /// </summary>
        public void cmd_token(String readLine)
        {
            UserTokens tokens = AgentMgr.getInstance().sessionMgr.userTokens;
            if (tokens == null)
            {
                DebugConsole.debug(DebugConsole.debugColor, "尚未取得使用者金鑰.");
                return;
            }
            GUICtrl gui = AgentMgr.getInstance().guiCtrl;
            int writeToken = DSShared.com.lanmeno.dsclient.util.TokenInfoUtil.getInstance().getWriteToken(tokens.WriteToken);
            int secureLevel = DSShared.com.lanmeno.dsclient.util.TokenInfoUtil.getInstance().getSecureLevel(tokens.WriteToken);
            DebugConsole.debug(DebugConsole.debugColor, String.Format("{0, -20} {1}", "Token", "Name"));
            DebugConsole.debug(DebugConsole.debugColor, String.Format("{0, -20} {1}", "====================", "==================================="));
            DebugConsole.debug(DebugConsole.debugColor, String.Format("{0, -20} {1} ({2})", "[Write] " + writeToken, gui.getTokenName(writeToken), gui.getSecurityLevelName(secureLevel)));
            foreach (int t in tokens.ReadTokens)
            {
                DebugConsole.debug(DebugConsole.debugColor, String.Format("{0, -20} {1}", "[Read] " + t, gui.getTokenName(t)));
            }
            int[] roles = AgentMgr.getInstance().sessionMgr.roleTokenList;
            if (roles != null)
            {
                foreach (int r in roles)
                {
                    DebugConsole.debug(DebugConsole.debugColor, String.Format("{0, -20} {1}", "[Role] " + r, gui.getTokenName(r)));
                }
            }
        }

        protected void cmd_policy(String readLine, String[] args)
        {
            if (args.Length == 1)
            {
                AgentMgr.getInstance().policyMgr.dumpPolicyEntry();
                return;
            }
            switch (args[1])
            {
                case "acl": AgentMgr.getInstance().policyMgr.dumpPolicyEntry_acl(); break;
                case "ext": AgentMgr.getInstance().policyMgr.dumpPolicyEntry_ext(); break;
                case "freeviewer": AgentMgr.getInstance().policyMgr.dumpPolicyEntry_freeviewer(); break;
                case "Simulate": AgentMgr.getInstance().policyMgr.cmd_policy_Simulate(String.Join(" ", args)); break;
                default: notFound(args); break;
            }
        }

        protected void cmd_process(String[] args)
        {
            DSAgent.com.lanmeno.dsclient.agent.policy.PolicyMgr policyMgr = AgentMgr.getInstance().policyMgr;
            if (args.Length == 1)
            {
                policyMgr.dumpPolicyProcess();
                return;
            }
            switch (args[1])
            {
                case "active": policyMgr.dumpPolicyProcess_process_active(); break;
                case "enc": policyMgr.dumpPolicyProcess_process_enc(); break;
                case "backup": policyMgr.dumpPolicyProcess_process_backup(); break;
                case "watermark": policyMgr.dumpPolicyProcess_process_screen_watermark(); break;
                case "appconfig":
                    if (args.Length > 2)
                        policyMgr.dumpPolicyProcess_process_appconfig(args[2]);
                    else
                        policyMgr.dumpPolicyProcess_process_appconfig();
                    break;
                default: notFound(args); break;
            }
        }

        protected void cmd_log(String[] args)
        {
            DSAgent.com.lanmeno.dsclient.agent.log.LogMgr logMgr = AgentMgr.getInstance().logMgr;
            if (args.Length == 1)
            {
                logMgr.dumpLogInfo();
            }
            else if (args[1] == "setting")
            {
                logMgr.dumpLogSetting();
            }
            else if (args[1] == "sync")
            {
                logMgr.triggerSyncLogToServer();
            }
            else if (args.Length == 3)
            {
                logMgr.setLogFlag(args[1], args[2]);
            }
            else
            {
                notFound(args);
            }
        }

        protected void cmd_background(String[] args)
        {
            DSAgent.com.lanmeno.dsclient.agent.background.BackGroundMgr bgMgr = AgentMgr.getInstance().backgroundMgr;
            if (args.Length == 1)
            {
                bgMgr.dumpBackgroundMgr();
                return;
            }
            bool update = args.Length > 2 && args[2] == "update";
            if (args[1] == "plf")
            {
                if (update)
                    bgMgr.triggerPlfUpdateNow();
                else
                    bgMgr.dumpOfflineLicenseMgr();
            }
            else if (args[1] == "expire")
            {
                if (update)
                    bgMgr.triggerExpireUpdateNow();
                else
                    bgMgr.dumpExpireMgr();
            }
            else
            {
                notFound(args);
            }
        }

        protected void cmd_monitor(String[] args)
        {
            DSAgent.com.lanmeno.dsclient.monitor.MonitorMgr monitorMgr = AgentMgr.getInstance().monitorMgr;
            if (args.Length == 1)
            {
                monitorMgr.dumpMonitorFlag();
                monitorMgr.dumpFolder();
            }
            else if (args[1] == "state")
            {
                monitorMgr.dumpFolder_State();
            }
            else if (args[1] == "queue")
            {
                monitorMgr.dumpQueue();
            }
            else if (args.Length == 3)
            {
                monitorMgr.setMonitorFalg(args[1], args[2]);
            }
            else
            {
                notFound(args);
            }
        }

        protected void cmd_backup(String[] args)
        {
            if (args.Length > 1 && args[1] == "now")
            {
                AgentMgr.getInstance().deployCtrl.doBackupNow();
                return;
            }
            AgentMgr.getInstance().deployCtrl.dumpBackupInfo();
        }

        /// <summary>
        /// "vault" lists the vaults, "vault start vexplorer" opens the vault explorer; other forms
        /// are the vault flags.
        /// </summary>
        protected bool cmd_vault(String[] args)
        {
            if (args.Length == 1)
            {
                AgentMgr.getInstance().vaultMgr.dump();
                return true;
            }
            if (args.Length == 3 && args[1] == "start" && args[2] == "vexplorer")
            {
                // The vault explorer is Explorer opened on the vault; it makes itself known to the
                // agent (IsVaultExplorerCommand) once it runs.
                List<DSShared.com.lanmeno.dsclient.vault.Vault> vaults = AgentMgr.getInstance().vaultMgr.vaultList;
                String vaultArgs = vaults.Count > 0 ? "\"" + vaults[0].path + "\"" : "";
                DebugConsole.debug(DebugConsole.debugColor, "啟動 VaultExplorer (explorer.exe {0}) ...", vaultArgs);
                AgentMgr.getInstance().vaultMgr.startVaultExplorer(true, "explorer.exe", vaultArgs);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The UI's own commands (DSUI's UICmdMgr): "ui update", "ui history", "ui alert".
        /// </summary>
        protected void cmd_ui(String[] args)
        {
            String[] uiArgs = new String[args.Length - 1];
            Array.Copy(args, 1, uiArgs, 0, uiArgs.Length);
            CysatoDSClient.getInstance(AgentMgr.getInstance().dsSettingCtrl.init_UIRemotePortStr).trigger_DSUI_command("UICmd_SettingChange", uiArgs);
        }

        protected void cmd_debug(String[] args)
        {
            if (args.Length < 2)
            {
                DebugConsole.debug(DebugConsole.debugColor, "debug <DSTSTool|ApiMonitorX86|ApiMonitorX64|Spy++X86|Spy++X64|Procmon|FileSpy|Dbgview|WinDbgX86|WinDbgX64|taskmgr|cmd|TotalCmd|AnyDesk|TeamViewer|FSView|clean|clean_temp>");
                return;
            }
            switch (args[1])
            {
                case "DSTSTool": DebugHelper_Debug.debug_DSTSTool(); break;
                case "ApiMonitorX86": DebugHelper_Debug.debug_ApiMonitorX86(); break;
                case "ApiMonitorX64": DebugHelper_Debug.debug_ApiMonitorX64(); break;
                case "Spy++X86": DebugHelper_Debug.debug_Spy__X86(); break;
                case "Spy++X64": DebugHelper_Debug.debug_Spy__X64(); break;
                case "Procmon": DebugHelper_Debug.debug_Procmon(); break;
                case "FileSpy": DebugHelper_Debug.debug_FileSpy(); break;
                case "Dbgview": DebugHelper_Debug.debug_Dbgview(); break;
                case "WinDbgX86": DebugHelper_Debug.debug_WinDbgX86(); break;
                case "WinDbgX64": DebugHelper_Debug.debug_WinDbgX64(); break;
                case "taskmgr": DebugHelper_Debug.debug_taskmgr(); break;
                case "cmd": DebugHelper_Debug.debug_cmd(); break;
                case "TotalCmd": DebugHelper_Debug.debug_TotalCmd(); break;
                case "AnyDesk": DebugHelper_Debug.debug_AnyDesk(); break;
                case "TeamViewer": DebugHelper_Debug.debug_TeamViewer10(); break;
                case "FSView": DebugHelper_Debug.debug_FSView(); break;
                case "clean": DebugHelper_Debug.debug_clean(); break;
                case "clean_temp": DebugHelper_Debug.debug_clean_temp(); break;
                default: notFound(args); break;
            }
        }

        protected void cmd_patch(String[] args)
        {
            if (args.Length > 1 && args[1] == "pdb")
                AgentMgr.getInstance().patcherCtrl.pdbPatch();
            else
                AgentMgr.getInstance().patcherCtrl.autoPatch();
        }

        /// <summary>
        /// "type" lists a flag group of AgentDebugConfig, "type name value" sets one.
        /// </summary>
        protected void cmd_flag(String[] args)
        {
            if (args.Length == 1)
            {
                AgentDebugConfig.dumpFlag(args[0]);
            }
            else if (args.Length == 3)
            {
                AgentDebugConfig.setFlag(args[0], args[1], args[2]);
            }
            else
            {
                notFound(args);
            }
        }

        protected void notFound(String[] args)
        {
            DebugConsole.debug(DebugConsole.debugColor, "Command '" + String.Join(" ", args) + "' not found. Please use 'help' to find help.");
        }
    }
}
