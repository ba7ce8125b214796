/*
 * Serves one accepted TCP connection on its own thread. Each cycle reads an Int32 command code.
 * For a known code it acknowledges with 0, reads exactly the command's fixed request size, passes
 * the bytes to doRequest and writes back the returned bytes. An unknown code gets 1. Every way out
 * of the loop unregisters the handler from SocketServerMgr, which also releases any attached
 * policy process.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSAgent.com.lanmeno.dsclient.socket.command;
using DSAgent.com.lanmeno.dsclient.debug;

namespace DSAgent.com.lanmeno.dsclient.socket {
	public class SocketHandler: IHandler {
		private TcpClient tcpClient;
		private Thread tcpHandler;
		private NetworkStream netStream;
		private BinaryReader reader;
		private BinaryWriter writer;
		
		/// <summary>
		/// Set by commands through setPolicyProcess. When non-null it is released through PolicyMgr
		/// on cleanup and is named in the disconnect log lines.
		/// </summary>
		public PolicyProcess policyProcess; //for special process name handle

		private bool isWork;
		public SocketHandler(TcpClient c) {
			tcpClient = c;
		}

		public void startHandler() {
			isWork = true;
			tcpHandler = new Thread(new ThreadStart(handle));
			tcpHandler.Start();
		}
		
		public PolicyProcess getPolicyProcess() {
			return policyProcess;
		}
		
		public void setPolicyProcess(PolicyProcess pp) {
			policyProcess = pp;
		}
		
		public void cleanHandler() {
			if (policyProcess != null) {
				PolicyMgr.getInstance().exitPolicyProcess(policyProcess);
			}
		}

		/// <summary>
		/// Closing the stream and the client makes the blocked ReadInt32 on the handler thread
		/// fail, which lets Join return.
		/// </summary>
		public void stopHandler() {
			isWork = false;
			if (tcpHandler != null) {
				netStream.Close();
				tcpClient.Close();
				tcpHandler.Join();
				tcpHandler = null;
			}
		}
		
		public void handle() {
			handleRequest();
		}
		
		public void handleRequest() {
			if (tcpClient.Connected) {
				netStream = tcpClient.GetStream();
				reader = new BinaryReader(netStream);
				writer = new BinaryWriter(netStream);
			}
			try {
				while (tcpClient.Connected && isWork) {
					int cmd = reader.ReadInt32();
					BaseCommand baseCmd = BaseCommand.factoryCMD(cmd);
					if (baseCmd != null) {
						// The acknowledgement is written and flushed before the request payload is
						// read.
						writer.Write(0);
						writer.Flush();
						
						int req_size = baseCmd.getRequestBuffSize();
						byte[] req_buff = reader.ReadBytes(req_size);
						// ReadBytes returns fewer bytes when the stream ends early; this is routed
						// to the EndOfStreamException path as a closed connection.
						if (req_buff.Length != req_size) {
							throw new EndOfStreamException("cmd request truncated.(cmd:" + cmd + ")");
						}
						byte[] ret_buff = baseCmd.doRequest(this, req_buff);
						if(ret_buff == null) {
							throw new Exception("cmd DoRequest ret null.(cmd:" + cmd + ")");
						}
						
						writer.Write(ret_buff);
					} else {
						// No payload is read for an unsupported code, so the next Int32 from the
						// client is taken as a new command code.
						writer.Write(1);
					}
					writer.Flush();
				}
				SocketServerMgr.getInstance().removeListener(this);
				netStream.Close();
				tcpClient.Close();
			} catch (EndOfStreamException e) {
				if (policyProcess != null)
					DebugConsole.debug(ConsoleColor.Red,
					 	"[SocketHandler] 白名單行程 [" +
					 	policyProcess.processName + "/" +
					 	policyProcess.pid + "] 連結結束.");
				if (AgentDebugConfig.socket_Debug == 1) {
					DebugConsole.writeException(e);
				}
				SocketServerMgr.getInstance().removeListener(this);
			} catch (Exception e) {
				if (policyProcess != null)
					DebugConsole.debug(ConsoleColor.Red,
					 	"[SocketHandler] 白名單行程 [" +
					 	policyProcess.processName + "/" +
					 	policyProcess.pid + "] 連結發生錯誤.");
				if (AgentDebugConfig.socket_Debug == 1) {
					DebugConsole.writeException(e);
				}
				SocketServerMgr.getInstance().removeListener(this);
			}
		}
		
		/// <summary>
		/// The output length is always Marshal.SizeOf of the value, so the reply size is fixed by
		/// the struct layout.
		/// </summary>
		public byte[] Struct2Bytes<T>(T obj) {
			byte[] buff = new byte[Marshal.SizeOf(obj)];
			GCHandle handle = GCHandle.Alloc(buff, GCHandleType.Pinned);
			try {
				IntPtr p = handle.AddrOfPinnedObject();
				Marshal.StructureToPtr(obj, p, true);
			} finally {
				handle.Free();
			}
			return buff;
		}
		
		public T Bytes2Struct<T>(byte[] bytes){
			// Buffers shorter than the marshaled size are rejected; any extra trailing bytes are
			// ignored.
			if (bytes == null || bytes.Length < Marshal.SizeOf(typeof(T))) {
				throw new ArgumentException("buffer too small for " + typeof(T).Name);
			}
			GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
			try {
				return (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
			} finally {
				handle.Free();
			}
		}
	}
}
