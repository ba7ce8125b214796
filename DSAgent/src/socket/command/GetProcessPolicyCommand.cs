/*
 * Answers a request for the policy and session data that apply to one process id, over three
 * paths: a socket stream, a byte-array request and a shared-memory slot. Each path gets the pid,
 * calls handleCommand and serializes the resulting PaketTail back to the caller. handleCommand
 * starts from the zeroed reply built by createPaketTail and resolves the process. It then fills in
 * the policy entry from AgentMgr and the session's private key, login name, read and role tokens
 * and watermark settings from SessionMgr. When the pid does not resolve, mode is set to -1 and
 * every other field stays zero.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

using System.IO;

using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSAgent.com.lanmeno.dsclient.agent.session;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.sharedmemory.mem;
using ClientStub_CSharp;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.socket.command {
    /// <summary>
    /// Command handler whose socket request is a single Int32 pid and whose reply is the
    /// fixed-layout PaketTail below.
    /// </summary>
    public class GetProcessPolicyCommand : BaseCommand {
        /// <summary>
        /// Reply layout with sequential order and 1-byte packing, so no padding sits between
        /// fields; each array is marshaled inline at its SizeConst length.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PaketTail {
            /// <summary>
            /// Mode from the process's PolicyEntry, or -1 when no process has the requested pid.
            /// </summary>
            public Int32 mode;
            /// <summary>
            /// Policy AccessFlags cast to Int32; the debug logs print it as eight hex digits.
            /// </summary>
            public Int32 acl;
            /// <summary>
            /// Result of policyMgr.getPolicyMode for the matched policy; it stays 0 when the entry
            /// has no policy.
            /// </summary>
            public Int32 policyMode;
            /// <summary>
            /// UTF-16LE bytes of the policy's ExtensionName with no terminator; extLen holds the
            /// byte count, two per UTF-16 code unit.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8192)]
            public byte[] ext;
            public Int32 extLen;

            /// <summary>
            /// UTF-16 bytes of the session's privateKey string, with privateKeyLen as the byte
            /// count; left zeroed when the session has none.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] privateKey;
            public Int32 privateKeyLen;

            /// <summary>
            /// UTF-16 bytes of the session's Windows login name, with accountLen as the byte count.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] account;
            public Int32 accountLen;

            /// <summary>
            /// Taken from the session's userTokens; readTokenSize is the number of entries copied
            /// into readTokens, and unused slots stay 0.
            /// </summary>
            public Int32 writeToken;
            public Int32 readTokenSize;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
            public Int32[] readTokens;

            /// <summary>
            /// Number of role tokens copied from the session's roleTokenList into roleTokens,
            /// filled from index 0.
            /// </summary>
            public Int32 roleTokenSize;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public Int32[] roleTokens;

            /// <summary>
            /// Watermark settings copied from the session's WMInfo; they all stay 0 when the
            /// session has no watermark info.
            /// </summary>
            public Int32 Angle;
            public Int32 ColorB;
            public Int32 ColorG;
            public Int32 ColorR;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] FontName;
            public Int32 FontSize;
            public Int32 HAlign;
            public Int32 Opacity;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256 * 4)]
            public byte[] Text;
            public Int32 VAlign;
        }

        /// <summary>
        /// Builds a reply with every scalar 0 and every array allocated, so handleCommand can copy
        /// bytes into existing buffers and any field it does not set goes out as zeros.
        /// </summary>
        protected PaketTail createPaketTail() {
            PaketTail outs = default(PaketTail);
            outs.mode = 0;

            outs.acl = 0;

            outs.policyMode = 0;

            outs.extLen = 0;
            outs.ext = new byte[8192];
            Array.Clear(outs.ext, 0, 8192);

            outs.privateKey = new byte[256];
            Array.Clear(outs.privateKey, 0, 256);
            outs.privateKeyLen = 0;

            outs.account = new byte[256];
            Array.Clear(outs.account, 0, 256);
            outs.accountLen = 0;

            outs.writeToken = 0;
            outs.readTokenSize = 0;
            outs.readTokens = new Int32[100];

            outs.roleTokenSize = 0;
            outs.roleTokens = new Int32[256];

            outs.Angle = 0;
            outs.ColorB = 0;
            outs.ColorG = 0;
            outs.ColorR = 0;
            outs.FontName = new byte[256];
            Array.Clear(outs.FontName, 0, 256);
            outs.FontSize = 0;
            outs.HAlign = 0;
            outs.Opacity = 0;

            outs.Text = new byte[1024 * 4];
            Array.Clear(outs.Text, 0, 1024*4);
            outs.VAlign = 0;

            return outs;
        }

        /// <summary>
        /// Fills the reply for pid and hands the resolved Process back through p; callers use p
        /// only to log the process name, and it is null when the pid is not found.
        /// </summary>
        protected PaketTail handleCommand(Int32 pid, ref Process p) {
            PaketTail outs = createPaketTail();

            // GetProcessById throws ArgumentException when no process has this id; catching it and
            // setting p to null sends the not-found case down a single path.
            try {
                p = Process.GetProcessById(pid);
            } catch (ArgumentException) {
                p = null;
            }
            if (p == null) {
                DebugConsole.debug(DebugConsole.socketColor, "[GetProcessPolicyCommand] (Error) pid({0}) not exist, set mode to -1.", pid);
                // Only mode is changed on this path; key, account, tokens and watermark are not
                // sent for an unknown pid.
                outs.mode = -1;
            } else {
                PolicyEntry pe = AgentMgr.getInstance().getPolicyEntryByProcess(p);
                outs.mode = pe.mode;
                // acl, ext and policyMode are filled only when the entry carries a policy;
                // otherwise they stay 0 while mode still comes from the entry.
                if (pe.policy != null) {
                    outs.acl = (Int32)pe.policy.AccessFlags;
                    // Encoding.Unicode uses two bytes per UTF-16 code unit, so an ExtensionName of
                    // "docx" copies 8 bytes and extLen becomes 8.
                    Byte[] extb = Encoding.Unicode.GetBytes(pe.policy.ExtensionName);
                    Array.Copy(extb, 0, outs.ext, 0, extb.Length);
                    outs.extLen = extb.Length;

                    outs.policyMode = AgentMgr.getInstance().policyMgr.getPolicyMode(pe.policy);
                }

                // Session data below is filled for every live pid, whether or not its entry has a
                // policy.
                if (SessionMgr.getInstance().privateKey != null) {
                    Byte[] userb = Encoding.Unicode.GetBytes(SessionMgr.getInstance().privateKey);
                    Array.Copy(userb, 0, outs.privateKey, 0, userb.Length);
                    outs.privateKeyLen = userb.Length;
                }

                // For example, a login name of "user1" encodes to 10 bytes, so accountLen is 10.
                Byte[] pb = Encoding.Unicode.GetBytes(SessionMgr.getInstance().winLoginName);
                Array.Copy(pb, 0, outs.account, 0, pb.Length);
                outs.accountLen = pb.Length;

                // readTokenSize records the source array length, and the loop copies the tokens in
                // order starting at index 0.
                if (SessionMgr.getInstance().userTokens != null) {
                    outs.writeToken = SessionMgr.getInstance().userTokens.WriteToken;
                    outs.readTokenSize = SessionMgr.getInstance().userTokens.ReadTokens.Length;
                    var i = 0;
                    foreach (Int32 readToken in SessionMgr.getInstance().userTokens.ReadTokens) {
                        outs.readTokens[i++] = readToken;
                    }
                }
                // Same pattern for role tokens: the count comes from the list length and the
                // values fill roleTokens from index 0.
                if (SessionMgr.getInstance().roleTokenList != null) {
                    outs.roleTokenSize = SessionMgr.getInstance().roleTokenList.Length;
                    var i = 0;
                    foreach (Int32 roleToken in SessionMgr.getInstance().roleTokenList) {
                        outs.roleTokens[i++] = roleToken;
                    }
                }

                //WatermarkInfo
                if (SessionMgr.getInstance().userSetting != null && SessionMgr.getInstance().userSetting.WMInfo != null) {
                    // Reached only when both userSetting and its WMInfo are set.
                    WatermarkInfo WMInfo = SessionMgr.getInstance().userSetting.WMInfo;
                    outs.Angle = WMInfo.Angle;
                    outs.ColorB = WMInfo.ColorB;
                    outs.ColorG = WMInfo.ColorG;
                    outs.ColorR = WMInfo.ColorR;

                    // FontName and Text are copied without a length field, so the end of each
                    // string is marked only by the zeros left by createPaketTail.
                    Byte[] wmfb = Encoding.Unicode.GetBytes(WMInfo.FontName);
                    Array.Copy(wmfb, 0, outs.FontName, 0, wmfb.Length);

                    outs.FontSize = WMInfo.FontSize;
                    outs.HAlign = WMInfo.HAlign;
                    outs.Opacity = WMInfo.Opacity;

                    Byte[] wmtb = Encoding.Unicode.GetBytes(WMInfo.Text);
                    Array.Copy(wmtb, 0, outs.Text, 0, wmtb.Length);
                    outs.VAlign = WMInfo.VAlign;
                }
            }

            return outs;
        }

        /// <summary>
        /// The socket request is just the 4-byte pid.
        /// </summary>
        public override int getRequestBuffSize() {
            return sizeof(int);
        }

        /// <summary>
        /// Socket path: reads the pid from the stream, writes the serialized reply, then logs the
        /// result when socket debugging is on.
        /// </summary>
        public override void doCommand(SocketHandler handler, BinaryReader reader, BinaryWriter writer) {
            Int32 pid = reader.ReadInt32();
            if (AgentDebugConfig.socket_Debug == 1) {
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [GetProcessPolicyCommand] pid({0}).", pid);
            }

            Process p = null;
            PaketTail outs = handleCommand(pid, ref p);

            // The whole PaketTail is serialized and written in one Write call, including the
            // zero-filled parts of its arrays.
            Byte[] sendBytes = handler.Struct2Bytes<GetProcessPolicyCommand.PaketTail>(outs);
            writer.Write(sendBytes);

            if (AgentDebugConfig.socket_Debug == 1) {
                // p is null only when the pid was not found, so this branch logs the pid without a
                // process name.
                if (p == null) {
                    DebugConsole.debug(DebugConsole.socketColor, "[Socket] [GetProcessPolicyCommand] [{0}] mode:({1}, {2}), acl:({3})", 
                            pid, outs.mode, Global.getUIModeName(outs.mode), String.Format("0x{0:X8}", outs.acl));
                } else {
                    DebugConsole.debug(DebugConsole.socketColor, "[Socket] [GetProcessPolicyCommand] [{0}/{1}] mode:({2}, {3}), acl:({4})", 
                            GUtilCtrl.getInstance().getProcessNameExe(p.ProcessName), pid, outs.mode, Global.getUIModeName(outs.mode), String.Format("0x{0:X8}", outs.acl));
                }
            }
        }

        /// <summary>
        /// Byte-array path: the pid arrives in reqCode of the base PaketBaseHead rather than in a
        /// field of its own, and the serialized reply is returned instead of written.
        /// </summary>
        public override byte[] doRequest(IHandler handler, byte[] req_buff) {
            GetProcessPolicyCommand.PaketBaseHead head = Bytes2Struct<GetProcessPolicyCommand.PaketBaseHead>(req_buff);
            Int32 pid = (Int32)head.reqCode;

            if (AgentDebugConfig.socket_Debug == 1) {
                DebugConsole.debug(DebugConsole.socketColor, "[Cmd] [GetProcessPolicyCommand] pid({0}).", pid);
            }

            Process p = null;
            PaketTail outs = handleCommand(pid, ref p);

            if (AgentDebugConfig.socket_Debug == 1) {
                if (p == null) {
                    DebugConsole.debug(DebugConsole.socketColor, "[Cmd] [GetProcessPolicyCommand] [{0}] mode:({1}, {2}), acl:({3})",
                            pid, outs.mode, Global.getUIModeName(outs.mode), String.Format("0x{0:X8}", outs.acl));
                } else {
                    DebugConsole.debug(DebugConsole.socketColor, "[Cmd] [GetProcessPolicyCommand] [{0}/{1}] mode:({2}, {3}), acl:({4})",
                            GUtilCtrl.getInstance().getProcessNameExe(p.ProcessName), pid, outs.mode, Global.getUIModeName(outs.mode), String.Format("0x{0:X8}", outs.acl));
                }
            }

            return this.Struct2Bytes<GetProcessPolicyCommand.PaketTail>(outs);
        }

        /// <summary>
        /// Shared-memory path: reads the head from slot mem_index, then writes the reply through
        /// Struct2Pointer with index 0.
        /// </summary>
        public override void doMemRequest(IHandler handler, SharedMem sm, Int32 mem_index) {
            GetProcessPolicyCommand.PaketBaseHead head = sm.Pointer2Struct<GetProcessPolicyCommand.PaketBaseHead>(mem_index);
            Int32 pid = (Int32)head.reqCode;

            if (AgentDebugConfig.socket_Debug == 1) {
                DebugConsole.debug(DebugConsole.socketColor, "[Mem] [GetProcessPolicyCommand] pid({0}).", pid);
            }

            Process p = null;
            PaketTail outs = handleCommand(pid, ref p);

            if (AgentDebugConfig.socket_Debug == 1) {
                if (p == null) {
                    DebugConsole.debug(DebugConsole.socketColor, "[Mem] [GetProcessPolicyCommand] [{0}] mode:({1}, {2}), acl:({3})",
                            pid, outs.mode, Global.getUIModeName(outs.mode), String.Format("0x{0:X8}", outs.acl));
                } else {
                    DebugConsole.debug(DebugConsole.socketColor, "[Mem] [GetProcessPolicyCommand] [{0}/{1}] mode:({2}, {3}), acl:({4})",
                            GUtilCtrl.getInstance().getProcessNameExe(p.ProcessName), pid, outs.mode, Global.getUIModeName(outs.mode), String.Format("0x{0:X8}", outs.acl));
                }
            }

            sm.Struct2Pointer<GetProcessPolicyCommand.PaketTail>(outs, 0);
        }
    }
}
