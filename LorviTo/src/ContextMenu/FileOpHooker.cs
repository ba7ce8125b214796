/*
 * Installs a native file-operation hook from WJExpHok.dll and tells it whether the OS major
 * version is below 6. The class also exposes a static callback that only logs a message and
 * returns 0.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LorviTo.Tools;

namespace LorviTo.ContextMenu
{
    class FileOpHooker
    {
        public delegate int FileCopiedDelegate();
        public delegate int FileCopingDelegate();

        public static FileCopiedDelegate FileCopiedCallback = new FileCopiedDelegate(FileCopied);

        [DllImport("WJExpHok.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int InstallHook_FileOperation(bool is_xp);

        public static void InstallHook()
        {
            // A major version below 6 means a Windows release older than Vista.
            bool is_xp = Environment.OSVersion.Version.Major < 6;
            InstallHook_FileOperation(is_xp);
        }

        public static int FileCopied()
        {
            DebugMgr.Info("[FileCopied]");
            return 0;
        }
    }
}
