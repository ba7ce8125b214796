/*
 * Flashes a window and greys out or restores the last two entries of a window's system menu
 * through user32 calls. A lazily created shared instance exposes instance methods that forward to
 * the static P/Invoke declarations. Each menu method fetches the system menu, counts its items,
 * changes two items by position and then redraws the menu bar.
 */
using System;
using System.Runtime.InteropServices;

namespace DSZip.com.lanmeno.dszip.util
{
    /// <summary>
    /// Win32 helpers for window flashing and for the system menu.
    /// </summary>
    public class ProjectGlobal
    {
        [DllImport("user32.dll")]
        public static extern Boolean FlashWindow(IntPtr hwnd, Boolean bInvert);

        [DllImport("user32.Dll")]
        public static extern IntPtr RemoveMenu(Int32 hMenu, Int32 nPosition, Int32 wFlags);

        [DllImport("user32.Dll", EntryPoint = "EnableMenuItem")]
        private static extern IntPtr EnableMenuItemNative(Int32 hMenu, Int32 nPosition, Int32 wFlags);

        /// <summary>
        /// Narrows the 64-bit flag with an unchecked cast, so values beyond Int32 wrap instead of
        /// throwing; 0x402 (MF_BYPOSITION | MF_DISABLED) passes unchanged.
        /// </summary>
        public static IntPtr EnableMenuItem(Int32 hMenu, Int32 nPosition, Int64 wFlags)
        {
            return EnableMenuItemNative(hMenu, nPosition, unchecked((Int32)wFlags));
        }

        [DllImport("User32.Dll")]
        public static extern IntPtr GetSystemMenu(int hWnd, bool bRevert);

        [DllImport("User32.Dll")]
        public static extern IntPtr GetMenuItemCount(Int32 hMenu);

        [DllImport("User32.Dll")]
        public static extern IntPtr DrawMenuBar(Int32 hwnd);

        /// <summary>
        /// With MF_BYPOSITION in the flags, nPosition is a zero-based item index, not a command
        /// identifier.
        /// </summary>
        private const int MF_BYPOSITION = 0x400;
        private const int MF_REMOVE = 0x1000;
        private const int MF_DISABLED = 0x00000002;
        private const int MF_ENABLED = 0x00000000;

        public static ProjectGlobal thisInstance;
        /// <summary>
        /// Creates the shared instance on the first call and returns that same object afterwards.
        /// </summary>
        public static ProjectGlobal getInstance()
        {
            if (thisInstance == null)
            {
                thisInstance = new ProjectGlobal();
            }
            return thisInstance;
        }

        public void flashWindow(IntPtr hwnd, bool bInvert)
        {
            FlashWindow(hwnd, bInvert);
        }

        /// <summary>
        /// Disables the last two system-menu items by position. This assumes Close is among the
        /// last two. Handles are narrowed to 32 bits by ToInt32.
        /// </summary>
        public void disableCloseButton(int hWnd)
        {
            IntPtr hMenu = GetSystemMenu(hWnd, false);
            // The count arrives wrapped in an IntPtr; with 7 items, positions 6 and 5 are changed.
            IntPtr nCnt = GetMenuItemCount(hMenu.ToInt32());
            EnableMenuItem(hMenu.ToInt32(), nCnt.ToInt32() - 1, MF_BYPOSITION | MF_DISABLED);
            EnableMenuItem(hMenu.ToInt32(), nCnt.ToInt32() - 2, MF_BYPOSITION | MF_DISABLED);
            // Redraws the menu bar after the changes.
            DrawMenuBar(hWnd);
        }

        /// <summary>
        /// Reverses disableCloseButton on the same two positions.
        /// </summary>
        public void enableCloseButton(int hWnd)
        {
            IntPtr hMenu = GetSystemMenu(hWnd, false);
            IntPtr nCnt = GetMenuItemCount(hMenu.ToInt32());
            EnableMenuItem(hMenu.ToInt32(), nCnt.ToInt32() - 1, MF_BYPOSITION | MF_ENABLED);
            EnableMenuItem(hMenu.ToInt32(), nCnt.ToInt32() - 2, MF_BYPOSITION | MF_ENABLED);
            DrawMenuBar(hWnd);
        }
    }
}
