using System;
using System.Runtime.InteropServices;
using LorviTo.OverlayIcon;

namespace LorviTo
{
    /// <summary>
    /// What the overlay icons share: the icon file handed to Explorer, which paths are looked at,
    /// and reading a path's type again after it changed.
    /// </summary>
    public class IconAux
    {
        /// <summary>
        /// Writes the full name of the icon (DSHome\name) into Explorer's buffer of size
        /// characters, cut to fit and ended with a zero.
        /// </summary>
        public static void SetIconFile(string name, IntPtr buffer, int size)
        {
            string path = DSRuntime.DSHome + "\\" + name;
            int n = Math.Min(path.Length, size - 1);
            char[] chars = (path.Substring(0, n) + "\0").ToCharArray();
            Marshal.Copy(chars, 0, buffer, chars.Length);
        }

        /// <summary>
        /// False for network paths when the setting IgnoreNetworkIcon is on: they get no overlay
        /// and no refresh.
        /// </summary>
        public static bool ShouldCheckOverlayIcon(string path)
        {
            if (DSRuntime.IgnoreNetworkIcon && PathInfo.IsNetworkPath(path))
                return false;
            return true;
        }

        public static void IconChangeNotifiy(string filename)
        {
            WjfsIconCache.ReloadSecuType(filename);
        }
    }
}
