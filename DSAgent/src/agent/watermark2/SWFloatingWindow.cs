using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.platform;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.layered;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.mark;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.target;
using DSAgent.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark2
{
    /// <summary>
    /// The second engine's watermark window: a layered, click-through window over the whole
    /// virtual screen, drawn from the latest scan's window list.
    /// </summary>
    public class SWFloatingWindow : NativeWindow
    {
        public SWFW_UpdateLayeredWindowHelper updateLayeredWindowHelper;
        public ScreenWatermark watermark;
        public bool isShown = false;
        private Rectangle screen;
        private Object paintLock = new Object();

        public SWFloatingWindow()
        {
            screen = SystemInformation.VirtualScreen;
            updateLayeredWindowHelper = PlatformCtrl.getInstance().factorySWFW_UpdateLayeredWindowHelper();
        }

        public Point Location
        {
            get { return screen.Location; }
        }

        public IntPtr getWndHandler()
        {
            return this.Handle;
        }

        public void Show()
        {
            if (this.Handle == IntPtr.Zero)
            {
                CreateParams param = new CreateParams();
                param.Caption = "CysatoWindow";
                param.X = screen.X;
                param.Y = screen.Y;
                param.Width = screen.Width;
                param.Height = screen.Height;
                // WS_POPUP; WS_EX_LAYERED | WS_EX_TRANSPARENT | WS_EX_TOOLWINDOW |
                // WS_EX_NOACTIVATE | WS_EX_TOPMOST. Made hidden, then shown without being
                // activated (SW_SHOWNA).
                param.Style = unchecked((int)0x80000000);
                param.ExStyle = 0x080800A8;
                CreateHandle(param);
                DSAgent.com.lanmeno.dsclient.agent.watermark.User32.ShowWindow(this.Handle, 8);
            }
            isShown = true;
        }

        public void Hide()
        {
            isShown = false;
            if (this.Handle != IntPtr.Zero)
            {
                DestroyHandle();
            }
        }

        /// <summary>Draws the watermark of a new scan.</summary>
        public void updateWatermark(SWindowList list)
        {
            lock (paintLock)
            {
                if (!isShown)
                {
                    Show();
                }
                watermark = new ScreenWatermark(list);
                Graphics g = updateLayeredWindowHelper.getUpdateGraphics();
                g.ResetClip();
                g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                g.FillRectangle(Brushes.Transparent, new Rectangle(0, 0, screen.Width, screen.Height));
                g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                watermark.PerformPaint(g, g, screen);
                g.ResetClip();
                updateLayeredWindowHelper.UpdateLayeredWindowIndirect(this.Handle, screen.X, screen.Y, new Rectangle(0, 0, screen.Width, screen.Height));
            }
        }

        /// <summary>Draws the view point (spotlight) of the foreground window at animateTime.</summary>
        public void UpdateViewPointWatermark(int animateTime)
        {
            lock (paintLock)
            {
                if (watermark == null || !isShown)
                {
                    return;
                }
                SWMain fore = watermark.windowList.TopLevel.foreSWMain;
                if (fore == null)
                {
                    return;
                }
                Graphics g = updateLayeredWindowHelper.getUpdateGraphics();
                fore.PerformViewPoint(watermark, g, g, screen, animateTime);
            }
        }
    }
}
