/*
 * Lists the ids of processes that the policy manager reports as not usable for snapshots. The list
 * is a zero-terminated array of up to 1023 pids in a fixed 4096-byte reply. The request carries
 * only the base header. The socket path reads no body, and the other paths unpack the header
 * without using its contents.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ClientStub_CSharp.com.lanmeno.clientstub.log.ad;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.sharedmemory.mem;



#endregion Using Directives

namespace DSAgent.com.lanmeno.dsclient.socket.command {
    public class ListDenyPSProcCommand : BaseCommand {

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public unsafe struct ListDenyPSProcCommand_Tail {
            /// <summary>
            /// The fixed inline buffer marshals as exactly 1024 Int32 values; the first 0 entry
            /// marks the end of the list.
            /// </summary>
            public fixed Int32 pids[1024]; 
        };

        protected unsafe ListDenyPSProcCommand_Tail handleCommand() {

            // new zero-fills the buffer, so every slot after the terminator is 0 as well.
            ListDenyPSProcCommand_Tail tail = new ListDenyPSProcCommand_Tail();

            // With ps debugging on, the list is always reported empty.
            if (AgentDebugConfig.ps_Debug == 1) {
                tail.pids[0] = 0;
            } else {
                /* 获取 Process 数据 */
                int i = 0;
                List<LogProcessInfo> list = AgentMgr.getInstance().policyMgr.listCanNotUseSnapShotProcess_ProcessNPolicy();
                foreach (LogProcessInfo proc in list) {
                    // Stops at index 1023 so one slot remains for the terminator. Example: 3
                    // processes fill pids[0..2] and set pids[3] = 0, while 2000 processes fill
                    // pids[0..1022] and set pids[1023] = 0.
                    if (i >= 1024 - 1) {
                        break;
                    }
                    tail.pids[i++] = proc.pid;
                }
                tail.pids[i] = 0;
            }

            return tail;
        }

        public override void doCommand(SocketHandler handler, System.IO.BinaryReader reader, System.IO.BinaryWriter writer) {

            if (AgentDebugConfig.socket_Debug == 1) {
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [ListDenyPSProcCommand] doCommand.");
            }

            /* 处理 command 应用层 */
            Byte[] buff = handler.Struct2Bytes<ListDenyPSProcCommand_Tail>(handleCommand());

            /* 发送往网络 buff */
            writer.Write(buff);
        }

        /** 返回 socket 需要传入的 buff 大小  */
        public override int getRequestBuffSize () {
            // Only the 4-byte reqCode of the base header.
            return sizeof(UInt32); // PaketHead.reqCode
        }


        public override Byte[] doRequest(IHandler handler, Byte[] req_buff) {

            if (AgentDebugConfig.socket_Debug == 1) {
                DebugConsole.debug(DebugConsole.socketColor, "[Cmd] [ListDenyPSProcCommand] doCommand.");
            }

            PaketBaseHead head;
            head = this.Bytes2Struct<PaketBaseHead>(req_buff);

            return this.Struct2Bytes<ListDenyPSProcCommand_Tail>(handleCommand());
        }

        public override void doMemRequest(IHandler handler, SharedMem sm, int mem_index) {

            if (AgentDebugConfig.socket_Debug == 1) {
                DebugConsole.debug(DebugConsole.socketColor, "[Mem] [ListDenyPSProcCommand] doCommand.");
            }

            /* 处理 command 应用层 */
            PaketBaseHead head;
            head = sm.Pointer2Struct<PaketBaseHead>(mem_index);

            sm.Struct2Pointer<ListDenyPSProcCommand_Tail>(handleCommand(), 0);
        }
    }
}
