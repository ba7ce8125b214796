/*
 * Looks up an environment variable of the agent process, whose name arrives as UTF-16 bytes, and
 * returns its UTF-16 value in a fixed 4100-byte reply. Each entry point decodes the 1028-byte
 * PaketHead (a 1024-byte name buffer followed by its byte length), calls handleCommand, and
 * serializes the PaketTail it returns. The socket path checks that a full request was read before
 * decoding. A missing or empty variable yields a reply with strLen 0 and an untouched zero-filled
 * value buffer.
 */
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.sharedmemory.mem;
using DSAgent.com.lanmeno.dsclient.socket;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
namespace DSAgent.com.lanmeno.dsclient.socket.command
{
    public class GetEnvCommand : BaseCommand
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PaketHead
        {
            /// <summary>
            /// Name bytes come first and their length after, the reverse of DSCoreCommand's layout,
            /// so strLen sits at offset 1024.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public byte[] env;
            public int strLen;
        };
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PaketTail
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
            public byte[] value;
            public int strLen;
        };

        protected PaketTail createPaketTail()
        {
            PaketTail tail = new PaketTail();
            tail.value = new byte[4096];
            Array.Clear(tail.value, 0, 4096);
            tail.strLen = 0;
            return tail;
        }

        private static int boundedLen(int len, byte[] buff)
        {
            if (buff == null || len < 0)
                return 0;
            return Math.Min(len, buff.Length);
        }

        protected PaketTail handleCommand(PaketHead head, Encoding encode)
        {
            PaketTail tail = createPaketTail();
            // strLen is clamped so a bad length cannot read outside env; the 1024-byte name buffer
            // holds at most 512 characters.
            string env = Environment.GetEnvironmentVariable(encode.GetString(head.env, 0, boundedLen(head.strLen, head.env)));
            if (env != null && env.Length > 0)
            {
                byte[] envBuffer = Encoding.Unicode.GetBytes(env);
                // Values over 4096 bytes are truncated: a 3000-character value is 6000 bytes, so
                // the first 4096 bytes (2048 characters) are returned with strLen 4096.
                int copyLen = Math.Min(envBuffer.Length, tail.value.Length);
                Array.Copy(envBuffer, 0, tail.value, 0, copyLen);
                tail.strLen = copyLen;
            }

            return tail;
        }

        public override int getRequestBuffSize()
        {
            return 1024 + 4;
        }

        public override void doCommand(SocketHandler handler, BinaryReader reader, BinaryWriter writer)
        {
            Encoding encode = Encoding.Unicode;
            int len = getRequestBuffSize();
            byte[] buffer = null;
            buffer = reader.ReadBytes(len);
            // On a short read the method logs regardless of socket_Debug and returns without
            // writing, so the peer receives no reply for this command.
            if (buffer.Length != len)
            {
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [GetEnvCommand] (Error) len({0}) != packageSize({1}).", buffer.Length, len);
                return;
            }
            PaketHead head = handler.Bytes2Struct<PaketHead>(buffer);
            if (AgentDebugConfig.socket_Debug == 1)
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [GetEnvCommand] path({0}).", encode.GetString(head.env, 0, boundedLen(head.strLen, head.env)));

            buffer = handler.Struct2Bytes<PaketTail>(handleCommand(head, encode));
            writer.Write(buffer);
        }

        public override byte[] doRequest(IHandler handler, byte[] req_buff)
        {
            Encoding encode = Encoding.Unicode;
            PaketHead head = Bytes2Struct<PaketHead>(req_buff);
            if (AgentDebugConfig.socket_Debug == 1)
                DebugConsole.debug(DebugConsole.socketColor, "[Cmd] [GetEnvCommand] path({0}).", encode.GetString(head.env, 0, boundedLen(head.strLen, head.env)));
            return Struct2Bytes<PaketTail>(handleCommand(head, encode));
        }

        public override void doMemRequest(IHandler handler, SharedMem sm, int mem_index)
        {
            Encoding encode = Encoding.Unicode;
            PaketHead head = sm.Pointer2Struct<PaketHead>(mem_index);
            if (AgentDebugConfig.socket_Debug == 1)
                DebugConsole.debug(DebugConsole.socketColor, "[Mem] [GetEnvCommand] path({0}).", encode.GetString(head.env, 0, boundedLen(head.strLen, head.env)));
            // The request is read at mem_index, but the reply is written at offset 0.
            sm.Struct2Pointer<PaketTail>(handleCommand(head, encode), 0);
        }
    }
}
