/*
 * Answers whether a file name is on the agent's expire list, with 1 or 0 in a four-byte reply. The
 * request is a fixed 1028-byte block: a 1024-byte name buffer followed by the number of bytes used
 * in it. It can arrive over a socket, as a byte array, or through shared memory. Each of
 * doCommand, doRequest and doMemRequest unpacks it into PaketHead, passes it to handleCommand, and
 * returns the PaketTail that handleCommand builds. The name is decoded as UTF-16, so the length
 * field counts bytes, not characters.
 */
#region Using Directives

using System;
using System.Runtime.InteropServices;
using System.Text;

using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.sharedmemory.mem;

using DSShared.com.lanmeno.dsclient.util;

#endregion Using Directives

namespace DSAgent.com.lanmeno.dsclient.socket.command {
    public class IsExpireFileIDCommand : BaseCommand {

        /// <summary>
        /// Pack = 1 keeps the layout at exactly 1024 + 4 = 1028 bytes, the size doCommand reads and
        /// getRequestBuffSize reports; changing either field changes the wire format.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PaketHead {
            // 代检查的文件名.
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=1024)]
            public byte[] filename;
            /// <summary>
            /// Byte count of the name inside filename; for example the UTF-16 name "a.txt" gives
            /// 10. It must stay within 0..1024, or GetString throws ArgumentOutOfRangeException.
            /// </summary>
            public int strLen;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PaketTail {
            // 代检查的文件名是否是过去.
            public int expire;
        };

        /** 应用层处理 command.  */
        protected PaketTail handleCommand(PaketHead head, Encoding encode) {
            // Defaults to 0 (not expired) and stays 0 when expireMgr is null or when the lookup or
            // decoding throws, because the exception is only logged.
            int expire = 0;
            try {

                if (null != AgentMgr.getInstance().backgroundMgr.expireMgr) {
                    
                    if (true == AgentMgr.getInstance().backgroundMgr.expireMgr.isInExpireList(encode.GetString(head.filename, 0, head.strLen))) {
                        expire = 1;
                    }
                }
                      
            } catch (Exception e) {
                Logger.getInstance().logException(e);
            }

            // The reply is built outside the try, so a reply is returned even when the lookup
            // failed.
            PaketTail tail = new PaketTail();
            tail.expire = expire;
            return tail;
        }

        public override void doCommand(SocketHandler handler, System.IO.BinaryReader reader, System.IO.BinaryWriter writer) {

            Encoding encode = Encoding.Unicode;
            // Must equal the packed PaketHead size; ReadBytes returns fewer bytes only when the
            // stream ends, and that request gets no reply.
            int buffSize = 1024 + sizeof(UInt32);
            Byte[] buff = null;

            /* 接收网络 buff, 验证数据的有效性 */
            buff = reader.ReadBytes(buffSize);
            if (buff.Length != buffSize) {
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [IsExpireFileIDCommand] (Error) cmd len:{0}.", buff.Length);
                return;
            }

            PaketHead head = handler.Bytes2Struct<PaketHead>(buff);

            if (AgentDebugConfig.socket_Debug == 1) {
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [IsExpireFileIDCommand] filename({0}).", encode.GetString(head.filename, 0, head.strLen));
            }

            /* 处理 command 应用层 */
            buff = handler.Struct2Bytes<PaketTail>(handleCommand(head, encode));

            /* 发送往网络 buff */
            writer.Write(buff);
        }

        /** 返回 socket 需要传入的 buff 大小  */
        public override int getRequestBuffSize () {
            return 1024 + sizeof(UInt32);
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
                DebugConsole.debug(DebugConsole.socketColor, "[Cmd] [IsExpireFileIDCommand] filename({0}).", encode.GetString(head.filename, 0, head.strLen));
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


            // The request is read at mem_index, but the reply below is written at offset 0 of the
            // same shared memory.
            head = sm.Pointer2Struct<PaketHead>(mem_index);

            if (AgentDebugConfig.socket_Debug == 1) {
                DebugConsole.debug(DebugConsole.socketColor, "[MEM] [IsExpireFileIDCommand] filename({0}).", encode.GetString(head.filename, 0, head.strLen));
            }

            tail = handleCommand(head, encode);

            sm.Struct2Pointer<PaketTail>(tail, 0);
        }
    }
}
