using System;
using System.Threading;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LorviTo.OverlayIcon
{
    /// <summary>
    /// 全局鍵盤鉤子類
    /// </summary>
    internal class KeyboardHook
    {
        #region Fields 私有成員
        private const int WH_KEYBOARD = 2;
        private const int WH_KEYBOARD_LL = 13;
        public const int HC_ACTION = 0;
        public const int WM_KEYDOWN = 0x0100;
        public const int WM_KEYUP = 0x0101;
        public const int WM_SYSKEYDOWN = 0x0104;
        public const int WM_SYSKEYUP = 0x0105;
        /// <summary>
        /// 回調函數對象 ( 需在成員變量中定義, 避免函數對象被反收回造成無法鉤取 )
        /// </summary>
        private static HookProc m_KbdHookProc = null;
        /// <summary>
        /// 回調處理(函數指針)
        /// </summary>
        static private int m_HookHandle = 0;
        /// <summary>
        /// 回調函數型別定義
        /// </summary>
        /// <returns>返回 0 或 1</returns>
        public delegate int HookProc(int nCode, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// 鍵盤驅動檢查
        /// </summary>
        private static KeyboardDeviceCheckThread mKeyboardDeviceCheckThread = null;
        #endregion

        #region Constructors 建構方法
        #endregion

        #region Methods 操作

        [DllImport("user32.dll", CharSet = CharSet.Auto,
            CallingConvention = CallingConvention.StdCall)]
        public static extern int SetWindowsHookEx( // Install a hook procedure.
            int idHook, // Specifies the type of hook procedure to be installed., 指定了要配置掛鉤的種類, 傳入2,修改為可鉤取全局鍵盤、滑鼠及Job消息的程式為13
            HookProc lpfn, // Pointer to the hook procedure, 一個指向Hook子程序的指標
            IntPtr hInstance,  // Handle to the instance of the module, 應用程式和DLL檔案之間的連接，用於識別包含該Hook程式的DLL
            int threadId // The identifier of the thread with which the hook is to be associated.
            );

        // 增加直接讀 exe 命令列的方法, 不用 wmi 了, 以提高效能

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr GetCommandLine();

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr GetModuleHandle(string lpModuleName);

        [DllImport("USER32.DLL", CharSet = CharSet.Auto,
            CallingConvention = CallingConvention.StdCall)]
        public static extern bool UnhookWindowsHookEx(int idHook);

        [DllImport("user32.dll", CharSet = CharSet.Auto,
            CallingConvention = CallingConvention.StdCall)]
        public static extern int CallNextHookEx(
                    int idHook,
                    int nCode,
                    IntPtr wParam,
                    IntPtr lParam);

        [DllImport("kernel32.dll")]
        private static extern int GetCurrentThreadId();
        protected static void startGlobalKeyboardHook_runFunc()
        {
            int currThreadId = WinMsgUtil.GetCurrentThreadId();

            // The delegate is kept in a static field so the garbage collector cannot reclaim it
            // while the native hook still calls it.
            m_KbdHookProc = new HookProc(KeyboardHookProc);
            // 鉤取全局鍵盤消息
            m_HookHandle = SetWindowsHookEx(WH_KEYBOARD_LL, m_KbdHookProc,
                GetModuleHandle(null), 0);
            // Zero means the hook was not installed; the thread then exits without pumping
            // messages.
            if (m_HookHandle == 0)
            {
                Trace.WriteLine("呼叫 SetWindowsHookEx 失敗!");
                Trace.WriteLine("呼叫 SetWindowsHookEx 失敗!");
                Trace.WriteLine("呼叫 SetWindowsHookEx 失敗!");
                return;
            }

            try
            {
                // The low-level hook is only called while this thread pumps messages, so the loop
                // must keep running for the hook to work.
                WinMsgUtil.handleCurrentWinMsgLoop(0x12);
            }
            catch (Exception exc)
            {
                Trace.WriteLine(exc.Message);
                Trace.WriteLine(exc.StackTrace);
                DebugMgr.Error(exc);
            }
        }
        /// <summary>
        /// Each call starts another thread and installs another hook, overwriting the static handle
        /// and delegate.
        /// </summary>
        public static void Install()
        {
            // The hook runs on its own thread, so its message loop never blocks the caller.
            ThreadStart threadStart = new ThreadStart(startGlobalKeyboardHook_runFunc);
            Thread installThread = new Thread(threadStart);
            installThread.Start(); // calls startGlobalKeyboardHook_runFunc
        }

        /**
         * 開啟新執行緒執行某delegateFunc
         * */
        public static void CallRefreshByNewThread(ThreadStart delegateFunc)
        {
            Thread newRefreshThread = new Thread(delegateFunc);
            newRefreshThread.Start();
        }

        /// <summary>
        /// 回調函數
        /// </summary>
        /// <param name="nCode"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        public static int KeyboardHookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            try
            {
                // Only HC_ACTION carries a keystroke to act on; every other code is passed
                // straight down the chain.
                if (nCode == HC_ACTION)
                {
                    // WM_SYSKEYDOWN is checked as well so that F5 is still seen when Alt is held.
                    if ((wParam == (IntPtr)WM_KEYDOWN) || (wParam == (IntPtr)WM_SYSKEYDOWN))
                    {
                        // lParam points to a KBDLLHOOKSTRUCT whose first 32-bit field is the
                        // virtual-key code.
                        int vkCode = Marshal.ReadInt32(lParam);
                        if (vkCode == (int)Keys.F5) // Refresh
                        {
                            // Modifier state comes from GetKeyState at the time the F5 press is
                            // handled.
                            KeyStateInfo ctrlState =
                                 KeyboardInfo.GetKeyState(Keys.ControlKey);
                            KeyStateInfo shiftState =
                                 KeyboardInfo.GetKeyState(Keys.ShiftKey);
                            // Ctrl+Shift is tested first, so Shift+F5 and plain F5 apply only when
                            // the combination with Ctrl is not held.
                            if (ctrlState.IsPressed && shiftState.IsPressed)
                            { // Ctrl+Shift+F5 - Debug Mode
                                // The debug toggle can be switched off through the runtime
                                // setting; Ctrl+Shift+F5 then does nothing here.
                                if (!DSRuntime.DishookCtrlShiftF5)
                                {
                                    DebugMgr.OnOff();
                                }
                            }
                            else if (shiftState.IsPressed)
                            { // Shift+F5 - 強迫刷新
                                DebugMgr.Info("User Press Shift-F5, Clear Icons...");
                                OverlayIcon.WjfsIconCache.Clear();
                                LorviTo.ContextMenu.IconUpdater.ShellNotify();
                            }
                            else
                            {
                                DebugMgr.Info("User Press F5, Refresh Icons...");
                                OverlayIcon.WjfsIconCache.Clear();
                            }

                        }
                    }
                }
                // Passing the event on lets other hooks and the target window still get the key,
                // since the hook never swallows it.
                return CallNextHookEx(m_HookHandle, nCode, wParam, lParam);
            }
            catch (Exception exc)
            {
                DebugMgr.Error(exc);
                return CallNextHookEx(m_HookHandle, nCode, wParam, lParam);
            }
        }
        #endregion

        #region Properties 屬性
        #endregion
    }
}
