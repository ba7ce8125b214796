/*
 * Keeps the agent's list of tracked whitelisted processes and the security policies received from
 * the server or an offline license file, and answers lookups against both. readPolicyEntryFromDLP
 * or readPolicyEntryFromPLF fill serverPolicy and swPolicy, append screen-watermark-only entries,
 * optionally merge debug simulate entries, sort, and then hand serverPolicy to the kernel broker.
 * Lookups by process name, or by walking cached parent PIDs, decide which policy a starting
 * process gets, and addPolicyProcess and exitPolicyProcess keep policyProcessList current.
 * PrintScreen and watermark checks scan that list, and the dump methods print it. One lock object
 * guards the list and most reads and writes of both policy sets.
 */
using ClientStub_CSharp.com.lanmeno.clientstub.log.ad;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.mode.online;
using DSAgent.com.lanmeno.dsclient.agent.session;
using DSAgent.com.lanmeno.dsclient.agent.troubleshooting;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.agent.form;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using ClientStub_CSharp;
using DSShared.com.lanmeno.dsclient.broker;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.property.appxml;
using DSShared.com.lanmeno.dsclient.watermark;
using ClientStub_CSharp.com.lanmeno.clientstub.user.data;
using DSShared.com.lanmeno.dsclient.policy;

namespace DSAgent.com.lanmeno.dsclient.agent.policy {
    /// <summary>
    /// Policy 的管理員。
    /// </summary>
    public class PolicyMgr {
        /// <summary>
        /// 鎖定 PolicyProcess 操作的物件鎖。
        /// </summary>
        private object policyProcessList_lock = new object();

        /// <summary>
        /// 現在白名單行程資訊的列表。
        /// </summary>
        public List<PolicyProcess> policyProcessList;

        /// <summary>
        /// 由 (D)-Security Server 回傳的授權允許行程清單。
        /// </summary>
        public SecurityPolicys serverPolicy;

        /// <summary>
        /// 由 (D)-Security Server 回傳的螢幕浮水印行程清單。
        /// </summary>
        public SecurityPolicys swPolicy;

        /// <summary>
        /// 由 (D)-Security Server 回傳的模擬行程。
        /// </summary>
        private Hashtable simulatePolicy = new Hashtable();

        /// <summary>
        /// Debug 用, Policy 來源。
        /// </summary>
        private String policyInfoStr = "尚未更新 Policy";

        /// <summary>
        /// Debug 用, Policy 更新時間。
        /// </summary>
        private DateTime policyUpdateTime = DateTime.Now;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PolicyMgr() {
            // The list starts empty and serverPolicy and swPolicy stay null until one of the read
            // methods runs; every lookup below treats a null policy set as "no policy". In this
            // class, addPolicyProcess and addScreenWatermarkPolicyProcess are the only methods
            // that add entries, and exitPolicyProcess is the only one that removes them.
            policyProcessList = new List<PolicyProcess>();
        }

        /// <summary>
        /// 取得 PolicyMgr.
        /// </summary>
        /// <returns>PolicyMgr.</returns>
        public static PolicyMgr getInstance() {
            // There is no separate singleton here: the instance returned is whatever AgentMgr
            // currently holds in its policyMgr field.
            return AgentMgr.getInstance().policyMgr;
        }

        /// <summary>
        /// 載入 Simulate Policy.
        /// 只有啟動 Debug 模式才會啟動模擬 policy.
        /// </summary>
        public void loadSimulatePolicy() {
            // Reads every *.xml in the working config "appxml" directory. This is the same
            // directory that cmd_policy_Simulate_process writes to and cmd_policy_Simulate_clean
            // empties.
            try {
                // The table is replaced before reading, so entries for files that have since been
                // deleted do not carry over. If loading fails partway, the table keeps only the
                // files read before the failure.
                simulatePolicy = new Hashtable();
                DirectoryInfo di = new DirectoryInfo(Global.getWorkingConfigDirFile("appxml"));
                foreach (FileInfo file in di.GetFiles("*.xml")) {
                    SimpleAppXml sappxml = new SimpleAppXml();
                    sappxml.loadFromXml(file.FullName);
                    // The key is the lowercased path, so two files whose paths differ only in case
                    // collide. Hashtable.Add throws on a duplicate key, the catch below logs it,
                    // and the remaining files are not loaded.
                    simulatePolicy.Add(sappxml.path.ToLower(), new SecurityPolicy_AppXml(sappxml));
                }
            } catch (Exception ex) {
                // Any failure (missing directory, unreadable XML, duplicate key) is only logged.
                // The caller goes on and margeSimulatePolicy merges whatever did load.
                Logger.getInstance().logException(ex);
            }
        }

        /// <summary>
        /// 將 Simulate Policy 合併到 Agent 端所接的 Policy 中。
        /// 此函式不鎖定 policyProcessList_lock 物件鎖。
        /// </summary>
        public void margeSimulatePolicy() {
            // The merge goes through a Hashtable keyed by lowercased ApplicationName, so a
            // simulate entry replaces a server entry of the same name regardless of case. For
            // example, server "*\\Notepad.exe" and simulate "*\\notepad.exe" end up as one entry,
            // the simulate one.
            Hashtable policyList = new Hashtable();
            // Both callers reach this only after checking that serverPolicy and its Policys are
            // non-null and while holding policyProcessList_lock. The array assignment at the end
            // depends on serverPolicy being non-null.
            if (serverPolicy != null && serverPolicy.Policys.Length > 0) {
                foreach (SecurityPolicy sp in serverPolicy.Policys) {
                    policyList[sp.ApplicationName.ToLower()] = sp;
                }
            }
            // Simulate entries are written after the server entries, which is what lets them win
            // when the keys are equal.
            foreach (DictionaryEntry file in simulatePolicy) {
                SecurityPolicy_AppXml sp = file.Value as SecurityPolicy_AppXml;
                policyList[sp.ApplicationName.ToLower()] = sp;
            }
            // The array is rebuilt at the merged count. Hashtable enumeration order is not
            // defined, so the result has no particular order until the Array.Sort that both
            // callers run right after this.
            serverPolicy.Policys = new SecurityPolicy[policyList.Count];
            int i = 0;
            foreach (SecurityPolicy sp in policyList.Values) {
                serverPolicy.Policys[i++] = sp;
            }
        }

        #region Dump File

        /// <summary>
        /// Dump File: policy / process
        /// </summary>
        /// <param name="dumpFile">DumpFile</param>
        public void dumpFile(DumpFile dumpFile) {
            // Writes three sections in a fixed order, policy table, process table, then
            // PrintScreen state, with a blank line between them.
            this.dumpFile_Policy(dumpFile);
            dumpFile.dumpMsg("");
            this.dumpFile_Process(dumpFile);
            dumpFile.dumpMsg("");
            this.dumpFile_PrintScreen(dumpFile);
        }

        /// <summary>
        /// Dump File: policy
        /// </summary>
        /// <param name="dumpFile">DumpFile</param>
        public void dumpFile_Policy(DumpFile dumpFile) {
            //// ====================================
            //// = Policy
            //// ====================================
            dumpFile.dumpMsg("////======================================================================////");
            dumpFile.dumpMsg("////== Policy ============================================================////");
            dumpFile.dumpMsg("////======================================================================////");
            // Header lines are written before the try. Any failure while writing rows goes into
            // the dump through dumpException instead of stopping the caller's larger dump.
            try {
                // 資訊.
                dumpFile.dumpMsg(policyInfoStr);
                // Both read methods set policyInfoStr and policyUpdateTime on success and on
                // failure, so these lines show the last attempt and its outcome. Before any read,
                // they show the initial text and the time the manager was constructed.
                dumpFile.dumpMsg("Policy 更新時間為: " + policyUpdateTime.ToString());

                // 表格標題.
                string line = String.Format("{0, -25} {1, -30} {2}", "行程名稱", "權限", "初始加密副檔名");
                // {0, -25} and {1, -30} left-align their text and pad it with spaces to 25 and 30
                // characters. The last column is not padded.
                dumpFile.dumpMsg(line);
                line = String.Format("{0, -25} {1, -30} {2}", "-----------------------", "---------------------------", "---------------------------------------------");
                dumpFile.dumpMsg(line);

                // 表格內容.
                if (serverPolicy == null || serverPolicy.Policys == null || serverPolicy.Policys.Length == 0) {
                    // A null serverPolicy, a null Policys array and an empty array all print the
                    // same single line.
                    dumpFile.dumpMsg("無任何的 policy.");
                } else {
                    foreach (SecurityPolicy sp in serverPolicy.Policys) {
                        // In screen-watermark-agent mode the read methods replace serverPolicy
                        // with an empty set, so swPolicy entries never appear in this table.
                        line = String.Format("{0, -25} {1, -30} {2}", sp.ApplicationName, Global.getACLDebugStr(sp.AccessFlags), sp.ExtensionName);
                        dumpFile.dumpMsg(line);
                    }
                }
            } catch (Exception ex) {
                dumpFile.dumpException(ex);
            }
        }

        /// <summary>
        /// Dump File: process
        /// </summary>
        /// <param name="dumpFile">DumpFile</param>
        public void dumpFile_Process(DumpFile dumpFile) {
            //// ====================================
            //// = Process
            //// ====================================
            dumpFile.dumpMsg("////======================================================================////");
            dumpFile.dumpMsg("////== Process ===========================================================////");
            dumpFile.dumpMsg("////======================================================================////");
            try {
                // A null or empty list prints one line and no table header.
                if (policyProcessList == null || policyProcessList.Count == 0) {
                    dumpFile.dumpMsg("無任何白名單行程啟動.");
                } else {
                    // 表格標題.
                    string line = String.Format("{0, -25} {1, -20} {2, -20} {3, -30} {4, -30} {5, -30} {6, -30} {7}"
                        , "行程名稱", "mode", "Policy Mode", "Policy", "Active", "Write-Token", "Security-Level", "Active Filename");
                    dumpFile.dumpMsg(line);

                    // 表格內容.
                    foreach (PolicyProcess pp in policyProcessList) {
                        // The dashed separator is written before every row, not once under the
                        // header, so each process block starts with it.
                        line = String.Format("{0, -25} {1, -20} {2, -20} {3, -30} {4, -30} {5, -30} {6, -30} {7}"
                            , "-------------------------", "--------------------", "--------------------", "------------------------------", "------------------------------", "------------------------------", "------------------------------", "--------------------------------------------------");
                        dumpFile.dumpMsg(line);

                        // modeStr.
                        string modeStr = "";
                        string policyStr = "";
                        string policyModeStr = "";
                        // The three columns default to empty. No policyEntry leaves all three
                        // blank, and an entry without a policy fills only the mode. An entry built
                        // by addPolicyProcess for an unknown process carries mode -1.
                        if (pp.policyEntry != null) {
                            if (pp.policyEntry.policy == null) {
                                modeStr = Global.getUIModeName(pp.policyEntry.mode);
                            } else {
                                modeStr = Global.getUIModeName(pp.policyEntry.mode);
                                policyStr = Global.getACLDebugStr(pp.policyEntry.policy.AccessFlags);
                                // getPolicyMode returns 1 for a FreeViewer policy and 0 for any
                                // other policy; that number is turned into text here.
                                policyModeStr = Global.getPolicyModeDebugStr(this.getPolicyMode(pp.policyEntry.policy));
                            }
                        }

                        // Row columns: name/pid, UI mode, policy mode, assigned policy flags,
                        // active acl in full form, write token name with raw value, security level
                        // name with raw value, and active filename.
                        line = String.Format("{0, -25} {1, -20} {2, -20} {3, -30} {4, -30} {5, -30} {6, -30} {7}"
                            , pp.processName + "/" + pp.pid, modeStr, policyModeStr, policyStr, Global.getACLDebugStr_Full(pp.acl)
                            , DSAgent.com.lanmeno.dsclient.agent.form.GUICtrl.getInstance().getTokenName(pp.token) + " (" + pp.token + ")"
                            , DSAgent.com.lanmeno.dsclient.agent.form.GUICtrl.getInstance().getSecurityLevelName(pp.securityLevel) + " (" + pp.securityLevel + ")"
                            , pp.activeFilename);
                        dumpFile.dumpMsg(line);

                        // 檢查行程是否支援浮水印.
                        bool screenwatermarkFlag = ScreenListCtrl.getInstance().isSupportProcess(pp.processName);

                        // 是否顯示螢幕浮水印.
                        if (pp.isDisplaySWM()) {
                            // The support flag is shown only when the process displays the screen
                            // watermark. Otherwise only the "not displayed" text is written.
                            line = String.Format("{0, -25} {1}", "ScreenWatermark:", "顯示螢幕水印 " + (screenwatermarkFlag ? "支援浮水印" : "未支援浮水印"));
                            dumpFile.dumpMsg(line);
                        } else {
                            line = String.Format("{0, -25} {1}", "ScreenWatermark:", "不顯示螢幕水印");
                            dumpFile.dumpMsg(line);
                        }

                        // AP-Base Watermark Info.
                        if (pp.apBaseWmInfo != null) {
                            // If building the line with the watermark Text throws, the catch
                            // builds it again with FontName only and a fixed note in place of
                            // Text. One bad watermark string therefore does not end the remaining
                            // rows.
                            try {
                                line = String.Format("{0, -4} {1, -25} {2}", "", "AP-Base:", "FontName(" + pp.apBaseWmInfo.FontName + "), Text:(" + pp.apBaseWmInfo.Text + ")");
                                dumpFile.dumpMsg(line);
                            } catch (Exception) {
                                line = String.Format("{0, -4} {1, -25} {2}", "", "AP-Base:", "FontName(" + pp.apBaseWmInfo.FontName + "), Text:有特殊字元無法印出");
                                dumpFile.dumpMsg(line);
                            }
                        } else {
                            line = String.Format("{0, -4} {1, -25} {2}", "", "AP-Base:", "null");
                            dumpFile.dumpMsg(line);
                        }
                        // File-Base Watermark Info.
                        if (pp.fileBaseWmInfo != null) {
                            // Same fallback as the AP-Base line, applied to the file-based
                            // watermark.
                            try {
                                line = String.Format("{0, -4} {1, -25} {2}", "", "File-Base:", "FontName(" + pp.fileBaseWmInfo.FontName + "), Text:(" + pp.fileBaseWmInfo.Text + ")");
                                dumpFile.dumpMsg(line);
                            } catch (Exception) {
                                line = String.Format("{0, -4} {1, -25} {2}", "", "File-Base:", "FontName(" + pp.fileBaseWmInfo.FontName + "), Text:有特殊字元無法印出");
                                dumpFile.dumpMsg(line);
                            }
                        } else {
                            line = String.Format("{0, -4} {1, -25} {2}", "", "File-Base:", "null");
                            dumpFile.dumpMsg(line);
                        }
                    }
                }
            } catch (Exception ex) {
                // Any other failure stops the table at the current row and writes the exception
                // into the dump file.
                dumpFile.dumpException(ex);
            }
        }

        /// <summary>
        /// Dump File: PrintScreen
        /// </summary>
        /// <param name="dumpFile">DumpFile</param>
        public void dumpFile_PrintScreen(DumpFile dumpFile) {
            //// ====================================
            //// = PrintScreen
            //// ====================================
            dumpFile.dumpMsg("////======================================================================////");
            dumpFile.dumpMsg("////== PrintScreen =======================================================////");
            dumpFile.dumpMsg("////======================================================================////");
            // A separate StringBuilder for each check keeps the PrintScreen reason apart from the
            // Alt+PrintScreen reason.
            StringBuilder debugStr = new StringBuilder();
            // showDebugMsg is false, so nothing is written to the console. Any reason text the UI
            // mode gives ends up in debugStr and is dumped just below.
            if (this.canUseSnapShot(false, debugStr)) {
                dumpFile.dumpMsg("[允許使用 PrintScreen Key.]");
            } else {
                dumpFile.dumpMsg("[禁止使用 PrintScreen Key.]");
            }
            dumpFile.dumpMsg(debugStr.ToString());
            dumpFile.dumpMsg("");

            debugStr = new StringBuilder();
            // The Alt+PrintScreen answer depends on which window is in the foreground when the
            // dump runs, so two dumps taken moments apart can differ.
            if (this.canUserAltSnapShot(debugStr)) {
                dumpFile.dumpMsg("[允許使用 Alt+PrintScreen Key.]");
            } else {
                dumpFile.dumpMsg("[禁止使用 Alt+PrintScreen Key.]");
            }
            dumpFile.dumpMsg(debugStr.ToString());
        }

        #endregion

        #region DebugConsole

        /// <summary>
        /// 印出目前的 PolicyProcess.
        /// </summary>
        public void dumpPolicyProcess() {
            // Every DebugConsole dump holds policyProcessList_lock for the whole print, so adds,
            // exits and policy reloads wait until it finishes.
            lock (this.policyProcessList_lock) {
                int i = 0;
                DebugConsole.debug("===========================================================");
                DebugConsole.debug("PolicyProcess Count:" + this.policyProcessList.Count);
                foreach (PolicyProcess p in this.policyProcessList) {
                    // Rows are numbered from 0, in the order the entries were added.
                    DebugConsole.debug(i++ + ". " + p.toString());
                    DebugConsole.debug("    Active: " + Global.getACLDebugStr_Full(p.acl) + " [" + p.activeFilename + "]");
                    // Three cases are printed separately: no entry, an entry whose policy is null,
                    // and an entry with a policy and its flags.
                    if (p.policyEntry == null) {
                        DebugConsole.debug("    PolicyEntry: is null.");
                    } else if (p.policyEntry.policy == null) {
                        DebugConsole.debug("    PolicyEntry: mode(" + Global.getUIModeName(p.policyEntry.mode) + "), policy is null.");
                    } else {
                        DebugConsole.debug("    PolicyEntry: mode(" + Global.getUIModeName(p.policyEntry.mode) + "), " + Global.getACLDebugStr(p.policyEntry.policy.AccessFlags));
                    }

                    if (p.apBaseWmInfo != null) {
                        DebugConsole.debug("    Ap-Base WmInfo:FontName(" + p.apBaseWmInfo.FontName + "), Text:(" + p.apBaseWmInfo.Text + ")");
                    } else {
                        DebugConsole.debug("    Ap-Base WmInfo: is null.");
                    }
                    if (p.fileBaseWmInfo != null) {
                        // Only the file-based line includes Opacity.
                        DebugConsole.debug("    File-Base WmInfo:FontName(" + p.fileBaseWmInfo.FontName + "), Text:(" + p.fileBaseWmInfo.Text + "), Opacity(" + p.fileBaseWmInfo.Opacity + ")");
                    } else {
                        DebugConsole.debug("    File-Base WmInfo: is null.");
                    }
                }
            }
        }

        /// <summary>
        /// 印出目前的 PolicyProcess (Only Process Name / PID).
        /// </summary>
        public void dumpPolicyProcess_process() {
            lock (this.policyProcessList_lock) {
                // An empty list prints one message and returns before the header.
                if (this.policyProcessList.Count == 0) {
                    DebugConsole.debug(DebugConsole.debugColor, "無任何白名單行桯.");
                    return;
                }

                // 表格標題.
                String line = String.Format("{0, -20} {1}", "行程名稱", "Policy");
                DebugConsole.debug(DebugConsole.debugColor, line);
                line = String.Format("{0, -20} {1}", "====================", "===================================");
                DebugConsole.debug(DebugConsole.debugColor, line);

                // 表格內容.
                foreach (PolicyProcess p in this.policyProcessList) {
                    // modeStr.
                    string modeStr = "";
                    string extStr = "";
                    if (p.policyEntry != null) {
                        if (p.policyEntry.policy == null) {
                            modeStr = Global.getUIModeName(p.policyEntry.mode);
                        } else {
                            // The mode column joins the UI mode name, the policy mode text and the
                            // assigned policy's flags. The ext row shows that policy's
                            // ExtensionName, or stays empty when there is no policy.
                            modeStr = Global.getUIModeName(p.policyEntry.mode) + ", "
                                + Global.getPolicyModeDebugStr(this.getPolicyMode(p.policyEntry.policy)) + ", "
                                + Global.getACLDebugStr(p.policyEntry.policy.AccessFlags);
                            extStr = p.policyEntry.policy.ExtensionName;
                        }
                    }

                    line = String.Format("{0, -20} {1}", p.processName + "/" + p.pid, modeStr);
                    DebugConsole.debug(DebugConsole.debugColor, line);

                    line = String.Format("{0, -20} {1}", "    [ext]", extStr);
                    DebugConsole.debug(DebugConsole.debugColor, line);
                }
            }
        }

        /// <summary>
        /// 印出目前 Active 的 PolicyProcess (Only Process Name / PID).
        /// </summary>
        public void dumpPolicyProcess_process_active() {
            lock (this.policyProcessList_lock) {
                if (this.policyProcessList.Count == 0) {
                    DebugConsole.debug(DebugConsole.debugColor, "無任何白名單行桯.");
                    return;
                }

                // 表格標題.
                String line = String.Format("{0, -20} {1}", "行程名稱", "Active Info.");
                DebugConsole.debug(DebugConsole.debugColor, line);
                line = String.Format("{0, -20} {1}", "====================", "===================================");
                DebugConsole.debug(DebugConsole.debugColor, line);

                // 表格內容.
                int i = 0;
                foreach (PolicyProcess p in this.policyProcessList) {
                    // i only controls separators: one is printed before each row except the first.
                    if (i != 0) {
                        line = String.Format("{0, -20} {1}", "--------------------", "-----------------------------------");
                        DebugConsole.debug(DebugConsole.debugColor, line);
                    }

                    line = String.Format("{0, -20} {1}", p.processName + "/" + p.pid, Global.getACLDebugStr_Full(p.acl));
                    DebugConsole.debug(DebugConsole.debugColor, line);

                    line = String.Format("{0, -20} {1}", "    [Write-Token]", DSAgent.com.lanmeno.dsclient.agent.form.GUICtrl.getInstance().getTokenName(p.token) + " (" + p.token + ")");
                    DebugConsole.debug(DebugConsole.debugColor, line);

                    line = String.Format("{0, -20} {1}", "    [Security-Level]", DSAgent.com.lanmeno.dsclient.agent.form.GUICtrl.getInstance().getSecurityLevelName(p.securityLevel) + " (" + p.securityLevel + ")");
                    DebugConsole.debug(DebugConsole.debugColor, line);

                    line = String.Format("{0, -20} {1}", "    [Filename]", p.activeFilename);
                    DebugConsole.debug(DebugConsole.debugColor, line);

                    i++;
                }
            }
        }

        /// <summary>
        /// 印出目前的 PolicyProcess appconfig (Only Process Name / PID).
        /// </summary>
        public void dumpPolicyProcess_process_appconfig() {
            lock (this.policyProcessList_lock) {
                if (this.policyProcessList.Count == 0) {
                    DebugConsole.debug(DebugConsole.debugColor, "無任何白名單行桯.");
                    return;
                }

                // 表格標題.
                String line = String.Format("{0, -20}", "行程名稱");
                DebugConsole.debug(DebugConsole.debugColor, line);
                line = String.Format("{0, -20}", "====================");
                DebugConsole.debug(DebugConsole.debugColor, line);

                // Appconfig expand.
                AppConfigExpandCtrl ace = new AppConfigExpandCtrl();
                // One AppConfigExpandCtrl is created and initialised per dump and shared by every
                // row, instead of one per process.
                ace.init();

                // 表格內容.
                int i = 0;
                foreach (PolicyProcess p in this.policyProcessList) {
                    if (i != 0) {
                        line = String.Format("{0, -40}", "----------------------------------------");
                        DebugConsole.debug(DebugConsole.debugColor, line);
                    }

                    line = String.Format("{0, -20}", p.processName + "/" + p.pid);
                    DebugConsole.debug(DebugConsole.debugColor, line);

                    // The printed config is looked up by process name alone, so several processes
                    // with the same name print the same config.
                    DebugHelper_Process.dump_process_appconfig(ace, p.processName);

                    i++;
                }
            }
        }

        /// <summary>
        /// 印出目前的 PolicyProcess appconfig (Only Process Name / PID).
        /// </summary>
        /// <param name="type">appconfig type.</param>
        public void dumpPolicyProcess_process_appconfig(string type) {
            lock (this.policyProcessList_lock) {
                if (this.policyProcessList.Count == 0) {
                    DebugConsole.debug(DebugConsole.debugColor, "無任何白名單行桯.");
                    return;
                }

                // 表格標題.
                String line = String.Format("{0, -20}", "行程名稱");
                DebugConsole.debug(DebugConsole.debugColor, line);
                line = String.Format("{0, -60}", "============================================================");
                DebugConsole.debug(DebugConsole.debugColor, line);

                // Appconfig expand.
                AppConfigExpandCtrl ace = new AppConfigExpandCtrl();
                // As in the overload without a type, one initialised AppConfigExpandCtrl serves
                // every row of this dump.
                ace.init();

                // 表格內容.
                int i = 0;
                foreach (PolicyProcess p in this.policyProcessList) {
                    if (i != 0) {
                        line = String.Format("{0, -60}", "------------------------------------------------------------");
                        DebugConsole.debug(DebugConsole.debugColor, line);
                    }

                    line = String.Format("{0, -20}", p.processName + "/" + p.pid);
                    DebugConsole.debug(DebugConsole.debugColor, line);

                    // The type argument is passed on to DebugHelper_Process, which uses it to
                    // choose what is printed for each process.
                    DebugHelper_Process.dump_process_appconfig(ace, p.processName, type);

                    i++;
                }
            }
        }

        /// <summary>
        /// 印出目前的 PolicyProcess Screen Watermark 設定 (Only Process Name / PID).
        /// </summary>
        public void dumpPolicyProcess_process_screen_watermark() {
            lock (this.policyProcessList_lock) {
                if (this.policyProcessList.Count == 0) {
                    DebugConsole.debug(DebugConsole.debugColor, "無任何白名單行桯.");
                    return;
                }

                // 表格標題.
                String line = String.Format("{0, -20} {1}", "行程名稱", "Screen Watermark");
                DebugConsole.debug(DebugConsole.debugColor, line);
                line = String.Format("{0, -20} {1}", "====================", "===================================");
                DebugConsole.debug(DebugConsole.debugColor, line);

                // 表格內容.
                int i = 0;
                foreach (PolicyProcess p in this.policyProcessList) {
                    if (i != 0) {
                        line = String.Format("{0, -20} {1}", "--------------------", "-----------------------------------");
                        DebugConsole.debug(DebugConsole.debugColor, line);
                    }

                    // 檢查行程是否支援浮水印.
                    bool screenwatermarkFlag = ScreenListCtrl.getInstance().isSupportProcess(p.processName);

                    // 是否顯示螢幕浮水印.
                    if (p.isDisplaySWM()) {
                        line = String.Format("{0, -20} {1}", p.processName + "/" + p.pid, "顯示螢幕水印 " + (screenwatermarkFlag ? "支援浮水印" : "未支援浮水印"));
                        DebugConsole.debug(DebugConsole.debugColor, line);
                    } else {
                        line = String.Format("{0, -20} {1}", p.processName + "/" + p.pid, "不顯示螢幕水印");
                        DebugConsole.debug(DebugConsole.debugColor, line);
                    }

                    // AP-Base Watermark Info.
                    if (p.apBaseWmInfo != null) {
                        try {
                            line = String.Format("{0, -20} {1}", "    [AP-Base]", "FontName(" + p.apBaseWmInfo.FontName + "), Text:(" + p.apBaseWmInfo.Text + ")");
                            DebugConsole.debug(DebugConsole.debugColor, line);
                        } catch (Exception) {
                            line = String.Format("{0, -20} {1}", "    [AP-Base]", "FontName(" + p.apBaseWmInfo.FontName + "), Text:有特殊字元無法印出");
                            DebugConsole.debug(DebugConsole.debugColor, line);
                        }
                    } else {
                        line = String.Format("{0, -20} {1}", "    [AP-Base]", "null");
                        DebugConsole.debug(DebugConsole.debugColor, line);
                    }
                    // File-Base Watermark Info.
                    if (p.fileBaseWmInfo != null) {
                        try {
                            line = String.Format("{0, -20} {1}", "    [File-Base]", "FontName(" + p.fileBaseWmInfo.FontName + "), Text:(" + p.fileBaseWmInfo.Text + ")");
                            DebugConsole.debug(DebugConsole.debugColor, line);
                        } catch (Exception) {
                            line = String.Format("{0, -20} {1}", "    [File-Base]", "FontName(" + p.fileBaseWmInfo.FontName + "),Text:有特殊字元無法印出");
                            DebugConsole.debug(DebugConsole.debugColor, line);
                        }
                    } else {
                        line = String.Format("{0, -20} {1}", "    [File-Base]", "null");
                        DebugConsole.debug(DebugConsole.debugColor, line);
                    }

                    i++;
                }
            }
        }

        /// <summary>
        /// 印出目前的 PolicyProcess 需要初始加密的檔案 (Only Process Name / PID).
        /// </summary>
        public void dumpPolicyProcess_process_enc() {
            lock (this.policyProcessList_lock) {
                if (this.policyProcessList.Count == 0) {
                    DebugConsole.debug(DebugConsole.debugColor, "無任何白名單行桯.");
                    return;
                }

                // 表格標題.
                String line = String.Format("{0, -20} {1}", "行程名稱", "需要初始加密的檔案");
                DebugConsole.debug(DebugConsole.debugColor, line);
                line = String.Format("{0, -20} {1}", "====================", "===================================");
                DebugConsole.debug(DebugConsole.debugColor, line);

                // 表格內容.
                int i = 0;
                foreach (PolicyProcess p in this.policyProcessList) {
                    if (i != 0) {
                        line = String.Format("{0, -20} {1}", "--------------------", "-----------------------------------");
                        DebugConsole.debug(DebugConsole.debugColor, line);
                    }

                    line = String.Format("{0, -20}", p.processName + "/" + p.pid);
                    DebugConsole.debug(DebugConsole.debugColor, line);
                    // Each PolicyProcess prints its own list of files that need initial
                    // encryption. This method prints only the name/pid line before it.
                    p.dumpEncFile();

                    i++;
                }
            }
        }

        /// <summary>
        /// 印出目前的 PolicyProcess 需要備份的檔案 (Only Process Name / PID).
        /// </summary>
        public void dumpPolicyProcess_process_backup() {
            lock (this.policyProcessList_lock) {
                if (this.policyProcessList.Count == 0) {
                    DebugConsole.debug(DebugConsole.debugColor, "無任何白名單行桯.");
                    return;
                }

                // 表格標題.
                String line = String.Format("{0, -20} {1}", "行程名稱", "需要備份檔案");
                DebugConsole.debug(DebugConsole.debugColor, line);
                line = String.Format("{0, -20} {1}", "====================", "===================================");
                DebugConsole.debug(DebugConsole.debugColor, line);

                // 表格內容.
                int i = 0;
                foreach (PolicyProcess p in this.policyProcessList) {
                    if (i != 0) {
                        line = String.Format("{0, -20} {1}", "--------------------", "-----------------------------------");
                        DebugConsole.debug(DebugConsole.debugColor, line);
                    }

                    line = String.Format("{0, -20}", p.processName + "/" + p.pid);
                    DebugConsole.debug(DebugConsole.debugColor, line);
                    // Each PolicyProcess prints its own list of files that need backup, after the
                    // name/pid line.
                    p.dumpBackupFile();

                    i++;
                }
            }
        }

        #endregion

        /// <summary>
        /// 通知 RdpCtrl policyProcess 權限變更.
        /// </summary>
        /// <param name="pp">PolicyProcess.</param>
        public void policyProcessACLChange(PolicyProcess pp) {
            try {
                // The change is forwarded to AgentMgr's rdpCtrl. Any exception is logged and
                // swallowed, so the caller's ACL update goes on.
                AgentMgr.getInstance().rdpCtrl.policyProcessAclChange(pp);
            } catch (Exception e) {
                Logger.getInstance().logException(e);
            }
        }

        #region PolicyProcess Actions.

        /// <summary>
        /// 新增 PolicyProcess.
        /// </summary>
        /// <param name="pid">Process ID.</param>
        /// <param name="processName">Process Name.</param>
        /// <returns>如果成功, 返回非 null.</returns>
        public PolicyProcess addPolicyProcess(int pid, String processName) {
            // The whole add runs under the lock, including the process query and the event. A
            // concurrent exit or kill for the same pid waits until the entry is in the list.
            lock (this.policyProcessList_lock) {
                // 先找 Process 並取得 PolicyEntry.
                PolicyEntry pe = null;
                Process proc = null;
                try {
                    // GetProcessById throws when no process has that pid. The empty catch leaves
                    // proc and pe null, and the entry is still created below.
                    proc = Process.GetProcessById(pid);
                    pe = AgentMgr.getInstance().getPolicyEntryByProcess(proc);
                } catch (Exception) {
                }

                // 找不到 PolicyEntry 時,建立錯誤資訊.
                if (pe == null) {
                    // A placeholder entry with mode -1 and no policy stands for a process whose
                    // policy could not be found. Dumps show it through getUIModeName(-1) with
                    // empty policy columns.
                    pe = new PolicyEntry();
                    pe.mode = -1;
                }

                // 建立 PolicyProcess.
                PolicyProcess pp = PolicyProcess.factoryPP(pid, processName, pe, proc);
                // acl -1 keeps the new entry out of the PrintScreen checks. The first check in
                // canUseSnapShot_Process and canUseSnapShot_ProcessNPolicy skips -1 explicitly. In
                // the Alt+PrintScreen checks, -1 has every bit set, so -1 & 1024 is 1024 and the
                // entry never matches.
                pp.acl = -1;
                // Nothing checks for an existing entry with the same pid. Adding it twice leaves
                // two entries, and the pid lookups return the first.
                this.policyProcessList.Add(pp);

                // The event fires while the lock is still held. Handlers on the same thread can
                // call back into PolicyMgr, because C# lock is reentrant for the owning thread.
                AgentMgr.getInstance().eventCtrl.PolicyMgr_New_PolicyProcess(pp);
                return pp;
            }
        }

        /// <summary>
        /// 新增顯示螢幕浮水印 PolicyProcess.
        /// </summary>
        /// <param name="pid">Process ID.</param>
        /// <param name="processName">Process Name.</param>
        /// <returns>如果成功, 返回非 null.</returns>
        public PolicyProcess addScreenWatermarkPolicyProcess(int pid, String processName) {
            lock (this.policyProcessList_lock) {
                // 先找 Process 並取得 Screen Watermark PolicyEntry.
                PolicyEntry pe = null;
                Process proc = null;
                try {
                    proc = Process.GetProcessById(pid);
                    pe = AgentMgr.getInstance().getScreenWatermarkPolicyEntryByProcess(proc);
                } catch (Exception) {
                }

                // 找不到 PolicyEntry 時,直接 return null.
                if (pe == null) {
                    // Unlike addPolicyProcess, a process without a screen watermark policy is not
                    // tracked at all, and the caller gets null.
                    return null;
                }

                // 建立 PolicyProcess.
                PolicyProcess pp = PolicyProcess.factoryPP(pid, processName, pe, proc);
                // acl starts from the policy's flags rather than -1, so this entry takes part in
                // the PrintScreen checks at once. The returned entry must carry a non-null policy
                // for this line to succeed.
                pp.acl = (int)pe.policy.AccessFlags;

                // 帶入 ScreenWatermark Policy 所設定的螢幕浮水印.
                if (SessionMgr.getInstance().screenWatermark != null
                    && SessionMgr.getInstance().screenWatermark.Text.Length != 0) {
                    // The session watermark is cloned only when it exists and its Text is
                    // non-empty. Otherwise apBaseWmInfo stays as factoryPP left it.
                    pp.apBaseWmInfo = WMInfoUtil.getInstance().cloneWatermarkInfo(SessionMgr.getInstance().screenWatermark);
                }

                this.policyProcessList.Add(pp);

                AgentMgr.getInstance().eventCtrl.PolicyMgr_New_PolicyProcess(pp);
                return pp;
            }
        }

        /// <summary>
        /// 通知 PolicyProcess 已經離開.
        /// </summary>
        /// <param name="pp">PolicyProcess.</param>
        public void exitPolicyProcess(PolicyProcess pp) {
            lock (this.policyProcessList_lock) {
                // The Contains test makes a second exit for the same object a no-op, so the exit
                // event fires at most once per entry.
                if (this.policyProcessList.Contains(pp)) {
                    // exitProcess runs before Remove, while the entry is still in the list.
                    pp.exitProcess();
                    this.policyProcessList.Remove(pp);

                    AgentMgr.getInstance().eventCtrl.PolicyMgr_Exit_PolicyProcess(pp);
                }
            }
        }

        /// <summary>
        /// 依據 pid, 取得 PolicyProcess 並移除 PolicyProcess.
        /// </summary>
        /// <param name="pid">Process ID.</param>
        /// <returns>成功取得返回 true.</returns>
        public bool killPolicyProcessByPid(int pid) {
            // exitPolicyProcess below takes the same lock again. That works because a thread that
            // already holds a C# lock can enter it again.
            lock (this.policyProcessList_lock) {
                bool isFind = false;
                foreach (PolicyProcess pp in this.policyProcessList) {
                    if (pp.pid == pid) {
                        // The list is changed inside the foreach, and the method returns right
                        // after. Continuing the enumeration after Remove would throw
                        // InvalidOperationException.
                        this.exitPolicyProcess(pp);
                        try {
                            // The entry is removed before the kill is tried. A failed kill, for
                            // example because the process has already exited, still leaves it
                            // untracked, and the method still returns true.
                            Process proc = Process.GetProcessById(pid);
                            if (proc != null) {
                                proc.Kill();
                            }
                        } catch (Exception e) {
                            Logger.getInstance().logException(e);
                        }
                        return true;
                    }
                }
                // Reaching this point means no entry had the pid, so the result is false.
                return isFind;
            }
        }

        /// <summary>
        /// 目前的白名單行程是否允許使用 PrintScreen.
        /// </summary>
        /// <param name="showDebugMsg">是否印出 debug 訊息.</param>
        /// <param name="debugStr">debug 訊息.</param>
        /// <returns>true/false</returns>
        public bool canUseSnapShot_Process(bool showDebugMsg, StringBuilder debugStr) {
            lock (this.policyProcessList_lock) {
                foreach (PolicyProcess pp in this.policyProcessList) {
                    // An entry blocks PrintScreen when its acl is set (not -1) and bit 1024 is
                    // clear. For example, acl 2048 gives 2048 & 1024 = 0, so the method returns
                    // false. Acl 3072 gives 1024 and passes, and acl -1 is skipped.
                    if (pp.acl != -1 && (pp.acl & 1024) == 0) {
                        // The scan stops at the first blocking process, so debugStr receives only
                        // that one reason.
                        if (showDebugMsg) {
                            DebugConsole.debug("[PolicyMgr] 白名單行程[" + pp.processName + "/" + pp.pid + "] active " + Global.getACLDebugStr(pp.acl) + " 禁止使用 PrintScreen.");
                        }
                        if (debugStr != null) {
                            debugStr.Append("[PolicyMgr] 白名單行程[" + pp.processName + "/" + pp.pid + "] active " + Global.getACLDebugStr(pp.acl) + " 禁止使用 PrintScreen.");
                        }
                        return false;
                    }
                }
            }
            // An empty list, or a list with no blocking entry, allows PrintScreen.
            return true;
        }


        /// <summary>
        /// 目前的白名單行程是否允許使用 PrintScreen.<br/>
        /// 允許使用 PrintScreen 的行程變身, 包含
        /// <ul>
        /// <li>process list 白名單行程, acl 並且沒有 1024 (禁止使用特徵) </li>
        /// <li>policy 指定的行程, acl 並沒有 1024 (禁止使用特徵) </li>
        /// </ul>
        /// </summary>
        /// <param name="showDebugMsg">是否印出 debug 訊息.</param>
        /// <param name="debugStr">debug 訊息.</param>
        /// <returns>true/false</returns>
        public bool canUseSnapShot_ProcessNPolicy(bool showDebugMsg, StringBuilder debugStr) {
            lock (this.policyProcessList_lock) {
                // Each process goes through three checks in order, and the first one that finds
                // bit 1024 clear returns false. The checks look at the active acl, then the flags
                // of the policy assigned when the process was added, then the policy found now by
                // its name.
                foreach (PolicyProcess pp in this.policyProcessList) {
                    if (pp.acl != -1 && (pp.acl & 1024) == 0) {
                        if (showDebugMsg) {
                            DebugConsole.debug("[PolicyMgr] 白名單行程[" + pp.processName + "/" + pp.pid + "] active " + Global.getACLDebugStr(pp.acl) + " 禁止使用 PrintScreen.");
                        }
                        if (debugStr != null) {
                            debugStr.Append("[PolicyMgr] 白名單行程[" + pp.processName + "/" + pp.pid + "] active " + Global.getACLDebugStr(pp.acl) + " 禁止使用 PrintScreen.");
                        }
                        return false;
                    }
                    if (pp.policyEntry != null && pp.policyEntry.policy != null
                        && (pp.policyEntry.policy.AccessFlags & 1024L) == 0) {
                        if (showDebugMsg) {
                            DebugConsole.debug("[PolicyMgr] 白名單行程[" + pp.processName + "/" + pp.pid + "] policy " + Global.getACLDebugStr(pp.policyEntry.policy.AccessFlags) + " 禁止使用 PrintScreen.");
                        }
                        if (debugStr != null) {
                            debugStr.Append("[PolicyMgr] 白名單行程[" + pp.processName + "/" + pp.pid + "] policy " + Global.getACLDebugStr(pp.policyEntry.policy.AccessFlags) + " 禁止使用 PrintScreen.");
                        }
                        return false;
                    }
                    // 針對附屬行程 Policy. (如果母行程可使用, 則子行程可以使用.)
                    {
                        // 取得 SecurityPolicy.
                        SecurityPolicy sp = this.getSecurityPolicyByProcessName(pp.processName, false);
                        // A null result, such as for a name with no policy of its own, means this
                        // check does not apply to the process.
                        if (sp != null && (sp.AccessFlags & 1024L) == 0) {
                            if (showDebugMsg) {
                                DebugConsole.debug("[PolicyMgr] policy[" + sp.ApplicationName + "] " + Global.getACLDebugStr(sp.AccessFlags) + " 禁止使用 PrintScreen.");
                            }
                            if (debugStr != null) {
                                debugStr.Append("[PolicyMgr] policy[" + sp.ApplicationName + "] " + Global.getACLDebugStr(sp.AccessFlags) + " 禁止使用 PrintScreen.");
                            }
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 列出目前不允許使用 SnapShop 的白名單行程.
        /// </summary>
        /// <returns>行程資訊.</returns>
        public List<LogProcessInfo> listCanNotUseSnapShotProcess_ProcessNPolicy() {
            // Runs the same three checks as canUseSnapShot_ProcessNPolicy but collects every
            // blocking process instead of stopping at the first. Each continue keeps a process
            // from being added more than once.
            List<LogProcessInfo> lps = new List<LogProcessInfo>();
            lock (this.policyProcessList_lock) {
                foreach (PolicyProcess pp in this.policyProcessList) {
                    if (pp.acl != -1 && (pp.acl & 1024) == 0) {
                        // PolicyProcess 不允許使用 PrintScreen.
                        lps.Add(pp.newLogProcessInfo());
                        continue;
                    }
                    if (pp.policyEntry != null && pp.policyEntry.policy != null
                        && (pp.policyEntry.policy.AccessFlags & 1024L) == 0) {
                        // PolicyProcess 指派的 policy 不允許使用 PrintScreen.
                        lps.Add(pp.newLogProcessInfo());
                        continue;
                    }
                    {
                        // 取得 SecurityPolicy.
                        SecurityPolicy sp = this.getSecurityPolicyByProcessName(pp.processName, false);
                        if (sp != null && (sp.AccessFlags & 1024L) == 0) {
                            // PolicyProcess 的 Policy 不允許使用 PrintScreen.
                            lps.Add(pp.newLogProcessInfo());
                            continue;
                        }
                    }
                }
            }
            return lps;
        }

        /// <summary>
        /// 是否允許使用 PrintScreen.
        /// </summary>
        /// <param name="showDebugMsg">是否印出 debug 訊息.</param>
        /// <param name="debugStr">debug 訊息.</param>
        /// <returns>true/false</returns>
        public bool canUseSnapShot(bool showDebugMsg, StringBuilder debugStr) {
            // The decision belongs to the current UI mode object held by AgentMgr. The dump, the
            // explorer case and the desktop case all go through this call.
            return AgentMgr.getInstance().uiMode.canUseSnapShot(showDebugMsg, debugStr);
        }

        /// <summary>
        /// 目前在 Explorer 是否有使用 Alt+PrintScreen.<br/>
        /// 禁止使用到白名單行程.
        /// </summary>
        /// <returns>true/false</returns>
        public LogProcessInfo getCanNotUseAltSnapShotProcess() {
            // 取得 Foreground Window's PID.
            IntPtr hTopWindow = NativeMethods.GetForegroundWindow();
            // processId starts at -1. If it is still -1 after the call, no process is known, and
            // nothing is reported.
            int processId = -1;
            NativeMethods.GetWindowThreadProcessId(hTopWindow, out processId);
            if (processId == -1) {
                return null;
            }

            // 如果該視窗為 explorer.
            try {
                // When explorer is in the foreground, the general PrintScreen rule decides. If
                // that rule forbids it, the record is built by hand with explorer.exe, an empty
                // filename and both acl fields 0, because explorer has no tracked entry.
                if (Process.GetProcessById(processId).ProcessName.ToLower() == "explorer") {
                    if (this.canUseSnapShot(false, null)) {
                        return null;
                    } else {
                        return new LogProcessInfo { pid = processId, processName = "explorer.exe", filename = "", acl = 0, policy_acl = 0 };
                    }
                }
            } catch (Exception ex) {
                // If the pid has already gone, GetProcessById throws. The exception is logged and
                // the search of tracked entries still runs.
                Logger.getInstance().logException(ex);
            }

            // 依照 foreground window 的 pid 取得現在的 PolicyProcess.
            lock (this.policyProcessList_lock) {
                foreach (PolicyProcess pp in this.policyProcessList) {
                    // No explicit test for acl -1 is needed here: -1 & 1024 is 1024, so entries
                    // that are not active yet never match.
                    if (pp.pid == processId && ((pp.acl & 1024) == 0)) {
                        return pp.newLogProcessInfo();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 目前在 Explorer 是否有使用 Alt+PrintScreen.<br/>
        /// 禁止使用到白名單行程.
        /// </summary>
        /// <param name="debugStr">debug 訊息.</param>
        /// <returns>true/false</returns>
        public bool canUserAltSnapShot(StringBuilder debugStr) {
            // 取得 Foreground Window's PID.
            IntPtr hTopWindow = NativeMethods.GetForegroundWindow();

            // 檢查 window class name 是否為 Explorer 桌面, 桌面一律用"是否允許 PrintScreen" 來判斷.
            try {
                // The 256-character buffer and the matching size argument bound what GetClassName
                // writes.
                StringBuilder ClassName = new StringBuilder(256);
                NativeMethods.GetClassName(hTopWindow, ClassName, 256);
                // A foreground window of class "Progman" is treated as the desktop. The answer is
                // then the same as for PrintScreen, and the tracked list is not consulted.
                if (ClassName.ToString() == "Progman") {
                    if (debugStr != null) {
                        debugStr.Append("[PolicyMgr] ForegroundWindow 為 explorer 桌面, 判斷邏輯同 Print Screen.");
                    }
                    return this.canUseSnapShot(false, null);
                }
            } catch (Exception ex) {
                Logger.getInstance().logException(ex);
            }

            int processId = -1;
            // 取得PID
            NativeMethods.GetWindowThreadProcessId(hTopWindow, out processId);
            if (processId == -1) {
                if (debugStr != null) {
                    debugStr.Append("[PolicyMgr] 無法取得 ForegroundWindow's PID, 允許 Alt+Print Screen.");
                }
                // When the foreground pid cannot be read, Alt+PrintScreen is allowed.
                return true;
            }

            // 依照 foreground window 的 pid 取得現在的 PolicyProcess.
            lock (this.policyProcessList_lock) {
                foreach (PolicyProcess pp in this.policyProcessList) {
                    // Only the foreground process matters here. Other tracked processes with bit
                    // 1024 clear do not block Alt+PrintScreen, whereas the PrintScreen checks scan
                    // the whole list.
                    if (pp.pid == processId && ((pp.acl & 1024) == 0)) {
                        if (debugStr != null) {
                            debugStr.Append("[PolicyMgr] ForegroundWindow 為白名單行程[" + pp.processName + "/" + pp.pid + "] active " + Global.getACLDebugStr(pp.acl) + " 禁止使用 Alt+PrintScreen.");
                        }
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 是否有 PolicyProcess 啟動.
        /// </summary>
        /// <returns>是否有 PolicyProcess 啟動.</returns>
        public bool havePolicyProcessRun() {
            // True exactly when at least one entry is tracked, whatever its acl or policy.
            lock (this.policyProcessList_lock) {
                if (this.policyProcessList.Count == 0) {
                    return false;
                } else {
                    return true;
                }
            }
        }

        /// <summary>
        /// 依據 PID 判斷是否為 PolicyProcess.
        /// </summary>
        /// <param name="pid">PID</param>
        /// <returns>是否有 PolicyProcess.</returns>
        public bool isPolicyProcessByPid(int pid) {
            lock (this.policyProcessList_lock) {
                if (this.policyProcessList.Count == 0) {
                    return false;
                }
                foreach (PolicyProcess pp in this.policyProcessList) {
                    if (pp.pid == pid) {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// 以 PID 取得 Policy Process.
        /// </summary>
        /// <param name="pid">PID</param>
        /// <returns>Policy Process.</returns>
        public PolicyProcess getPolicyProcessByPid(int pid) {
            lock (this.policyProcessList_lock) {
                if (this.policyProcessList.Count == 0) {
                    return null;
                }
                foreach (PolicyProcess pp in this.policyProcessList) {
                    if (pp.pid == pid) {
                        return pp;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// 是否有顯示浮水印的 PolicyProcess 啟動.
        /// </summary>
        /// <returns>是否有 PolicyProcess 啟動.</returns>
        public bool haveDisplayWatermarkProcess() {
            // The session switch is checked first. After that, any tracked process counts, whether
            // or not that process displays the screen watermark itself.
            if (!SessionMgr.getInstance().enableScreenWatermark) {
                return false;
            }
            return this.havePolicyProcessRun();
        }

        /// <summary>
        /// 有否有出現相應浮水印的 PolicyProcess 啟動.
        /// </summary>
        /// <returns>是否有 PolicyProcess 啟動.</returns>
        public bool haveFullScreenWatermark() {
            lock (this.policyProcessList_lock) {
                if (this.policyProcessList.Count == 0) {
                    return false;
                }
                foreach (PolicyProcess pp in this.policyProcessList) {
                    // True when some process shows the screen watermark but ScreenListCtrl does
                    // not support that name. For example, one supported and one unsupported
                    // displaying process give true, and two supported ones give false.
                    if (pp.isDisplaySWM() && (!ScreenListCtrl.getInstance().isSupportProcess(pp.processName))) {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// 判斷 PolicyProcess 是否顯示浮水印.
        /// </summary>
        /// <param name="pid">PolicyProcess PID.</param>
        /// <returns>如果顯示浮水印返回 true.</returns>
        public bool isPolicyProcessDisplayWatermark(int pid) {
            lock (this.policyProcessList_lock) {
                if (this.policyProcessList.Count == 0) {
                    return false;
                }
                foreach (PolicyProcess pp in this.policyProcessList) {
                    // The first entry with this pid decides. An unknown pid gives false.
                    if (pp.pid == pid) {
                        return pp.isDisplaySWM();
                    }
                }
                return false;
            }
        }


        /// <summary>
        /// 取得顯示浮水印的 PolicyProcess.
        /// </summary>
        /// <returns>PolicyProcess 啟動.</returns>
        public ArrayList getDisplayWatermarkProcess() {
            lock (this.policyProcessList_lock) {
                if (this.policyProcessList.Count == 0) {
                    // A new ArrayList is returned every time, empty when nothing matches, so
                    // callers can change it without touching policyProcessList.
                    return new ArrayList();
                }
                ArrayList pps = new ArrayList();
                foreach (PolicyProcess pp in this.policyProcessList) {
                    if (pp.isDisplaySWM()) {
                        pps.Add(pp);
                    }
                }

                return pps;
            }
        }
        #endregion

        /// <summary>
        /// Clone Policy Process ArrayList.
        /// </summary>
        /// <returns>Policy Process ArrayList.</returns>
        public ArrayList clonePolicyProcessArrayList() {
            lock (this.policyProcessList_lock) {
                // new ArrayList(collection) copies the references while the lock is held. This
                // gives a stable snapshot of membership, but the PolicyProcess objects themselves
                // are shared.
                return new ArrayList(this.policyProcessList);
            }
        }

        #region Policy.

        /// <summary>
        /// 調整 Access Control List.
        /// </summary>
        /// <param name="acl">Access Control List.</param>
        /// <returns>Adjust 後的 Access Control List.</returns>
        public long adjustWindowLessACL(long acl) {
            // Sets bits 2048, 512, 1024 and 16384, clears 4096 and 65536, and keeps every other
            // bit as it was. Input 0 gives 19968. Input 69632 (4096 + 65536) also gives 19968.
            // Input 8 gives 19976.
            long useAcl = acl;
            useAcl |= 2048L;
            useAcl &= ~4096L;
            useAcl &= ~65536L;
            useAcl |= 512L;
            useAcl |= 1024L;
            useAcl |= 16384L;

            return useAcl;
        }

        /// <summary>
        /// 判斷是否為 WindowLess 行程, 將 Access Control List 進行調整.<br/>
        /// WindowLess 行程的處理.<br/>
        /// 1. 禁止 alt + print screen. (snapShotSheild = true)<br/>
        /// 2. 禁止複製資訊由舉片 或 剪貼簿 (disableNewCopy = true)<br/>
        /// 3. 允許解密. (decryption = true)<br/>
        /// 4. 開啟抽取功能 (extract = true)<br/>
        /// 5. 明碼轉密碼開啟 (tranlateUnEncryptToEncrypt = true)
        /// </summary>
        /// <param name="sp">原始 SecurityPolicy.</param>
        /// <param name="processName">process name</param>
        /// <param name="printDebugMsg">印出 debug 訊息.</param>
        /// <returns>原始 SecurityPolicy.</returns>
        protected SecurityPolicy adjustSecurityPolicy(SecurityPolicy sp, String processName, bool printDebugMsg) {
            // adjust ac.
            SecurityPolicy useSp = new SecurityPolicy(sp);
            // The flags are changed on a new object built from sp, not on sp itself. That new
            // object is returned whether or not the process is on the WindowLess list, and
            // membership is decided by name through ProcessListCtrl.
            if (ProcessListCtrl.getInstance().isWindowLessList(processName)) {
                useSp.AccessFlags = this.adjustWindowLessACL(useSp.AccessFlags);

                if (printDebugMsg) {
                    // Debug output appears only when printDebugMsg is true. The parent-walk
                    // lookups pass true, and the PrintScreen checks pass false.
                    DebugConsole.debug("[PolicyMgr] 判斷行程({0})為 WindowLess 行程, 將權限調整為({1})", processName, Global.getACLDebugStr(useSp.AccessFlags));
                    TroubleShootingCtrl.getInstance().dbgView_DSMsg(400, "(CheckPolicy) 判斷行程({0})為 WindowLess 行程, 將權限調整為({1})", processName, Global.getACLDebugStr(useSp.AccessFlags));
                }
            }

            return useSp;
        }

        /// <summary>
        /// 取得 Child Proc 的 SecurityPolicy.
        /// </summary>
        /// <param name="sp">原始 SecurityPolicy.</param>
        /// <param name="processName">process name</param>
        /// <param name="printDebugMsg">印出 debug 訊息.</param>
        /// <returns>原始 SecurityPolicy.</returns>
        protected SecurityPolicy adjustChildProcSecurityPolicy(SecurityPolicy sp, String processName, bool printDebugMsg) {
            // childProcExtend is set on every result, marking a policy that was obtained through a
            // parent process.
            SecurityPolicy useSp = new SecurityPolicy(sp);
            useSp.childProcExtend = true;

            // Only when ChildProcDecryptionMode is 1 are the flags changed: bit 8 is added, then
            // the WindowLess adjustment is applied. For example, flags 32 become 40, then 40 |
            // 19968 = 20008. Any other mode value changes nothing but childProcExtend.
            if (ConfigListCtrl.getInstance().ChildProcDecryptionMode == 1) {
                useSp.AccessFlags |= 8L;

                // Windowless policy adjust.
                useSp.AccessFlags = this.adjustWindowLessACL(useSp.AccessFlags);

                if (printDebugMsg) {
                    DebugConsole.debug("[PolicyMgr] 判斷行程({0})為只解密不加密子行程, 將權限調整為({1})", processName, Global.getACLDebugStr(useSp.AccessFlags));
                    TroubleShootingCtrl.getInstance().dbgView_DSMsg(400, "(CheckPolicy) 判斷行程({0})為只解密不加密子行程, 將權限調整為({1})", processName, Global.getACLDebugStr(useSp.AccessFlags));
                }
            }

            return useSp;
        }

        /// <summary>
        /// 以 Process Name 取得 .SecurityPolicy.
        /// </summary>
        /// <param name="processName">Process Name.</param>
        /// <param name="printDebugMsg">印出 debug 訊息.</param>
        /// <returns>SecurityPolicy.</returns>
        public SecurityPolicy getSecurityPolicyByProcessName(String processName, bool printDebugMsg) {
            lock (this.policyProcessList_lock) {
                // A null name returns null before the policy set is examined.
                if (processName == null) {
                    return null;
                }
                // A null set, a null array or an empty array all mean no policy.
                if (this.serverPolicy == null || this.serverPolicy.Policys == null || this.serverPolicy.Policys.Length == 0) {
                    return null;
                }
                // 將 policy name 轉換成小寫進行比較.
                String policyName = "*\\" + processName;
                // Matching compares lowercased text of "*\\" plus the name, so "WINWORD.EXE"
                // becomes "*\\winword.exe" and matches an ApplicationName of "*\\WinWord.exe". An
                // entry in any other form, such as one with a full path, never matches.
                policyName = policyName.ToLower();
                foreach (SecurityPolicy sp in this.serverPolicy.Policys) {
                    if (sp.ApplicationName.ToLower() == policyName) {
                        // The first match in the sorted array wins, and the caller gets the
                        // WindowLess-adjusted copy rather than the stored entry.
                        return this.adjustSecurityPolicy(sp, processName, printDebugMsg);
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// 直接以 Process 取得 SecurityPolicy, 會連母行程一起取.
        /// </summary>
        /// <param name="pid">Process ID.</param>
        /// <returns>SecurityPolicy</returns>
        public SecurityPolicy getSecurityPolicyByParentProcess(int pid) {
            // The timer starts before the lock is taken, so time spent waiting for the lock counts
            // toward the 500 ms warning.
            DateTime startTime = DateTime.Now;
            try {
                lock (policyProcessList_lock) {
                    TroubleShootingCtrl.getInstance().dbgView_DSMsg(400, "(CheckPolicy) (檢查) 開始檢 Policy ...(pid:{0})", pid);

                    // 取得 process name.
                    String processName = null;
                    try {
                        // If the name cannot be obtained, the lookup ends with null at once.
                        processName = AgentMgr.getInstance().getProcessName_Must(pid);
                        if (processName == null) {
                            TroubleShootingCtrl.getInstance().dbgView_DSMsg(400, "(CheckPolicy) (未找到) 找不到 process name. (pid:{0})", pid);
                            return null;
                        }

                        // 先找自己的 policy.
                        SecurityPolicy sp = getSecurityPolicyByProcessName(processName, true);
                        // A policy of the process's own name takes priority and is returned
                        // without the child-process adjustment.
                        if (sp != null) {
                            TroubleShootingCtrl.getInstance().dbgView_DSMsg(300, "(CheckPolicy) (找到) 行程 ({0}/{1}) 的 policy acl:({2})", processName, pid, Global.getACLDebugStr(sp.AccessFlags));
                            return sp;
                        }

                        // 如果有設定 process.xml user mode child process inherit.
                        if (ConfigListCtrl.getInstance().EnableUserModeChildProcessInherit == 1) {
                            // Hashtable: 寫入本身的 pid, 偵測 loop 用.
                            Hashtable detectLoopTable = new Hashtable();
                            // The starting pid is seeded into the table so that a parent chain
                            // leading back to it is caught as a loop.
                            detectLoopTable.Add(pid, pid);

                            // 如果自己沒有找到, call by CreateProcess_OP 尚未 init() ,所以改使用 cache 判斷. 因為從 CreateProcess_OP 跳過來的 process 狀態仍是 RUNNING.
                            for (int parentPID = AgentMgr.getInstance().getProcessParentPID_Cache(pid); parentPID != -1 && parentPID != 0 && parentPID != 4; parentPID = AgentMgr.getInstance().getProcessParentPID_Cache(parentPID)) {
                                // 寫入 loop 偵測 table, 如果 loop 結束返回 null.
                                try {
                                    // Hashtable.Add throws when the key is already present. That
                                    // is how a repeated pid is noticed, and the walk then breaks
                                    // and ends with null. Otherwise the walk continues until the
                                    // cached parent pid is -1, 0 or 4.
                                    detectLoopTable.Add(parentPID, parentPID);
                                } catch (Exception ex) {
                                    DebugConsole.debug(ConsoleColor.Red, "[PolicyMgr] [錯誤] 找繼承母行程時, 進入 loop 了.");
                                    TroubleShootingCtrl.getInstance().dbgView_DSMsg(400, "(CheckPolicy) (未找到) 找 parent 時, 進入 loop 了.(ppid:{0})", parentPID);
                                    Logger.getInstance().logException(ex);
                                    break;
                                }

                                // 取得母行程 Process Name.
                                String parentProcessName = AgentMgr.getInstance().getProcessName_Must(parentPID);
                                // A parent whose name cannot be read ends the walk, and the result
                                // is null.
                                if (parentProcessName == null) {
                                    TroubleShootingCtrl.getInstance().dbgView_DSMsg(400, "(CheckPolicy) 無法取得 parent process name.(ppid:{0})", parentPID);
                                    break;
                                }

                                // show info.
                                TroubleShootingCtrl.getInstance().dbgView_DSMsg(400, "(CheckPolicy) 找到母行程 ({0}/{1}) ...", parentProcessName, parentPID);

                                // 再找父系的 policy.
                                sp = getSecurityPolicyByProcessName(parentProcessName, true);
                                // Ancestors with no policy are skipped and the walk moves up one
                                // more level. The nearest ancestor that has a policy decides, and
                                // ancestors above it are never looked at.
                                if (sp != null) {
                                    // Bit 32 on the ancestor's policy decides whether the child
                                    // may inherit. If it is clear, the result is null even if a
                                    // higher ancestor would allow inheritance.
                                    if ((sp.AccessFlags & 32L) != 0) {
                                        // 確認母行程是否為活著的 PolicyProcess.
                                        bool isAlive = true;
                                        // getPolicyProcessByPid takes the same lock again, which
                                        // the owning thread is allowed to do.
                                        PolicyProcess tmpPP = this.getPolicyProcessByPid(parentPID);
                                        if (tmpPP == null) {
                                            try {
                                                // GetProcessById throws when no process has that
                                                // pid, and the catch turns that into isAlive false.
                                                isAlive = Process.GetProcessById(parentPID) != null;
                                            } catch (Exception) {
                                                isAlive = false;
                                            }
                                        }

                                        // Inheritance goes ahead when the parent is a tracked
                                        // entry, or when the parent is no longer running. It is
                                        // refused only when the parent is running but not tracked.
                                        if (tmpPP != null || (!isAlive)) {
                                            DebugConsole.debug("[PolicyMgr] Policy 繼承." + "(子行程[" + processName + "/" + pid + "]繼承母行程[" + parentProcessName + "/" + parentPID + "])");
                                            // The WindowLess adjustment runs first, using the
                                            // child's name, and the child-process adjustment runs
                                            // on its result. For example, with mode 1 and parent
                                            // flags 32, a child not on the WindowLess list ends
                                            // with 20008 and childProcExtend set.
                                            SecurityPolicy newSP = this.adjustSecurityPolicy(sp, processName, true);
                                            newSP = this.adjustChildProcSecurityPolicy(newSP, processName, true);
                                            TroubleShootingCtrl.getInstance().dbgView_DSMsg(300, "(CheckPolicy) (找到) 子行程 ({0}/{1}) 繼承母行程 ({2}/{3}) 的 policy acl:({4}).", processName, pid, parentProcessName, parentPID, Global.getACLDebugStr(newSP.AccessFlags));
                                            return newSP;
                                        } else {
                                            // 表示找到母行程但母行程並不是白名單行程.
                                            DebugConsole.debug("[PolicyMgr] 找到設定子行程繼承的母行程[" + parentProcessName + "/" + parentPID + "], 但母行程並不是白名單行程, 所以不繼承.");
                                            TroubleShootingCtrl.getInstance().dbgView_DSMsg(400, "(CheckPolicy) (未找到) 找到設定子行程繼承的母行程[" + parentProcessName + "/" + parentPID + "], 但母行程並不是白名單行程, 所以不繼承.");
                                            return null;
                                        }
                                    } else {
                                        // 找到母行程,但母行程不允許繼承子行程.
                                        DebugConsole.debug("[PolicyMgr] 找到母行程[" + parentProcessName + "/" + parentPID + "], 但未設定子行程繼承, 所以不繼承.");
                                        TroubleShootingCtrl.getInstance().dbgView_DSMsg(400, "(CheckPolicy) (未找到) 找到母行程(" + parentProcessName + "/" + parentPID + "), 但未設定子行程繼承, 所以不繼承.");
                                        return null;
                                    }
                                }
                            }
                        }
                    } catch (Exception ex) {
                        // An exception anywhere in the lookup is logged, then handled like a
                        // policy that was not found.
                        Logger.getInstance().logException(ex);
                    }

                    // 找不到 policy.
                    TroubleShootingCtrl.getInstance().dbgView_DSMsg(400, "(CheckPolicy) (找不到) 找不到該行程的 policy.({0}/{1})", processName, pid);
                    return null;
                } // End lock(policyProcessList_lock)
            } finally {
                // The finally block runs on every return path, including the early nulls and the
                // returns inside the lock.
                TimeSpan span = DateTime.Now - startTime;
                if (span.TotalMilliseconds > 500) {
                    TroubleShootingCtrl.getInstance().dbgView_DSMsg(200, "(CheckPolicy) (警告) 找 ({0}) Policy 的時間超過 500 ms (Cost: {1} ms)", pid, span.TotalMilliseconds);
                    DebugConsole.debug(ConsoleColor.Red, "(CheckPolicy) (警告) 找 (" + pid + ") Policy 的時間超過 500 ms (Cost: " + span.TotalMilliseconds + " ms)");
                }
            }
        }

        /// <summary>
        /// 以 Process Name 取得顯示螢幕浮水印 SecurityPolicy.
        /// </summary>
        /// <param name="processName">Process Name.</param>
        /// <param name="printDebugMsg">印出 debug 訊息.</param>
        /// <returns>SecurityPolicy.</returns>
        public SecurityPolicy getSecurityPolicyByScreenWatermark(String processName, bool printDebugMsg) {
            // Uses the same name key as getSecurityPolicyByProcessName but searches swPolicy, and
            // returns the stored entry itself with no WindowLess adjustment.
            lock (this.policyProcessList_lock) {
                if (processName == null) {
                    return null;
                }
                if (this.swPolicy == null || this.swPolicy.Policys == null || this.swPolicy.Policys.Length == 0) {
                    return null;
                }
                // 將 policy name 轉換成小寫進行比較.
                String policyName = "*\\" + processName;
                policyName = policyName.ToLower();
                foreach (SecurityPolicy sp in this.swPolicy.Policys) {
                    if (sp.ApplicationName.ToLower() == policyName) {
                        return sp;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// 直接以 Process 取得 Screen Watermark SecurityPolicy, 會連母行程一起取.
        /// </summary>
        /// <param name="pid">Process ID.</param>
        /// <returns>SecurityPolicy</returns>
        public SecurityPolicy getSecurityPolicyByScreenWatermarkByParentProcess(int pid) {
            // Follows the same walk as getSecurityPolicyByParentProcess, including the config
            // switch, bit 32 and the liveness test, but works on swPolicy. A policy found on an
            // ancestor is returned unchanged, with no adjustments and no childProcExtend.
            DateTime startTime = DateTime.Now;
            try {
                lock (policyProcessList_lock) {
                    TroubleShootingCtrl.getInstance().dbgView_DSMsg(400, "(CheckScreenWatermarkPolicy) (檢查) 開始檢 ScreenWatermark Policy ...(pid:{0})", pid);

                    // 取得 process name.
                    String processName = null;
                    try {
                        processName = AgentMgr.getInstance().getProcessName_Must(pid);
                        if (processName == null) {
                            TroubleShootingCtrl.getInstance().dbgView_DSMsg(400, "(CheckScreenWatermarkPolicy) (未找到) 找不到 process name. (pid:{0})", pid);
                            return null;
                        }

                        // 先找自己的 policy.
                        SecurityPolicy sp = getSecurityPolicyByScreenWatermark(processName, true);
                        if (sp != null) {
                            TroubleShootingCtrl.getInstance().dbgView_DSMsg(300, "(CheckScreenWatermarkPolicy) (找到) 行程 ({0}/{1}) 的 policy acl:({2})", processName, pid, Global.getACLDebugStr(sp.AccessFlags));
                            return sp;
                        }

                        // 如果有設定 process.xml user mode child process inherit.
                        if (ConfigListCtrl.getInstance().EnableUserModeChildProcessInherit == 1) {
                            // Hashtable: 寫入本身的 pid, 偵測 loop 用.
                            Hashtable detectLoopTable = new Hashtable();
                            // The starting pid is seeded so that a chain looping back to it is
                            // detected by the duplicate Add below.
                            detectLoopTable.Add(pid, pid);

                            // 如果自己沒有找到, call by CreateProcess_OP 尚未 init() ,所以改使用 cache 判斷. 因為從 CreateProcess_OP 跳過來的 process 狀態仍是 RUNNING.
                            for (int parentPID = AgentMgr.getInstance().getProcessParentPID_Cache(pid); parentPID != -1 && parentPID != 0 && parentPID != 4; parentPID = AgentMgr.getInstance().getProcessParentPID_Cache(parentPID)) {
                                // 寫入 loop 偵測 table, 如果 loop 結束返回 null.
                                try {
                                    detectLoopTable.Add(parentPID, parentPID);
                                } catch (Exception ex) {
                                    DebugConsole.debug(ConsoleColor.Red, "[PolicyMgr] [錯誤] 找繼承母行程時, 進入 loop 了.");
                                    TroubleShootingCtrl.getInstance().dbgView_DSMsg(400, "(CheckScreenWatermarkPolicy) (未找到) 找 parent 時, 進入 loop 了.(ppid:{0})", parentPID);
                                    Logger.getInstance().logException(ex);
                                    break;
                                }

                                // 取得母行程 Process Name.
                                String parentProcessName = AgentMgr.getInstance().getProcessName_Must(parentPID);
                                if (parentProcessName == null) {
                                    TroubleShootingCtrl.getInstance().dbgView_DSMsg(400, "(CheckScreenWatermarkPolicy) 無法取得 parent process name.(ppid:{0})", parentPID);
                                    break;
                                }

                                // show info.
                                TroubleShootingCtrl.getInstance().dbgView_DSMsg(400, "(CheckScreenWatermarkPolicy) 找到母行程 ({0}/{1}) ...", parentProcessName, parentPID);

                                // 再找父系的 policy.
                                sp = getSecurityPolicyByScreenWatermark(parentProcessName, true);
                                // As in the main walk, the nearest ancestor that has a screen
                                // watermark policy decides, and ancestors without one are passed
                                // over.
                                if (sp != null) {
                                    if ((sp.AccessFlags & 32L) != 0) {
                                        // 確認母行程是否為活著的 PolicyProcess.
                                        bool isAlive = true;
                                        PolicyProcess tmpPP = this.getPolicyProcessByPid(parentPID);
                                        if (tmpPP == null) {
                                            try {
                                                isAlive = Process.GetProcessById(parentPID) != null;
                                            } catch (Exception) {
                                                isAlive = false;
                                            }
                                        }

                                        // Same rule as the main walk: inherit when the parent is
                                        // tracked or no longer running, and refuse when it is
                                        // running but untracked.
                                        if (tmpPP != null || (!isAlive)) {
                                            DebugConsole.debug("[PolicyMgr] Policy 繼承." + "(子行程[" + processName + "/" + pid + "]繼承母行程[" + parentProcessName + "/" + parentPID + "])");
                                            TroubleShootingCtrl.getInstance().dbgView_DSMsg(300, "(CheckScreenWatermarkPolicy) (找到) 子行程 ({0}/{1}) 繼承母行程 ({2}/{3}) 的 policy acl:({4}).", processName, pid, parentProcessName, parentPID, Global.getACLDebugStr(sp.AccessFlags));
                                            // The child receives the ancestor's stored swPolicy
                                            // entry itself.
                                            return sp;
                                        } else {
                                            // 表示找到母行程但母行程並不是白名單行程.
                                            DebugConsole.debug("[PolicyMgr] 找到設定子行程繼承的母行程[" + parentProcessName + "/" + parentPID + "], 但母行程並不是白名單行程, 所以不繼承.");
                                            TroubleShootingCtrl.getInstance().dbgView_DSMsg(400, "(CheckScreenWatermarkPolicy) (未找到) 找到設定子行程繼承的母行程[" + parentProcessName + "/" + parentPID + "], 但母行程並不是白名單行程, 所以不繼承.");
                                            return null;
                                        }
                                    } else {
                                        // 找到母行程,但母行程不允許繼承子行程.
                                        DebugConsole.debug("[PolicyMgr] 找到母行程[" + parentProcessName + "/" + parentPID + "], 但未設定子行程繼承, 所以不繼承.");
                                        TroubleShootingCtrl.getInstance().dbgView_DSMsg(400, "(CheckScreenWatermarkPolicy) (未找到) 找到母行程(" + parentProcessName + "/" + parentPID + "), 但未設定子行程繼承, 所以不繼承.");
                                        return null;
                                    }
                                }
                            }
                        }
                    } catch (Exception ex) {
                        // Any exception is logged and handled like a policy that was not found.
                        Logger.getInstance().logException(ex);
                    }

                    // 找不到 policy.
                    TroubleShootingCtrl.getInstance().dbgView_DSMsg(400, "(CheckScreenWatermarkPolicy) (找不到) 找不到該行程的 policy.({0}/{1})", processName, pid);
                    return null;
                } // End lock(policyProcessList_lock)
            } finally {
                // The timing warning runs on every exit from this method, as in the other parent
                // walks.
                TimeSpan span = DateTime.Now - startTime;
                if (span.TotalMilliseconds > 500) {
                    TroubleShootingCtrl.getInstance().dbgView_DSMsg(200, "(CheckScreenWatermarkPolicy) (警告) 找 ({0}) Policy 的時間超過 500 ms (Cost: {1} ms)", pid, span.TotalMilliseconds);
                    DebugConsole.debug(ConsoleColor.Red, "(CheckScreenWatermarkPolicy) (警告) 找 (" + pid + ") Policy 的時間超過 500 ms (Cost: " + span.TotalMilliseconds + " ms)");
                }
            }
        }

        /// <summary>
        /// 檢查 FreeViewer 是否為允許的行程之一.
        /// </summary>
        /// <param name="proc">Process.</param>
        /// <returns>如果是允許的行程之一, 返回 policy, 否則返回 null.</returns>
        public SecurityPolicy getSecurityPolicyByFreeViewer(Process proc) {
            // Process.ProcessName has no file extension, so it is turned into an executable name
            // before the list check.
            String processNameExe = GUtilCtrl.getInstance().getProcessNameExe(proc.ProcessName);

            return this.getSecurityPolicyByFreeViewer(processNameExe);
        }

        /// <summary>
        /// 檢查 FreeViewer 是否為允許的行程之一.
        /// </summary>
        /// <param name="processNameExe">程序名稱.</param>
        /// <returns>如果是允許的行程之一, 返回 policy, 否則返回 null.</returns>
        public SecurityPolicy getSecurityPolicyByFreeViewer(String processNameExe) {
            // A name qualifies by being on ProcessListCtrl's FreeViewer support list. Each match
            // gets a newly built SecurityPolicy_FreeView, so two calls never return the same
            // object.
            if (ProcessListCtrl.getInstance().isFreeViewerSupportApList(processNameExe)) {
                return factoryFreeViewerSecurityPolicy(processNameExe);
            } else {
                return null;
            }
        }

        /// <summary>
        /// 直接以 Process 取得 FreeViewer SecurityPolicy, 會連母行程一起取.
        /// </summary>
        /// <param name="proc">Process.</param>
        /// <returns>SecurityPolicy</returns>
        public SecurityPolicy getSecurityPolicyByFreeViewerByParentProcess(Process proc) {
            // Unlike the other parent walks, this one takes no lock and does not check
            // EnableUserModeChildProcessInherit, bit 32 or whether the parent is alive. The
            // nearest ancestor on the support list supplies the policy directly.
            DateTime startTime = DateTime.Now;
            try {
                TroubleShootingCtrl.getInstance().dbgView_DSMsg(400, "(CheckFreeViewerPolicy) (檢查) 開始檢 FreeViewer Policy ...({0}/{1})", proc.ProcessName, proc.Id);
                try {
                    // 先找自己的 policy.
                    SecurityPolicy sp = this.getSecurityPolicyByFreeViewer(proc);
                    if (sp != null) {
                        TroubleShootingCtrl.getInstance().dbgView_DSMsg(300, "(CheckFreeViewerPolicy) (找到) 行程 ({0}/{1}) 的 FreeViewer policy acl:({2})", proc.ProcessName, proc.Id, Global.getACLDebugStr(sp.AccessFlags));
                        return sp;
                    }

                    // 如果 policyProcess 沒有找到, 那直接找 parent process.
                    // Hashtable: 寫入本身的 pid, 偵測 loop 用.
                    Hashtable detectLoopTable = new Hashtable();
                    // The starting pid is seeded for loop detection, the same way as in the other
                    // walks.
                    detectLoopTable.Add(proc.Id, proc.Id);
                    // 如果自己沒有找到, call by CreateProcess_OP 尚未 init() ,所以改使用 cache 判斷. 因為從 CreateProcess_OP 跳過來的 process 狀態仍是 RUNNING.
                    for (int parentPID = AgentMgr.getInstance().getProcessParentPID_Cache(proc.Id); parentPID != -1 && parentPID != 0 && parentPID != 4; parentPID = AgentMgr.getInstance().getProcessParentPID_Cache(parentPID)) {
                        // 寫入 loop 偵測 table, 如果 loop 結束返回 null.
                        try {
                            // A pid seen twice makes Add throw, which breaks the walk and leads to
                            // the not-found result.
                            detectLoopTable.Add(parentPID, parentPID);
                        } catch (Exception ex) {
                            DebugConsole.debug(ConsoleColor.Red, "[PolicyMgr] [錯誤] 找繼承母行程時, 進入 loop 了.");
                            TroubleShootingCtrl.getInstance().dbgView_DSMsg(400, "(CheckFreeViewerPolicy) (未找到) 找 parent 時, 進入 loop 了.(ppid:{0})", parentPID);
                            Logger.getInstance().logException(ex);
                            break;
                        }

                        // 取得母行程 Process Name.
                        String parentProcessName = AgentMgr.getInstance().getProcessName_Must(parentPID);
                        if (parentProcessName == null) {
                            TroubleShootingCtrl.getInstance().dbgView_DSMsg(400, "(CheckFreeViewerPolicy) 無法取得 parent process name.(ppid:{0})", parentPID);
                            break;
                        }

                        // show info.
                        TroubleShootingCtrl.getInstance().dbgView_DSMsg(400, "(CheckFreeViewerPolicy) 找到母行程 ({0}/{1}) ...", parentProcessName, parentPID);

                        // 再找父系的 policy.
                        sp = this.getSecurityPolicyByFreeViewer(parentProcessName);
                        // An ancestor's FreeViewer policy is returned as soon as one is found,
                        // with no further conditions.
                        if (sp != null) {
                            TroubleShootingCtrl.getInstance().dbgView_DSMsg(300, "(CheckFreeViewerPolicy) (找到) 子行程 ({0}/{1}) 繼承母行程 ({2}/{3}) 的 policy acl:({4}).", proc.ProcessName, proc.Id, parentProcessName, parentPID, Global.getACLDebugStr(sp.AccessFlags));
                            return sp;
                        }
                    }
                } catch (Exception ex) {
                    Logger.getInstance().logException(ex);
                }

                // 找不到 policy.
                TroubleShootingCtrl.getInstance().dbgView_DSMsg(400, "(CheckFreeViewerPolicy) (找不到) 找不到該行程的 policy.({0}/{1})", proc.ProcessName, proc.Id);
                return null;
            } finally {
                TimeSpan span = DateTime.Now - startTime;
                if (span.TotalMilliseconds > 500) {
                    // The warning names the process by name and id, because this lookup starts
                    // from a Process object rather than a pid.
                    TroubleShootingCtrl.getInstance().dbgView_DSMsg(200, "(CheckFreeViewerPolicy) (警告) 找 ({0}/{1}) Policy 的時間超過 500 ms (Cost: {2} ms)", proc.ProcessName, proc.Id, span.TotalMilliseconds);
                    DebugConsole.debug(ConsoleColor.Red, "(CheckFreeViewerPolicy) (警告) 找 (" + proc.ProcessName + "/" + proc.Id + ") Policy 的時間超過 500 ms (Cost: " + span.TotalMilliseconds + " ms)");
                }
            }
        }

        /// <summary>
        /// 取得 .factory FreeViewer SecurityPolicy.
        /// </summary>
        /// <param name="processNameExe">程序名稱.</param>
        /// <returns>FreeViewer SecurityPolicy。</returns>
        public SecurityPolicy_FreeView factoryFreeViewerSecurityPolicy(String processNameExe) {
            // A new policy object is built for each call; nothing is cached.
            return new SecurityPolicy_FreeView(processNameExe);
        }

        /// <summary>
        /// 取得 SecurityPolicy 的模式.<br/>
        /// 0: Policy Agent mode.<br/>
        /// 1: FreeViewer Agent mode.<br/>
        /// </summary>
        /// <param name="sp">SecurityPolicy</param>
        /// <returns>模式.</returns>
        public int getPolicyMode(SecurityPolicy sp) {
            // Used by the dumps to tell the two policy kinds apart. FreeViewer policies are built
            // only by factoryFreeViewerSecurityPolicy.
            if (sp is SecurityPolicy_FreeView) {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// 印出目前的 SecurityPolicy.
        /// </summary>
        public void dumpPolicyEntry() {
            lock (this.policyProcessList_lock) {
                DebugConsole.debug(DebugConsole.debugColor, "===========================================================");
                // A null set and a null array both print "is null". An empty array prints a count
                // of 0 and no rows.
                if (this.serverPolicy == null || this.serverPolicy.Policys == null) {
                    DebugConsole.debug(DebugConsole.debugColor, "SecurityPolicy Count: is null");
                    return;
                }
                // The Windows login name from SessionMgr is included, so the output shows whose
                // policy set is loaded.
                DebugConsole.debug(DebugConsole.debugColor, "[" + SessionMgr.getInstance().winLoginName + "] SecurityPolicy Count:" + this.serverPolicy.Policys.Length);
                foreach (SecurityPolicy sp in this.serverPolicy.Policys) {
                    DebugConsole.debug(DebugConsole.debugColor, sp.ApplicationName + ", " + Global.getACLDebugStr(sp.AccessFlags) + ", " + sp.ExtensionName);
                }
            }
        }

        /// <summary>
        /// 印出目前的 SecurityPolicy 權限.
        /// </summary>
        public void dumpPolicyEntry_acl() {
            lock (this.policyProcessList_lock) {
                if (this.serverPolicy == null || this.serverPolicy.Policys == null) {
                    DebugConsole.debug(DebugConsole.debugColor, "SecurityPolicy Count: is null");
                    return;
                }
                DebugConsole.debug(DebugConsole.debugColor, "[" + SessionMgr.getInstance().winLoginName + "] SecurityPolicy Count:" + this.serverPolicy.Policys.Length);
                DebugConsole.debug(DebugConsole.debugColor, policyInfoStr);
                DebugConsole.debug(DebugConsole.debugColor, "Policy 更新時間為: " + policyUpdateTime.ToString());
                DebugConsole.debug(DebugConsole.debugColor, "");

                // 表格標題.
                String line = String.Format("{0, -25} {1}", "行程名稱", "權限");
                DebugConsole.debug(DebugConsole.debugColor, line);
                line = String.Format("{0, -25} {1}", "=========================", "===================================");
                DebugConsole.debug(DebugConsole.debugColor, line);

                // 表格內容.
                foreach (SecurityPolicy sp in this.serverPolicy.Policys) {
                    string prefix = "";
                    // Entries that came from the debug simulate files are prefixed "(S)", so they
                    // can be told apart from server entries.
                    if (sp is SecurityPolicy_AppXml) {
                        prefix = "(S)";
                    }
                    line = String.Format("{0, -25} {1}", prefix + sp.ApplicationName, Global.getACLDebugStr(sp.AccessFlags));
                    DebugConsole.debug(DebugConsole.debugColor, line);
                }

                // 螢幕浮水印 policy.
                if (this.swPolicy != null && this.swPolicy.Policys != null && this.swPolicy.Policys.Length != 0) {
                    // swPolicy entries follow with the "(SW)" prefix. This includes the
                    // screen-watermark-only entries that the read methods add with flags 4096.
                    foreach (SecurityPolicy sp in this.swPolicy.Policys) {
                        string prefix = "(SW)";
                        line = String.Format("{0, -25} {1}", prefix + sp.ApplicationName, Global.getACLDebugStr(sp.AccessFlags));
                        DebugConsole.debug(DebugConsole.debugColor, line);
                    }
                }
            }
        }

        /// <summary>
        /// 印出目前的 SecurityPolicy 初始加密副檔名.
        /// </summary>
        public void dumpPolicyEntry_ext() {
            lock (this.policyProcessList_lock) {
                if (this.serverPolicy == null || this.serverPolicy.Policys == null) {
                    DebugConsole.debug(DebugConsole.debugColor, "SecurityPolicy Count: is null");
                    return;
                }
                DebugConsole.debug(DebugConsole.debugColor, "[" + SessionMgr.getInstance().winLoginName + "] SecurityPolicy Count:" + this.serverPolicy.Policys.Length);
                DebugConsole.debug(DebugConsole.debugColor, policyInfoStr);
                DebugConsole.debug(DebugConsole.debugColor, "Policy 更新時間為: " + policyUpdateTime.ToString());
                DebugConsole.debug(DebugConsole.debugColor, "");

                // 表格標題.
                String line = String.Format("{0, -25} {1}", "行程名稱", "初始加密副檔名");
                DebugConsole.debug(DebugConsole.debugColor, line);
                line = String.Format("{0, -25} {1}", "=========================", "===================================");
                DebugConsole.debug(DebugConsole.debugColor, line);

                // 表格內容.
                foreach (SecurityPolicy sp in this.serverPolicy.Policys) {
                    string prefix = "";
                    // The same "(S)" marker is applied as in the ACL dump.
                    if (sp is SecurityPolicy_AppXml) {
                        prefix = "(S)";
                    }
                    line = String.Format("{0, -25} {1}", prefix + sp.ApplicationName, sp.ExtensionName);
                    DebugConsole.debug(DebugConsole.debugColor, line);
                }
            }
        }

        /// <summary>
        /// 印出目前的 FreeViewer Policy.
        /// </summary>
        public void dumpPolicyEntry_freeviewer() {
            // The FreeViewer list lives in ProcessListCtrl's table under the key
            // "FreeViewerSupportApList". If that key is missing, nothing is printed but the null
            // count.
            if (!ProcessListCtrl.getInstance().processListTable.ContainsKey("FreeViewerSupportApList")) {
                DebugConsole.debug(DebugConsole.debugColor, "FreeViewer Policy Count: is null");
                return;
            }
            ArrayList apList = (ArrayList)ProcessListCtrl.getInstance().processListTable["FreeViewerSupportApList"];
            DebugConsole.debug(DebugConsole.debugColor, "FreeViewer Policy Count: " + apList.Count);
            DebugConsole.debug(DebugConsole.debugColor, "");

            // 表格標題.
            String line = String.Format("{0, -25} {1}", "行程名稱", "權限");
            DebugConsole.debug(DebugConsole.debugColor, line);
            line = String.Format("{0, -25} {1}", "=========================", "===================================");
            DebugConsole.debug(DebugConsole.debugColor, line);

            // 表格內容.
            foreach (ProcessNameClass pnc in apList) {
                // Each row builds the policy on the fly, so the printed flags are exactly what a
                // lookup would return for that name.
                SecurityPolicy_FreeView sp = this.factoryFreeViewerSecurityPolicy(pnc.name);
                line = String.Format("{0, -25} {1}", sp.ApplicationName, Global.getACLDebugStr(sp.AccessFlags));
                DebugConsole.debug(DebugConsole.debugColor, line);
            }
        }

        #endregion

        /// <summary>
        /// 模擬 Policy. debug 模式用到.
        /// </summary>
        public void dump_Simulate_cmd() {
            // Prints the help text for the simulate commands that cmd_policy_Simulate handles.
            DebugConsole.debug(DebugConsole.commentColor, "");
            String line = String.Format("{0, -20} {1}", "命令名稱", "命令描述");
            DebugConsole.debug(DebugConsole.commentColor, line);
            line = String.Format("{0, -20} {1}", "====================", "===================================");
            DebugConsole.debug(DebugConsole.commentColor, line);

            line = String.Format("{0, -20} {1}", "policy", "列出所有 policy 的 acl.");
            DebugConsole.debug(DebugConsole.commentColor, line);

            line = String.Format("{0, -20} {1}", "", "[Simulate] 在 Debug 模式下, 模擬測試 Policy.");
            DebugConsole.debug(DebugConsole.commentColor, line);
            line = String.Format("{0, -20} {1}", "", "[Simulate] [process] 建立 process.xml.");
            DebugConsole.debug(DebugConsole.commentColor, line);
            line = String.Format("{0, -20} {1}", "", "[Simulate] [Clean] 清除所有的 process.xml.");
            DebugConsole.debug(DebugConsole.commentColor, line);
        }

        /// <summary>
        /// 模擬 Policy. debug 模式用到.
        /// </summary>
        /// <param name="readLine">readLine</param>
        public void cmd_policy_Simulate(String readLine) {
            // The exact commands are checked before the prefix test, so "policy Simulate Clean" is
            // not taken as a request for a process named Clean.
            if (readLine == "policy Simulate") {
                dump_Simulate_cmd();
                return;
            }
            if (readLine == "policy Simulate Clean") {
                cmd_policy_Simulate_clean();
                return;
            }
            if (readLine.StartsWith("policy Simulate ")) {
                // Splitting on single spaces turns "policy Simulate notepad" into three parts, and
                // index 2 is the process name. Any further words are ignored.
                String[] paramAry = readLine.Split(" ".ToCharArray());
                String process = paramAry[2];
                cmd_policy_Simulate_process(process);
            }
        }

        /// <summary>
        /// 模擬 Policy. debug 模式用到.
        /// policy Simulate process notepad
        /// </summary>
        /// <param name="processName">processName</param>
        public void cmd_policy_Simulate_process(String processName) {
            // Builds a simulate app xml that loadSimulatePolicy reads back on the next policy read
            // in debug mode.
            SimpleAppXml sappxml = new SimpleAppXml();
            sappxml.packageID = "*\\Agent_Simulate";
            sappxml.packageName = "Agent Simulate";
            sappxml.path = processName;
            // The path is normalised to the form used by policy lookups. "notepad" becomes
            // "*\\notepad.exe", while "Notepad.EXE" becomes "*\\Notepad.EXE" with no second
            // extension.
            if (!processName.StartsWith("*\\")) {
                sappxml.path = "*\\" + processName;
            }
            if (!processName.ToLower().EndsWith(".exe")) {
                sappxml.path += ".exe";
            }
            sappxml.ext = "*.XXX";
            sappxml.childproc = false;
            sappxml.decryption = false;
            sappxml.simulate = true;
            // Substring(2) drops the leading "*\\", so the file for "notepad" is
            // appxml\notepad.exe.xml under the working config directory.
            String path = Global.getWorkingConfigDirFile("appxml\\" + sappxml.path.Substring(2) + ".xml");
            // Only the file is written. The policy in memory is unchanged until
            // readPolicyEntryFromDLP or readPolicyEntryFromPLF runs again with debug mode on.
            sappxml.saveToXml(path);
            DebugConsole.debug("Create {0} Success.", path);
        }

        /// <summary>
        /// 清除所有模擬 Policy. debug 模式用到.
        /// </summary>
        public void cmd_policy_Simulate_clean() {
            // Deletes every *.xml in appxml. Simulate entries already merged into serverPolicy
            // remain until the next policy read.
            DirectoryInfo di = new DirectoryInfo(Global.getWorkingConfigDirFile("appxml"));
            foreach (FileInfo file in di.GetFiles("*.xml")) {
                DebugConsole.debug("Clean {0}.", file.FullName);
                file.Delete();
            }
            DebugConsole.debug("Clean all app.xml completed.");
        }

        /// <summary>
        /// 解析 SecurityPolicy 並更新為現在有效的行程列表.
        /// </summary>
        /// <param name="usdFile">user session data file.</param>
        /// <returns>0=成功, -1=失敗.</returns>
        public int readPolicyEntryFromDLP(UserSessionDataFile usdFile) {
            // The try covers the whole update, including the kernel broker call and the event
            // after the lock, so the method returns 0 only if every step finished.
            try {
                lock (policyProcessList_lock) {
                    // 由 (D)-Security Server 取得 ACL.
                    if (usdFile == null) {
                        // 現在模式為 ServerMode.
                        SecurityPolicys newSecurityPolicys = ClientStub.ListPolicys(OnlineAM.getInstance().connectServerIP, OnlineAM.getInstance().connectServerPort, OnlineAM.getInstance().webPath, SessionMgr.getInstance().getClientInfo());
                        // In screen-watermark-agent mode the received set goes to swPolicy and
                        // serverPolicy becomes an empty set. In the other mode serverPolicy
                        // receives it and swPolicy is cleared.
                        if (ConfigListCtrl.getInstance().isScreenWatermarkAgent()) {
                            this.swPolicy = newSecurityPolicys;
                            this.serverPolicy = new SecurityPolicys(0, null);
                        } else {
                            this.serverPolicy = newSecurityPolicys;
                            this.swPolicy = null;
                        }
                    } else {
                        // A session data file supplies its stored policy set, placed by the same
                        // mode rule as a server fetch.
                        if (ConfigListCtrl.getInstance().isScreenWatermarkAgent()) {
                            this.swPolicy = usdFile.serverPolicy;
                            this.serverPolicy = new SecurityPolicys(0, null);
                        } else {
                            this.serverPolicy = usdFile.serverPolicy;
                            this.swPolicy = null;
                        }
                    }

                    // 將螢幕浮水印設定塞入 policy.
                    List<String> justSWPList = ProcessListCtrl.getInstance().listJustSWProcessList();
                    // Each name on ProcessListCtrl's screen-watermark-only list gets a
                    // SecurityPolicy_ScreenWatermark with flags 4096. These are appended to
                    // swPolicy, or form a new set when swPolicy is null.
                    if (justSWPList.Count > 0) {
                        List<SecurityPolicy> justSWPPolicy = new List<SecurityPolicy>();
                        foreach (String processName in justSWPList) {
                            SecurityPolicy_ScreenWatermark swsp = new SecurityPolicy_ScreenWatermark(processName, 4096L);
                            justSWPPolicy.Add(swsp);
                        }
                        if (this.swPolicy == null) {
                            this.swPolicy = new SecurityPolicys(DateTime.Now.Ticks, justSWPPolicy.ToArray());
                        } else {
                            this.swPolicy.appendPolicy(justSWPPolicy);
                        }
                    }

                    // Array 排序.
                    if (this.serverPolicy != null && this.serverPolicy.Policys != null) {
                        // 是否啟動 debug 模式, 如果是的話將模擬 policy 塞入.
                        bool isDebug = AgentMgr.getInstance().dsSettingCtrl.isDebug();
                        // In debug mode the simulate files are reloaded and merged into
                        // serverPolicy before sorting, so simulate entries are sorted and get
                        // extension overrides like the others.
                        if (isDebug) {
                            this.loadSimulatePolicy();
                            this.margeSimulatePolicy();
                        }

                        // The sort compares uppercased names, so the order ignores case. For
                        // example, "*\\b.exe" and "*\\A.exe" end up with A first.
                        Array.Sort(serverPolicy.Policys, delegate(SecurityPolicy group1, SecurityPolicy group2) {
                            return group1.ApplicationName.ToUpper().CompareTo(group2.ApplicationName.ToUpper());
                        });

                        // 由 policy.ext.setting 取得原始副檔名, 並寫入.
                        foreach (SecurityPolicy sp in this.serverPolicy.Policys) {
                            // A stored extension for an application name replaces its
                            // ExtensionName. Entries with no stored extension keep the one they
                            // came with.
                            String extension = PolicyExtCtrl.getInstance().getPolicyExt(sp.ApplicationName);
                            if (extension != null) {
                                sp.ExtensionName = extension;
                            }
                        }
                    }
                    // The info text names the server address even when the policies came from the
                    // session data file.
                    this.policyInfoStr = "由 D-Security Server (" + OnlineAM.getInstance().connectServerIP + ":" + OnlineAM.getInstance().connectServerPort + ") 更新 Policy.";
                    this.policyUpdateTime = DateTime.Now;
                    DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("[DSAgent] 由 D-Security Server (" + OnlineAM.getInstance().connectServerIP + ":" + OnlineAM.getInstance().connectServerPort + ") 更新 Policy. (Policy Count:" + ((this.serverPolicy == null || this.serverPolicy.Policys == null) ? "0" : "" + this.serverPolicy.Policys.Length) + ")");
                } // End lock(policyProcessList_lock)

                // This and the next two steps run after the lock is released. The CurrentTime of
                // serverPolicy goes to regCtrl.
                AgentMgr.getInstance().regCtrl.setCurrentTime(this.serverPolicy.CurrentTime);

                // 將 Policy 列表前往核心驅動程式.
                DSKernelBroker.agent_SetPolicy(AgentMgr.getInstance().dsSettingCtrl, this.serverPolicy);

                // 觸發事件.
                AgentMgr.getInstance().eventCtrl.PolicyMgr_Load_Policys();

                // Success is reported only after the kernel broker has received the set and the
                // load event has fired.
                return 0;
            } catch (Exception ex) {
                // Whatever fields were assigned before the failure stay as they are, and the info
                // text and time record the failed attempt with its message.
                Logger.getInstance().logException(ex);
                this.policyInfoStr = "由 D-Security Server (" + OnlineAM.getInstance().connectServerIP + ":" + OnlineAM.getInstance().connectServerPort + ") 更新 Policy 失敗. (exception:" + ex.Message + ")";
                this.policyUpdateTime = DateTime.Now;
                return -1;
            }
        }

        #region read policy license file format.

        /// <summary>
        /// 解析 SecurityPolicy 並更新為現在有效的行程列表.
        /// </summary>
        /// <param name="plf">policy license file.</param>
        public void readPolicyEntryFromPLF(PolicyLicenseFile plf) {
            // Follows the same steps as readPolicyEntryFromDLP but takes the policies from the
            // offline license file, does not update regCtrl's time, and returns nothing.
            try {

                lock (policyProcessList_lock) {
                    if (ConfigListCtrl.getInstance().isScreenWatermarkAgent()) {
                        // The same mode rule applies: in screen-watermark-agent mode the file's
                        // policies go to swPolicy and serverPolicy becomes an empty set.
                        this.swPolicy = new SecurityPolicys(0, plf.policys.ToArray());
                        this.serverPolicy = new SecurityPolicys(0, null);
                    } else {
                        this.serverPolicy = new SecurityPolicys(0, plf.policys.ToArray());
                        this.swPolicy = null;
                    }

                    // 將螢幕浮水印設定塞入 policy.
                    List<String> justSWPList = ProcessListCtrl.getInstance().listJustSWProcessList();
                    // Screen-watermark-only processes are added with flags 4096, exactly as in the
                    // server path.
                    if (justSWPList.Count > 0) {
                        List<SecurityPolicy> justSWPPolicy = new List<SecurityPolicy>();
                        foreach (String processName in justSWPList) {
                            SecurityPolicy_ScreenWatermark swsp = new SecurityPolicy_ScreenWatermark(processName, 4096L);
                            justSWPPolicy.Add(swsp);
                        }
                        if (this.swPolicy == null) {
                            this.swPolicy = new SecurityPolicys(DateTime.Now.Ticks, justSWPPolicy.ToArray());
                        } else {
                            this.swPolicy.appendPolicy(justSWPPolicy);
                        }
                    }

                    // Array 排序.
                    if (this.serverPolicy != null && this.serverPolicy.Policys != null) {
                        // 是否啟動 debug 模式, 如果是的話將模擬 policy 塞入.
                        bool isDebug = AgentMgr.getInstance().dsSettingCtrl.isDebug();
                        // In debug mode the simulate entries are merged before the sort here as
                        // well.
                        if (isDebug) {
                            this.loadSimulatePolicy();
                            this.margeSimulatePolicy();
                        }

                        Array.Sort(serverPolicy.Policys, delegate(SecurityPolicy group1, SecurityPolicy group2) {
                            return group1.ApplicationName.ToUpper().CompareTo(group2.ApplicationName.ToUpper());
                        });

                        // 由 policy.ext.setting 取得原始副檔名, 並寫入.
                        foreach (SecurityPolicy sp in this.serverPolicy.Policys) {
                            String extension = PolicyExtCtrl.getInstance().getPolicyExt(sp.ApplicationName);
                            if (extension != null) {
                                sp.ExtensionName = extension;
                            }
                        }
                    }
                    // The info text names the license file, so the dumps show where the policy
                    // came from.
                    this.policyInfoStr = "由離線授權檔 (" + plf.licenseFilename + ") 更新 Policy.";
                    this.policyUpdateTime = DateTime.Now;
                } // End lock(policyProcessList_lock)

                // 將 Policy 列表前往核心驅動程式.
                DSKernelBroker.agent_SetPolicy(AgentMgr.getInstance().dsSettingCtrl, this.serverPolicy);
                
                // 觸發事件.
                AgentMgr.getInstance().eventCtrl.PolicyMgr_Load_Policys();
            } catch (Exception ex) {
                // On failure serverPolicy is set to null, so name lookups return null until a
                // later read succeeds. swPolicy keeps whatever was assigned before the failure.
                Logger.getInstance().logException(ex);
                this.serverPolicy = null;
                this.policyInfoStr = "由離線授權檔 (" + plf.licenseFilename + ") 更新 Policy 失敗. (exception:" + ex.Message + ")";
                this.policyUpdateTime = DateTime.Now;
            }
        }

        #endregion
    }
}
