/*
 * Decides the policy for a process from a richer request and replies with only mode, acl and
 * policyMode. The request carries the pid, parent pid, the user name the process runs under and
 * its module file path. The socket, byte-array and shared-memory paths each decode PaketHead, turn
 * its UTF-16 buffers into strings using the byte lengths sent with them, and pass everything to
 * handleCommand. handleCommand first records the parent pid in the process monitor's cache. It
 * returns mode -1 for a missing process, for a process run under another account unless
 * configuration allows this, or for a process with a policy whose signature validation fails.
 * Otherwise it copies mode and policy values from the process's policy entry.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

using System.IO;

using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.sharedmemory.mem;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.property.config;
using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSAgent.com.lanmeno.dsclient.agent.form;

namespace DSAgent.com.lanmeno.dsclient.socket.command {
    public class GetProcessPolicyCommand2 : BaseCommand {
        /// <summary>
        /// Packed request layout: 4 + 4 + 256 + 4 + 1024 + 4 = 1296 bytes, the figure
        /// getRequestBuffSize returns.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PaketHead {
            /// <summary>
            /// ppid is -1 when the sender has no parent pid to report; handleCommand then leaves
            /// the cache untouched.
            /// </summary>
            public Int32 pid;
            public Int32 ppid;
            /// <summary>
            /// UTF-16 bytes of the account running the process, with strLen as the byte count, so
            /// at most 128 characters fit.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] userName;
            public Int32 strLen;
            /// <summary>
            /// UTF-16 bytes of the module file path, with strLen2 as the byte count, so at most 512
            /// characters fit.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public byte[] moduleFilename;
            public Int32 strLen2;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PaketTail {
            public Int32 mode;
            public Int32 acl;
            public Int32 policyMode;
        }

        /// <summary>
        /// All-zero starting reply, so any early return from handleCommand sends acl and policyMode
        /// as 0.
        /// </summary>
        protected PaketTail createPaketTail() {
            PaketTail outs = new PaketTail();
            outs.mode = 0;
            outs.acl = 0;
            outs.policyMode = 0;
            return outs;
        }

        /// <summary>
        /// Checks run in a fixed order: parent cache update, account check, policy lookup, then
        /// signature check. A process under another account is therefore rejected before its policy
        /// entry is consulted.
        /// </summary>
        protected PaketTail handleCommand(Int32 pid, ref Process p, Int32 ppid, String userName, String moduleFilename) {
            PaketTail outs = createPaketTail();

            try {
                p = Process.GetProcessById(pid);
            } catch (ArgumentException) {
                p = null;
            }
            if (p == null) {
                DebugConsole.debug(DebugConsole.socketColor, "[GetProcessPolicyCommand2] (Error) pid({0}) not exist, set mode to -1.", pid);
                outs.mode = -1;
            } else {
                // scan_process_file returns the cache record for p, and its parentPID is
                // overwritten with the reported ppid.
                if (ppid != -1) {
                    //cache this ppid pid relationship
                    AgentMgr.getInstance().processMonitor2.cacheTable.scan_process_file(p).parentPID = ppid;
                }

                //policy check
                if (!ConfigListCtrl.getInstance().enablePolicyProcessWithOtherAccount() && userName != null && userName.Length != 0 &&
                        userName.ToLower() != Environment.UserName.ToLower()) {
                    // Reached when configuration does not allow processes of other accounts and a
                    // non-empty userName differs from the agent's own user; both names are
                    // lowercased, so only case differences are ignored, and a null or empty name
                    // skips the check.
                    String pName = GUtilCtrl.getInstance().getProcessNameExe(p.ProcessName);

                    DebugConsole.debug(ConsoleColor.Red, "[GetProcessPolicyCommand2] 行程 [{0}/{1}] 執行身份為 {2}, 不同於 DSAgent 身份 ({3}), 限制成為白名單行程.",
                            pName, pid, userName, Environment.UserName);
                    // Returning here skips the policy lookup and the signature check entirely.
                    outs.mode = -1;
                    return outs;
                }

                PolicyEntry pe = AgentMgr.getInstance().getPolicyEntryByProcess(p);
                outs.mode = pe.mode;
                if (pe.policy != null) {
                    //signature check
                    if (AgentDebugConfig.signature_Debug == 0) {
                        String error = null;
                        // A false result from validateApp, with its reason placed in error, gives
                        // the process mode -1 and shows a taskbar message to the user.
                        if (!AppSignatureCtrl.getInstance().validateApp(moduleFilename, p, ref error)) {
                            String pName = GUtilCtrl.getInstance().getProcessNameExe(p.ProcessName);
                            DebugConsole.debug(ConsoleColor.Red, "[GetProcessPolicyCommand2] 行程 [{0}/{1}] 特徵碼驗証失敗, 限制成為白名單行程. ({2})", 
                                pName, pid, error);

                            // The taskbar title falls back to a fixed string when pName is null.
                            String title = "D-Security";
                            if (pName != null) { title = pName; }
                            GUICtrl.getInstance().showTaskbarMsg(title, GUICtrl.getInstance().getResString("GetProcessPolicyCommand2_Msg2"));

                            outs.mode = -1;
                            return outs;
                        }
                    }

                    // Reached only after the signature check passed or was skipped, so a process
                    // that fails validation never gets acl bits.
                    outs.acl = (Int32)pe.policy.AccessFlags;
                    outs.policyMode = AgentMgr.getInstance().policyMgr.getPolicyMode(pe.policy);
                }
            }

            return outs;
        }

        /// <summary>
        /// Must equal the packed PaketHead size, 1296 bytes; a change to PaketHead's fields needs
        /// the same change here.
        /// </summary>
        public override int getRequestBuffSize() {
            return sizeof(Int32) + sizeof(Int32) + 256 + sizeof(Int32) + 1024 + sizeof(Int32);
        }

        /// <summary>
        /// Socket path: reads exactly one request's worth of bytes; if the stream supplies fewer,
        /// the length is logged and nothing is written back.
        /// </summary>
        public override void doCommand(SocketHandler handler, BinaryReader reader, BinaryWriter writer) {
            Encoding encode = Encoding.Unicode;

            Byte[] req_buff = null;

            req_buff = reader.ReadBytes(getRequestBuffSize());
            if (req_buff.Length != getRequestBuffSize()) {
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [GetProcessPolicyCommand2] (Error) cmd len:{0}.", req_buff.Length);
                return;
            }

            // strLen and strLen2 are byte counts, so a userName of 10 bytes decodes to a
            // 5-character string.
            PaketHead head = handler.Bytes2Struct<GetProcessPolicyCommand2.PaketHead>(req_buff);

            if (AgentDebugConfig.socket_Debug == 1) {
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [GetProcessPolicyCommand2] pid({0}), ppid({1}), name({2}), module({3})",
                        head.pid, head.ppid, encode.GetString(head.userName, 0, head.strLen), encode.GetString(head.moduleFilename, 0, head.strLen2));
            }

            Process p = null;
            PaketTail outs = handleCommand(head.pid, ref p, head.ppid, encode.GetString(head.userName, 0, head.strLen), encode.GetString(head.moduleFilename, 0, head.strLen2));

            // req_buff is reused to hold the 12-byte serialized reply.
            req_buff = handler.Struct2Bytes<GetProcessPolicyCommand2.PaketTail>(outs);
            writer.Write(req_buff);

            if (AgentDebugConfig.socket_Debug == 1) {
                if (p == null) {
                    DebugConsole.debug(DebugConsole.socketColor, "[Socket] [GetProcessPolicyCommand2] [{0}] mode:({1}, {2}), acl:({3})", head.pid, 
                            outs.mode, Global.getUIModeName(outs.mode), String.Format("0x{0:X8}", outs.acl));
                } else {
                    DebugConsole.debug(DebugConsole.socketColor, "[Socket] [GetProcessPolicyCommand2] [{0}/{1}] mode:({2}, {3}), acl:({4})",
                            GUtilCtrl.getInstance().getProcessNameExe(p.ProcessName), head.pid, outs.mode, Global.getUIModeName(outs.mode), String.Format("0x{0:X8}", outs.acl));
                }
            }
        }

        /// <summary>
        /// Byte-array path: decodes PaketHead straight from req_buff and returns the serialized
        /// reply instead of writing it.
        /// </summary>
        public override byte[] doRequest(IHandler handler, byte[] req_buff) {
            Encoding encode = Encoding.Unicode;

            GetProcessPolicyCommand2.PaketHead head = Bytes2Struct<GetProcessPolicyCommand2.PaketHead>(req_buff);

            if (AgentDebugConfig.socket_Debug == 1) {
                DebugConsole.debug(DebugConsole.socketColor, "[Cmd] [GetProcessPolicyCommand2] pid({0}) ppid({1}) name({2}), module({3})",
                        head.pid, head.ppid, encode.GetString(head.userName, 0, head.strLen), encode.GetString(head.moduleFilename, 0, head.strLen2));
            }

            Process p = null;
            PaketTail outs = handleCommand(head.pid, ref p, head.ppid, encode.GetString(head.userName, 0, head.strLen), encode.GetString(head.moduleFilename, 0, head.strLen2));

            if (AgentDebugConfig.socket_Debug == 1) {
                if (p == null) {
                    DebugConsole.debug(DebugConsole.socketColor, "[Cmd] [GetProcessPolicyCommand2] [{0}] mode:({1}, {2}), acl:({3})", 
                            head.pid, outs.mode, Global.getUIModeName(outs.mode), String.Format("0x{0:X8}", outs.acl));
                } else {
                    DebugConsole.debug(DebugConsole.socketColor, "[Cmd] [GetProcessPolicyCommand2] [{0}/{1}] mode:({2}, {3}), acl:({4})",
                            GUtilCtrl.getInstance().getProcessNameExe(p.ProcessName), head.pid, outs.mode, Global.getUIModeName(outs.mode), 
                            String.Format("0x{0:X8}", outs.acl));
                }
            }

            return this.Struct2Bytes<GetProcessPolicyCommand2.PaketTail>(outs);
        }

        /// <summary>
        /// Shared-memory path: reads the head from slot mem_index and writes the reply through
        /// Struct2Pointer with index 0.
        /// </summary>
        public override void doMemRequest(IHandler handler, SharedMem sm, Int32 mem_index) {
            Encoding encode = Encoding.Unicode;

            GetProcessPolicyCommand2.PaketHead head = sm.Pointer2Struct<GetProcessPolicyCommand2.PaketHead>(mem_index);

            if (AgentDebugConfig.socket_Debug == 1) {
                DebugConsole.debug(DebugConsole.socketColor, "[Mem] [GetProcessPolicyCommand2] pid({0}) ppid({1}) name({2}) module({3})",
                        head.pid, head.ppid, encode.GetString(head.userName, 0, head.strLen), encode.GetString(head.moduleFilename, 0, head.strLen2));
            }

            Process p = null;
            PaketTail outs = handleCommand(head.pid, ref p, head.ppid, encode.GetString(head.userName, 0, head.strLen), encode.GetString(head.moduleFilename, 0, head.strLen2));

            if (AgentDebugConfig.socket_Debug == 1) {
                if (p == null) {
                    DebugConsole.debug(DebugConsole.socketColor, "[Mem] [GetProcessPolicyCommand2] [{0}] mode:({1}, {2}), acl:({3})", 
                            head.pid, outs.mode, Global.getUIModeName(outs.mode), String.Format("0x{0:X8}", outs.acl));
                } else {
                    DebugConsole.debug(DebugConsole.socketColor, "[Mem] [GetProcessPolicyCommand2] [{0}/{1}] mode:({2}, {3}), acl:({4})",
                            GUtilCtrl.getInstance().getProcessNameExe(p.ProcessName), head.pid, outs.mode, Global.getUIModeName(outs.mode), String.Format("0x{0:X8}", outs.acl));
                }
            }

            sm.Struct2Pointer<GetProcessPolicyCommand2.PaketTail>(outs, 0);
        }
    }
}
