using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.util
{
    /// <summary>
    /// Flashes a form's taskbar button a number of times, or stops it.
    /// </summary>
    public class FlashWindowHelper
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool FlashWindowEx(ref FLASHWINFO pwfi);

        private const uint FLASHW_STOP = 0;
        private const uint FLASHW_ALL = 3;
        private const uint FLASHW_TIMERNOFG = 12;

        /// <summary>
        /// Flashes caption and taskbar button count times, or until the form comes to the
        /// foreground.
        /// </summary>
        public static bool Flash(Form form, uint count)
        {
            return flash(form, FLASHW_ALL | FLASHW_TIMERNOFG, count);
        }

        public static bool Stop(Form form)
        {
            return flash(form, FLASHW_STOP, 0);
        }

        private static bool flash(Form form, uint flags, uint count)
        {
            FLASHWINFO fi = new FLASHWINFO();
            fi.cbSize = (uint)Marshal.SizeOf(typeof(FLASHWINFO));
            fi.hwnd = form.Handle;
            fi.dwFlags = flags;
            fi.uCount = count;
            fi.dwTimeout = 0;
            return FlashWindowEx(ref fi);
        }
    }
}
