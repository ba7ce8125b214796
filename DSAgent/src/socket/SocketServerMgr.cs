/*
 * Accepts TCP clients on a background thread and gives each its own SocketHandler, tracked in a
 * list that is locked on every change. The listening port is listenerPort plus
 * SessionMutexUtil.sid. If binding fails, the agent shows a message and exits.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSShared.com.lanmeno.dsclient.sessionfile;
using DSShared.com.lanmeno.dsclient.util;
using System.Windows.Forms;
using DSAgent.com.lanmeno.dsclient.debug;

namespace DSAgent.com.lanmeno.dsclient.socket {
	public class SocketServerMgr {
		private Thread serviceThread;
		public List<SocketHandler> clientList;

		public int listenerPort;
		public TcpListener tcpListener;

		public static SocketServerMgr getInstance() {
			return AgentMgr.getInstance().socketServerMgr;
		}
		public bool isWork = true;
		
		public SocketServerMgr() {
			clientList = new List<SocketHandler>();
		}
		
		public void setPort(int port) {
			listenerPort = port;
		}

		public void stratServer() {
			isWork = true;
			// Ports outside 1024..49999 start no thread and report nothing; for example, 50000
			// leaves the server silent.
			if ((listenerPort >= 1024) && (listenerPort < 50000)) {
				serviceThread = new Thread(new ThreadStart(listener));
				serviceThread.Start();
			}
		}
		public void stopServer() {
			isWork = false;
		}
		
		public void listener() {
			try {
				// Example: listenerPort 5000 with sid 2 listens on 5002.
				tcpListener = new TcpListener(listenerPort + SessionMutexUtil.sid);
				tcpListener.Start();
			} catch(Exception e) {
				Logger.getInstance().logException(e);
				MessageBox.Show("無法啟動 SocketServer(" + listenerPort + "), 強制結束掉 DSAgent.", "DSAgent");
				AgentMgr.Exit(1, -1013);
			}

			// stopServer only clears the flag, and AcceptTcpClient blocks, so the loop ends only
			// after the next accept returns or throws.
			while (isWork) {
				try {
					TcpClient client = tcpListener.AcceptTcpClient();
					if (AgentDebugConfig.socket_Debug == 1)
						DebugConsole.debug(DebugConsole.socketColor, "[SocketServerMgr] Accept TcpClient Connect.");
					
					SocketHandler handler = new SocketHandler(client);
					addListener(handler);
					handler.startHandler();
				} catch (Exception e) {
					DebugConsole.writeException(e);
				}
			}
		}

		public void addListener(SocketHandler tcpClient) {
			lock (clientList) {
				clientList.Add(tcpClient);
			}
		}

		/// <summary>
		/// cleanHandler releases the handler's policy process under the same lock, before the
		/// handler leaves the list.
		/// </summary>
		public void removeListener(SocketHandler tcpClient) {
			lock (clientList) {
				tcpClient.cleanHandler();
				clientList.Remove(tcpClient);
			}
		}
	}
}
