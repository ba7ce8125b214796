/*
 * Prints a client-sent debug message to DebugConsole in a chosen color. The request is a fixed
 * packet: an Int32 length, a 10240-byte UTF-16 buffer and an Int32 color. It is taken from the
 * socket or from shared memory and answered with a PaketBaseTail whose retCode is 0. doCommand
 * reads the same three fields directly from a stream.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using DSAgent.com.lanmeno.dsclient.sharedmemory.mem;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent;

namespace DSAgent.com.lanmeno.dsclient.socket.command {
	/// <summary>
	/// Socket Command for debug
	/// </summary>
	public class DebugCommand: BaseCommand {
		public override void doCommand(SocketHandler handler, BinaryReader reader, BinaryWriter writer) {
			Encoding encoding = Encoding.Unicode;
			// Here the text length comes from the stream itself, not from a fixed-size packet.
			int length = reader.ReadInt32();
			byte[] data = reader.ReadBytes(length);
			int colorInt = reader.ReadInt32();

			if (colorInt != 0) {
				//仍然有可能無效
				DebugConsole.debug((ConsoleColor)colorInt, encoding.GetString(data));
			} else {
				DebugConsole.debug(ConsoleColor.Yellow, encoding.GetString(data));
			}
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct PaketHead {
			public int buffSize;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 10 * 1024)]
			public byte[] buff;
			public int colorInt;
		}

		public override int getRequestBuffSize() {
			// 10240 text bytes plus two 4-byte ints gives 10248, the marshaled size of PaketHead
			// with Pack = 1.
			return 10 * 1024 + 2 * 4;
		}

		protected PaketBaseTail handleCommand(PaketHead Paket) {
			Encoding encoding = Encoding.Unicode;

			int color = Paket.colorInt;
			// buffSize is clamped to 0..buff.Length. For example, 20000 becomes 10240 (5120 UTF-16
			// chars) and -5 becomes 0, giving empty text.
			int buffLen = (Paket.buff == null) ? 0 : Math.Min(Math.Max(Paket.buffSize, 0), Paket.buff.Length);
			String text = (buffLen == 0) ? "" : encoding.GetString(Paket.buff, 0, buffLen);
			// Color 0 selects the default yellow; any other value is cast to ConsoleColor as is.
			if (color != 0) {
				//仍然有可能無效
				DebugConsole.debug((ConsoleColor)Paket.colorInt, text);
			} else {
				DebugConsole.debug(ConsoleColor.Yellow, text);
			}

			return new PaketBaseTail() {
				retCode = 0
			};
		}
		
		public override byte[] doRequest(IHandler handler, byte[] req_buff) {
			PaketHead Paket = Bytes2Struct<PaketHead>(req_buff);
			return Struct2Bytes(handleCommand(Paket));
		}

		public override void doMemRequest(IHandler handler, SharedMem sm, int mem_index) {
			PaketHead Paket = (PaketHead)sm.Pointer2Struct<PaketHead>(mem_index);
			// The reply is written at offset 0, while the request was read at mem_index.
			sm.Struct2Pointer(handleCommand(Paket), 0);
		}
	}
}
