/*
 * Delivers a text message from a client to the user, over the socket stream, a pipe request buffer
 * or shared memory. Messages are acted on only while AgentMgr's enableMsgNotify is true. Type 2
 * becomes a taskbar notice titled with the sending process name, and any other type is queued on
 * the handler's policy process. The socket path reads a variable-length message and sends no
 * reply. The pipe and memory paths unpack a fixed PaketHead and return a PaketBaseTail whose
 * retCode is always 0.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.sharedmemory.mem;
using DSAgent.com.lanmeno.dsclient.socket;
using DSAgent.com.lanmeno.dsclient.agent.form;
using DSAgent.com.lanmeno.dsclient.agent.mode;

namespace DSAgent.com.lanmeno.dsclient.socket.command
{
    public class ShowMessageCommand : BaseCommand
    {
        /// <summary>
        /// Packed with no padding: two ints (8 bytes) plus the 10240-byte buffer give the 10248
        /// bytes that getRequestBuffSize reports.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PaketHead
        {
            public int msgType;
            /// <summary>
            /// Number of bytes of UTF-16 text used in buff, so a five-character message has
            /// buffSize 10.
            /// </summary>
            public int buffSize;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10240)]
            public byte[] buff;
        }

        //====================================================================
        //Entry Point From SocketServer
        //====================================================================
        public override void doCommand(SocketHandler handler, BinaryReader reader, BinaryWriter writer)
        {
            Encoding encode = Encoding.Unicode;
            byte[] rbuff = null;
            int msgType = 0;
            int buffSize = 0;

            // Unlike the fixed-size paths, the socket layout is msgType, then buffSize, then
            // exactly buffSize bytes. ReadBytes returns fewer bytes only if the stream ends.
            msgType = reader.ReadInt32();
            buffSize = reader.ReadInt32();
            rbuff = reader.ReadBytes(buffSize);

            if (AgentDebugConfig.socket_Debug == AgentDefine.Debug_On)
            {
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [ShowMessageCommand] Type({0}) Msg({1})", msgType, encode.GetString(rbuff));
            }

            if (AgentMgr.getInstance().enableMsgNotify == true)
            {
                if (msgType == 2)
                {
                    // Title used when the connection has no policy process.
                    String name = "D-Security";
                    if (handler.policyProcess != null)
                    {
                        name = handler.policyProcess.processName;
                    }
                    GUICtrl.getInstance().showTaskbarMsg(name, encode.GetString(rbuff));
                }
                else
                {
                    // Messages that are not type 2 need a policy process; without one they are
                    // only logged and dropped.
                    if (handler.policyProcess != null)
                    {
                        handler.policyProcess.putInMsgList(msgType, encode.GetString(rbuff));
                    }
                    else
                    {
                        DebugConsole.debug(DebugConsole.socketColor, "[Socket] [ShowMessageCommand] (錯誤) 收到不是 PolicyProcess's Message. (Type({0}) Msg({1}))", msgType, encode.GetString(rbuff));
                    }
                }
            }
        }

        //====================================================================
        //JNIPipeClient Interface (mapping from [public void doCommand(DataInputStream input, DataOutputStream output)])
        //====================================================================

        public override int getRequestBuffSize()
        {
            return 10248;   // 10248 -> modify by win7_x64 20130826
        }

        /// <summary>
        /// Makes the same choices as doCommand, but goes through getPolicyProcess and decodes only
        /// the first buffSize bytes of the fixed buffer.
        /// </summary>
        protected PaketBaseTail handleCommand(IHandler handler, PaketHead Paket, Encoding encode)
        {
            if (AgentMgr.getInstance().enableMsgNotify == true)
            {
                if (Paket.msgType == 2)
                {
                    String name = "D-Security";
                    if (handler.getPolicyProcess() != null)
                    {
                        name = handler.getPolicyProcess().processName;
                    }
                    GUICtrl.getInstance().showTaskbarMsg(name, encode.GetString(Paket.buff, 0, Paket.buffSize));
                }
                else
                {
                    if (handler.getPolicyProcess() != null)
                    {
                        handler.getPolicyProcess().putInMsgList(Paket.msgType, encode.GetString(Paket.buff, 0, Paket.buffSize));
                    }
                    else
                    {
                        DebugConsole.debug(DebugConsole.socketColor, "[ShowMessageCommand] (錯誤) 收到不是 PolicyProcess's Message. (Type({0}) Msg({1}))", Paket.msgType, encode.GetString(Paket.buff, 0, Paket.buffSize));
                    }
                }
            }

            // The tail is built even when enableMsgNotify is false, so the client cannot tell
            // whether the message was shown.
            PaketBaseTail Tail = new PaketBaseTail();
            Tail.retCode = 0;
            return Tail;
        }

        public override byte[] doRequest(IHandler handler, byte[] req_buff)
        {
            Encoding encode = Encoding.Unicode;
            PaketHead Paket = Bytes2Struct<PaketHead>(req_buff);
            if (AgentDebugConfig.socket_Debug == AgentDefine.Debug_On)
            {
                DebugConsole.debug(DebugConsole.socketColor, "[Cmd] [ShowMessageCommand] Type({0}) Msg({1})", Paket.msgType, encode.GetString(Paket.buff, 0, Paket.buffSize));
            }
            return Struct2Bytes<PaketBaseTail>(handleCommand(handler, Paket, encode));
        }

        public override void doMemRequest(IHandler handler, SharedMem sm, int mem_index)
        {
            Encoding encode = Encoding.Unicode;
            PaketHead Paket = sm.Pointer2Struct<PaketHead>(mem_index);
            if (AgentDebugConfig.socket_Debug == AgentDefine.Debug_On)
            {
                DebugConsole.debug(DebugConsole.socketColor, "[Mem] [ShowMessageCommand] Type({0}) Msg({1})", Paket.msgType, encode.GetString(Paket.buff, 0, Paket.buffSize));
            }
            // The reply is written at offset 0, not at mem_index.
            sm.Struct2Pointer<PaketBaseTail>(handleCommand(handler, Paket, encode), 0);
        }
    }
}
