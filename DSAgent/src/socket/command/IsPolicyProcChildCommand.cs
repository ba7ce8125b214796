/*
 * Finds the nearest ancestor of a process that the policy manager tracks as a policy process. It
 * returns that ancestor's pid, process acl, policy mode attribute and policy encryption mode. The
 * request is one Int32 pid and the reply is four Int32 fields, exchanged over a socket, as a byte
 * array, or through shared memory. The three entry points only unpack the pid, call handleCommand
 * and pack its PaketTail. Every reply field stays 0 when no ancestor qualifies.
 */
#region Using Directives

using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;

using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.sharedmemory.mem;

#endregion Using Directives

namespace DSAgent.com.lanmeno.dsclient.socket.command {
    public class IsPolicyProcChildCommand : BaseCommand {

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PaketHead {
            /// <summary>
            /// Four bytes with Pack = 1, the whole request read by doCommand.
            /// </summary>
            public Int32 pid;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PaketTail {
            /// <summary>
            /// 0 when no policy ancestor was found; otherwise the pid of the ancestor whose
            /// attributes fill the other fields.
            /// </summary>
            public Int32 parentPID;
            public Int32 mode;              // 政策属性 (拦截, 隔离空间, ...).
            public Int32 acl;               // 进程属性.
            public Int32 policyMode;        // 政策 mode 机密方式属性.
        };

        /** 应用层处理 command.  */
        protected PaketTail handleCommand(PaketHead head, Encoding encode) {
            PaketTail tail;

            tail.parentPID = 0;
            tail.mode = 0;   // 针对 policy 的设定, DRMLib.h(RightManager->RM_PolicyMode_Block)
            tail.acl = 0;
            tail.policyMode = 0;

            // Holds every pid already visited, starting with the queried one. A parent chain that
            // loops back is cut short, because Hashtable.Add throws on a duplicate key and the
            // catch ends the walk.
            Hashtable childItems = new Hashtable();
            childItems.Add(head.pid, head.pid);

            // Only ancestors are examined; the queried pid itself is never looked up as a policy
            // process.
            int parentPID = AgentMgr.getInstance().getProcessParentPID_Cache(head.pid);
            // The walk ends when the cached parent lookup yields -1, 0 or 4. Example: 300 → 200 →
            // 100, where 100 is a policy process, returns parentPID 100 with that process's acl
            // and modes.
            while (-1 != parentPID && (0 != parentPID && 4 != parentPID)) {
                try {
                    childItems.Add(parentPID, parentPID);
                } catch (Exception) {
                    break;
                }

                PolicyProcess policyParentPro = AgentMgr.getInstance().policyMgr.getPolicyProcessByPid(parentPID);
                if (null != policyParentPro) {
                    tail.parentPID = policyParentPro.pid;
                    tail.acl = policyParentPro.acl;
                    tail.mode = policyParentPro.policyEntry.mode;
                    tail.policyMode = AgentMgr.getInstance().policyMgr.getPolicyMode(policyParentPro.policyEntry.policy);
                    // The first match wins, so a nearer policy ancestor hides any further up the
                    // chain.
                    break;
                }

                parentPID = AgentMgr.getInstance().getProcessParentPID_Cache(parentPID);
            }
            return tail;
        }

        public override void doCommand(SocketHandler handler, System.IO.BinaryReader reader, System.IO.BinaryWriter writer) {

            Encoding encode = Encoding.Unicode;
            // Four bytes with Pack = 1; a shorter read means the stream ended, and no reply is
            // sent.
            int buffSize = Marshal.SizeOf(typeof(IsPolicyProcChildCommand.PaketHead));
            Byte[] buff = null;

            /* 接收网络 buff, 验证数据的有效性 */
            buff = reader.ReadBytes(buffSize);
            if (buff.Length != buffSize) {
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [IsPolicyProcChildCommand] (Error) cmd len:{0}.", buff.Length);
                return;
            }

            PaketHead head = handler.Bytes2Struct<PaketHead>(buff);

            if (AgentDebugConfig.socket_Debug == 1) {
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [IsPolicyProcChildCommand] pid({0}).", head.pid);
            }

            /* 处理 command 应用层 */
            buff = handler.Struct2Bytes<PaketTail>(handleCommand(head, encode));

            /* 发送往网络 buff */
            writer.Write(buff);
        }

        /** 返回 socket 需要传入的 buff 大小  */
        public override int getRequestBuffSize () {
            return Marshal.SizeOf(typeof(IsPolicyProcChildCommand.PaketHead));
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
                DebugConsole.debug(DebugConsole.socketColor, "[Cmd] [IsPolicyProcChildCommand] pid({0}).", head.pid);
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


            head = sm.Pointer2Struct<PaketHead>(mem_index);

            if (AgentDebugConfig.socket_Debug == 1) {
                DebugConsole.debug(DebugConsole.socketColor, "[MEM] [IsPolicyProcChildCommand] pid({0}).", head.pid);
            }

            tail = handleCommand(head, encode);

            // The request was read at mem_index, but the reply goes to offset 0.
            sm.Struct2Pointer<PaketTail>(tail, 0);
        }
    }
}
