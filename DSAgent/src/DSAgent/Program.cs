using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.sessionfile;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.property.config;

namespace DSAgent {
	public class CloseMessageFilter : IMessageFilter {
		bool IMessageFilter.PreFilterMessage(ref Message m) {
			if (m.Msg == 0x10) { //WM_CLOSE
				return true;
			} else if (m.Msg == 0x12) { //WM_QUIT
				return true;
			} else if (m.Msg == 0x2) { //WM_DESTROY
				return true;
			}
			return false;
		}
	}
	
	public static class Program {
		
		[DllImport("User32.DLL", SetLastError = false)]  
		public static extern bool SetProcessDPIAware();
		
		[STAThread]
		public static void Main(string[] args) {
			Application.ThreadException += Application_ThreadException;
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
			
			try {
				//skip Win.Forms DPI-issue
				SetProcessDPIAware();
			} catch (Exception) {
			}
			
			Global.checkAndMakeDefaultDirectory();
			AgentDebugConfig.loadDefaultConfig();
			DSShared.com.lanmeno.dsclient.debug.Debug.getInstance().setDebug(new DebugImpl());
			
			Logger.getInstance().logMsg("[DSAgent] 啟動 DSAgent.Main()");
			
			SessionMutexUtil.getInstance().createGlobalSelfMutex();
			SessionMutexUtil.getInstance().createGlobalSelfSessionMutex();
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Control.CheckForIllegalCrossThreadCalls = false;
			if ((args == null) || (args.Length == 0) || (args[0].Length != Global.DSMagicCMD.Length + 1)) {
				Logger.getInstance().logMsg("[DSAgent] 參數錯誤, 無法啟動 DSAgent.");
				AgentMgr.Exit(0, -1001);
				return;
			}
			
			try {
				char[] magic = args[0].ToCharArray();
				String arg_str = new String(magic, 1, magic.Length - 1);
				if (magic[0] != 0x1 || arg_str != Global.DSMagicCMD) {
					Logger.getInstance().logMsg("[DSAgent] 參數錯誤, 無法啟動 DSAgent.");
					AgentMgr.Exit(0, -1001);
					return;
				}
			} catch (Exception e) {
				Logger.getInstance().logException(e);
				AgentMgr.Exit(0, -1002);
			}
			
			try {
				if (!ConfigListCtrl.getInstance().enableStartInVMWare()) {
					Logger.getInstance().logMsg("[DSAgent] check VMWare / VPC / XEN / HyperV ...");
					if (DSClibInterface.getInstance().DSCLib_IsinsideVMWare() || 
					    DSClibInterface.getInstance().DSClib_IsInsideVPC()    ||
					    DSClibInterface.getInstance().DSClib_IsInsideXEN()    || 
					    DSClibInterface.getInstance().DSClib_IsInsideHyperV()) {
						Logger.getInstance().logMsg("[DSAgent] 無法在 VMWare / VPC / XEN / HyperV 中, 啟動 DSAgent.");
						AgentMgr.Exit(0, -4000);
						return;
					}
				}
			} catch (Exception e) {
				Logger.getInstance().logException(e);
				AgentMgr.Exit(0, -1002);
			}
			
			int clientMode = 1;
			int uiMode = 1;
			try {
				clientMode = Convert.ToInt32(args[1]);
				uiMode = Convert.ToInt32(args[2]);
			} catch (Exception e) {
				Logger.getInstance().logException(e);
				AgentMgr.Exit(0, -1002);
			}
			
			try {
				AgentMgr.factoryAgentMgr(clientMode, uiMode, args);
			} catch (Exception e) {
				Logger.getInstance().logException(e);
				AgentMgr.Exit(0, -1002);
			}
			
			if (AgentMgr.getInstance().dsSettingCtrl.init_DebugConsole == 1) {
				DebugConsole.openConsole();
			}
			
			//檢查舊程式是否還在
			Process currentProcess = Process.GetCurrentProcess();
			foreach (Process p in Process.GetProcessesByName(currentProcess.ProcessName)) {
				if (p.SessionId == currentProcess.SessionId && 
				    p.Id != currentProcess.Id) {
					if (Global.checkCysatoFileVersionInfo(p) == true) { //old dsagent maybe refine by other process.
						Logger.getInstance().logMsg("[DSAgent] 判斷己有 DSAgent 啟動, 無法啟動這個 DSAgent.");
						AgentMgr.Exit(0, -1003);
						return;
					}
				}
			}
			
			Application.AddMessageFilter(new CloseMessageFilter());
			Application.Run(new MyApplicationContext());
		}
		
		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e) {
			try {
				Exception ex=(Exception)e.ExceptionObject;
				Logger.getInstance().logMsg("[Program] CurrentDomain_UnhandledException ...");
				Logger.getInstance().logException(ex);
			} finally {
				Logger.getInstance().logMsg("[DSAgent] 發生非預期錯誤, DSAgent 強制結束.");
				AgentMgr.Exit(0, -1000);
			}
		}

		public static void Application_ThreadException(Object sender, System.Threading.ThreadExceptionEventArgs e) {
			try {
				Logger.getInstance().logMsg("[Program] Application_ThreadException ...");
				Logger.getInstance().logException(e.Exception);
			} finally {
				Logger.getInstance().logMsg("[DSAgent] 發生非預期錯誤, DSAgent 強制結束.");
				AgentMgr.Exit(0, -1000);
			}
		}
	}
}
