using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.util
{
    /// <summary>
    /// Window helpers of the dialogs: taskbar flashing, the system menu's close item, raising a
    /// form, opening a folder, and C time values.
    /// </summary>
    public class GUtilCtrl
    {
        [DllImport("user32.dll")]
        public static extern Boolean FlashWindow(IntPtr hwnd, Boolean bInvert);

        [DllImport("user32.dll")]
        public static extern IntPtr EnableMenuItem(Int32 hMenu, Int32 nPosition, Int32 wFlags);

        [DllImport("user32.dll")]
        public static extern IntPtr GetSystemMenu(int hWnd, bool bRevert);

        [DllImport("user32.dll")]
        public static extern IntPtr GetMenuItemCount(Int32 hMenu);

        [DllImport("user32.dll")]
        public static extern IntPtr DrawMenuBar(Int32 hwnd);

        private const int MF_BYPOSITION = 0x400;
        private const int MF_DISABLED = 0x00000002;
        private const int MF_ENABLED = 0x00000000;

        private static readonly DateTime CTimeStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private DSLib dsLib;

        public GUtilCtrl(DSLib lib)
        {
            this.dsLib = lib;
        }

        public void flashWindow(IntPtr hwnd, bool bInvert)
        {
            FlashWindow(hwnd, bInvert);
        }

        /// <summary>
        /// Brings the form above the other windows once, then gives it back its own TopMost
        /// setting.
        /// </summary>
        public void setTopWindows(Form form)
        {
            bool topMost = form.TopMost;
            form.TopMost = true;
            form.TopMost = topMost;
            form.BringToFront();
        }

        /// <summary>
        /// Disables the last two system-menu items by position, where Close stands.
        /// </summary>
        public void disableCloseButton(int hWnd)
        {
            IntPtr hMenu = GetSystemMenu(hWnd, false);
            IntPtr nCnt = GetMenuItemCount(hMenu.ToInt32());
            EnableMenuItem(hMenu.ToInt32(), nCnt.ToInt32() - 1, MF_BYPOSITION | MF_DISABLED);
            EnableMenuItem(hMenu.ToInt32(), nCnt.ToInt32() - 2, MF_BYPOSITION | MF_DISABLED);
            DrawMenuBar(hWnd);
        }

        public void enableCloseButton(int hWnd)
        {
            IntPtr hMenu = GetSystemMenu(hWnd, false);
            IntPtr nCnt = GetMenuItemCount(hMenu.ToInt32());
            EnableMenuItem(hMenu.ToInt32(), nCnt.ToInt32() - 1, MF_BYPOSITION | MF_ENABLED);
            EnableMenuItem(hMenu.ToInt32(), nCnt.ToInt32() - 2, MF_BYPOSITION | MF_ENABLED);
            DrawMenuBar(hWnd);
        }

        /// <summary>
        /// Opens the folder in Explorer; a failure to start it is only logged.
        /// </summary>
        public void startWindowsExplorer(string path)
        {
            try
            {
                Process.Start("explorer.exe", "\"" + path + "\"");
            }
            catch (Exception e)
            {
                dsLib.logException(e);
            }
        }

        /// <summary>
        /// Seconds since 1970-01-01 UTC, the time_t the server and the logs use.
        /// </summary>
        public long convertToCLongTime(DateTime time)
        {
            return (long)(time.ToUniversalTime() - CTimeStart).TotalSeconds;
        }
    }
}
