/*
 * Registers a process with the policy manager from a request carrying its pid and UTF-16 name, and
 * stores the resulting policy process on the handler that received the request. Any policy process
 * the handler already holds is exited first, so one handler holds at most one. All three paths
 * decode PaketHead, call handleCommand, and answer with a PaketTail whose retCode is always 0.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

using System.IO;

using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.sharedmemory.mem;
using DSAgent.com.lanmeno.dsclient.agent.policy;

namespace DSAgent.com.lanmeno.dsclient.socket.command {
    class InitProcessCommand : BaseCommand {

        /// <summary>
        /// Packed request of 4 + 256 + 4 = 264 bytes; processName holds UTF-16 bytes and strLen is
        /// their byte count, so at most 128 characters fit.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PaketHead {
            public Int32 pid;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] processName;
            public Int32 strLen;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PaketTail {
            /// <summary>
            /// Always 0; no path in handleCommand sets another value.
            /// </summary>
            public Int32 retCode;
        }

        /// <summary>
        /// The handler's existing policy process is passed to exitPolicyProcess before
        /// addPolicyProcess creates the new one, so a repeated init on the same handler replaces
        /// the earlier registration.
        /// </summary>
        protected PaketTail handleCommand(IHandler handler, PaketHead head, Encoding encode) {
            if (handler.getPolicyProcess() != null) {
                PolicyMgr.getInstance().exitPolicyProcess(handler.getPolicyProcess());
            }
            handler.setPolicyProcess(PolicyMgr.getInstance().addPolicyProcess(head.pid, encode.GetString(head.processName, 0, head.strLen)));

            PaketTail outs = new PaketTail();
            outs.retCode = 0;
            return outs;
        }

        /// <summary>
        /// A short read logs the received length and returns without writing any reply.
        /// </summary>
        public override void doCommand(SocketHandler handler, BinaryReader reader, BinaryWriter writer) {
            Byte[] req_buff = null;

            req_buff = reader.ReadBytes(getRequestBuffSize());
            if (req_buff.Length != getRequestBuffSize()) {
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [InitProcessCommand] (Error) cmd len:{0}.", req_buff.Length);
                return;
            }

            PaketHead head = handler.Bytes2Struct<InitProcessCommand.PaketHead>(req_buff);
            Encoding encode = Encoding.Unicode;

            if (AgentDebugConfig.socket_Debug == 1) {
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [InitProcessCommand] [{0}/{1}] process init.",
                        encode.GetString(head.processName, 0, head.strLen), head.pid);
            }

            req_buff = handler.Struct2Bytes<PaketTail>(handleCommand(handler, head, encode));
            writer.Write(req_buff);
        }

        /// <summary>
        /// Equals the packed PaketHead size, 264 bytes; the terms are listed in a different order
        /// from the fields but have the same sum.
        /// </summary>
        public override int getRequestBuffSize() {
            return 256 + sizeof(Int32) + sizeof(int);
        }

        /// <summary>
        /// Byte-array path: decodes PaketHead from req_buff and returns the serialized reply.
        /// </summary>
        public override byte[] doRequest(IHandler handler, byte[] req_buff) {
            Encoding encode = Encoding.Unicode;

            PaketHead head = Bytes2Struct<InitProcessCommand.PaketHead>(req_buff);

            if (AgentDebugConfig.socket_Debug == 1) {
                DebugConsole.debug(DebugConsole.socketColor, "[Cmd] [InitProcessCommand] [{0}/{1}] process init.",
                        encode.GetString(head.processName, 0, head.strLen), head.pid);
            }

            return this.Struct2Bytes<InitProcessCommand.PaketTail>(handleCommand(handler, head, encode));
        }

        /// <summary>
        /// Shared-memory path: reads the head at mem_index and writes the reply through
        /// Struct2Pointer with index 0.
        /// </summary>
        public override void doMemRequest(IHandler handler, SharedMem sm, Int32 mem_index) {
            Encoding encode = Encoding.Unicode;

            PaketHead head = sm.Pointer2Struct<InitProcessCommand.PaketHead>(mem_index);

            if (AgentDebugConfig.socket_Debug == 1) {
                DebugConsole.debug(DebugConsole.socketColor, "[Mem] [InitProcessCommand] [{0}/{1}] process init.",
                        encode.GetString(head.processName, 0, head.strLen), head.pid);
            }

            sm.Struct2Pointer<InitProcessCommand.PaketTail>(handleCommand(handler, head, encode), 0);
        }
    }
}
