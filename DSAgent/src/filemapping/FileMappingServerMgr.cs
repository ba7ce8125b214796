using System;
using System.IO;
using System.Threading;
using System.Collections;

using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.debug;

using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.sessionfile;


namespace DSAgent.com.lanmeno.dsclient.filemapping {
	/// <summary>
	/// The FileMappingServerMgr is designed to handle FileMapping connecting with DsLib.
	/// All .FileCmd files will create a FileCmdHandler to handle client's command.
	/// FileMappingServerMgr is a server with producer/customer model.
	/// Each FileCmd detect every dllToDsc file, if a .FileCmd file has been found,
	/// FileMappingServerMgr will create a FileCmdHandler and pass the FileCmd to handle the FileCmd.
	/// 
	/// Originally FileMappingServerMgr will search *.FileCmd per 100ms, but it will be conflict with PolicyMgr,
	/// So we use System.Threading.AutoResetEvent to notify each other.
	/// 
	/// FileCmd will notify this mgr when it is created( this mgr will set its event).
	/// </summary>
	public class FileMappingServerMgr {
		/// <summary>為了要配給 UID 所設定的數字 </summary>
		public int uidNumber = 0;
		/// <summary>
		/// Separate lock from handlerLocker, so UID generation never waits on table operations.
		/// </summary>
		public Object uidLocker = new object();
		/// <summary> uidNumber++ </summary>
		public int generateUID() {
			lock (this.uidLocker) {
				// Pre-increment, so the first uid is 1. For example, three calls return 1, 2 and
				// 3.
				return ++uidNumber;
			}
		}
		/// <summary> 由 uid 來索引 FileCmdHandler 的 hashtable </summary>
		public Hashtable fileCmdHandlerTable = null;
		public Object handlerLocker = new Object();
		public CheckFileCmdThread cfcThread = null;
		public AutoResetEvent fileCmdEvent = null;
		public FileMappingServerMgr() {
			fileCmdHandlerTable = new Hashtable();
		}
		public int registerHandler(String uid, FileCmdHandler handler) {
			lock (this.handlerLocker) {
				// A duplicate uid is rejected with -1 and the existing handler is kept.
				if (fileCmdHandlerTable.ContainsKey(uid)) {		// uid 不應該重覆阿!
					return -1;
				} fileCmdHandlerTable[uid] = handler;
				return 0;
			}
		}
		public void removeHandler(String uid) {
			lock (this.handlerLocker) {
				fileCmdHandlerTable.Remove(uid);
			}
		}

		public void removeAllHandler() {
			lock (this.handlerLocker) {
				// Runs under handlerLocker while iterating, so handlers must not call
				// removeHandler from here. That is why releaseByFMSMgr is used instead of
				// releaseHandler.
				foreach (FileCmdHandler h in fileCmdHandlerTable.Values) {
					h.releaseByFMSMgr();
				}
				fileCmdHandlerTable.Clear();
			}
		}

		/// <summary>
		/// Order matters: stale command files are cleared before the event and scanner thread
		/// start, so old files are not picked up as new requests.
		/// </summary>
		public void initFileMappingServerMgr() {
			FileCmd.DeleteAllExistCmd(SessionMutexUtil.sid);		// 將 port 號不合的刪除...
			createFileCmdEvent();
			startServer();
		}

		public void stopFileMappingServerMgr() {
			try {
				// The scanner stops first so no new handler is registered while the table is being
				// emptied.
				stopServer();
				removeAllHandler();
				if (fileCmdEvent != null) {		// stopFileMappingServerMgr 的最後一步
					fileCmdEvent.Close();
					#region work around for FxCop violation: RemoveFinalizeOnIDisposable {
					GC.ReRegisterForFinalize(fileCmdEvent);
					#endregion
					fileCmdEvent = null;
				}
			} catch (Exception e) {
				Logger.getInstance().logException(e);
			}
		}

		/// <summary>
		/// 在發生錯誤時,將直接結束掉 DSAgent !
		/// </summary>
		public void errorHandler() {
			Logger.getInstance().logMsg("[FileMappingServerMgr] 發生錯誤, 強制結束掉 DSAgent.");
			AgentMgr.Exit(1, -1009);
		}

		/// <summary>
		/// Any failure here exits the whole agent through errorHandler, because without this event
		/// command files are never noticed.
		/// </summary>
		public void createFileCmdEvent() {
			try {
				String eventName = "__FileMappingServerMgr_FileCmdEvent_" + SessionMutexUtil.sid;			// FileCmdEvent 的名字
				IntPtr hEvent = NativeMethods.CreateEvent(IntPtr.Zero, false, true, eventName);
				if (hEvent == IntPtr.Zero) {			// his does happen!!!
					int lasterror = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
					Logger.getInstance().logMsg("[FileMappingServerMgr] CreateEvent error.(name:" + eventName + ")(lasterror:" + lasterror + ")");
					errorHandler(); return;
				}
				fileCmdEvent = new AutoResetEvent(false);
				fileCmdEvent.Close();
				#region work around for FxCop violation: RemoveFinalizeOnIDisposable {
				GC.ReRegisterForFinalize(fileCmdEvent);
				#endregion
				fileCmdEvent.Handle = hEvent;
			} catch (Exception e) {			// 出現錯誤唯有強制結束 DSAgent
				Logger.getInstance().logException(e);
				errorHandler();
			}
		}

		#region search cmd, and real interface {
		public void startServer() {
			cfcThread = new CheckFileCmdThread(this);
			cfcThread.start();
		}

		public void stopServer() {
			if (cfcThread != null) {
				cfcThread.stop();
				cfcThread = null;
			}
		}

		/// <summary>
		/// Picks up *.Connecting files in the user's command folder and tries one handler per file.
		/// If setup fails, the file is deleted so it is not retried on every scan.
		/// </summary>
		public void searchCmd() {
			String cmdPath = GUtilCtrl.getInstance().getUserCmdPath("");
			String []filenames = Directory.GetFiles(cmdPath, "*.Connecting");
			if (filenames == null || filenames.Length == 0) {
				return;
			}

			int i = 0;					// 做 Debug 用的計數器
			foreach (String filename in filenames) {
				if (AgentDebugConfig.socket_Debug == 1) { DebugConsole.debug(DebugConsole.socketColor, "[FileMappingServerMgr] (" + i + ") get fileCmdStr(" + filename + ")"); }

				try {
					FileCmdHandler fileCmdHander = new FileCmdHandler(this);
					if (fileCmdHander.waitForConnect(filename) != 0) {
						try {
							File.Delete(filename);
						} catch (Exception) { }
						Logger.getInstance().logMsg("[FileMappingServerMgr] create FileCmdHandler error.(fileCmd:[" + filename + "])");
						DebugConsole.debug("[FileMappingServerMgr] create FileCmdHandler error.(fileCmd:[" + filename + "])");
					}
				} catch (Exception ex) {
					// Unlike the inner delete, this one is unguarded, so a failure here propagates
					// out of searchCmd and stops the rest of the loop.
					File.Delete(filename);					// FileCmdHandler 建立的時候出現錯誤就刪掉 FileCmd 檔案
					Logger.getInstance().logMsg("[FileMappingServerMgr] create FileCmdHandler exception.(fileCmd:[" + filename + "])");
					DebugConsole.debug("[FileMappingServerMgr] create FileCmdHandler exception.(fileCmd:[" + filename + "])");
					Logger.getInstance().logException(ex);
				}

				++i;
			}
		}
		#endregion
	}
}
