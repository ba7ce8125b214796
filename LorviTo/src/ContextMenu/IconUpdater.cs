/*
 * Gets Windows Explorer to redraw file icons after their state changes. It can do this by faking
 * an F5 key press in the focused window, by running an external UpdIcon.exe helper with source and
 * destination paths, or by posting a shell update notice for one path.
 */
using System.Runtime.InteropServices;
using System;
using System.Threading;
using System.Diagnostics;

namespace LorviTo.ContextMenu
{

	class IconUpdater
	{


		[DllImport("user32.dll")]
		private static extern void keybd_event(Byte bVk, Byte bScan, UInt32 dwFlags, UIntPtr dwExtraInfo);

		[DllImport("shell32.dll")]
		private static extern void SHChangeNotify(Int32 wEventId, Int32 uFlags, IntPtr dwItem1, IntPtr dwItem2);
		private const Int32 SHCNE_UPDATEITEM = 0x00002000;
		private const Int32 SHCNE_ASSOCCHANGED = 0x08000000;
		private const Int32 SHCNF_IDLIST = 0x0000;
		private const Int32 SHCNF_PATH = 0x0005;
		private const Int32 SHCNF_FLUSH = 0x1000;
		private const Int32 SHCNF_FLUSHNOWAIT = 0x3000;

		/// <summary>
		/// Presses and then releases virtual key 116 (F5). The flag value 2 marks the key-up event,
		/// and the input goes to whichever window has focus.
		/// </summary>
		public static void PressF5()
		{
			keybd_event(116, 0x45, 0, UIntPtr.Zero); // 0x45:Scan code for F5
			Thread.Sleep(300); // important, to simulate realistic timing
			keybd_event(116, 0x45, 2, UIntPtr.Zero); // 0x45:Scan code for F5
		}

		public static void ExecExternalProcess(string src, string dst)
		{
			// Looks under the 64-bit Program Files folder first and then the x86 folder. The
			// second path is used without checking that it exists.
			string prog = System.Environment.ExpandEnvironmentVariables("%ProgramFiles%\\D-Security\\UpdIcon.exe");
			if(!DSCoreAPI.FileExists(prog))
			{
				prog = System.Environment.ExpandEnvironmentVariables("%ProgramFiles(x86)%\\D-Security\\UpdIcon.exe");
			}

			try
			{
				ProcessStartInfo sinfo = new ProcessStartInfo();
				sinfo.FileName = prog;
				sinfo.Arguments = string.Format("\"{0}\" \"{1}\"", src, dst);
				sinfo.WindowStyle = ProcessWindowStyle.Hidden;

				Process p = Process.Start(sinfo);
				// Waits at most three seconds and then returns even if the helper is still
				// running. Any start failure is silently ignored.
				p.WaitForExit(3000);
			}
			catch(System.Exception)
			{
			}
		}

		public static void ShellNotify(string filename)
		{
			// SHCNF_PATH expects a pointer to a UTF-16 path, so the string is copied to unmanaged
			// memory. SHCNF_FLUSH makes the call wait until the notice has been handled, after
			// which the buffer is freed.
			IntPtr bstr_filename = Marshal.StringToHGlobalUni(filename);

			SHChangeNotify(IconUpdater.SHCNE_UPDATEITEM, IconUpdater.SHCNF_PATH | IconUpdater.SHCNF_FLUSH, bstr_filename, IntPtr.Zero);

			Marshal.FreeHGlobal(bstr_filename);
		}

		public static void ShellNotify(string filename, bool reload)
		{
			IntPtr bstr_filename = Marshal.StringToHGlobalUni(filename);

			if (reload)
			{
				LorviTo.IconAux.IconChangeNotifiy(filename);
			}

			DebugMgr.Trace("[更新圖示] SHChangeNotify {0}", filename);
			// Runs exactly once.
			for (int ii = 0; ii < 1; ii++)
			{
			    SHChangeNotify(IconUpdater.SHCNE_UPDATEITEM, IconUpdater.SHCNF_PATH | IconUpdater.SHCNF_FLUSH, bstr_filename, IntPtr.Zero);
			}

			Marshal.FreeHGlobal(bstr_filename);
		}

		public static void ShellNotify()
		{
			DateTime nowsnd = DateTime.Now;
			
			DebugMgr.Info("SHChangeNotify cost {0} ms", (DateTime.Now - nowsnd).TotalMilliseconds);
		}
	}
}
