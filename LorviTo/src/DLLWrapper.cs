using System;
using System.Runtime.InteropServices;

namespace LorviTo
{
    /// <summary>
    /// Loads a native library by its path and gets its entry points as delegates.
    /// </summary>
    public class DLLWrapper
    {
        [DllImport("kernel32.dll", EntryPoint = "LoadLibraryW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr LoadLibrary(string fileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string procName);

        /// <summary>
        /// The entry point as a delegate of type t, or null when the library has none of that name.
        /// </summary>
        public static Delegate GetFunctionAddress(IntPtr hModule, string name, Type t)
        {
            IntPtr address = GetProcAddress(hModule, name);
            if (address == IntPtr.Zero)
                return null;
            return Marshal.GetDelegateForFunctionPointer(address, t);
        }
    }

    /// <summary>
    /// The calling thread's id and its message loop, for a thread that holds a system hook.
    /// </summary>
    public class WinMsgUtil
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct MSG
        {
            public IntPtr hwnd;
            public uint message;
            public IntPtr wParam;
            public IntPtr lParam;
            public uint time;
            public int ptX;
            public int ptY;
        }

        [DllImport("user32.dll")]
        private static extern int GetMessage(out MSG msg, IntPtr hWnd, uint filterMin, uint filterMax);
        [DllImport("user32.dll")]
        private static extern bool TranslateMessage(ref MSG msg);
        [DllImport("user32.dll")]
        private static extern IntPtr DispatchMessage(ref MSG msg);

        public static int GetCurrentThreadId()
        {
#pragma warning disable 618
            return AppDomain.GetCurrentThreadId();
#pragma warning restore 618
        }

        /// <summary>
        /// Pumps the thread's messages until it gets the message quit_msg or the queue ends.
        /// </summary>
        public static void handleCurrentWinMsgLoop(uint quit_msg)
        {
            MSG msg;
            while (GetMessage(out msg, IntPtr.Zero, 0, 0) > 0)
            {
                if (msg.message == quit_msg)
                    break;
                TranslateMessage(ref msg);
                DispatchMessage(ref msg);
            }
        }
    }
}
