using System;
using Wjfs.Shared;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace LorviTo.OverlayIcon
{
    /// <summary>
    /// Static holder for the shell32 change-notification import; the private constructor keeps it
    /// from being instantiated.
    /// </summary>
    public sealed class ShellInterop
    {
        [DllImport("shell32.dll")]
        public static extern void SHChangeNotify(int eventID, uint flags, IntPtr item1, IntPtr item2);

        private ShellInterop()
        {
        }
    }
}
