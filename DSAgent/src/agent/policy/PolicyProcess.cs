/*
 * Tracks one monitored process under a policy entry: its pid, the access flags and active file
 * pushed in by updateProcessInfo, and the screen watermark chosen for it. setFileBaseWmInfo picks
 * a file-based or fallback watermark, copies it into the background fields and asks the watermark
 * controller to repaint. getActiveSWInfo and getBackgroundSWInfo package those fields for drawing.
 * Messages queued by putInMsgList are shown one at a time by a thread started on first use and
 * stopped by exitProcess. Files queued for encryption or backup are keyed by long file name, so
 * repeats are dropped, and are processed by doEncFile and doBackupFile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ClientStub_CSharp;
using DSAgent.com.lanmeno.dsclient.agent.form;
using ClientStub_CSharp.com.lanmeno.clientstub.log.ad;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.platform;
using DSAgent.com.lanmeno.dsclient.agent.policy.ap;
using DSAgent.com.lanmeno.dsclient.agent.session;
using DSAgent.com.lanmeno.dsclient.agent.troubleshooting;
using DSAgent.com.lanmeno.dsclient.agent.watermark;
using DSAgent.com.lanmeno.dsclient.agent.watermark.mark;
using DSAgent.com.lanmeno.dsclient.agent.watermark2;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.target;
using DSAgent.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.property.appxml;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.watermark;
using DSDeployShared.com.lanmeno.dsdeploy.deploy;

using NativeMethods = DSShared.com.lanmeno.dsclient.util.NativeMethods;

namespace DSAgent.com.lanmeno.dsclient.agent.policy
{
	public class PolicyProcess : ISWPolicyProcess
	{
		public int pid = -1;
		public string processName = "";
		/// <summary>
		/// Stays -1 until updateProcessInfo runs; several checks treat -1 as "no flags received
		/// yet" rather than as a bit mask.
		/// </summary>
		public int acl = -1;
		public int token = -1;
		public int securityLevel = -1;
		public string activeFilename = "";
		/// <summary>
		/// DateTime.MinValue until the first updateProcessInfo, then the local time of the latest
		/// update.
		/// </summary>
		public DateTime aclChangeTime = DateTime.MinValue;
		public int apBaseAcl = -1;
		public WatermarkInfo apBaseWmInfo = null;
		public WatermarkInfo fileBaseWmInfo = null;
		public PolicyEntry policyEntry;
		/// <summary>
		/// Starts from the global backup setting in the constructor and is cleared for names in
		/// Global.DontBackupList; doEncFile and doBackupFile read it.
		/// </summary>
		protected bool isNeedBackup = true;
		public Process process = null;
		public bool isWindowLess = false;
			/// <summary>
			/// Remains -1 when the executable's version cannot be read.
			/// </summary>
			public int majorVersion = -1;			
		private NativeMethods.PROCESS_DPI_AWARENESS dpiAwareness;

		/// <summary>
		/// Chooses the class by executable name, compared case-insensitively: "illustrator.exe"
		/// gets IllustratorPP, any other name gets the base class.
		/// </summary>
		public static PolicyProcess factoryPP(int p, string name, PolicyEntry pe, Process proc)
		{
			if (name.ToLower() == "illustrator.exe")
			{
				return new IllustratorPP(p, name, pe, proc);
			}
			return new PolicyProcess(p, name, pe, proc);
		}

		public PolicyProcess(int p, string name, PolicyEntry pe, Process proc)
		{
			this.pid = p;
			this.processName = name;
			this.policyEntry = pe;
			this.process = proc;
					// Reading MainModule can throw, for example when access is denied or the
					// process has exited; the error is swallowed and majorVersion keeps -1.
					if (this.process != null) {
				try {
					this.majorVersion = this.process.MainModule.FileVersionInfo.FileMajorPart;
				} catch (Exception) {
				}
			}
			try {
				if (this.process != null) {
					// DPI awareness is read once here and cached for getProcessAware; with no
					// Process object it keeps the enum's default value.
					this.dpiAwareness = PlatformCtrl.getInstance().getProcessDpiAwareness(this.process.Handle);
				}
			} catch (Exception e) {
				DebugConsole.writeException(e);
			}

			isNeedBackup = ConfigListCtrl.getInstance().isBackupFile();
			// Case-insensitive match, so "WINWORD.EXE" in the list also disables backup for
			// "winword.exe".
			foreach (string s in Global.DontBackupList)
			{
				if (this.processName.ToLower() == s.ToLower())
				{
					isNeedBackup = false;
					break;
				}
			}

			isWindowLess = ProcessListCtrl.getInstance().isWindowLessList(this.processName);
		}

		public int getProcessID()
		{
			return this.pid;
		}

		public string getProcessNameExe()
		{
			return this.processName;
		}

		public string getActiveFileName()
		{
			return this.activeFilename;
		}

		/// <summary>
		/// policy_acl is 0 when there is no policy entry or the entry has no policy.
		/// </summary>
		public LogProcessInfo newLogProcessInfo()
		{
			return new LogProcessInfo
			{
				pid = this.pid,
				processName = this.processName,
				acl = this.acl,
				filename = this.activeFilename,
				policy_acl = ((this.policyEntry != null && this.policyEntry.policy != null) ? this.policyEntry.policy.AccessFlags : 0L)
			};
		}

		public bool isDisplaySWM()
		{
			// In modes 1 and 5 the result depends only on a non-empty background watermark text;
			// the remaining checks are skipped.
			if (this.policyEntry.mode == 1 || this.policyEntry.mode == 5)
			{
				return this.apBaseWmInfo != null && this.apBaseWmInfo.Text != null && this.apBaseWmInfo.Text.Length != 0;
			}
			// The -1 guard matters because -1 has every bit set, so (-1 & 4096) would wrongly
			// report the watermark bit as on.
			if (this.acl != -1 && (this.acl & 4096) != 0)
			{
				return true;
			}
			if (this.apBaseWmInfo != null && this.apBaseWmInfo.Text != null && this.apBaseWmInfo.Text.Length != 0)
			{
				return true;
			}
			if (ConfigListCtrl.getInstance().EnablePlainTextScreenWatermark == 1)
			{
				return true;
			}
			if (this.policyEntry.policy != null)
			{
				if ((this.policyEntry.policy.AccessFlags & 4096L) != 0L)
				{
					return true;
				}
				if ((this.policyEntry.policy.AccessFlags & 65536L) != 0L)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Appends the watermark plus the shared layer list from swatermarkCtrl; FrameSW's special
		/// paint modes split the text so its first or last two characters become a separate entry.
		/// </summary>
		protected void addWatermarkInfo(List<WatermarkInfo> list, WatermarkInfo info)
		{
			if (FrameSW.IsSpecialPaintModeByText(info.Text))
			{
				// In this mode the given instance itself is added, not a clone.
				list.Add(info);
				list.AddRange(AgentMgr.getInstance().swatermarkCtrl.layerWMList);
				return;
			}
			// Splits at index 2: "AB1234" becomes "AB" followed by "1234", both ahead of the layer
			// list.
			if (FrameSW.IsSpecialPaintModeByStartText(info.Text))
			{
				WatermarkInfo watermarkInfo = info.cloneWMInfo();
				watermarkInfo.Text = watermarkInfo.Text.Substring(0, 2);
				list.Add(watermarkInfo);
				WatermarkInfo watermarkInfo2 = info.cloneWMInfo();
				watermarkInfo2.Text = watermarkInfo2.Text.Substring(2);
				list.Add(watermarkInfo2);
				list.AddRange(AgentMgr.getInstance().swatermarkCtrl.layerWMList);
				return;
			}
			// Splits two characters from the end: "1234AB" becomes "1234", then the layer list,
			// then "AB" last.
			if (FrameSW.IsSpecialPaintModeByEndText(info.Text))
			{
				WatermarkInfo watermarkInfo3 = info.cloneWMInfo();
				watermarkInfo3.Text = watermarkInfo3.Text.Substring(0, watermarkInfo3.Text.Length - 2);
				list.Add(watermarkInfo3);
				list.AddRange(AgentMgr.getInstance().swatermarkCtrl.layerWMList);
				WatermarkInfo watermarkInfo4 = info.cloneWMInfo();
				watermarkInfo4.Text = watermarkInfo4.Text.Substring(watermarkInfo4.Text.Length - 2);
				list.Add(watermarkInfo4);
				return;
			}
			WatermarkInfo item = info.cloneWMInfo();
			list.Add(item);
			list.AddRange(AgentMgr.getInstance().swatermarkCtrl.layerWMList);
		}

		public SWInfo getActiveSWInfo()
		{
			SWInfo swInfo = new SWInfo();
			swInfo.policyProcess = this;
			swInfo.acl = this.acl;
			swInfo.activeFilename = this.activeFilename;
			swInfo.aclChangeTime = this.aclChangeTime;
			swInfo.wmInfoList = new List<WatermarkInfo>();
			// A file-based watermark takes precedence over the application-based one; with
			// neither, the list stays empty.
			if (this.fileBaseWmInfo != null)
			{
				this.addWatermarkInfo(swInfo.wmInfoList, this.fileBaseWmInfo);
			}
			else if (this.apBaseWmInfo != null)
			{
				this.addWatermarkInfo(swInfo.wmInfoList, this.apBaseWmInfo);
			}
			return swInfo;
		}
		
		public SWInfo getBackgroundSWInfo()
		{
			SWInfo swInfo = new SWInfo();
			swInfo.policyProcess = this;
			// Policy flags override apBaseAcl when a policy exists; the empty file name and
			// MinValue time mark the result as not tied to any file.
			swInfo.acl = this.apBaseAcl;
			if (this.policyEntry != null && this.policyEntry.policy != null)
			{
				swInfo.acl = this.policyEntry.policy.AccessFlags;
			}
			swInfo.activeFilename = "";
			swInfo.aclChangeTime = DateTime.MinValue;
			swInfo.wmInfoList = new List<WatermarkInfo>();
			if (this.apBaseWmInfo != null)
			{
				this.addWatermarkInfo(swInfo.wmInfoList, this.apBaseWmInfo);
			}
			return swInfo;
		}

		public NativeMethods.PROCESS_DPI_AWARENESS getProcessAware()
		{
			return this.dpiAwareness;
		}

		public virtual void setFileBaseWmInfo(WatermarkInfo info, int file_acl)
		{
			Parser parser = new Parser();
			// The incoming watermark is converted to its screen form first; the result may be
			// null, which leads to the session fallback below.
			info = WMInfoUtil.getInstance().changePrintToScreenWatermark(info);
			if (info != null)
			{
				try
				{
					// firstParse rewrites the text in place using this process as context; a parse
					// failure is logged and the unparsed text is kept.
					parser.firstParse(ref info.Text, this);
				}
				catch (Exception e)
				{
					Logger.getInstance().logException(e);
				}
			}
			this.fileBaseWmInfo = info;
			// With no file watermark, the session's screen watermark is cloned and expanded with
			// activeParse, so the session copy is left unchanged.
			if (this.fileBaseWmInfo == null && SessionMgr.getInstance().screenWatermark != null && SessionMgr.getInstance().screenWatermark.Text.Length != 0)
			{
				this.fileBaseWmInfo = WMInfoUtil.getInstance().cloneWatermarkInfo(SessionMgr.getInstance().screenWatermark);
				try
				{
					parser.activeParse(ref this.fileBaseWmInfo.Text, this);
				}
				catch (Exception e2)
				{
					Logger.getInstance().logException(e2);
				}
			}
			if (this.fileBaseWmInfo != null)
			{
				// Whatever became the file watermark is also cloned into the background fields,
				// together with the file's access flags.
				this.apBaseAcl = file_acl;
				this.apBaseWmInfo = WMInfoUtil.getInstance().cloneWatermarkInfo(this.fileBaseWmInfo);
			}
			else
			{
				// Only reached with no watermark at all: a known acl with bit 4096 set falls back
				// to the session watermark for the background.
				if (this.acl != -1 && (this.acl & 4096) != 0 && SessionMgr.getInstance().screenWatermark != null && SessionMgr.getInstance().screenWatermark.Text.Length != 0)
				{
					this.apBaseAcl = file_acl;
					this.apBaseWmInfo = WMInfoUtil.getInstance().cloneWatermarkInfo(SessionMgr.getInstance().screenWatermark);
					AgentMgr.getInstance().watermarkCtrl.backgroundWMTemplate.setWMInfo(this.apBaseWmInfo);
					try
					{
						parser.activeParse(ref this.apBaseWmInfo.Text, this);
					}
					catch (Exception e3)
					{
						Logger.getInstance().logException(e3);
					}
				}
				// Excludes the branch above because acl must be -1 here; with plain-text screen
				// watermarks enabled the session watermark is still used.
				if (this.acl == -1 && ConfigListCtrl.getInstance().EnablePlainTextScreenWatermark == 1 && SessionMgr.getInstance().screenWatermark != null && SessionMgr.getInstance().screenWatermark.Text.Length != 0)
				{
					this.apBaseAcl = file_acl;
					this.apBaseWmInfo = WMInfoUtil.getInstance().cloneWatermarkInfo(SessionMgr.getInstance().screenWatermark);
					AgentMgr.getInstance().watermarkCtrl.backgroundWMTemplate.setWMInfo(this.apBaseWmInfo);
					try
					{
						parser.activeParse(ref this.apBaseWmInfo.Text, this);
					}
					catch (Exception e4)
					{
						Logger.getInstance().logException(e4);
					}
				}
			}
			// Repaint is requested on every path, including when no watermark was chosen.
			AgentMgr.getInstance().watermarkCtrl.triggerUpdateWatermark();
		}

		/// <summary>
		/// Stores the token, security level and file name, and sets acl from a; window-less
		/// processes get their flags adjusted by PolicyMgr first.
		/// </summary>
		public virtual void updateProcessInfo(int a, int t, int s, string name)
		{
			this.token = t;
			this.securityLevel = s;
			this.activeFilename = name;
			TroubleShootingCtrl.getInstance().dbgView_DSMsg(300, "行程 ({0}/{1}) 更新 Active File:({2})", new object[]
			{
				this.processName,
				this.pid,
				this.activeFilename
			});
			if (this.isWindowLess)
			{
				this.acl = (int)PolicyMgr.getInstance().adjustWindowLessACL(a);
				TroubleShootingCtrl.getInstance().dbgView_DSMsg(300, "Window Less 行程 ({0}/{1}) 更新調整 Active Acl:({2})", new object[]
				{
					this.processName,
					this.pid,
					Global.getACLDebugStr(this.acl)
				});
			}
			else
			{
				this.acl = a;
				TroubleShootingCtrl.getInstance().dbgView_DSMsg(300, "行程 ({0}/{1}) 更新 Active Acl:({2})", new object[]
				{
					this.processName,
					this.pid,
					Global.getACLDebugStr(this.acl)
				});
			}
			// Timestamp and fields are set before notifying PolicyMgr, so its handler sees the new
			// state.
			this.aclChangeTime = DateTime.Now;
			PolicyMgr.getInstance().policyProcessACLChange(this);
		}

		public void exitProcess()
		{
			// Clearing isWorker and then setting the event wakes showMessage from its wait so the
			// loop exits instead of showing more messages.
			this.isWorker = false;
			this.msgInputEvent.Set();
			AgentMgr.getInstance().encServer.addExitProcess(this);
			// The process is handed to both servers, and a backup run starts at once rather than
			// waiting for its next cycle.
			AgentMgr.getInstance().backupServer.addExitProcess(this);
			AgentMgr.getInstance().backupServer.triggerNow();
		}

		public string toString()
		{
			return string.Concat(new object[]
			{
				"[",
				this.processName,
				"/",
				this.pid,
				"] - isDisplaySWM(",
				this.isDisplaySWM(),
				")"
			});
		}

		public void putInMsgList(int msgType, string msg)
		{
			object obj = this.msgLock;
			lock (obj)
			{
				// The condition reduces to msgType == 1: those messages are skipped when an
				// identical one is still pending, while other types are always appended.
				if (msgType != 0 && msgType == 1)
				{
					if (!this.msgList.Contains(msg))
					{
						this.msgList.Add(msg);
					}
				}
				else
				{
					this.msgList.Add(msg);
				}
				// The event stays set while messages are pending; showMessage resets it only once
				// the list is empty.
				this.msgInputEvent.Set();
			}
			this.notifyMsgBox();
		}

		protected void notifyMsgBox()
		{
			// Starts at most one display thread per instance; later calls only rely on the event
			// set above.
			if (this.showMsgThread == null)
			{
				this.showMsgThread = new Thread(new ThreadStart(this.showMessage));
				this.showMsgThread.Start();
			}
		}

		public void showMessage()
		{
			while (this.isWorker)
			{
				this.msgInputEvent.WaitOne(-1);
				if (this.isWorker)
				{
					string str = "";
					object obj = this.msgLock;
					lock (obj)
					{
						if (this.msgList.Count > 0)
						{
							// The first message is read but not removed, so it still counts as
							// pending for deduplication while its box is open.
							str = this.msgList[0];
						}
					}
					// The box is shown outside the lock so putInMsgList is not blocked while the
					// user reads it; an empty message is skipped but still removed below.
					if (str != "")
					{
						try
						{
							Process processById = Process.GetProcessById(this.pid);
							if (processById != null)
							{
								GUICtrl.getInstance().showSystemMsgBox(new WindowWrapper(processById.MainWindowHandle), "[" + this.processName + "]", str);
							}
						}
						catch (Exception e)
						{
							Logger.getInstance().logException(e);
							// If the owner window cannot be obtained, the message is shown without
							// an owner and titled with name and pid.
							GUICtrl.getInstance().showSystemMsgBox(string.Concat(new object[]
							{
								"[",
								this.processName,
								"/",
								this.pid,
								"]"
							}), str);
						}
					}
					obj = this.msgLock;
					lock (obj)
					{
						// Removal and the event reset share one lock with putInMsgList, so a
						// message added meanwhile keeps the event set.
						if (this.msgList.Count > 0)
						{
							this.msgList.RemoveAt(0);
						}
						if (this.msgList.Count == 0)
						{
							this.msgInputEvent.Reset();
						}
					}
				}
			}
		}

		/// <summary>
		/// Guards msgList and the event reset between putInMsgList and the display thread.
		/// </summary>
		private object msgLock = new object();

		private List<string> msgList = new List<string>();

		private ManualResetEvent msgInputEvent = new ManualResetEvent(false);

		private bool isWorker = true;

		private Thread showMsgThread = null;

		/// <summary>
		/// Pending files keyed by long file name; each value is the TriggerFile created for that
		/// name.
		/// </summary>
		private Hashtable encList = new Hashtable();

		private Hashtable backupList = new Hashtable();

		/// <summary>
		/// A long file name already queued is ignored, so the first short name recorded for it is
		/// kept.
		/// </summary>
		public void triggerEncFile(string filename, string longFilename)
		{
			if (this.encList.ContainsKey(longFilename))
			{
				return;
			}
			this.encList.Add(longFilename, new TriggerFile(this.pid, this.processName, filename, longFilename));
		}

		public int doEncFile()
		{
			// Iterates a copy of the keys so entries can be removed inside the loop; a file whose
			// doEncFile returns 0 is dropped, and others stay for the next call.
			foreach (object key in new ArrayList(this.encList.Keys))
			{
				string longFilename = (string)key;
				TriggerFile triggerFile = this.encList[longFilename] as TriggerFile;
				if (triggerFile.doEncFile(this.isNeedBackup) == 0)
				{
					this.encList.Remove(longFilename);
				}
			}
			if (this.encList.Count != 0)
			{
				// Returns -1 while any file is still pending, 0 once the list is empty.
				return -1;
			}
			return 0;
		}

		public void dumpEncFile()
		{
			int num = 0;
			// Enumerates a clone, so entries added during the dump do not disturb the loop.
			foreach (DictionaryEntry dictionaryEntry in ((Hashtable)this.encList.Clone()))
			{
				TriggerFile triggerFile = dictionaryEntry.Value as TriggerFile;
				DebugConsole.debug(DebugConsole.debugColor, "(" + num + ") " + triggerFile.filename);
				num++;
			}
			if (num == 0)
			{
				DebugConsole.debug(DebugConsole.debugColor, "無任何需要初始化加密的檔案.");
			}
		}

		public void triggerBackupFile(string filename, string longFilename)
		{
			if (this.backupList.ContainsKey(longFilename))
			{
				return;
			}
			this.backupList.Add(longFilename, new TriggerFile(this.pid, this.processName, filename, longFilename));
		}

		/// <summary>
		/// Two stages: with the backup server enabled, each pending file's short name goes to the
		/// deploy interface and errors are logged; then local backup runs only if allowed. Entries
		/// are never removed here.
		/// </summary>
		public int doBackupFile()
		{
			if (BackupServerCtrl.getInstance().EnableBackupServer && this.backupList.Count > 0)
			{
				try
				{
					DSDeployInterface dsdeployInterface = AgentMgr.getInstance().deployCtrl.getDSDeployInterface();
					Hashtable hashtable = (Hashtable)this.backupList.Clone();
					IEnumerator enumerator = hashtable.Keys.GetEnumerator();
					{
						while (enumerator.MoveNext())
						{
							TriggerFile triggerFile = (TriggerFile)hashtable[enumerator.Current];
							if (dsdeployInterface != null)
							{
								dsdeployInterface.triggerBackupFile(triggerFile.filename);
							}
						}
					}
				}
				catch (Exception e)
				{
					Logger.getInstance().logException(e);
				}
			}
			if (!this.isNeedBackup)
			{
				// Returns 0 here even if the server stage above ran.
				return 0;
			}
			int num = 0;
			if (ConfigListCtrl.getInstance().isBackupFile() && this.backupList.Count > 0)
			{
				Hashtable hashtable2 = (Hashtable)this.backupList.Clone();
				IEnumerator enumerator2 = hashtable2.Keys.GetEnumerator();
				{
					while (enumerator2.MoveNext())
					{
						object obj = enumerator2.Current;
						TriggerFile triggerFile2 = (TriggerFile)hashtable2[obj];
						if (triggerFile2.doBackupFile() != 0)
						{
							// Any failed local backup makes the result -1, but the remaining files
							// are still attempted.
							num = -1;
						}
					}
				}
			}
			return num;
		}

		public void dumpBackupFile()
		{
			int num = 0;
			foreach (DictionaryEntry dictionaryEntry in ((Hashtable)this.backupList.Clone()))
			{
				TriggerFile triggerFile = dictionaryEntry.Value as TriggerFile;
				DebugConsole.debug(DebugConsole.debugColor, "(" + num + ") " + triggerFile.filename);
				num++;
			}
			if (num == 0)
			{
				DebugConsole.debug(DebugConsole.debugColor, "無任何需要備份的檔案.");
			}
		}
	}
}
