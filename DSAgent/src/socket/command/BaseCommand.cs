/*
 * Base for socket commands. It holds the numeric command codes and a factory that maps each code
 * to a fresh command instance. Subclasses declare a fixed request size, decode the request bytes
 * with Bytes2Struct, handle them and return the encoded reply from Struct2Bytes. doMemRequest is
 * the same flow through shared memory. For an unknown code the factory logs it and returns null,
 * which SocketHandler answers with 1.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.sharedmemory.mem;

namespace DSAgent.com.lanmeno.dsclient.socket.command {
	public class BaseCommand {
		/// <summary>
		/// These are the Int32 codes read from the socket; the trailing comments give the decimal
		/// values.
		/// </summary>
		public const int CMD_BaseCommand                  = 0x00;
		public const int CMD_TestCommand                  = 0x01;
		public const int CMD_InitProcessCommand           = 0x64; //100
		public const int CMD_UpdateProcessInfoCommand     = 0x65; //101
		public const int CMD_ShowMessageCommand           = 0x66; //102
		public const int CMD_GetProcessPolicyCommand      = 0x67; //103
		public const int CMD_LogIOCommand                 = 0x68; //104
		public const int CMD_TriggerCommand               = 0x69; //105
		public const int CMD_GetFileHeaderCommand         = 0x6a; //106
		public const int CMD_GetPolicyStateCommand        = 0x6b; //107
		public const int CMD_IsExpireFileIDCommand        = 0x6c; //108
		public const int CMD_LogADPrintCommand            = 0x6d; //109
		public const int CMD_GetAgentInfoCommand          = 0x6e; //110
		public const int CMD_IsPolicyProcChildCommand     = 0x6f; //111
		public const int CMD_ListDenyPSProcCommand        = 0x70; //112
		public const int CMD_IsVaultExplorerCommand       = 0x71; //113
		public const int CMD_IsVaultPathCommand           = 0x72; //114
		public const int CMD_GetEnvCommand                = 0x73; //115
		public const int CMD_GetProcessPolicyCommand2     = 0x74; //116
		/// <summary>
		/// 0x400 is 1024 and 0x401 is 1025.
		/// </summary>
		public const int CMD_DebugCommand                 = 0x400;
		public const int CMD_DebugSettingCommand          = 0x401;

		/// <summary>
		/// Decimal 2000, unlike the hex codes above.
		/// </summary>
		public const int CMD_DSCoreCommand                = 2000;

		/// <summary>
		/// A new instance is created per request, so commands hold no state across calls.
		/// CMD_BaseCommand (0) has no case and returns null.
		/// </summary>
		public static BaseCommand factoryCMD(int cmd) {
			switch (cmd) {
				case CMD_TestCommand: return new TestCommand();
				case CMD_InitProcessCommand: return new InitProcessCommand();
				case CMD_UpdateProcessInfoCommand: return new UpdateProcessInfoCommand();
				case CMD_ShowMessageCommand: return new ShowMessageCommand();
				case CMD_GetProcessPolicyCommand: return new GetProcessPolicyCommand();
				case CMD_GetProcessPolicyCommand2: return new GetProcessPolicyCommand2();
				case CMD_LogIOCommand: return new LogIOCommand();
				case CMD_LogADPrintCommand: return new LogADPrintCommand();
				case CMD_TriggerCommand: return new TriggerCommand();
				case CMD_GetFileHeaderCommand: return new GetFileHeaderCommand();
				case CMD_GetPolicyStateCommand: return new GetPolicyStateCommand();
				case CMD_IsExpireFileIDCommand: return new IsExpireFileIDCommand();
				case CMD_IsPolicyProcChildCommand: return new IsPolicyProcChildCommand();
				case CMD_GetAgentInfoCommand: return new GetAgentInfoCommand();
				case CMD_DebugCommand: return new DebugCommand();
				case CMD_DebugSettingCommand: return new DebugSettingCommand();
				case CMD_ListDenyPSProcCommand: return new ListDenyPSProcCommand();
				case CMD_DSCoreCommand: return new DSCoreCommand();
				case CMD_IsVaultExplorerCommand: return new IsVaultExplorerCommand();
				case CMD_IsVaultPathCommand: return new IsVaultPathCommand();
				case CMD_GetEnvCommand: return new GetEnvCommand();
				default:                DebugConsole.debug(DebugConsole.socketColor, "[Socket] SocketHandler 收到不支援的 cmd({0}).", cmd);break;
			}
			return null;
		}

		/// <summary>
		/// The result is always Marshal.SizeOf bytes long.
		/// </summary>
		public byte[] Struct2Bytes<T>(T obj) {
			byte[] buff = new byte[Marshal.SizeOf(obj)];
			GCHandle h = GCHandle.Alloc(buff, GCHandleType.Pinned);
			try {
				IntPtr p = h.AddrOfPinnedObject();
				Marshal.StructureToPtr(obj, p, true);
			} finally {
				h.Free();
			}
			return buff;
		}

		public T Bytes2Struct<T>(byte[] bytes){
			if (bytes == null || bytes.Length < Marshal.SizeOf(typeof(T))) {
				throw new ArgumentException("buffer too small for " + typeof(T).Name);
			}
			GCHandle h = GCHandle.Alloc(bytes, GCHandleType.Pinned);
			try {
				return (T)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(T));
			} finally {
				h.Free();
			}
		}
		
		/// <summary>
		/// The default does nothing; the shown socket loop calls doRequest instead.
		/// </summary>
		public virtual void doCommand(SocketHandler handler, BinaryReader reader, BinaryWriter writer) {
		}

		/// <summary>
		/// The default 0 means SocketHandler reads no request bytes.
		/// </summary>
		public virtual int getRequestBuffSize() {
			return 0;
		}

		/// <summary>
		/// Returning null makes SocketHandler throw and drop the connection, so any command served
		/// over the socket must override this.
		/// </summary>
		public virtual byte[] doRequest(IHandler handler, byte[] req_buff) {
			return null;
		}
		
		public virtual void doMemRequest(IHandler handler, SharedMem sm, int mem_index) {
		}
		
		/// <summary>
		/// Pack = 1 removes padding, so the bytes follow field order exactly: 4 bytes for reqCode.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct PaketBaseHead {
			public uint reqCode;
			//Command Custom Data
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct PaketBaseTail {
			/// <summary>
			/// A 4-byte return code; DebugCommand always sets it to 0.
			/// </summary>
			public uint retCode;
			//Custom Client or Server return
		}
	}
}
