/*
 * Fetches the leading bytes of a named file through SharePointCtrl.getFileHeader and returns them
 * in a fixed 4104-byte reply made of a return code, a 4096-byte header buffer and a length. The
 * file name arrives as UTF-16 in a 1028-byte PaketHead. The socket, byte-array and shared-memory
 * entry points all decode it the same way before calling handleCommand. Failures inside
 * getFileHeader are logged rather than propagated, so the caller sees them only as retCode -1.
 */
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.sharepoint;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.sharedmemory.mem;
using DSAgent.com.lanmeno.dsclient.socket;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.socket.command
{
    public class GetFileHeaderCommand : BaseCommand
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PaketHead
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public byte[] filename;
            public int strLen;
        };
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PaketTail
        {
            public int retCode;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
            public byte[] header;
            public int len;
        };

        private static int boundedLen(int len, byte[] buff)
        {
            if (buff == null || len < 0)
                return 0;
            return Math.Min(len, buff.Length);
        }

        protected PaketTail handleCommand(PaketHead head, Encoding encode)
        {
            byte[] header = null;

            // Any exception from the lookup is logged and leaves header null. That produces the
            // failure reply below instead of the exception escaping to the transport code.
            try
            {
                header = SharePointCtrl.getInstance().getFileHeader(encode.GetString(head.filename, 0, boundedLen(head.strLen, head.filename)));
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
            
            PaketTail tail = new PaketTail();
            tail.header = new byte[4096];
            Array.Clear(tail.header, 0, 4096);
            // A null header produces retCode -1, len 0 and a zeroed buffer.
            if (header == null)
            {
                tail.retCode = -1;
                tail.len = 0;
            }
            else
            {
                tail.retCode = 0;
                // Exactly 4096 bytes are copied, so this branch needs header to hold at least 4096
                // bytes; len is then fixed at 4096 whatever the file's size.
                Array.Copy(header, tail.header, 4096);
                tail.len = 4096;
            }
            return tail;
        }

        public override void doCommand(SocketHandler handler, BinaryReader reader, BinaryWriter writer)
        {
            Encoding encode = Encoding.Unicode;
            // These are the same 1028 bytes that getRequestBuffSize returns; both must stay in
            // step with the PaketHead layout.
            int len = 1024 + 4;
            byte[] buffer = null;
            buffer = reader.ReadBytes(len);
            // A short read ends the command without writing any reply, and the error is logged
            // whatever socket_Debug is set to.
            if (buffer.Length != len)
            {
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [GetFileHeaderCommand] (Error) len({0}) != packageSize({1}).", buffer.Length, len);
                return;
            }
            PaketHead head = handler.Bytes2Struct<PaketHead>(buffer);
            if (AgentDebugConfig.socket_Debug == 1)
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [GetFileHeaderCommand] file({0}).", encode.GetString(head.filename, 0, boundedLen(head.strLen, head.filename)));

            buffer = handler.Struct2Bytes<PaketTail>(handleCommand(head, encode));
            writer.Write(buffer);
        }

        public override int getRequestBuffSize()
        {
            return 1024 + 4;
        }

        public override byte[] doRequest(IHandler handler, byte[] req_buff)
        {
            Encoding encode = Encoding.Unicode;
            PaketHead head = Bytes2Struct<PaketHead>(req_buff);
            if (AgentDebugConfig.socket_Debug == 1)
                DebugConsole.debug(DebugConsole.socketColor, "[Cmd] [GetFileHeaderCommand] file({0}).", encode.GetString(head.filename, 0, boundedLen(head.strLen, head.filename)));
            return Struct2Bytes<PaketTail>(handleCommand(head, encode));
        }

        public override void doMemRequest(IHandler handler, SharedMem sm, int mem_index)
        {
            Encoding encode = Encoding.Unicode;
            PaketHead head = sm.Pointer2Struct<PaketHead>(mem_index);
            if (AgentDebugConfig.socket_Debug == 1)
                DebugConsole.debug(DebugConsole.socketColor, "[Mem] [GetFileHeaderCommand] file({0}).", encode.GetString(head.filename, 0, boundedLen(head.strLen, head.filename)));
            // The request is read at mem_index, but the reply is written at offset 0.
            sm.Struct2Pointer<PaketTail>(handleCommand(head, encode), 0);
        }
    }
}
