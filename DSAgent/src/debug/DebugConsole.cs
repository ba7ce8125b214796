/*
 * Opens a Win32 console window on demand and routes all debug output to it. openConsole allocates
 * the console, points Console.Out at its standard-output handle, prints a banner for the current
 * client mode, sets debug flags and then starts the input thread. The write methods share
 * consoleHandle and consoleLock: most of them return at once while no console has been opened, and
 * each line they print gets a running sequence number. The colored overloads first pass messages
 * in debugColor to the troubleshooting view, even when no console is open.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

using DSShared.com.lanmeno.dsclient.util;

using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.mode.ceo;
using DSAgent.com.lanmeno.dsclient.agent.mode.offline;
using DSAgent.com.lanmeno.dsclient.agent.mode.online;
using DSAgent.com.lanmeno.dsclient.agent.troubleshooting;

namespace DSAgent.com.lanmeno.dsclient.debug {
	public class DebugConsole {
		/// <summary>
		/// Sequence prefix shown as "[n] " on every printed line. It is only incremented inside
		/// consoleLock, so each line gets a distinct number in print order.
		/// </summary>
		static int consoleNum = 0;		// 在 Console 輸出的確認用的號碼
		/// <summary>
		/// Serializes the write methods, so a color change, the line written in that color and the
		/// color reset stay together when several threads log at once.
		/// </summary>
		static Object consoleLock = new Object();

		/// <summary>
		/// Console 的接收者, 只有在 debug 模式下才不是 IntPtr.Zero
		/// </summary>
		static IntPtr consoleHandle = IntPtr.Zero;

		/// <summary>
		/// SetLastError is set so that Marshal.GetLastWin32Error reports why AllocConsole failed.
		/// </summary>
		[DllImport("kernel32", SetLastError = true)]
		static extern bool AllocConsole();

		[DllImport("kernel32.dll")]
		static extern IntPtr GetStdHandle(int nStdHandle);

		[DllImport("kernel32.dll")]
		static extern void SetStdHandle(int nStdHandle, IntPtr handle);

		#region Colors for Debug Console {
		/// <summary>
		/// Public and mutable. Callers pass these colors to debug(ConsoleColor, ...), where
		/// matching debugColor also forwards the message to the troubleshooting view. With the
		/// defaults, watermarkColor is also Cyan, so those messages are forwarded too.
		/// </summary>
		public static ConsoleColor commentColor = ConsoleColor.Green;

		public static ConsoleColor debugColor = ConsoleColor.Cyan;

		public static ConsoleColor monitorColor = ConsoleColor.DarkMagenta;

		public static ConsoleColor logColor = ConsoleColor.DarkCyan;

		public static ConsoleColor socketColor = ConsoleColor.DarkCyan;

		public static ConsoleColor watermarkColor = ConsoleColor.Cyan;

		public static ConsoleColor specialPPColor = ConsoleColor.DarkMagenta;

		public static ConsoleColor sharedMemColor = ConsoleColor.DarkCyan;
		#endregion

		/// <summary>
		/// Started only by openConsole, after the banner has been printed and initFlagOnConsoleOpen
		/// has run.
		/// </summary>
		public static DebugInputThread debugInputThread = new DebugInputThread();

		/// <summary>
		/// 當 DebugConsole 被開啟時的初始化步驟.
		/// </summary>
		public static void initFlagOnConsoleOpen() {
			// Runs only from openConsole, after the console is ready: it turns on the socket debug
			// hook and calls write_DSC(true).
			AgentDebugConfig.hook_SocketDebug = 1;

			AgentMgr.getInstance().dsSettingCtrl.write_DSC(true);
		}

		public static void openConsole() {
			// A second call does nothing once a console handle has been stored.
			if (consoleHandle == IntPtr.Zero) {
				if (AllocConsole()) {						// 開啟 Debug Console!
					// -11 is STD_OUTPUT_HANDLE, the output handle of the console that was just
					// allocated.
					consoleHandle = GetStdHandle(-11);
					// -1 is INVALID_HANDLE_VALUE. The handle is set back to Zero, so every write
					// method that checks it stays silent.
					if (consoleHandle.ToInt32() == -1) {
						String err = (new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error())).Message;
						Logger.getInstance().logMsg("GetStdHandle failed.(" + Marshal.GetLastWin32Error() + ")(" + err + ")");
						MessageBox.Show("開啟 Debug Console 時發生錯誤. (GetStdHandle failed)(LastError:" + NativeMethods.GetLastError() + ")");
						consoleHandle = IntPtr.Zero;
						return;
					}
					// ownsHandle is true, so the stream owns the console output handle. AutoFlush
					// makes each WriteLine appear in the window at once.
					StreamWriter standardOutput = new StreamWriter(new FileStream(new SafeFileHandle(consoleHandle, true), FileAccess.Write), Encoding.Default);
					standardOutput.AutoFlush = true;
					Console.SetOut(standardOutput);					// 重新定義 console 的輸出為這個新開啟的 console 視窗.
					Console.SetWindowSize(120, 25);					// "setSize"
					Console.SetBufferSize(120, 9999);				// 設定 Buffer 的大小, 不然他會自動隱藏前面的內容~

					// Modes 5, 2 and 3 also print the license file name, read from the
					// mode-specific manager subclass. Any other mode number is printed as unknown.
					switch (AgentMgr.getInstance().getClientMode()) {
						case 0:
							Console.WriteLine("==== Open Online DSAgent Debug Console ====");
							break;
						case 5:
							Console.WriteLine("==== Open Online License DSAgent Debug Console ====");
							Console.WriteLine("Use LicenseFile:(" + (AgentMgr.getInstance() as OnlineAM_License).plFile.licenseFilename + ")");
							break;
						case 2:
							Console.WriteLine("==== Open Offline DSAgent Debug Console ====");
							Console.WriteLine("Use LicenseFile:(" + (AgentMgr.getInstance() as OfflineAM).plFile.licenseFilename + ")");
							break;
						case 1:
							Console.WriteLine("==== Open Current DSAgent Debug Console ====");
							break;
						case 3:
							Console.WriteLine("==== Open CEO DSAgent Debug Console ====");
							Console.WriteLine("Use LicenseFile:(" + (AgentMgr.getInstance() as CeoAM).plFile.licenseFilename + ")");
							break;
						case 4:
							Console.WriteLine("==== Open ADP DSAgent Debug Console ====");
							break;
						default:
							Console.WriteLine("==== Open Unknow(" + AgentMgr.getInstance().getClientMode() + ") DSAgent Debug Console ====");
							break;
					}
					Console.WriteLine("---- " + AgentMgr.getInstance().uiMode.getUIModeName() + " ----");

					initFlagOnConsoleOpen();						// 初始化 "開啟 Console 時" 需要做的步驟.

					debugInputThread.startThread();					// 開啟供使用者輸入的 Thread.
				} else {
					String err = (new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error())).Message;
					Logger.getInstance().logMsg("AllocConsole failed.(" + Marshal.GetLastWin32Error() + ")(" + err + ")");
				}
			}
		}

		/// <summary>
		/// 把 Exception 寫到 Debug Console (by Console.WriteLine)
		/// </summary>
		/// <param name="e"></param>
		public static void writeException(Exception e) {
			// Writes in red under the lock, then restores the default color.
			if (consoleHandle == IntPtr.Zero) { return; }
			lock (consoleLock) {
				Console.ForegroundColor = ConsoleColor.Red;
				Console.WriteLine("[" + consoleNum++ + "] " + e.ToString());
				Console.ResetColor();
			}
		}

		/// <summary>
		/// 把 String 寫到 Debug Console (by Console.WriteLine)
		/// </summary>
		/// <param name="str"></param>
		public static void debug(String str) {
			if (consoleHandle == IntPtr.Zero) { return; }		// 只有 debug 模式下才開 DebugConsole 的
			lock (consoleLock) { Console.WriteLine("[" + consoleNum++ + "] " + str); }
		}
		
		/// <summary>
		/// 把 String 寫到 Debug Console (by Console.WriteLine)
		/// </summary>
		/// <param name="str">帶格式的 string</param>
		/// <param name="arg">參數</param>
		public static void debug(String str, params Object []arg) {
			// Formats with String.Format before taking the lock, so a bad format string throws
			// before anything is printed.
			String parsedStr = String.Format(str, arg);
			lock (consoleLock) { Console.WriteLine("[" + consoleNum++ + "] " + parsedStr); }
		}

		/// <summary>
		/// 確認 Debug Mode 開啟了, 使用 Console.ForegroundColor 設定輸出顏色
		/// </summary>
		/// <param name="c"></param>
		/// <param name="str"></param>
		public static void debug(ConsoleColor c, String str) {
			// This forwarding happens before the console check, so debugColor messages reach the
			// troubleshooting view even without a console.
			if (c == debugColor) {
				TroubleShootingCtrl.getInstance().dbgView_DSMsg(str);
			}

			if (consoleHandle == IntPtr.Zero) { return; }
			// The nested debug(str) locks consoleLock again on the same thread. Monitor locks are
			// reentrant, so this does not deadlock.
			lock (consoleLock) {
				Console.ForegroundColor = c;
				debug(str);
				Console.ResetColor();
			}
		}

		/// <summary>
		/// 確認 Debug Mode 開啟了, 使用 Console.ForegroundColor 設定輸出顏色
		/// </summary>
		/// <param name="c"></param>
		/// <param name="str"></param>
		/// <param name="arg"></param>
		public static void debug(ConsoleColor c, String str, params Object[] arg) {
			// Passes the format and arguments through unformatted; the formatted overload below
			// does the String.Format.
			if (c == debugColor) {
				TroubleShootingCtrl.getInstance().dbgView_DSMsg(str, arg);
			}

			if (consoleHandle == IntPtr.Zero) { return; }
			lock (consoleLock) {
				Console.ForegroundColor = c;
				debug(str, arg);
				Console.ResetColor();
			}
		}
	}
}
