using System;
using System.Runtime.InteropServices;

namespace DSShared.com.lanmeno.dsclient.clipboard
{
    /// <summary>
    /// The global-memory calls that read a clipboard handle's bytes.
    /// </summary>
    public class Win32MemoryAPI
    {
        [DllImportAttribute("kernel32.dll", EntryPoint = "GlobalSize")]
        public static extern UIntPtr GlobalSize(IntPtr hMem);
        [DllImportAttribute("kernel32.dll", EntryPoint = "GlobalLock")]
        public static extern IntPtr GlobalLock(IntPtr hMem);
        [DllImportAttribute("kernel32.dll", EntryPoint = "GlobalUnlock")]
        public static extern bool GlobalUnlock(IntPtr hMem);
    }
}
