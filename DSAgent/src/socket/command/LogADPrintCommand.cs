/*
 * Records an access-denied print event sent by a monitored process. The request carries the I/O
 * type, pid, application name, file name, printer name and a timestamp split into seven Int32
 * fields. handleCommand turns these into a LogProcessInfo and passes it to LogMgr, but only when
 * the handler is tied to a policy process. That process's acl and policy access flags are added to
 * the record. The socket path sends no reply, while the byte-array and shared-memory paths return
 * a base tail whose retCode is 0 in every case.
 */
#region Using Directives

using System;
using System.Runtime.InteropServices;
using System.Text;

using DSAgent.com.lanmeno.dsclient.agent.log;
using ClientStub_CSharp.com.lanmeno.clientstub.log.ad;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.sharedmemory.mem;

using DSShared.com.lanmeno.dsclient.util;

#endregion Using Directives

namespace DSAgent.com.lanmeno.dsclient.socket.command {
    internal class LogADPrintCommand : BaseCommand {

        /// <summary>
        /// Packed to 4+4+128+4+1024+4+1024+4+7×4 = 2224 bytes, the size that doCommand reads and
        /// getRequestBuffSize reports.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PaketHead {
            /**< LOG_IO_TYPE . */
            public Int32 logIoType;

            /**< process id  */
            public Int32 pid;

            /**< AP Name  */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] appName;
            /// <summary>
            /// Byte count of the UTF-16 name in appName, so at most 128 (64 characters);
            /// filenameLen and printer2Len follow the same rule for their buffers.
            /// </summary>
            public Int32 appNameLen;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public byte[] filename;
            public Int32 filenameLen;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public byte[] printer;
            public Int32 printer2Len;

            public Int32 year;
            public Int32 month;
            public Int32 day;
            public Int32 hour;
            public Int32 min;
            public Int32 sec;
            public Int32 msec;
        };

        /** 应用层处理 command.  */
        protected PaketBaseTail handleCommand(IHandler handler, PaketHead head, Encoding encode) {
      
            // Events from a handler without a policy process are not logged; they are only
            // reported on the debug console.
            if (null != handler.getPolicyProcess()) {
                LogProcessInfo procInfo = new LogProcessInfo();
                procInfo.pid = head.pid;
                procInfo.processName = encode.GetString(head.appName, 0, head.appNameLen);
                procInfo.acl = handler.getPolicyProcess().acl;
                procInfo.filename = encode.GetString(head.filename, 0, head.filenameLen);

                // Falls back to 0 when the policy process has no entry or the entry has no policy.
                procInfo.policy_acl = (null != handler.getPolicyProcess().policyEntry && null != handler.getPolicyProcess().policyEntry.policy) ?
                                    handler.getPolicyProcess().policyEntry.policy.AccessFlags : 0x00;

                LogMgr.getInstance().log_AccessDeny_Print(head.logIoType, procInfo, encode.GetString(head.printer, 0, head.printer2Len));
            } else {
                DebugConsole.debug(DebugConsole.socketColor, "[LogADPrintCommand] (Error) 收到不是 PolicyProcess 的 log io.(pid:{0}))", head.pid);
            }

            PaketBaseTail tail = new PaketBaseTail();
            // retCode is 0 whether or not the event was logged, so callers cannot tell the two
            // cases apart.
            tail.retCode = 0;
            return tail;
        }


        /// <summary>
        /// Nothing is written to the socket: the tail returned by handleCommand is discarded.
        /// </summary>
        public override void doCommand(SocketHandler handler, System.IO.BinaryReader reader, System.IO.BinaryWriter writer) {
            Encoding encode = Encoding.Unicode;
            int buffSize = Marshal.SizeOf(typeof(LogADPrintCommand.PaketHead));
            Byte[] buff = null;

            /* 接收网络 buff, 验证数据的有效性 */
            buff = reader.ReadBytes(buffSize);
            // A short read means the stream ended, and the event is dropped without being logged.
            if (buff.Length != buffSize) {
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [LogADPrintCommand] (Error) cmd len:{0}", buff.Length);
                return;
            }
            PaketHead head = handler.Bytes2Struct<PaketHead>(buff);

            // Built before the debug check, so an out-of-range date field throws
            // ArgumentOutOfRangeException and the event is not logged, even with debugging off.
            DateTime dt = new DateTime(head.year, head.month, head.day, head.hour, head.min, head.sec, head.msec);

            if (AgentDebugConfig.socket_Debug == 1) {
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [LogADPrintCommand] "
                  + "type:({0}) ap:({1}/{2}) time:({3}) filename:{4}"
                  , head.logIoType, encode.GetString(head.appName, 0, head.appNameLen), head.pid, dt.ToString(), encode.GetString(head.filename, 0, head.filenameLen));
            }

            /* 处理 command 应用层 */
            handleCommand(handler, head, encode);
        }

        /** 返回 socket 需要传入的 buff 大小  */
        public override int getRequestBuffSize () {
            return Marshal.SizeOf(typeof(LogADPrintCommand.PaketHead));
        }

        public override Byte[] doRequest(IHandler handler, Byte[] req_buff) {
            Encoding encode = Encoding.Unicode;
            PaketHead head = this.Bytes2Struct<PaketHead>(req_buff);

            // The same timestamp construction as doCommand; an invalid date throws here before
            // anything is logged.
            DateTime dt = new DateTime(head.year, head.month, head.day, head.hour, head.min, head.sec, head.msec);

            if (AgentDebugConfig.socket_Debug == 1) {
                DebugConsole.debug(DebugConsole.socketColor, "[Cmd] [LogADPrintCommand] "
                  + "type:({0}) ap:({1}/{2}) time:({3}) filename:{4}"
                  , head.logIoType, encode.GetString(head.appName, 0, head.appNameLen), head.pid, dt.ToString(), encode.GetString(head.filename, 0, head.filenameLen));
            }

            /* 处理 command 应用层 */
            return this.Struct2Bytes<PaketBaseTail>(handleCommand(handler, head, encode));
        }

        public override void doMemRequest(IHandler handler, SharedMem sm, int mem_index) {
            Encoding encode = Encoding.Unicode;
            PaketHead head = sm.Pointer2Struct<PaketHead>(mem_index);

            DateTime dt = new DateTime(head.year, head.month, head.day, head.hour, head.min, head.sec, head.msec);

            if (AgentDebugConfig.socket_Debug == 1) {
                DebugConsole.debug(DebugConsole.socketColor, "[Mem] [LogADPrintCommand] "
                  + "type:({0}) ap:({1}/{2}) time:({3}) filename:{4}"
                  , head.logIoType, encode.GetString(head.appName, 0, head.appNameLen), head.pid, dt.ToString(), encode.GetString(head.filename, 0, head.filenameLen));
            }
            // The request was read at mem_index, but the base tail goes to offset 0.
            sm.Struct2Pointer<PaketBaseTail>(handleCommand(handler, head, encode), 0);
        }
    }
}
