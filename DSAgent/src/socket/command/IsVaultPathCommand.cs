/*
 * Tells whether a path belongs to a vault by asking the vault list controller, and replies with
 * Int32 1 or 0. The request has the same 1028-byte layout as the expire query: a 1024-byte UTF-16
 * buffer followed by the number of bytes used. Socket, byte-array and shared-memory callers each
 * unpack it, call handleCommand and pack the reply.
 */
#region Using Directives

using System;
using System.Runtime.InteropServices;
using System.Text;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.sharedmemory.mem;



#endregion Using Directives

namespace DSAgent.com.lanmeno.dsclient.socket.command {
    public class IsVaultPathCommand : BaseCommand {

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PaketHead {
            // 代检查的 path
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=1024)]
            public byte[] path;
            /// <summary>
            /// Byte length, not character count; for example the two-character path "D:" gives 4.
            /// It must be within 0..1024, or decoding throws.
            /// </summary>
            public int strLen;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PaketTail {
            public Int32 isVaultPath;
        };



        /** 应用层处理 command.  */
        protected PaketTail createPaketTail()
        {
            PaketTail tail;

            tail.isVaultPath = 0;  // false

            return tail; 
        }

        /** 应用层处理 command.  */
        protected PaketTail handleCommand(PaketHead head, Encoding encode)
        {
            PaketTail tail = this.createPaketTail();

            // There is no exception handling here, so a failing lookup or an out-of-range strLen
            // reaches the caller.
            bool bVault = AgentMgr.getInstance().vaultMgr.vaultListCtrl.isVaulePath(encode.GetString(head.path, 0, head.strLen));

            tail.isVaultPath = bVault ? 1 : 0;

            return tail; 
        }

        /** 返回 socket 需要传入的 buff 大小  */
        public override int getRequestBuffSize () {
            // doCommand reads exactly this many bytes, so the value must match the packed
            // PaketHead size of 1024 + 4.
            return 1024 + sizeof(UInt32);
        }

        public override void doCommand (SocketHandler handler, System.IO.BinaryReader reader, System.IO.BinaryWriter writer) {

            Encoding encode = Encoding.Unicode;
            int buffSize = this.getRequestBuffSize();
            Byte[] buff = null;

            /* 接收网络 buff, 验证数据的有效性 */
            buff = reader.ReadBytes(buffSize);
            // A short read means the stream ended; no reply is sent.
            if (buff.Length != buffSize) {
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [IsVaultPathCommand] (Error) len({0}) != packageSize({1}).", buff.Length, buffSize);
                return;
            }

            PaketHead head = handler.Bytes2Struct<PaketHead>(buff);

            if (AgentDebugConfig.socket_Debug == 1) {
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [IsVaultPathCommand] path({0}).", encode.GetString(head.path, 0, head.strLen));
            }

            /* 处理 command 应用层 */
            buff = handler.Struct2Bytes<PaketTail>(handleCommand(head, encode));

            /* 发送往网络 buff */
            writer.Write(buff);
        }


        /**
         * Server 端直接调用 command
         */
        public override Byte[] doRequest(IHandler handler, Byte[] req_buff) {
            Encoding encode = Encoding.Unicode;
            PaketHead head;
            PaketTail tail;

            head = this.Bytes2Struct<PaketHead>(req_buff);

            if (AgentDebugConfig.socket_Debug == 1) {
                DebugConsole.debug(DebugConsole.socketColor, "[Cmd] [IsVaultPathCommand] path({0}).", encode.GetString(head.path, 0, head.strLen));
            }

            tail = handleCommand(head, encode);

            return this.Struct2Bytes<PaketTail>(tail);
        }

        /**
         * Server 端通过 sharedMem 调用 command
         */
        public override void doMemRequest(IHandler handler, SharedMem sm, int mem_index) {
            Encoding encode = Encoding.Unicode;
            PaketHead head;
            PaketTail tail;


            // The request is read at mem_index; the reply below goes to offset 0.
            head = sm.Pointer2Struct<PaketHead>(mem_index);

            if (AgentDebugConfig.socket_Debug == 1) {
                DebugConsole.debug(DebugConsole.socketColor, "[Mem] [IsVaultPathCommand] path({0}).", encode.GetString(head.path, 0, head.strLen));
            }

            tail = handleCommand(head, encode);

            sm.Struct2Pointer<PaketTail>(tail, 0);
        }
    }
}
