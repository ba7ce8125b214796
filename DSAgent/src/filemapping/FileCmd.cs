/*
 * Handles one file-based command exchange with another process, where the file name itself carries
 * the state as processName.pid.sid.tid-or-uid.state inside the user command directory. The
 * constructor parses such a name into fields. Each state change is a rename, payloads are written
 * into and read from the file, and after each step the named event for pid, sid and tid is set to
 * wake the other side. doCmdByState dispatches on the parsed state: Connect goes to
 * waitForConnected, while Waiting and Response go to waitForRequest, which runs doRequest once the
 * peer has renamed the file to Request. File operations retry for about five seconds while the
 * peer holds the file locked.
 */
using System;
using System.Threading;

using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Text;
using System.Security.Principal;

using DSShared.com.lanmeno.dsclient.util;
using DSAgent.com.lanmeno.dsclient.socket.command;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.agent.mode;

namespace DSAgent.com.lanmeno.dsclient.filemapping
{
	public class FileCmd
	{
		////////////////////////////////////////////////////////////////////////////
		// File state

		public const string SC_Connecting = "Connecting";
		/// <summary>
		/// State names form the last name segment; Connecting, Accept and Connect are the states in
		/// which the file is still keyed by tid rather than uid (see releaseFileCmd).
		/// </summary>
		public const string SC_Accept = "Accept";
		public const string SC_Connect = "Connect";
		public const string SC_Connected = "Connected";
		public const string SC_Waiting = "Waiting";
		public const string SC_Request = "Request";
		public const string SC_Response = "Response";
		public const string SC_Close = "Close";

		/// <summary>
		/// Retry step and budget in milliseconds for the file loops below: 5000 / 100 gives at most
		/// 50 attempts, about five seconds plus the time the attempts take.
		/// </summary>
		public const int TimeOut_Interval = 100;
		public const int TimeOut_Time     = 5000;

		////////////////////////////////////////////////////////////////////////////
		// File action state

		public String filename;

		/// <summary>
		/// Filled by parseCmd from the name; processName may itself contain dots.
		/// </summary>
		public String processName;
		public int pid;
		public int sid;

		/// <summary>
		/// tid and uid come from the same name segment: one starting with 't' goes to tid and
		/// anything else goes to uid, so a parse sets only one of them.
		/// </summary>
		public String tid;
		public String uid;
		public String stateCmd;
		/// <summary>
		/// 0 after a complete parse, -1 when the name ran out of segments.
		/// </summary>
		public int isAcceptCmd;

		/// <summary>
		/// Command chosen by getCmdNum on the first Request; while it is set, the next Request is
		/// treated as that command's payload, and doRequestCMD clears it again.
		/// </summary>
		public BaseCommand baseCmd;

		/// <summary>
		/// Passed on to baseCmd.doRequest; it is null for instances built only to parse a name, as
		/// getFileCmd_Uid does.
		/// </summary>
		private FileCmdHandler handler;

		////////////////////////////////////////////////////////////////////////////
		// [public]

		public static void DeleteAllExistCmd(int sid) {
			// Deletes every file in the command directory whose name contains the sid between dots
			// after at least one earlier segment, for any process; failed deletes are skipped
			// silently.
			String[] allcmd = Directory.GetFiles(GUtilCtrl.getInstance().getUserCmdPath(""), "*.*."+sid+".*");
			foreach(String cmdstr in allcmd) {
				try {
					File.Delete(cmdstr);
				}
				catch(Exception) {}
			}
		}

		/// <summary>
		/// Native handle set by openFileCmdEvent; IntPtr.Zero means it is not open, and
		/// triggerFileCmdEvent reports that as a failure.
		/// </summary>
		public IntPtr fileCmdEvent = IntPtr.Zero;

		public FileCmd(FileCmdHandler h, String fileCmd) {
			this.handler = h;
			this.baseCmd = null;

			this.filename = fileCmd;
			this.parseCmd(fileCmd);
		}

		public int openFileCmdEvent() {
			// Opens an existing named event rather than creating one, using a name built from pid,
			// sid and tid; for example pid 1234, sid 2 and tid t5 give __FileCmd_1234_2_t5.
			this.fileCmdEvent = NativeMethods.OpenEvent(
				 0x1F0003u
				,false
				, "__FileCmd_" + this.pid + "_" + this.sid + "_" + this.tid);
			if(this.fileCmdEvent == IntPtr.Zero) {
				return -1;
			}
			return 0;
		}

		public int triggerFileCmdEvent() {
			if(this.fileCmdEvent == IntPtr.Zero) {
				if(AgentDebugConfig.socket_Debug == 1) {
					DebugConsole.debug(DebugConsole.socketColor, "[FileCmd] (triggerFileCmdEvent) fileCmdEvent is null.");
				}
				return -1;
			}
			// The Win32 error is read right after the failed call, before another call can
			// overwrite it.
			if(NativeMethods.SetEvent(this.fileCmdEvent) == false) {
				int lasterror = Marshal.GetLastWin32Error();
				if(AgentDebugConfig.socket_Debug == 1) {
					DebugConsole.debug(DebugConsole.socketColor, "[FileCmd] (triggerFileCmdEvent) SetEvent failed. (last-error:"+lasterror+")");
				}
				return -1;
			}
			return 0;
		}

		////////////////////////////////////////////////////////////////////////////
		// [getFilename]

		public String getFilenameT(String pn, int pid, int sid, String tid, String stateCmd) {
			// Builds the same five-segment name that parseCmd reads; for example (app, 1234, 2,
			// t5, Connect) gives app.1234.2.t5.Connect. getFilenameU puts a uid in the fourth
			// place instead.
			return pn + "." + pid + "." + sid + "." + tid + "." + stateCmd;
		}

		public String getFilenameU(String pn, int pid, int sid, String uid, String stateCmd) {
			return pn + "." + pid + "." + sid + "." + uid + "." + stateCmd;
		}

		////////////////////////////////////////////////////////////////////////////
		// [release cmd]

		public void releaseFileCmd() {
			// Before a uid exists the file is keyed by tid, so the tid pattern is used for an
			// empty state and for Connecting, Accept and Connect; later states use the uid
			// pattern.
			if(this.stateCmd == null || this.stateCmd.Length == 0) {
				this.releaseFileCmd_NoUid();
			} else if(this.stateCmd == FileCmd.SC_Connecting || this.stateCmd == FileCmd.SC_Accept || this.stateCmd == FileCmd.SC_Connect) {
				this.releaseFileCmd_NoUid();
			} else {
				this.releaseFileCmd_Uid();
			}
		}

		public void releaseFileCmd_NoUid() {
			// The wildcards match this pid, sid and tid under any process name and state, so all
			// state files of the exchange are removed at once; delete errors are ignored.
			String[] allcmd = Directory.GetFiles(GUtilCtrl.getInstance().getUserCmdPath(""), "*." + this.pid + "." + this.sid + "." + this.tid + ".*");

			if(AgentDebugConfig.socket_Debug == 1) {
				DebugConsole.debug(DebugConsole.socketColor, "[FileCmd] release fileCmdStr-tid(*." + this.pid + "." + this.sid + "." + this.tid + ".*)");
			}

			foreach(String cmdstr in allcmd) {
				try {
					File.Delete(cmdstr);
				}
				catch(Exception) {
				}
			}
		}

		public void releaseFileCmd_Uid() {
			// Same as releaseFileCmd_NoUid, but it matches on the uid segment.
			String[] allcmd = Directory.GetFiles(GUtilCtrl.getInstance().getUserCmdPath(""), "*." + this.pid + "." + this.sid + "." + this.uid + ".*");

			if(AgentDebugConfig.socket_Debug == 1) {
				DebugConsole.debug(DebugConsole.socketColor, "[FileCmd] release fileCmdStr-uid(*." + this.pid + "." + this.sid + "." + this.uid + ".*)");
			}

			foreach(String cmdstr in allcmd) {
				try {
					File.Delete(cmdstr);
				}
				catch(Exception) {
				}
			}
		}

		////////////////////////////////////////////////////////////////////////////
		// [has file cmd]

		public Boolean hasFileCmd_Uid() {
			String[] allcmd = Directory.GetFiles(GUtilCtrl.getInstance().getUserCmdPath(""), "*." + this.pid + "." + this.sid + "." + this.uid + ".*");
			if(AgentDebugConfig.socket_Debug == 1) {
				DebugConsole.debug(DebugConsole.socketColor, "[FileCmd] hasFileCmd_Uid(*." + this.pid + "." + this.sid + "." + this.uid + ".*)");
			}

			foreach(String cmdstr in allcmd) {
				return true;
			}
			return false;
		}

		// 取的該 uid の cmd
		public String getFileCmd_Uid() {
			// Returns the state of the first file for this uid whose name parses fully; names that
			// fail to parse are logged and skipped, and null means no usable file was found.
			String[] allcmd = Directory.GetFiles(GUtilCtrl.getInstance().getUserCmdPath(""), "*." + this.pid + "." + this.sid + "." + this.uid + ".*");

			foreach(String cmdstr in allcmd) {
				FileCmd fileCmd = new FileCmd(null, cmdstr);
				if(fileCmd.isAcceptCmd == 0) {
					return fileCmd.stateCmd;
				} else {
					DebugConsole.debug("[FileCmd] (getFileCmd_Uid) 取得的 FileCmd, 無法解稀...(filename:" + cmdstr+")");
					Logger.getInstance().logMsg("[FileCmd] (getFileCmd_Uid) 取得的 FileCmd, 無法解稀...(filename:" + cmdstr+")");
				}
			}

			DebugConsole.debug("[FileCmd] (getFileCmd_Uid) 已經無法找到 FileCmd. (fileCmd:[" + this.filename + "])(StateCmd:" + this.stateCmd+")");
			Logger.getInstance().logMsg("[FileCmd] (getFileCmd_Uid) 已經無法找到 FileCmd. (fileCmd:[" + this.filename + "])(StateCmd:" + this.stateCmd+")");
			return null;
		}

		public void dumpFileCmd() {
			String[] allcmd = Directory.GetFiles(GUtilCtrl.getInstance().getUserCmdPath(""), "*.*");
			DebugConsole.debug(DebugConsole.socketColor, "[FileCmd] (dumpFileCmd) ...");
			int i = 0;
			foreach(String cmdstr in allcmd) {
				DebugConsole.debug(DebugConsole.socketColor, "[FileCmd] (dumpFileCmd) " + (i++)+". " + cmdstr);
			}
		}

		////////////////////////////////////////////////////////////////////////////
		// [check pid exist]

		public Boolean checkProcessExist() {
			try {
				// GetProcessById throws when no process has that id; the exception is caught and
				// reported as false.
				Process p = Process.GetProcessById(this.pid);
				if(p != null) return true;
			}
			catch(Exception) {
			}
			return false;
		}

		protected Boolean isNum(String str) {
			int n;
			return int.TryParse(str, out n);
		}

		public void parseCmd(String fileCmd) {
			// Splits on '.': the leading non-numeric segments are rejoined as processName, then
			// come pid, sid, the tid/uid segment and the state, and any later segments are
			// ignored. For example, my.app.1234.2.u9.Request gives processName my.app, pid 1234,
			// sid 2, uid u9 and state Request.
			String[] items = fileCmd.Split('.');
			if(items == null || items.Length == 0) {
				this.isAcceptCmd = -1;
				return;
			}
			int n = 0;
			this.processName = "";
			for(n=0; n<items.Length; n++) {
				if(this.isNum(items[n])) {
					break;
				}
				if(this.processName.Length != 0) {
					this.processName += ".";
				}
				this.processName += items[n];
			}
			if(n >= items.Length) {
				this.isAcceptCmd = -1;
				return;
			}
			// pid has already passed TryParse in the loop, but the sid segment is converted
			// without a check, so a non-numeric sid throws a FormatException out of the
			// constructor.
			this.pid = Convert.ToInt32(items[n]); n++;
			if(n >= items.Length) {
				this.isAcceptCmd = -1;
				return;
			}
			this.sid = Convert.ToInt32(items[n]); n++;
			if(n >= items.Length) {
				this.isAcceptCmd = -1;
				return;
			}
			String tidOrUid = items[n];
			if(tidOrUid.StartsWith("t")) {
				this.tid = tidOrUid;
			} else {
				this.uid = tidOrUid;
			}
			n++;
			if(n >= items.Length) {
				this.isAcceptCmd = -1;
				return;
			}
			this.stateCmd = items[n];
			this.isAcceptCmd = 0;
		}

		////////////////////////////////////////////////////////////////////////////
		// [change state]

		protected Boolean isSharingViolation(System.Exception ex) {
			// Only an IOException whose HRESULT has 32 or 1224 in its low 16 bits counts as
			// retryable; other IO codes are logged and, like non-IO exceptions, end the retry
			// loops at once.
			if(ex is IOException) {
				int hr = Marshal.GetHRForException(ex as IOException);
				if((hr & 0xFFFF) == 32) {// Sharing Vioalation
					return true;
				} else if((hr & 0xFFFF) == 1224) {
					return true;
				} else {
					Logger.getInstance().logMsg("[FileCmd] [debug] isSharingViolation.(lasterror:"+(hr&0xFFFF)+")");
				}
			}
			return false;
		}

		public int changeFileState_NoUid(String sc) {
			this.stateCmd = sc;
			// The rename is the state change the peer watches for; stateCmd is set before it, so
			// stateCmd holds the new state even when the rename fails.
			String newFilename = processName + "." + this.pid + "." + this.sid + "." + this.tid + "." + this.stateCmd;
			int i = 0;
			System.Exception ex = null;
			// Retries only while the error is retryable and the source file still exists; returns
			// 0 on success and -1 on any other error, on a vanished file or after the time budget.
			while(i < FileCmd.TimeOut_Time) {
				try {
					File.Move(this.filename, newFilename);
					this.filename = newFilename;
					return 0;
				}
				catch(System.Exception ex2) {
					ex = ex2;
				}

				if(this.isSharingViolation(ex) == false) {
					if(ex != null) Logger.getInstance().logException(ex);
					return -1;
				}
				else if(File.Exists(this.filename) == false) {
					Logger.getInstance().logMsg("[FileCmd] changeFileState_NoUid 時, file cmd not found.(" + this.filename + ")(dst:"+newFilename+")");
					if(ex != null) Logger.getInstance().logException(ex);
					return -1;
				}
				i += FileCmd.TimeOut_Interval;
				Thread.Sleep(FileCmd.TimeOut_Interval);
			}
			Logger.getInstance().logMsg("[FileCmd] changeFileState_NoUid time-out.(" + this.filename + ")(dst:"+newFilename+")");
			if(ex != null) Logger.getInstance().logException(ex);
			return -1;
		}

		public int changeFileState_Uid(String sc) {
			this.stateCmd = sc;
			// Same rename loop as changeFileState_NoUid with the uid in place of the tid; each
			// failed attempt is also written to the debug console.
			String newFilename = processName + "." + this.pid+"." + this.sid+"." + this.uid + "." + this.stateCmd;
			int i = 0;
			System.Exception ex = null;
			while(i < FileCmd.TimeOut_Time) {
				try {
					File.Move(this.filename, newFilename);
					this.filename = newFilename;
					return 0;
				}
				catch(System.Exception ex2) {
					DebugConsole.writeException(ex2);
					ex = ex2;
				}

				if(this.isSharingViolation(ex) == false) {
					if(ex != null) Logger.getInstance().logException(ex);
					return -1;
				}
				else if(File.Exists(this.filename) == false) {
					Logger.getInstance().logMsg("[FileCmd] changeFileState_Uid 時, file cmd not found.(" + this.filename + ")(dst:"+newFilename+")");
					if(ex != null) Logger.getInstance().logException(ex);
					return -1;
				}
				i += FileCmd.TimeOut_Interval;
				Thread.Sleep(FileCmd.TimeOut_Interval);
			}
			Logger.getInstance().logMsg("[FileCmd] changeFileState_Uid time-out.(" + this.filename + ")(dst:"+newFilename+")");
			if(ex != null) Logger.getInstance().logException(ex);
			return -1;
		}

		// 取得下一個狀態的 cmdStr
		public int getFileState_Uid(String sc) {
			try {
				// Adopts the state only if a file with that name already exists, meaning the peer
				// has already renamed it; otherwise stateCmd and filename stay as they were.
				String newFilename = processName + "." + this.pid+"." + this.sid+"." + this.uid + "." + sc;
				if(File.Exists(newFilename)) {
					this.stateCmd = sc;
					this.filename = newFilename;
					return 0;
				}
				return -1;
			}
			catch(System.Exception ex) {
				Logger.getInstance().logException(ex);
				return -1;
			}
		}

		////////////////////////////////////////////////////////////////////////////
		// [write]

		public int writeLine(String str) {
			int i = 0;
			System.Exception ex = null;
			while(i < FileCmd.TimeOut_Time) {
				try {
					// FileMode.Truncate needs an existing file and empties it, so the content is
					// replaced while the name, and with it the state, stays the same; a missing
					// file is not retried because it is not a sharing error.
					FileStream file = new FileStream(this.filename, FileMode.Truncate);
					try{
						StreamWriter fout = new StreamWriter(file);
						try {
							fout.WriteLine(str);
							fout.Flush();
						}
						finally {
							try {
								fout.Close();
							} catch(Exception) {}
						}
					}
					finally {
						try {
							file.Close();
						} catch(Exception) {}
					}
					return 0;
				}
				catch(System.Exception ex2) {
					ex = ex2;
				}

				if(this.isSharingViolation(ex) == false) {
					if(ex != null) Logger.getInstance().logException(ex);
					return -1;
				}
				else if(File.Exists(this.filename) == false) {
					Logger.getInstance().logMsg("[FileCmd] writeLine 時, file cmd not found.(" + this.filename + ")");
					if(ex != null) Logger.getInstance().logException(ex);
					return -1;
				}
				i += FileCmd.TimeOut_Interval;
				Thread.Sleep(FileCmd.TimeOut_Interval);
			}
			Logger.getInstance().logMsg("[FileCmd] writeLine time-out.(" + this.filename + ")");
			if(ex != null) Logger.getInstance().logException(ex);
			return -1;
		}

		/// <summary>
		/// Writes the whole buff array and, like writeLine, discards the previous content.
		/// </summary>
		public int writeBuff(byte[] buff, int size) {
			int i = 0;
			System.Exception ex = null;
			while(i < FileCmd.TimeOut_Time) {
				try {
					FileStream file = new FileStream(this.filename, FileMode.Truncate);
					try{
						BinaryWriter fout = new BinaryWriter(file);
						try {
							fout.Write(buff);
							fout.Flush();
						}
						finally {
							try {
								fout.Close();
							} catch(Exception) {}
						}
					}
					finally {
						try {
							file.Close();
						} catch(Exception) {}
					}
					return 0;
				}
				catch(System.Exception ex2) {
					ex = ex2;
				}

				if(this.isSharingViolation(ex) == false) {
					if(ex != null) Logger.getInstance().logException(ex);
					return -1;
				}
				else if(File.Exists(this.filename) == false) {
					Logger.getInstance().logMsg("[FileCmd] writeBuff 時, file cmd not found.(" + this.filename + ")");
					if(ex != null) Logger.getInstance().logException(ex);
					return -1;
				}
				i += FileCmd.TimeOut_Interval;
				Thread.Sleep(FileCmd.TimeOut_Interval);
			}
			Logger.getInstance().logMsg("[FileCmd] writeBuff time-out.(" + this.filename + ")");
			if(ex != null) Logger.getInstance().logException(ex);
			return -1;
		}

		////////////////////////////////////////////////////////////////////////////
		// [read]

		public byte[] readBuff(int size) {
			int i = 0;
			System.Exception ex = null;
			while(i < FileCmd.TimeOut_Time) {
				try {
					FileStream file = new FileStream(this.filename, FileMode.Open);
					try {
						BinaryReader fout = new BinaryReader(file);
						try {
							// ReadBytes returns fewer than size bytes when the file is shorter,
							// and an empty array when the file is empty.
							return fout.ReadBytes(size);
						}
						finally {
							try {
								fout.Close();
							} catch(Exception) {}
						}
					}
					finally {
						try {
							file.Close();
						} catch(Exception) {}
					}
				}
				catch(System.Exception ex2) {
					ex = ex2;
				}

				// Same failure cases as the write loops, but null is returned instead of -1.
				if(this.isSharingViolation(ex) == false) {
					if(ex != null) Logger.getInstance().logException(ex);
					return null;
				}
				else if(File.Exists(this.filename) == false) {
					Logger.getInstance().logMsg("[FileCmd] readBuff 時, file cmd not found.(" + this.filename + ")");
					if(ex != null) Logger.getInstance().logException(ex);
					return null;
				}
				i += FileCmd.TimeOut_Interval;
				Thread.Sleep(FileCmd.TimeOut_Interval);
			}
			Logger.getInstance().logMsg("[FileCmd] readBuff time-out.(" + this.filename + ")");
			if(ex != null) Logger.getInstance().logException(ex);
			return null;
		}

		public byte[] readBuff_full() {
			int i = 0;
			System.Exception ex = null;
			while(i < FileCmd.TimeOut_Time) {
				try {
					FileStream file = new FileStream(this.filename, FileMode.Open);
					try {
						BinaryReader fout = new BinaryReader(file);
						try {
							// Reads the whole file in one call; its length is narrowed to int for
							// ReadBytes.
							return fout.ReadBytes((int)file.Length);
						}
						finally {
							try {
								fout.Close();
							} catch(Exception) {}
						}
					}
					finally {
						try {
							file.Close();
						} catch(Exception) {}
					}
				}
				catch(System.Exception ex2) {
					ex = ex2;
				}

				if(this.isSharingViolation(ex) == false) {
					if(ex != null) Logger.getInstance().logException(ex);
					return null;
				}
				else if(File.Exists(this.filename) == false) {
					Logger.getInstance().logMsg("[FileCmd] readBuff_full 時, file cmd not found.(" + this.filename + ")");
					if(ex != null) Logger.getInstance().logException(ex);
					return null;
				}
				i += FileCmd.TimeOut_Interval;
				Thread.Sleep(FileCmd.TimeOut_Interval);
			}
			Logger.getInstance().logMsg("[FileCmd] readBuff_full time-out.(" + this.filename + ")");
			if(ex != null) Logger.getInstance().logException(ex);
			return null;
		}

		////////////////////////////////////////////////////////////////////////////
		// [doRequest]

		protected int waitForConnected() {
			// While the tid-keyed Connect file still exists the peer has not answered, so 0 means
			// keep waiting. Once a uid-keyed Connected file appears, it is renamed to Waiting and
			// the event is set; -1 when neither file exists.
			String newFilename = this.getFilenameT(this.processName, this.pid, this.sid, this.tid, FileCmd.SC_Connect);
			if(File.Exists(newFilename)) {
				return 0;
			}

			newFilename = this.getFilenameU(this.processName, this.pid, this.sid, this.uid, FileCmd.SC_Connected);
			if(File.Exists(newFilename)) {
				this.filename = newFilename;
				if(this.changeFileState_Uid(FileCmd.SC_Waiting) != 0) {
					return -1;
				}
				if(this.triggerFileCmdEvent() != 0) {
					return -1;
				}
				return 0;
			}
			return -1;
		}

		protected int waitForRequest() {
			// Re-reads the state from the directory, because the peer may have renamed the file
			// since this object was parsed.
			String stateNew = this.getFileCmd_Uid();
			if(stateNew == null) {
				DebugConsole.debug("[FileCmd] (waitForRequest) 找不到相對應 State 的 FileCmd, FileCmd 似乎被刪除了.(fileCmd:[" + this.filename + "])(StateCmd:" + this.stateCmd+")");
				Logger.getInstance().logMsg("[FileCmd] (waitForRequest) 找不到相對應 State 的 FileCmd, FileCmd 似乎被刪除了.(fileCmd:[" + this.filename + "])(StateCmd:" + this.stateCmd+")");
				return -1;
			} else {
				// Close returns 1 to mark the end of the exchange. Waiting and Response mean the
				// peer has sent nothing new and return 0. Request is handled at once, and any
				// other state gives -1.
				switch(stateNew) {
					case FileCmd.SC_Close:
						return 1;
					case FileCmd.SC_Waiting:
						return 0;
					case FileCmd.SC_Response:
						return 0;
					case FileCmd.SC_Request:
						return this.doRequest();
					default:
						DebugConsole.debug("[FileCmd] (waitForRequest) 找不到相對應 State 的 FileCmd, FileCmd 似乎被刪除了.(fileCmd:[" + this.filename + "])(StateCmd:" + this.stateCmd+")");
						Logger.getInstance().logMsg("[FileCmd] (waitForRequest) 找不到相對應 State 的 FileCmd, FileCmd 似乎被刪除了.(fileCmd:[" + this.filename + "])(StateCmd:" + this.stateCmd+")");
						return -1;
				}
			}
		}

		/// <summary>
		/// Only Connect, Waiting and Response are handled; any other state, including null, returns
		/// -1.
		/// </summary>
		public int doCmdByState() {
			if(this.stateCmd == FileCmd.SC_Connect) {
				return this.waitForConnected();
			} else if(this.stateCmd == FileCmd.SC_Waiting) {
				return this.waitForRequest();
			} else if(this.stateCmd == FileCmd.SC_Response) {
				return this.waitForRequest();
			}
			return -1;
		}

		public int getCmdNum() {
			// 取得 cmd
			byte[] buf = this.readBuff(4);
			if(buf == null) return -1;

			int cmdInt = BitConverter.ToInt32(buf, 0);

			if(AgentDebugConfig.socket_Debug == 1) {
				DebugConsole.debug(DebugConsole.socketColor, "[FileCmd] (getCmdNum) cmdInt:" + cmdInt + ")");
			}

			int retcmd = 0;
			// The reply is the 4-byte int 0 when factoryCMD produced a command and -1 when it
			// returned null; either way the file goes to Response and the peer is signalled, so an
			// unknown number is reported back rather than dropped.
			this.baseCmd = BaseCommand.factoryCMD(cmdInt);
			if(this.baseCmd == null) {
				retcmd = -1;
			} else {
				retcmd = 0;
			}
			buf = BitConverter.GetBytes(retcmd);
			if(this.writeBuff(buf, 4) != 0) {
				return -1;
			}

			if(this.changeFileState_Uid(FileCmd.SC_Response) != 0) {
				return -1;
			}
			if(this.triggerFileCmdEvent() != 0) {
				return -1;
			}

			return 0;
		}

		public int doRequestCMD() {
			byte[] buf;

			// Second phase: the whole file is the payload for the command picked in getCmdNum; an
			// empty or unreadable file gives -1 before the command runs.
			buf = this.readBuff_full();
			if(buf == null || buf.Length == 0) {
				return -1;
			}

			byte[] retBuf = this.baseCmd.doRequest(this.handler, buf);
			// Cleared right after use so the next Request is read as a new command number, even if
			// writing the reply then fails.
			this.baseCmd = null;

			if(retBuf == null || retBuf.Length == 0) {
				return -1;
			}

			if(this.writeBuff(retBuf, retBuf.Length) != 0) {
				return -1;
			}

			if(this.changeFileState_Uid(FileCmd.SC_Response) != 0) {
				return -1;
			}

			if(this.triggerFileCmdEvent() != 0) {
				return -1;
			}

			return 0;
		}

		/// <summary>
		/// Alternates phases using baseCmd: when it is null the file carries a command number, and
		/// when it is set the file carries that command's payload. Returns -1 if the Request file
		/// is no longer there.
		/// </summary>
		public int doRequest() {
			if(this.getFileState_Uid(FileCmd.SC_Request) != 0) {
				return -1;
			}

			if(this.baseCmd == null) {
				if(this.getCmdNum() != 0) {
					return -1;
				}
			} else {
				if(AgentDebugConfig.socket_Debug == 1) {
					DebugConsole.debug(DebugConsole.socketColor, "[FileCmd] doRequest("+this.filename+")");	
				}
				if(this.doRequestCMD() != 0) {
					return -1;
				}
			}
			return 0;
		}
	}
}
