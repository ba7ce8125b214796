using System;
using System.Text;
using System.Runtime.InteropServices;

namespace DSShared.com.lanmeno.dsclient.clipboard
{
    public class Win32ClipboardAPI
    {


        [DllImportAttribute("user32.dll", EntryPoint = "OpenClipboard")]
        public static extern bool OpenClipboard(IntPtr hWndNewOwner);
        [DllImportAttribute("user32.dll", EntryPoint = "EmptyClipboard")]
        public static extern bool EmptyClipboard();
        [DllImportAttribute("user32.dll", EntryPoint = "GetClipboardData")]
        public static extern IntPtr GetClipboardData(uint uFormat);
        [DllImportAttribute("user32.dll", EntryPoint = "SetClipboardData")]
        public static extern IntPtr SetClipboardData(uint uFormat, IntPtr hMem);
        [DllImportAttribute("user32.dll", EntryPoint = "CloseClipboard")]
        public static extern bool CloseClipboard();
        [DllImportAttribute("user32.dll", EntryPoint = "EnumClipboardFormats")]
        public static extern uint EnumClipboardFormats(uint format);
        [DllImportAttribute("user32.dll", EntryPoint = "GetClipboardFormatName")]
        public static extern Int32 GetClipboardFormatName(UInt32 format, [OutAttribute()] System.Text.StringBuilder lpszFormatName, Int32 cchMaxCount);
        [DllImportAttribute("user32.dll", EntryPoint = "RegisterClipboardFormat", SetLastError = true)]
        public static extern uint RegisterClipboardFormat(string lpszFormat);
        [DllImportAttribute("user32.dll", EntryPoint = "GetClipboardOwner")]
        public static extern IntPtr GetClipboardOwner();

    }
}
