/*
 * Passes a client's request to encrypt or back up a file to the handler's policy process, over the
 * socket stream, a pipe request buffer or shared memory. All three paths unpack the same packed
 * PaketHead and call handleCommand. triggerType 0 leads to triggerEncFile and 1 to
 * triggerBackupFile, each only when the matching AgentMgr switch is on. The pipe and memory paths
 * answer with a PaketBaseTail whose retCode is always 0, and the socket path writes nothing back.
 */
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.sharedmemory.mem;
using DSAgent.com.lanmeno.dsclient.socket;
using DSAgent.com.lanmeno.dsclient.agent.mode;

namespace DSAgent.com.lanmeno.dsclient.socket.command
{
    public class TriggerCommand : BaseCommand
    {
        /// <summary>
        /// Laid out like LogIOCommand's packet without the time block: five ints (20 bytes) plus
        /// 128 + 1024 + 1024 bytes of text give 2196 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PaketHead
        {
            public int triggerType;

            public int pid;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] appName;
            public int appNameLen;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public byte[] filename;
            /// <summary>
            /// The length fields count bytes of UTF-16 text, not characters: a 10-character path
            /// has filenameLen 20.
            /// </summary>
            public int filenameLen;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public byte[] filenam2;
            public int filename2Len;
        }

        protected PaketBaseTail handleCommand(IHandler handler, PaketHead head, Encoding encode)
        {
            if (handler.getPolicyProcess() != null)
            {
                // Any triggerType other than 0 or 1 is ignored without a log entry, and the tail
                // still reports 0.
                switch (head.triggerType)
                {
                    case 0:
                        {
                            // With the switch off, the request is accepted and dropped silently;
                            // the same holds for the backup switch below.
                            if (AgentMgr.getInstance().enableTriggerEnc == true)
                            {
                                handler.getPolicyProcess().triggerEncFile(
                                encode.GetString(head.filename, 0, head.filenameLen),
                                encode.GetString(head.filenam2, 0, head.filename2Len)
                                );
                            }
                        }
                        break;

                    case 1:
                        {
                            if (AgentMgr.getInstance().enableTriggerBackup == true)
                            {
                                handler.getPolicyProcess().triggerBackupFile(
                                    encode.GetString(head.filename, 0, head.filenameLen),
                                    encode.GetString(head.filenam2, 0, head.filename2Len)
                                    );
                            }
                        }
                        break;
                }
            }
            else
            {
                // Without a policy process nothing is triggered, and only pid is reported.
                DebugConsole.debug(DebugConsole.socketColor, "[TriggerCommand] (Error) 收到不是 PolicyProcess 的 Trigger.(pid:{0}))", head.pid);
            }

            PaketBaseTail Tail = new PaketBaseTail();
            Tail.retCode = 0;
            return Tail;
        }

        //======================================================================================
        //Entry Point From SocketServer (cmd)
        //======================================================================================
        public override void doCommand(SocketHandler handler, BinaryReader reader, BinaryWriter writer)
        {
            Encoding encode = Encoding.Unicode;
            int buff_len = 2196 ;    // 2196 -> modify by win7_x64 20130826
            byte[] rcmd = null;

            //Read Paket
            rcmd = reader.ReadBytes(buff_len);

            // A short read means the stream ended before a full 2196-byte packet; the command is
            // abandoned without a reply.
            if (rcmd.Length != buff_len)
            {
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [TriggerCommand] (Error) cmd len:{0}.", rcmd.Length);
                return;
            }

            PaketHead Paket = handler.Bytes2Struct<PaketHead>(rcmd);

            if (AgentDebugConfig.socket_Debug == AgentDefine.Debug_On)
            {
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [TriggerCommand] type:({0}) filename:{1}",
                    Paket.triggerType, encode.GetString(Paket.filename, 0, Paket.filenameLen)
                    );
            }

            // The tail from handleCommand is discarded on this path.
            handleCommand(handler, Paket, encode);
        }

        //====================================================================
        //JNIPipeClient Interface (mapping from [public void doCommand(DataInputStream input, DataOutputStream output)])
        //====================================================================

        public override int getRequestBuffSize()
        {
            return 2196;    // modify by win7_x64 20130826 -> 2196 = sizeof(Paket)
        }

        public override byte[] doRequest(IHandler handler, byte[] req_buff)
        {
            Encoding encode = Encoding.Unicode;
            // Assumes req_buff holds at least getRequestBuffSize bytes.
            PaketHead Paket = Bytes2Struct<PaketHead>(req_buff);
            if (AgentDebugConfig.socket_Debug == AgentDefine.Debug_On)
            {
                DebugConsole.debug(DebugConsole.socketColor, "[Cmd] [TriggerCommand] type:({0}) filename:{1}",
                    Paket.triggerType, encode.GetString(Paket.filename, 0, Paket.filenameLen)
                    );
            }
            return Struct2Bytes<PaketBaseTail>(handleCommand(handler, Paket, encode));
        }

        public override void doMemRequest(IHandler handler, SharedMem sm, int mem_index)
        {
            Encoding encode = Encoding.Unicode;
            PaketHead Paket = sm.Pointer2Struct<PaketHead>(mem_index);
            if (AgentDebugConfig.socket_Debug == AgentDefine.Debug_On)
            {
                DebugConsole.debug(DebugConsole.socketColor, "[Mem] [TriggerCommand] type:({0}) filename:{1}",
                    Paket.triggerType, encode.GetString(Paket.filename, 0, Paket.filenameLen)
                    );
            }
            // The reply goes to offset 0 of the block, whatever mem_index was.
            sm.Struct2Pointer<PaketBaseTail>(handleCommand(handler, Paket, encode), 0);
        }
    }
}
