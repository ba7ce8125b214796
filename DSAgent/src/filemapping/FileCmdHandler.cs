/*
 * Serves one client connection, described by a command file, over a named auto-reset event.
 * waitForConnect accepts the command, takes a uid from the manager, registers under it and writes
 * it back. It then creates the event, moves the state to Connect, signals the client's event and
 * starts a thread on waitForRun. That thread runs the command's state step on each signal or
 * timeout until it finishes, fails or the client process is gone. Each of these ends calls
 * releaseHandler.
 */
using System;
using System.Windows.Forms;
using System.Threading;

using DSAgent.com.lanmeno.dsclient.filemapping;
using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.socket.command;
using DSAgent.com.lanmeno.dsclient.debug;

using DSShared.com.lanmeno.dsclient.policy;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.sessionfile;

namespace DSAgent.com.lanmeno.dsclient.filemapping {
	/// <summary>
	/// 每一個 FileCmdHandler 的命名格式為 __FileCmdHandler_[DSAgent 的 sessionID 號碼]_[流水號] (ex: __FileCmdHandler_12345_12).
	/// 創建時會一併創建一個 與 Handler 同名的 Event 來互動,
	/// 注意! FileCmdHandler 是一次性的, 當互動結束則會釋放掉此 FileCmdHandler.
	/// </summary>
	public class FileCmdHandler : IHandler {
		/// <summary>
		/// In milliseconds. waitForRun wakes at least this often without a signal, so the
		/// process-exists check still runs while the client is idle.
		/// </summary>
		public int handler_timeout_interval = 3000;
		
		private String eventName = null;
		/// <summary>
		/// Wraps the native named event created in waitForConnect; it is not an event created by
		/// this object.
		/// </summary>
		public AutoResetEvent fileHandlerEvent = null;
		
		/// <summary>
		/// FileCmdHandler 對應的 FileCmd.
		/// FileCmdHandler 與 FileCmd
		/// </summary>
		FileCmd fileCmd = null;

		FileMappingServerMgr fmsMgr = null;

		Thread handlerThread = null;

		PolicyProcess policyProcess = null;

		/// <summary>
		/// Loop flag for waitForRun. releaseByFMSMgr clears it, so the thread stops after its
		/// current pass.
		/// </summary>
		bool isWork = false;

		public FileCmdHandler(FileMappingServerMgr mgr) { 
			fmsMgr = mgr;
		}

		public PolicyProcess getPolicyProcess() { return policyProcess; }
		public void setPolicyProcess(PolicyProcess pp) { policyProcess = pp; }

		/// <summary>
		/// Release order: end the whitelisted policy process, unregister the uid from the manager,
		/// close the event, then release the command.
		/// </summary>
		public void releaseHandler() {
			try {
				if (policyProcess != null) {
					DebugConsole.debug(ConsoleColor.Red, "[FileCmdHandler] 白名單行程 [" + policyProcess.processName + "/" + policyProcess.pid + "] 連結結束.");
					PolicyMgr.getInstance().exitPolicyProcess(policyProcess);
					policyProcess = null;
				}
				fmsMgr.removeHandler(fileCmd.uid);
				if (fileHandlerEvent != null) {		// releaseHandler 的最後一步
					fileHandlerEvent.Close();
					#region work around for FxCop violation: RemoveFinalizeOnIDisposable {
					GC.ReRegisterForFinalize(fileHandlerEvent);
					#endregion
					fileHandlerEvent = null;
				}
				if (fileCmd != null) {
					fileCmd.releaseFileCmd();
					fileCmd = null;
				}
			} catch (Exception e) {
				Logger.getInstance().logException(e);
			}
		}

		/// <summary>
		/// Used by the manager's removeAllHandler. It leaves the table alone: removing entries
		/// while that method is iterating the Hashtable would throw InvalidOperationException. The
		/// manager clears the table afterwards.
		/// </summary>
		public void releaseByFMSMgr() {
			try {
				isWork = false;
				if (fileHandlerEvent != null) {
					fileHandlerEvent.Close();
					#region work around for FxCop violation: RemoveFinalizeOnIDisposable {
					GC.ReRegisterForFinalize(fileHandlerEvent);
					#endregion
					fileHandlerEvent = null;
				}
				if (fileCmd != null) {
					fileCmd.releaseFileCmd();
					fileCmd = null;
				}
			} catch (Exception e) {
				Logger.getInstance().logException(e);
			}
		}

		#region wait for connect {
		/// <summary>
		/// Returns the command's nonzero isAcceptCmd as is, -1 for any other failure, and 0 once
		/// the worker thread is running. Only failures after registration call releaseHandler.
		/// </summary>
		public int waitForConnect(String fileCmdStr) {
			fileCmd = new FileCmd(this, fileCmdStr);
			if (fileCmd.isAcceptCmd != 0) {
				return fileCmd.isAcceptCmd;
			}
			if (fileCmd.changeFileState_NoUid("Accept") != 0) {
				return -1;
			}

			// Decimal text of the manager's counter. For example, the third connection of the
			// session gets "3".
			fileCmd.uid = "" + fmsMgr.generateUID();
			if (AgentDebugConfig.socket_Debug == 1) { DebugConsole.debug(DebugConsole.socketColor, "[FileCmdHandler] uid(" + fileCmd.uid + ")"); }
			if (fmsMgr.registerHandler(fileCmd.uid, this) != 0) {
				return -1;
			}

			// Sends the uid back through the command file; the event name below is built from the
			// same uid.
			fileCmd.writeLine(fileCmd.uid);

			eventName = "__FileCmdHandler_" + SessionMutexUtil.sid + "_" + fileCmd.uid;
			// Not manual-reset and initially signaled, so the first WaitAny in waitForRun returns
			// at once and the first state step runs without waiting.
			IntPtr hEvent = NativeMethods.CreateEvent(IntPtr.Zero, false, true, eventName);
			if (hEvent == IntPtr.Zero) {			// his does happen!!!
				int lasterror = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
				Logger.getInstance().logMsg("[FileCmdHandler] CreateEvent error.(name:" + eventName + ")(lasterror:" + lasterror + ")");
				releaseHandler(); return -1;
			}
			// The managed event's own handle is closed and replaced by the named native handle, so
			// waits use the event that is shared by name.
			fileHandlerEvent = new AutoResetEvent(false);
			fileHandlerEvent.Close();
			#region work around for FxCop violation: RemoveFinalizeOnIDisposable {
			GC.ReRegisterForFinalize(fileHandlerEvent);
			#endregion
			fileHandlerEvent.Handle = hEvent;

			if (fileCmd.changeFileState_NoUid("Connect") != 0) {
				releaseHandler(); 
				return -1;
			}

			if (fileCmd.openFileCmdEvent() != 0) {
				int lasterror = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
				Logger.getInstance().logMsg("[FileCmdHandler] OpenFileCmd Event error.(lasterror:" + lasterror + ")");
				releaseHandler(); return -1;
			}

			// Signals the command's own event after state Connect is written.
			if (fileCmd.triggerFileCmdEvent() != 0) {
				int lasterror = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
				Logger.getInstance().logMsg("[FileCmdHandler] Trigger FileCmd Event error.(lasterror:" + lasterror + ")");
				releaseHandler(); return -1;
			}

			isWork = true;
			// Started last, so the thread sees fileCmd and fileHandlerEvent already set.
			handlerThread = new Thread(new ThreadStart(waitForRun));
			handlerThread.Start();
			return 0;
		}
		#endregion

		#region waitForRun {
		public void waitForRun() {
			WaitHandle[] waitHandles = new WaitHandle[1];
			waitHandles[0] = fileHandlerEvent;
		   
			while (isWork) {
				try {
					// The wait result is ignored: a signal and a timeout both lead to one state
					// step. A step result of 1 ends quietly; any other nonzero value is logged
					// first. Both ends release the handler.
					WaitHandle.WaitAny(waitHandles, handler_timeout_interval, false);
					int rvalue = fileCmd.doCmdByState();
					if (rvalue != 0) {
						if (rvalue == 1) {
							releaseHandler();
							isWork = false;
							break;
						} else {
							DebugConsole.debug("[FileCmdHandler] fileCmd doCmdByState != 0.(fileCmd:[" + fileCmd.filename + "])(StateCmd:" + fileCmd.stateCmd + ")");
							Logger.getInstance().logMsg("[FileCmdHandler] fileCmd doCmdByState != 0.(fileCmd:[" + fileCmd.filename + "])(StateCmd:" + fileCmd.stateCmd + ")");
							releaseHandler();
							isWork = false;
							break;
						}
					}
					// Checked after every step, including after timeouts, so the handler is
					// dropped when its client process is gone.
					if (!fileCmd.checkProcessExist()) {			// 是否需要剔除掉在讀取的過程因 Application 掛掉時沒有被釋放的 Handler
						DebugConsole.debug("[FileCmdHandler] process not exist.(fileCmd:[" + fileCmd.filename + "])");
						Logger.getInstance().logMsg("[FileCmdHandler] process not exist.(fileCmd:[" + fileCmd.filename + "])");
						releaseHandler();
						isWork = false;
						break;
					}
				} catch (Exception e) {
					Logger.getInstance().logException(e);
					releaseHandler();
					isWork = false; break;
				}
			}
		}
		#endregion
	}
}
