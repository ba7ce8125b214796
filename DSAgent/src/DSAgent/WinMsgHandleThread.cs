/*
 * Runs a Win32 message loop on its own thread. GetMessage blocks until a message arrives; each
 * message is logged, translated and dispatched to its window procedure. The loop ends when WM_QUIT
 * arrives or when isWork is cleared, but the flag is only rechecked after GetMessage returns.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using DSAgent.com.lanmeno.dsclient.debug;

namespace DSAgent {
	public class WinMsgHandleThread {
		/// <summary>
		/// Sequential layout that mirrors the Win32 MSG structure, so it can be passed by reference
		/// to the user32 calls.
		/// </summary>
		private struct MSG {
			public IntPtr hwmd;
			public int message;
			public IntPtr wParam;
			public IntPtr lParam;
			public int time;
			public POINTAPI pt;
		}
		private struct POINTAPI {
			public int x;
			public int y;
		}

		[DllImport("user32.dll", SetLastError = true)]
		static extern bool PeekMessage(ref MSG lpMsg, int hwnd, int wMsgFilterMin, int wMsgFilterMax, PeekMessageOption wRemoveMsg);

		[DllImport("user32.dll", SetLastError = true)]
		static extern int GetMessage(out MSG lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax);

		[DllImport("user32.dll", SetLastError = true)]
		static extern bool TranslateMessage(ref MSG lpMsg);

		[DllImport("user32.dll", SetLastError = true)]
		static extern int DispatchMessage(ref MSG lpMsg);

		enum PeekMessageOption : int {
			PM_NOREMOVE = 0x0000,
			PM_REMOVE = 0x0001,
		}

		private Thread handleThread;
		private bool isWork = false;
		private static int WM_QUIT = 0x0012;
		public void startHandle() {
			isWork = true;
			handleThread = new Thread(new ThreadStart(handleMsg));
			handleThread.Start();
		}

		public void stopHandle() {
			isWork = false;
		}

		public void handleMsg() {
			MSG msg = new MSG();

			while (isWork) {
				// A zero window handle and a 0,0 filter range take any message queued for the
				// calling thread, which is the thread created in startHandle.
				int ret = GetMessage(out msg, IntPtr.Zero, 0, 0);

				// A return of 0 means WM_QUIT was retrieved; -1 means an error, which is skipped
				// while the loop keeps waiting.
				if (ret == 0) {
					break;
				} else if (ret != -1) {
					DebugConsole.debug("[WinMsgHandleThread] get msg: {0}", msg.message);
					if (msg.message == WM_QUIT) {
						break;
					}
					TranslateMessage(ref msg);
					DispatchMessage(ref msg);
				}
			}
		}
	}
}
