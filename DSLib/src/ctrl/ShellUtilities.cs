using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace DSLib.com.lanmeno.dslib.form.ctrl
{
    /// <summary>
    /// The shell's view of a file: its icon, its type name, and opening it.
    /// </summary>
    public class ShellUtilities
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        public const uint SHGFI_ICON = 0x000000100;
        public const uint SHGFI_TYPENAME = 0x000000400;
        public const uint SHGFI_LARGEICON = 0x000000000;
        public const uint SHGFI_SMALLICON = 0x000000001;
        public const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
        public const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;
        public const uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;

        [DllImport("shell32.dll", EntryPoint = "SHGetFileInfoW", CharSet = CharSet.Unicode)]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, int cbFileInfo, uint uFlags);

        [DllImport("shell32.dll", EntryPoint = "ShellExecuteW", CharSet = CharSet.Unicode)]
        private static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, int nShowCmd);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        private const int SW_SHOWNORMAL = 1;

        /// <summary>
        /// Opens the file or folder with its associated program. The result is the shell's code:
        /// above 32 is success.
        /// </summary>
        public static int Execute(string path)
        {
            return ShellExecute(IntPtr.Zero, "open", path, null, null, SW_SHOWNORMAL).ToInt32();
        }

        /// <summary>
        /// The icon the shell shows for the file, or null when it has none. With useFileType the
        /// file need not exist: the icon of its type is returned.
        /// </summary>
        public static Icon GetFileIcon(string path, bool isSmallImage, bool useFileType)
        {
            uint flags = SHGFI_ICON | (isSmallImage ? SHGFI_SMALLICON : SHGFI_LARGEICON);
            if (useFileType)
                flags |= SHGFI_USEFILEATTRIBUTES;
            SHFILEINFO shfi = new SHFILEINFO();
            IntPtr result = SHGetFileInfo(path, getAttributes(path), ref shfi, Marshal.SizeOf(shfi), flags);
            if (result == IntPtr.Zero || shfi.hIcon == IntPtr.Zero)
                return null;
            Icon icon = (Icon)Icon.FromHandle(shfi.hIcon).Clone();
            DestroyIcon(shfi.hIcon);
            return icon;
        }

        /// <summary>
        /// The shell's type name of the file, such as "Text Document"; empty when it has none.
        /// </summary>
        public static string GetFileType(string path)
        {
            SHFILEINFO shfi = new SHFILEINFO();
            IntPtr result = SHGetFileInfo(path, getAttributes(path), ref shfi, Marshal.SizeOf(shfi), SHGFI_TYPENAME | SHGFI_USEFILEATTRIBUTES);
            if (result == IntPtr.Zero)
                return "";
            return shfi.szTypeName;
        }

        private static uint getAttributes(string path)
        {
            return Directory.Exists(path) ? FILE_ATTRIBUTE_DIRECTORY : FILE_ATTRIBUTE_NORMAL;
        }
    }
}
