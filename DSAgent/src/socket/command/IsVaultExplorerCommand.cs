/*
 * For a process id, reports the UI mode to apply when the vault manager accepts that process as a
 * vault explorer, and -1 otherwise. On the socket path the pid arrives as a raw Int32. On the
 * byte-array and shared-memory paths it comes from the reqCode of the shared PaketBaseHead.
 * handleCommand looks the process up, calls the vault manager and fills the reply. It hands the
 * Process object back through its ref parameter so callers can log the executable name when socket
 * debugging is on. The reply is a single Int32.
 */
#region Using Directives

using System;
using System.Runtime.InteropServices;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.sharedmemory.mem;

using DSShared.com.lanmeno.dsclient.util;


#endregion Using Directives

namespace DSAgent.com.lanmeno.dsclient.socket.command {
    public class IsVaultExplorerCommand : BaseCommand {

        /// <summary>
        /// Four bytes with Pack = 1; -1 means the process was not found or the vault manager
        /// returned null for it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PaketTail {
            public Int32 mode;              // 政策属性 (拦截, 隔离空间, ...).
        };

        /** 应用层处理 command.  */
        protected PaketTail createPaketTail()
        {
            PaketTail tail;

            tail.mode = -1;   // 针对 policy 的设定, DRMLib.h(RightManager->RM_PolicyMode_Block)

            return tail; 
        }

        /** 应用层处理 command.  */
        protected PaketTail handleCommand(int pid, ref System.Diagnostics.Process p)
        {
            // Starts at -1, so the reply stays -1 unless the vault manager's call below returns
            // non-null.
            PaketTail tail = this.createPaketTail();

            // GetProcessById throws for a pid that does not exist, rather than returning null, so
            // that case is caught here and p is left null for the branch below.
            try
            {
                p = System.Diagnostics.Process.GetProcessById(pid);
            }
            catch (ArgumentException)
            {
                p = null;
            }

            // p is null here only when GetProcessById threw ArgumentException.
            if (null == p)
            {
                DebugConsole.debug(DebugConsole.socketColor, "[IsVaultExplorerCommand] (Error) pid({0}) not exist, set mode to -1.", pid);
                tail.mode = -1;
            }
            else if(null != AgentMgr.getInstance().vaultMgr.event_VaultExplorerStarted(pid))
            {
                // Reached only for a live process whose event_VaultExplorerStarted call returns
                // non-null; a null result leaves the -1 default.
                tail.mode = AgentMgr.getInstance().uiMode.getUIMode();
            }
            return tail;
        }

        /** 返回 socket 需要传入的 buff 大小  */
        public override int getRequestBuffSize () {
            // Four bytes: the pid that doCommand reads with ReadInt32.
            return sizeof(UInt32);
        }

        public override void doCommand(SocketHandler handler, System.IO.BinaryReader reader, System.IO.BinaryWriter writer) {

            // There is no length check here: ReadInt32 throws EndOfStreamException if the stream
            // ends early.
            int pid = reader.ReadInt32();

            if (AgentDebugConfig.socket_Debug == 1) {
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [IsVaultExplorerCommand] pid({0}).", pid);
            }

            // Filled by handleCommand. It stays null when the process does not exist, which
            // selects the shorter log line below.
            System.Diagnostics.Process p = null;

            /* 处理 command 应用层 */
            PaketTail tail = handleCommand(pid, ref p);
            Byte[] buff = handler.Struct2Bytes<PaketTail>(tail);

            /* 发送往网络 buff */
            writer.Write(buff);

            // Logging runs after the reply is written, so it cannot delay or change the answer.
            if (AgentDebugConfig.socket_Debug == 1) {
                if (null == p) {
                    DebugConsole.debug(DebugConsole.socketColor, "[Socket] [IsVaultExplorerCommand] [{0}] mode:({1}, {2})"
                        , pid, tail.mode, DSShared.com.lanmeno.dsclient.util.Global.getUIModeName(tail.mode));
                } else {
                    DebugConsole.debug(DebugConsole.socketColor, "[Socket] [IsVaultExplorerCommand] [{0}/{1}] mode:({2}, {3})"
                        , GUtilCtrl.getInstance().getProcessNameExe(p.ProcessName), pid, tail.mode, DSShared.com.lanmeno.dsclient.util.Global.getUIModeName(tail.mode));
                }
            }
        }

        /**
         * Server 端直接调用 command
         */
        public override Byte[] doRequest(IHandler handler, Byte[] req_buff) {
            BaseCommand.PaketBaseHead baseHead_;
            baseHead_ = this.Bytes2Struct<PaketBaseHead>(req_buff);
            // The request has no body; the pid travels in the base header's reqCode, cast to int.
            int pid = (int)baseHead_.reqCode;

            if (AgentDebugConfig.socket_Debug == 1) {
                DebugConsole.debug(DebugConsole.socketColor, "[Cmd] [IsVaultExplorerCommand] pid({0}).", pid);
            }
            System.Diagnostics.Process p = null;

            PaketTail tail = handleCommand(pid, ref p);

            if (AgentDebugConfig.socket_Debug == 1) {
                if (null == p) {
                    DebugConsole.debug(DebugConsole.socketColor, "[Cmd] [IsVaultExplorerCommand] [{0}] mode:({1}, {2})"
                        , pid, tail.mode, DSShared.com.lanmeno.dsclient.util.Global.getUIModeName(tail.mode));
                } else {
                    DebugConsole.debug(DebugConsole.socketColor, "[Cmd] [IsVaultExplorerCommand] [{0}/{1}] mode:({2}, {3})"
                        , GUtilCtrl.getInstance().getProcessNameExe(p.ProcessName), pid, tail.mode, DSShared.com.lanmeno.dsclient.util.Global.getUIModeName(tail.mode));
                }
            }
            return this.Struct2Bytes<PaketTail>(tail);
        }

        /**
         * Server 端通过 sharedMem 调用 command
         */
        public override void doMemRequest(IHandler handler, SharedMem sm, int mem_index) {
            BaseCommand.PaketBaseHead baseHead_;
            // The same reqCode carrier as doRequest, read from shared memory at mem_index.
            baseHead_ = sm.Pointer2Struct<PaketBaseHead>(mem_index);
            int pid = (int)baseHead_.reqCode;

            if (AgentDebugConfig.socket_Debug == 1) {
                DebugConsole.debug(DebugConsole.socketColor, "[Mem] [IsVaultExplorerCommand] pid({0}).", pid);
            }
            System.Diagnostics.Process p = null;

            PaketTail tail = handleCommand(pid, ref p);

            if (AgentDebugConfig.socket_Debug == 1) {
                if (null == p) {
                    DebugConsole.debug(DebugConsole.socketColor, "[Mem] [IsVaultExplorerCommand] [{0}] mode:({1}, {2})"
                        , pid, tail.mode, DSShared.com.lanmeno.dsclient.util.Global.getUIModeName(tail.mode));
                } else {
                    DebugConsole.debug(DebugConsole.socketColor, "[Mem] [IsVaultExplorerCommand] [{0}/{1}] mode:({2}, {3})"
                        , GUtilCtrl.getInstance().getProcessNameExe(p.ProcessName), pid, tail.mode, DSShared.com.lanmeno.dsclient.util.Global.getUIModeName(tail.mode));
                }
            }

            // The reply is written at offset 0, not at mem_index.
            sm.Struct2Pointer<PaketTail>(tail, 0);
        }
    }
}
