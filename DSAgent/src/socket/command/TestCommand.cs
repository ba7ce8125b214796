/*
 * Echo command for exercising the transports. Each path reads a 68-byte PaketHead and prints or
 * logs its opcode and text. It answers with the same struct after setting OPCode to 888 and
 * copying a fixed reply string into the front of Buffer.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.sharedmemory.mem;
using DSAgent.com.lanmeno.dsclient.socket;

namespace DSAgent.com.lanmeno.dsclient.socket.command
{
    public class TestCommand : BaseCommand
    {
        /// <summary>
        /// A 4-byte OPCode plus the 64-byte Buffer, with no padding, give the 68 bytes read here
        /// and reported by getRequestBuffSize.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PaketHead
        {
            public uint OPCode;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] Buffer;
        }

        //====================================================================
        //Entry Point From SocketServer
        //====================================================================
        public override void doCommand(SocketHandler handler, BinaryReader reader, BinaryWriter writer)
        {
            DebugConsole.debug("TestCommand.doCommand()");

            byte[] rcmd = null;

            //Read Paket
            rcmd = reader.ReadBytes(68);
            if (rcmd.Length != 68)
            {
                Console.WriteLine("Error Cmd: len(" + rcmd.Length + ")");
                return;
            }

            PaketHead Paket = handler.Bytes2Struct<PaketHead>(rcmd);

            //Display rcd message for testing
            Console.WriteLine("OPCode:(" + Paket.OPCode + ")");
            // Decodes all 64 bytes, trailing zeros included, with Encoding.Default rather than the
            // UTF-16 used by the pipe and memory paths.
            Console.WriteLine(System.Text.Encoding.Default.GetString(Paket.Buffer));

            /*
             * Write response
            */
            Paket.OPCode = 888;
            byte[] buffer = System.Text.Encoding.Default.GetBytes("return-中文測試.");
            // Only the length of the encoded reply is overwritten, and the bytes after it keep the
            // request's contents. The encoded reply must fit in 64 bytes, or Array.Copy throws.
            Array.Copy(buffer, 0, Paket.Buffer, 0, buffer.Length);

            rcmd = handler.Struct2Bytes<PaketHead>(Paket);
            writer.Write(rcmd);
        }

        //====================================================================
        //JNIPipeClient Interface (mapping from [public void doCommand(DataInputStream input, DataOutputStream output)])
        //====================================================================

        public override int getRequestBuffSize()
        {
            return 68;
        }

        /// <summary>
        /// The OPCode change affects only the struct copy that is returned, while Buffer is an
        /// array and is changed in place.
        /// </summary>
        protected PaketHead handleCommand(PaketHead Paket, Encoding encode)
        {
            DebugConsole.debug("OPCode:(" + Paket.OPCode + ")");
            DebugConsole.debug(encode.GetString(Paket.Buffer));

            Paket.OPCode = 888;
            byte[] buffer = encode.GetBytes("return-中文測試.");
            Array.Copy(buffer, 0, Paket.Buffer, 0, buffer.Length);

            return Paket;
        }

        public override byte[] doRequest(IHandler handler, byte[] req_buff)
        {
            //Read Request
            Encoding encode = Encoding.Unicode;
            PaketHead Paket = Bytes2Struct<PaketHead>(req_buff);

            return Struct2Bytes<PaketHead>(handleCommand(Paket, encode));
        }

        public override void doMemRequest(IHandler handler, SharedMem sm, int mem_index)
        {
            //Read Request
            Encoding encode = Encoding.Unicode;
            PaketHead Paket = sm.Pointer2Struct<PaketHead>(mem_index);

            // Writes the echoed struct at offset 0, even though it was read from mem_index.
            sm.Struct2Pointer<PaketHead>(handleCommand(Paket, encode), 0);
        }
    }
}
