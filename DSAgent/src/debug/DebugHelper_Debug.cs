/*
 * Provides the console debug commands that fetch, unpack, launch and later remove troubleshooting
 * tools in the agent's working folders. Each tool command first checks whether a process of that
 * name is already running. If not, it calls debug_download, which reuses a cached file in the
 * working temp folder or fetches it first from the server the agent is configured for and then
 * from Lanmeno_Download_Url. Zip packages are extracted by unZipFile into the working config
 * folder, and one of the debug_start overloads launches the executable. debug_clean works the
 * other way: it kills the tool processes and then deletes the cached zips and extracted folders.
 */
using System;
using System.Windows.Forms;
using System.IO;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.debug.tools;
using DSShared.com.lanmeno.dsclient.configuration;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.sessionfile;
using System.Diagnostics;
using System.Management;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.mode.online;
using DSAgent.com.lanmeno.dsclient.agent.mode.offline;
using DSShared.com.lanmeno.dsclient.intf.dlp.server;
using ClientStub_CSharp.com.lanmeno.clientstub.dlp;
using ClientStub_CSharp.com.lanmeno.clientstub.dlp.request;
using ClientStub_CSharp.com.lanmeno.clientstub.org;
using ClientStub_CSharp.com.lanmeno.clientstub.server;
using ClientStub_CSharp.com.lanmeno.clientstub.server.request;
using DSAgent.com.lanmeno.dsclient.agent.form.dlp.fs;

namespace DSAgent.com.lanmeno.dsclient.debug
{
	/// <summary>
	/// Stateless static helper; the only shared state is the two download location strings and the
	/// temp and config folders that the Global methods resolve.
	/// </summary>
	public class DebugHelper_Debug
	{
		/// <summary>
		/// Base address for the fallback download; debug_download_from_Lanmeno appends the bare
		/// file name to it, so it must end with a slash.
		/// </summary>
		private static string Lanmeno_Download_Url = "http://download-server.example/download/tools/";
		private static string DS_Config5_Url       = "/clientconfig5/tools/";

		/// <summary>
		/// Returns the first process whose name matches (the name without ".exe"), or null when
		/// none is running; any other processes with the same name are ignored.
		/// </summary>
		protected static Process checkProcess(string processName)
		{
			Process[] ps = Process.GetProcessesByName(processName);
			foreach (Process p in ps)
			{
				return p;
			}

			return null;
		}

		protected static Process checkDSTSTool()
		{
			return checkProcess("DSTroubleShootingTool");
		}

		protected static Process checkProcmon()
		{
			return checkProcess("Procmon");
		}

		protected static Process checkFileSpy()
		{
			return checkProcess("FileSpy");
		}

		protected static Process checkDbgview()
		{
			return checkProcess("Dbgview");
		}

        /// <summary>
        /// Removes each cached zip and extracted folder in its own try block, so a locked file only
        /// logs an exception and does not stop the remaining deletions. debug_clean calls it only
        /// after the matching processes have been killed.
        /// </summary>
        protected static void cleanDSTSTool_Path()
        {
            try
            {
                string zipfile = Global.getWorkingTempFile("DSTSTool.zip");
                if (File.Exists(zipfile))
                {
                    File.Delete(zipfile);
                }
            }
            catch (Exception e)
            {
                DebugConsole.writeException(e);
            }

            try
            {
                string zippath = Global.getWorkingConfigDirFile("DSTSTool");

                if (Directory.Exists(zippath))
                {
                    // Directory.Delete without the recursive flag throws on a non-empty folder, so
                    // the contents are cleared first.
                    Global.CleanDirectory(zippath);
                    Directory.Delete(zippath);
                }
            }
            catch (Exception e)
            {
                DebugConsole.writeException(e);
            }

            //===============================================
            try
            {
                string zipfile = Global.getWorkingTempFile("TotalCmd.zip");
                if (File.Exists(zipfile))
                {
                    File.Delete(zipfile);
                }
            }
            catch (Exception e)
            {
                DebugConsole.writeException(e);
            }

            try
            {
                string zippath = Global.getWorkingConfigDirFile("TotalCmd");

                if (Directory.Exists(zippath))
                {
                    Global.CleanDirectory(zippath);
                    Directory.Delete(zippath);
                }
            }
            catch (Exception e)
            {
                DebugConsole.writeException(e);
            }



            //===============================================
            try
            {
                string zipfile = Global.getWorkingTempFile("API_Monitor.zip");
                if (File.Exists(zipfile))
                {
                    File.Delete(zipfile);
                }
            }
            catch (Exception e)
            {
                DebugConsole.writeException(e);
            }
        }

		/// <summary>
		/// Kills every process with this name, one at a time, and returns true once none is left or
		/// false if the user gives up. A failed Kill waits for a key press: N aborts, and any other
		/// key retries the same lookup.
		/// </summary>
		public static bool stopProcess(string processName)
		{
			Process p;
			// The lookup is repeated after every Kill, so the loop ends only when
			// GetProcessesByName returns no match; several instances are handled by several
			// passes.
			while ((p = checkProcess(processName)) != null)
			{
				try
				{
					DebugConsole.debug(DebugConsole.debugColor, "停止 ({0}/{1}) ...", p.ProcessName + ".exe", p.Id );
					p.Kill();
				}
				catch (Exception e) 
				{
					DebugConsole.writeException(e);
					DebugConsole.debug(DebugConsole.debugColor, "[錯誤] 無法停止 ({0}/{1})", p.ProcessName + ".exe", p.Id);
					DebugConsole.debug(DebugConsole.debugColor, "請按任意鍵重試... (N:停止)");
					// Console.ReadKey blocks, so this method needs an interactive console whenever
					// a Kill fails.
					ConsoleKeyInfo ck = Console.ReadKey();
					switch (ck.Key)
					{
						case ConsoleKey.N:
							DebugConsole.debug(DebugConsole.debugColor, "己停止清除動作.");
							return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Empties the working temp folder, which is also the download cache, so the next
		/// debug_download has to fetch every file again.
		/// </summary>
		public static void debug_clean_temp()
		{
			try
			{
				// An empty file name makes getWorkingTempFile give the temp folder path that
				// CleanDirectory works on.
				string chkFolder = Global.getWorkingTempFile ("");
				DebugConsole.debug(DebugConsole.debugColor, "開始清除 {0} ...", chkFolder);
				Global.CleanDirectory(chkFolder);
				DebugConsole.debug(DebugConsole.debugColor, "清除完成 {0}.", chkFolder );
			}
			catch (Exception e)
			{
				DebugConsole.writeException(e);
			}
		}

		/// <summary>
		/// Stops the tools in a fixed order and returns at the first one the user refuses to retry,
		/// so the file cleanup runs only when every listed process has been stopped.
		/// </summary>
		public static void debug_clean()
		{
			DebugConsole.debug(DebugConsole.debugColor, "正在停止 DS Trouble Shooting Tool...");
			if (!stopProcess("DSTroubleShootingTool"))
			{
				return;
			}
			if (!stopProcess("Procmon"))
			{
				return;
			}
			if (!stopProcess("FileSpy"))
			{
				return;
			}
			if (!stopProcess("TOTALCMD"))
			{
				return;
			}
            if (!stopProcess("apimonitor-x86"))
            {
                return;
            }
            if (!stopProcess("apimonitor-x64"))
            {
                return;
            }
			// Reached only after all six stopProcess calls have returned true, so the files being
			// deleted are not held open by those tools.
			DebugConsole.debug(DebugConsole.debugColor, "正在清除 DS Trouble Shooting Tool...");
			cleanDSTSTool_Path();
			DebugConsole.debug(DebugConsole.debugColor, "[完成] 己清除 DS Trouble Shooting Tool.");
		}

		/// <summary>
		/// Opens the file-system tree view on its own thread through FSTreeViewShowThread and
		/// returns at once.
		/// </summary>
		public static void debug_FSView()
		{
			FSTreeViewShowThread fsShow = new FSTreeViewShowThread();
			fsShow.startThread();
		}

		/// <summary>
		/// Does nothing when the tool is already running. Otherwise it downloads and extracts the
		/// package if needed and starts the executable through the plain Process.Start path
		/// (isAdmin false).
		/// </summary>
		public static void debug_DSTSTool()
		{
			Process p = checkDSTSTool();
			if (p != null)
			{
				DebugConsole.debug(DebugConsole.debugColor, "DS Trouble Shooting Tool 己經啟動. ({0}/{1})", p.ProcessName + ".exe", p.Id);
				return;
			}
			// The download is reused from the temp cache, but unZipFile still extracts it again on
			// every call and overwrites the files already there.
			debug_download_DSTSTool();

			debug_start_DSTSTool();
		}

        /// <summary>
        /// The x86 and x64 commands share one API_Monitor.zip package and differ only in the
        /// process they check for and the executable they start.
        /// </summary>
        public static void debug_ApiMonitorX86()
        {
            Process p = checkProcess("apimonitor-x86");
            if (p != null)
            {
                DebugConsole.debug(DebugConsole.debugColor, "Api Monitor x86 己經啟動. ({0}/{1})", p.ProcessName + ".exe", p.Id);
                return;
            }
            debug_download_ApiMonitor();

            debug_start_ApiMonitorX86();
        }


        public static void debug_ApiMonitorX64()
        {
            Process p = checkProcess("apimonitor-x64");
            if (p != null)
            {
                DebugConsole.debug(DebugConsole.debugColor, "Api Monitor x64 己經啟動. ({0}/{1})", p.ProcessName + ".exe", p.Id);
                return;
            }
            debug_download_ApiMonitor();

            debug_start_ApiMonitorX64();
        }

        /// <summary>
        /// Both Spy++ commands also share the Spy++.zip package; only the process name and the x86
        /// or x64 subfolder differ.
        /// </summary>
        public static void debug_Spy__X86()
        {
            Process p = checkProcess("spyxx");
            if (p != null)
            {
                DebugConsole.debug(DebugConsole.debugColor, "Spy++ x86 己經啟動. ({0}/{1})", p.ProcessName + ".exe", p.Id);
                return;
            }
            debug_download_Spy__();

            debug_start_Spy__X86();
        }

        public static void debug_Spy__X64()
        {
            Process p = checkProcess("spyxx_amd64");
            if (p != null)
            {
                DebugConsole.debug(DebugConsole.debugColor, "Spy++ x64 己經啟動. ({0}/{1})", p.ProcessName + ".exe", p.Id);
                return;
            }
            debug_download_Spy__();

            debug_start_Spy__X64();
        }

		/// <summary>
		/// Process Monitor has no package of its own; it is started from the tools folder inside
		/// the extracted DSTSTool package.
		/// </summary>
		public static void debug_Procmon()
		{
			Process p = checkProcmon();
			if (p != null)
			{
				DebugConsole.debug(DebugConsole.debugColor, "Process Monitor 己經啟動. ({0}/{1})", p.ProcessName + ".exe", p.Id);
				return;
			}
			debug_download_DSTSTool();

			debug_start(Global.getWorkingConfigDirFile("DSTSTool\\tools\\Procmon.exe"), true);
		}

		/// <summary>
		/// Also taken from the DSTSTool package; isX64System picks between the x64 and Win32
		/// builds, which sit in separate subfolders.
		/// </summary>
		public static void debug_FileSpy()
		{
			Process p = checkFileSpy();
			if (p != null)
			{
				DebugConsole.debug(DebugConsole.debugColor, "FileSpy 己經啟動. ({0}/{1})", p.ProcessName + ".exe", p.Id);
				return;
			}
			debug_download_DSTSTool();
			if ( GUtilCtrl.getInstance().isX64System() )
			{
				debug_start(Global.getWorkingConfigDirFile("DSTSTool\\tools\\filespy\\x64\\FileSpy.exe"), true);
			}
			else
			{
				debug_start(Global.getWorkingConfigDirFile("DSTSTool\\tools\\filespy\\Win32\\FileSpy.exe"), true);
			}
		}

		public static void debug_Dbgview()
		{
			Process p = checkDbgview();
			if (p != null)
			{
				DebugConsole.debug(DebugConsole.debugColor, "Dbgview 己經啟動. ({0}/{1})", p.ProcessName + ".exe", p.Id);
				return;
			}
			debug_download_DSTSTool();

			debug_start(Global.getWorkingConfigDirFile("DSTSTool\\tools\\Dbgview.exe"), true);
		}

		/// <summary>
		/// Starts the x86 debugger when it is already installed; otherwise it downloads the
		/// installer and runs it, so a later call is needed to start the debugger itself.
		/// </summary>
		public static void debug_WinDbgX86()
		{
			string chkExe = null;
			// On a 64-bit system the x86 install lands under the (x86) program folder, so the
			// expected path depends on the system bitness.
			if ( GUtilCtrl.getInstance().isX64System() )
			{
				chkExe = Environment.ExpandEnvironmentVariables("%ProgramFiles(x86)%\\Debugging Tools for Windows (x86)\\windbg.exe");
			}
			else
			{
				chkExe = Environment.ExpandEnvironmentVariables("%ProgramFiles%\\Debugging Tools for Windows (x86)\\windbg.exe");
			}

			// Only the existence of the executable decides between launching and installing; the
			// version is not checked.
			if (!File.Exists(chkExe))
			{
				debug_download("dbg_x86.msi");
				string chkInstall = Global.getWorkingTempFile("dbg_x86.msi");
				string msiexec = null, arguments = null;
				if (File.Exists(chkInstall))
				{
					msiexec = Environment.ExpandEnvironmentVariables("%windir%\\system32\\msiexec.exe");
					// The installer path is quoted so that spaces in the temp folder path do not
					// split the argument for msiexec's /i option.
					arguments = "/i \"" + chkInstall + "\"";

					debug_start(msiexec, arguments, true);
				}
				else
				{
					DebugConsole.debug(DebugConsole.debugColor, "[錯誤] 無法下載 dbg_x86.msi, 無法進行安裝.");
				}
			}
			else
			{
				debug_start(chkExe, false);
			}
		}

		/// <summary>
		/// Same install-or-launch flow as debug_WinDbgX86, but the path is fixed under
		/// %SystemDrive%\Program Files, whatever the system bitness.
		/// </summary>
		public static void debug_WinDbgX64()
		{
			string chkExe = Environment.ExpandEnvironmentVariables("%SystemDrive%\\Program Files\\Debugging Tools for Windows (x64)\\windbg.exe");

			if (!File.Exists(chkExe))
			{
				debug_download("dbg_x64.msi");
				string chkInstall = Global.getWorkingTempFile("dbg_x64.msi");
				string msiexec = null, arguments = null;
				if (File.Exists(chkInstall))
				{
					msiexec = Environment.ExpandEnvironmentVariables("%windir%\\system32\\msiexec.exe");
					arguments = "/i \"" + chkInstall + "\"";

					debug_start(msiexec, arguments, true);
				}
				else
				{
					DebugConsole.debug(DebugConsole.debugColor, "[錯誤] 無法下載 dbg_x64.msi, 無法進行安裝.");
				}
			}
			else
			{
				debug_start(chkExe, false);
			}
		}

		public static void debug_taskmgr()
		{
			debug_start ( Environment.ExpandEnvironmentVariables("%windir%\\system32\\taskmgr.exe"), true);
		}

		public static void debug_cmd()
		{
			debug_start ( Environment.ExpandEnvironmentVariables("%windir%\\system32\\cmd.exe"), true);
		}

		/// <summary>
		/// Unlike the other tool commands, this one has no running-process check, so every call
		/// extracts the package again and starts another instance.
		/// </summary>
		public static void debug_TotalCmd()
		{
			debug_download_TotalCmd();
			debug_start_TotalCmd();
		}

		/// <summary>
		/// The download is a bare executable, not a zip, so it is started straight from the temp
		/// folder. AnyDesk_Helper.startCheckRun is called only after debug_start has returned.
		/// </summary>
		public static void debug_AnyDesk()
		{
			Process p = checkProcess("AnyDesk");
			if (p != null)
			{
				DebugConsole.debug(DebugConsole.debugColor, "AnyDesk 己經啟動. ({0}/{1})", p.ProcessName + ".exe", p.Id);
				return;
			}
			debug_download_AnyDesk();
			string anydesk_exe = Global.getWorkingTempFile("AnyDesk.exe");

			debug_start(anydesk_exe, true);

			// Runs even when debug_start has reported a missing file or a failed launch, because
			// debug_start does not return a result.
			AnyDesk_Helper anyDeskEP = new AnyDesk_Helper(anydesk_exe);
			anyDeskEP.startCheckRun();
		}

		/// <summary>
		/// After extraction, TeamViewer_Helper.setTeamViewerPassword is called before the
		/// executable starts, so that step must stay ahead of debug_start.
		/// </summary>
		public static void debug_TeamViewer10()
		{
			Process p = checkProcess("TeamViewer");
			if (p != null)
			{
				DebugConsole.debug(DebugConsole.debugColor, "TeamViewer 己經啟動. ({0}/{1})", p.ProcessName + ".exe", p.Id);
				return;
			}
			debug_download_TeamViewer10();
			string tv10_exe = Global.getWorkingConfigDirFile("TeamViewer10\\TeamViewer.exe");

			TeamViewer_Helper tvEP = new TeamViewer_Helper(tv10_exe);
			tvEP.setTeamViewerPassword();

			debug_start(tv10_exe, true);
		}

		/// <summary>
		/// Checks that the file exists and then launches it without arguments. It never throws: a
		/// missing file or a failed launch is only logged to the console and to Logger.
		/// </summary>
		public static void debug_start(string exe_fullpath, bool isAdmin)
		{
			FileInfo chkFile = new FileInfo(exe_fullpath);
			if (!chkFile.Exists)
			{
				DebugConsole.debug(DebugConsole.debugColor, "[錯誤] 路徑不存在 {0}, 無法執行.", exe_fullpath);
				return;
			}

			try
			{
				DebugConsole.debug(DebugConsole.debugColor, "啟動 {0} 中...", exe_fullpath);
				// With isAdmin true, the launch goes to SessionFileMgr for the agent's current UI
				// mode, which receives the file name, the full path and empty arguments.
				if ( isAdmin )
				{
                    SessionFileMgr.getInstance(AgentMgr.getInstance().uiMode.getUIMode()).startProcess(chkFile.Name, exe_fullpath, "");
				}
				else
				{
					// Only the bare file name is passed, with the working directory set to the
					// file's folder, so the launch relies on the file being found from that
					// folder.
					System.Diagnostics.Process.Start(
						new ProcessStartInfo()
						{
							FileName = chkFile.Name,
							WorkingDirectory = chkFile.Directory.FullName
						}
					);
				}
			}
			catch(Exception e)
			{
                Logger.getInstance().logException( e );
				DebugConsole.writeException(e);
				DebugConsole.debug(DebugConsole.debugColor, "[錯誤] 啟動 {0} 失敗.", exe_fullpath);
			}
		}

        /// <summary>
        /// Same as debug_start, except that with isAdmin true the given procToken is also passed to
        /// SessionFileMgr.startProcessWithProcToken; the plain launch path ignores procToken.
        /// </summary>
        public static void debug_startWithProcToken(string procToken, string exe_fullpath, bool isAdmin)
        {
            FileInfo chkFile = new FileInfo(exe_fullpath);
            if (!chkFile.Exists)
            {
                DebugConsole.debug(DebugConsole.debugColor, "[錯誤] 路徑不存在 {0}, 無法執行.", exe_fullpath);
                return;
            }

            try
            {
                DebugConsole.debug(DebugConsole.debugColor, "啟動 {0} 中...", exe_fullpath);
                if (isAdmin)
                {
                    SessionFileMgr.getInstance(AgentMgr.getInstance().uiMode.getUIMode()).startProcessWithProcToken(procToken, chkFile.Name, exe_fullpath, "");
                }
                else
                {
                    System.Diagnostics.Process.Start(
                        new ProcessStartInfo()
                        {
                            FileName = chkFile.Name,
                            WorkingDirectory = chkFile.Directory.FullName
                        }
                    );
                }
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                DebugConsole.writeException(e);
                DebugConsole.debug(DebugConsole.debugColor, "[錯誤] 啟動 {0} 失敗.", exe_fullpath);
            }
        }

        /// <summary>
        /// Same as debug_start, except that with isAdmin true the pid is passed to
        /// SessionFileMgr.startProcessWithPID; the plain launch path ignores it.
        /// </summary>
        public static void debug_startWithPID(int pid, string exe_fullpath, bool isAdmin)
        {
            FileInfo chkFile = new FileInfo(exe_fullpath);
            if (!chkFile.Exists)
            {
                DebugConsole.debug(DebugConsole.debugColor, "[錯誤] 路徑不存在 {0}, 無法執行.", exe_fullpath);
                return;
            }

            try
            {
                DebugConsole.debug(DebugConsole.debugColor, "啟動 {0} 中...", exe_fullpath);
                if (isAdmin)
                {
                    SessionFileMgr.getInstance(AgentMgr.getInstance().uiMode.getUIMode()).startProcessWithPID(pid, chkFile.Name, exe_fullpath, "");
                }
                else
                {
                    System.Diagnostics.Process.Start(
                        new ProcessStartInfo()
                        {
                            FileName = chkFile.Name,
                            WorkingDirectory = chkFile.Directory.FullName
                        }
                    );
                }
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                DebugConsole.writeException(e);
                DebugConsole.debug(DebugConsole.debugColor, "[錯誤] 啟動 {0} 失敗.", exe_fullpath);
            }
        }

		/// <summary>
		/// Overload that forwards an argument string on both launch paths; the WinDbg install
		/// commands use it to pass msiexec's /i option.
		/// </summary>
		public static void debug_start(string exe_fullpath, string arguments, bool isAdmin)
		{
			FileInfo chkFile = new FileInfo(exe_fullpath);
			if (!chkFile.Exists)
			{
				DebugConsole.debug(DebugConsole.debugColor, "[錯誤] 路徑不存在 {0}, 無法執行.", exe_fullpath);
				return;
			}

			try
			{
				DebugConsole.debug(DebugConsole.debugColor, "啟動 {0} 中...", exe_fullpath);
				if ( isAdmin )
				{
					SessionFileMgr.getInstance(AgentMgr.getInstance().uiMode.getUIMode()).startProcess(chkFile.Name, exe_fullpath, arguments);
				}
				else
				{
					System.Diagnostics.Process.Start(
						new ProcessStartInfo()
						{
							FileName = chkFile.Name,
							Arguments = arguments,
							WorkingDirectory = chkFile.Directory.FullName
						}
					);
				}
			}
			catch(Exception e)
			{
                Logger.getInstance().logException(e);
				DebugConsole.writeException(e);
				DebugConsole.debug(DebugConsole.debugColor, "[錯誤] 啟動 {0} 失敗.", exe_fullpath);
			}
		}

		/// <summary>
		/// Unlike the other start helpers, this one uses isAdmin false, so the troubleshooting tool
		/// runs through a direct Process.Start.
		/// </summary>
		public static void debug_start_DSTSTool()
		{
			debug_start(Global.getWorkingConfigDirFile("DSTSTool\\DSTroubleShootingTool.exe"), false);
		}

        public static void debug_start_ApiMonitorX86()
        {
            debug_start(Global.getWorkingConfigDirFile("API_Monitor\\apimonitor-x86.exe"), true);
        }

        public static void debug_start_ApiMonitorX64()
        {
            debug_start(Global.getWorkingConfigDirFile("API_Monitor\\apimonitor-x64.exe"), true);
        }

        public static void debug_start_Spy__X86()
        {
            debug_start(Global.getWorkingConfigDirFile("Spy++\\x86\\spyxx.exe"), true);
        }

        public static void debug_start_Spy__X64()
        {
            debug_start(Global.getWorkingConfigDirFile("Spy++\\x64\\spyxx_amd64.exe"), true);
        }

		public static void debug_start_TotalCmd()
		{
			debug_start(Global.getWorkingConfigDirFile("TotalCmd\\TotalCmd.exe"), true);
		}

		public static void debug_download_AnyDesk()
		{
			debug_download("AnyDesk.exe");
		}

		/// <summary>
		/// Every download_X helper that ends in a zip follows the same pattern: it fetches the zip,
		/// extracts it into the working config folder and reports the tool's subfolder. Nothing
		/// happens when the download gave null.
		/// </summary>
		public static void debug_download_TeamViewer10()
		{
			string zipFile = debug_download("TeamViewer10.zip");
			string unZipPath = Global.getWorkingConfigDirFile("");
			if (zipFile != null && File.Exists(zipFile))
			{
				DebugConsole.debug(DebugConsole.debugColor, "開始解壓 {0} ...", zipFile);
				if (unZipFile(zipFile, unZipPath))
				{
					DebugConsole.debug(DebugConsole.debugColor, "TeamViewer 10 己安裝至: {0}", unZipPath + "TeamViewer10");
				}
			}

		}

        public static void debug_download_TotalCmd()
        {
            string zipFile = debug_download("TotalCmd.zip");
            string unZipPath = Global.getWorkingConfigDirFile("");
            if (zipFile != null && File.Exists(zipFile))
            {
                DebugConsole.debug(DebugConsole.debugColor, "開始解壓 {0} ...", zipFile);
                if (unZipFile(zipFile, unZipPath))
                {
                    DebugConsole.debug(DebugConsole.debugColor, "Total Cmd 己安裝至: {0}", unZipPath + "TotalCmd");
                }
            }

        }

		public static void debug_download_DSTSTool()
		{
			string zipFile = debug_download("DSTSTool.zip");
			// Zip entries carry their own top-level folder (here DSTSTool), so the extraction root
			// is the config folder itself and not a tool subfolder.
			string unZipPath = Global.getWorkingConfigDirFile("");
			if (zipFile != null && File.Exists(zipFile))
			{
				DebugConsole.debug(DebugConsole.debugColor, "開始解壓 {0} ...", zipFile);
				if (unZipFile(zipFile, unZipPath))
				{
					DebugConsole.debug(DebugConsole.debugColor, "DS Trouble Shooting Tool 己安裝至: {0}", unZipPath + "DSTSTool");
				}
			}
		}

        public static void debug_download_ApiMonitor()
        {
            string zipFile = debug_download("API_Monitor.zip");
            string unZipPath = Global.getWorkingConfigDirFile("");
            if (zipFile != null && File.Exists(zipFile))
            {
                DebugConsole.debug(DebugConsole.debugColor, "開始解壓 {0} ...", zipFile);
                if (unZipFile(zipFile, unZipPath))
                {
                    DebugConsole.debug(DebugConsole.debugColor, "API Monitor 己安裝至: {0}", unZipPath + "API_Monitor");
                }
            }
        }

        public static void debug_download_Spy__()
        {
            string zipFile = debug_download("Spy++.zip");
            string unZipPath = Global.getWorkingConfigDirFile("");
            if (zipFile != null && File.Exists(zipFile))
            {
                DebugConsole.debug(DebugConsole.debugColor, "開始解壓 {0} ...", zipFile);
                if (unZipFile(zipFile, unZipPath))
                {
                    DebugConsole.debug(DebugConsole.debugColor, "Spy++ 己安裝至: {0}", unZipPath + "Spy++");
                }
            }
        }
		/// <summary>
		/// Returns the local temp path of the file, or null when neither source produced it. For
		/// example, "DSTSTool.zip" is looked up in the temp folder, then requested from the
		/// configured server, then from the fallback address.
		/// </summary>
		public static string debug_download(String filename)
		{
			String downloadFilePath = Global.getWorkingTempFile(filename);

			// A file already present in the temp folder is reused without any download, so a
			// cached file stays in use until debug_clean or debug_clean_temp deletes it.
			if (!File.Exists(downloadFilePath) )
			{
				debug_download_from_DS(filename);
			}

			// The fallback source is tried only when the first download left no file; errors in
			// either source are only logged, never thrown.
			if (!File.Exists(downloadFilePath))
			{
				debug_download_from_Lanmeno(filename);
			}
			
			if (File.Exists(downloadFilePath))
			{
				return downloadFilePath;
			}
			return null;
		}

		/// <summary>
		/// Takes the server address, port and web path from the agent's current mode: the live
		/// connection when online, or plFile when offline. Any other mode logs an error and
		/// downloads nothing.
		/// </summary>
		public static void debug_download_from_DS(String filename)
		{
			String downloadServerIP = "";
			int downloadServerPort  = 0;
			String downloadServerWebpath = "";

			//取得目前的 UI Mode.
			if (AgentMgr.getInstance() is OnlineAM) 
            {
				//Online
				OnlineAM oam = (OnlineAM)AgentMgr.getInstance();
				// Online mode uses the address, port and web path of the server the agent is
				// connected to.
				downloadServerIP     = oam.connectServerIP;
				downloadServerPort   = oam.connectServerPort;
				downloadServerWebpath= oam.webPath;

            }
            else if( AgentMgr.getInstance() is OfflineAM )
            {
				//Offline
				OfflineAM oam = (OfflineAM)AgentMgr.getInstance();
				// Offline mode reads the same three values from plFile.
				downloadServerIP     = oam.plFile.dlpIP;
				downloadServerPort   = oam.plFile.dlpPort;
				downloadServerWebpath= oam.plFile.getWebPath();
            }
			else
			{
				DebugConsole.debug(DebugConsole.debugColor, "[錯誤] 該模式, 無法從 D-Security Server 下載檔案.");
				return;
			}
			// The server path keeps the ${DLPClientConfig5} placeholder as written. For example,
			// "Spy++.zip" becomes "${DLPClientConfig5}/tools/Spy++.zip".
			String serverFilename = "${DLPClientConfig5}/tools/" + filename;

			string downloadFilePath = Global.getWorkingTempFile(filename);

			try
			{
				//先判斷檔案是否己經存在
				if (!File.Exists(downloadFilePath))
				{
					DebugConsole.debug(DebugConsole.debugColor, "開始下載 {0} ...", serverFilename);
					// The last argument is null. If the call throws, the catch below only logs it,
					// and the caller then checks for the file on disk.
					FSDownloadFileAPI.DownloadWithUI(downloadServerIP, downloadServerPort, downloadServerWebpath, serverFilename, downloadFilePath, null);
					DebugConsole.debug(DebugConsole.debugColor, "下載完成 ({0})", downloadFilePath);
				}
				else
				{
					DebugConsole.debug(DebugConsole.debugColor, "下載檔案己經存在 ({0})", downloadFilePath);
				}
			}
			catch (Exception e)
			{
				DebugConsole.writeException(e);
				DebugConsole.debug(DebugConsole.debugColor, "[錯誤] 無法下載 {0}.", serverFilename);
			}
		}

		/// <summary>
		/// Plain HTTP download of the bare file name into the temp folder, used when the server
		/// download left no file.
		/// </summary>
		public static void debug_download_from_Lanmeno(String filename)
		{
			String url = Lanmeno_Download_Url + filename;
			String downFile = Global.getWorkingTempFile(filename);

			try
			{
				//先判斷檔案是否己經存在
				if (!File.Exists(downFile))
				{
					System.Net.WebClient wc = new System.Net.WebClient();

					DebugConsole.debug(DebugConsole.debugColor, "開始下載 {0} ...", url);
					// DownloadFile overwrites the target, but it runs only when the file is
					// absent, so an existing cached file is never replaced here.
					wc.DownloadFile(url, downFile);
					DebugConsole.debug(DebugConsole.debugColor, "下載完成 ({0})", downFile);
				}
				else
				{
					DebugConsole.debug(DebugConsole.debugColor, "下載檔案己經存在 ({0})", downFile);
				}
			}
			catch (Exception e)
			{
				DebugConsole.writeException(e);
				DebugConsole.debug(DebugConsole.debugColor, "[錯誤] 無法下載 {0}.", url);
			}
		}

		/// <summary>
		/// Extracts each zip entry under unZipPath and returns false only when opening or reading
		/// the archive fails. A file that cannot be written is logged and skipped, and the result
		/// is still true.
		/// </summary>
		public static bool unZipFile(string zipFile, String unZipPath)
		{
			ZipInputStream s = null;
			try
			{
				s = new ZipInputStream(File.OpenRead(zipFile));

				ZipEntry theEntry;

				while ((theEntry = s.GetNextEntry()) != null)
				{

					// Entry names use forward slashes. For example, "DSTSTool/tools/Dbgview.exe"
					// becomes unZipPath + "\DSTSTool/tools/Dbgview.exe", and Windows accepts the
					// mixed separators.
					string directoryName = unZipPath + "\\" + theEntry.Name ;

					{
						// create directory 
						if ( theEntry.Name != "")
						{

							// Everything before the last '/' is created as a folder, so parent
							// folders exist before the file is written. An entry with no '/' goes
							// straight into unZipPath.
							if ( directoryName.LastIndexOf('/') != -1 )
							{
								String dirPath = directoryName.Substring(0, directoryName.LastIndexOf('/'));

                                if (!Directory.Exists(dirPath))
                                {
                                    Directory.CreateDirectory(dirPath);
                                }
							}

							// Names ending in a separator are folder entries. For example,
							// "DSTSTool/" only creates unZipPath + "\DSTSTool" in the step above
							// and writes no file.
							if ( !directoryName.EndsWith("/") && !directoryName.EndsWith("\\") )
							{
								try
								{
									using (FileStream streamWriter = File.Create(directoryName))
									{
										int size = 2048;
										byte[] data = new byte[2048];
										while (true)
										{
											// ZipInputStream.Read returns only the current entry's
											// bytes and returns 0 at the end of that entry, which
											// ends this copy loop.
											size = s.Read(data, 0, data.Length);
											if (size > 0)
											{
												streamWriter.Write(data, 0, size);
											}
											else
											{
												break;
											}
										}
									}
								}
								catch (System.Exception e)
								{
									// Catching here keeps the outer loop going, so one locked or
									// bad file does not stop the other entries from being
									// extracted.
									DebugConsole.writeException(e);
								}
							}
						}
					}
				}
				// Reached after GetNextEntry returns null, meaning every entry has been visited.
				return true;
			}
			catch (System.Exception e2)
			{
				DebugConsole.writeException(e2);
				DebugConsole.debug(DebugConsole.debugColor, "[錯誤] 解密 DSTSTool.zip ({0}) 發生錯誤.", zipFile);
				return false;
			}
			finally
			{
				// Runs on both success and failure, so the file handle opened by File.OpenRead is
				// released before the next download or extraction of the same zip.
				if (s != null)
				{
					s.Close();
					s.Dispose();
				}
			}

		}
	}
}
