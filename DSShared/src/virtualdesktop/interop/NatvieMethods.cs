/*
 * Defines a Win32 rectangle and a size struct, plus user32 imports for a window's owning process,
 * registering window messages and minimizing windows.
 */
using System;
using System.Runtime.InteropServices;

namespace DSShared.com.lanmeno.dsclient.virtualdesktop.interop
{
    public struct Rect
    {
        public Int32 Left;
        public Int32 Top;
        public Int32 Right;
        public Int32 Bottom;
    }

    public struct Size
    {
        public Int32 X;
        public Int32 Y;
    }

    /// <summary>
    /// GetWindowThreadProcessId returns the thread ID and writes the process ID to the out
    /// parameter.
    /// </summary>
    static class NativeMethods
    {
        // Get Window's ProcessID
        [DllImport("user32.dll")]
        public static extern Int32 GetWindowThreadProcessId(IntPtr hWnd,
            out Int32 lpdwProcessId);

        /// <summary>
        /// RegisterWindowMessage returns the same message ID for the same string in every process,
        /// and 0 on failure.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public extern static UInt32 RegisterWindowMessage(string lpProcName);

        /// <summary>
        /// The Win32 CloseWindow minimizes the window; it does not destroy it.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern Boolean CloseWindow(IntPtr hWnd);
    }
}
