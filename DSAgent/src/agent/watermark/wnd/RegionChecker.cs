using System;
using System.Collections.Generic;
using System.Drawing;
using DSAgent.com.lanmeno.dsclient.agent.platform;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark.wnd
{
    /// <summary>
    /// Sibling windows taken from the top of the z-order down: a window wholly covered by the
    /// ones above it is not visible.
    /// </summary>
    public class RegionChecker
    {
        private List<Rectangle> covered = new List<Rectangle>();

        public bool isVisibleAndCombine(IntPtr hwnd)
        {
            NativeMethods.RECT r = PlatformCtrl.getInstance().getWindowRect_Logical(hwnd);
            Rectangle rect = new Rectangle(r.Left, r.Top, r.Right - r.Left, r.Bottom - r.Top);
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return false;
            }
            foreach (Rectangle c in covered)
            {
                if (c.Contains(rect))
                {
                    return false;
                }
            }
            covered.Add(rect);
            return true;
        }
    }
}
