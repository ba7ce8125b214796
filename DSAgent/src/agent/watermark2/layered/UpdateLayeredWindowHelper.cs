using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark2.layered
{
    /// <summary>
    /// The GDI and user32 calls that put a 32-bit bitmap on a layered window.
    /// </summary>
    internal static class LayeredNative
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct BLENDFUNCTION
        {
            public byte BlendOp;
            public byte BlendFlags;
            public byte SourceConstantAlpha;
            public byte AlphaFormat;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct UPDATELAYEREDWINDOWINFO
        {
            public int cbSize;
            public IntPtr hdcDst;
            public IntPtr pptDst;
            public IntPtr psize;
            public IntPtr hdcSrc;
            public IntPtr pptSrc;
            public int crKey;
            public IntPtr pblend;
            public uint dwFlags;
            public IntPtr prcDirty;
        }

        internal const uint ULW_ALPHA = 0x00000002;

        [DllImport("user32.dll")]
        internal static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        internal static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("user32.dll")]
        internal static extern bool UpdateLayeredWindow(IntPtr hwnd, IntPtr hdcDst, ref POINT pptDst, ref SIZE psize, IntPtr hdcSrc, ref POINT pprSrc, int crKey, ref BLENDFUNCTION pblend, uint dwFlags);

        [DllImport("user32.dll")]
        internal static extern bool UpdateLayeredWindowIndirect(IntPtr hwnd, ref UPDATELAYEREDWINDOWINFO pULWInfo);

        [DllImport("gdi32.dll", EntryPoint = "CreateCompatibleDC")]
        internal static extern IntPtr CreateCompatibleDC(IntPtr hDC);

        [DllImport("gdi32.dll", EntryPoint = "SelectObject")]
        internal static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        internal static extern bool DeleteObject(IntPtr hObject);

        [DllImport("gdi32.dll", EntryPoint = "DeleteDC")]
        internal static extern bool DeleteDC(IntPtr hDC);

        /// <summary>
        /// Puts bmp on the layered window hwnd at (x, y); dirty is the part that changed (null:
        /// all of it). Indirect uses UpdateLayeredWindowIndirect, else UpdateLayeredWindow.
        /// </summary>
        internal static void update(IntPtr hwnd, Bitmap bmp, int x, int y, Rectangle? dirty, bool indirect)
        {
            IntPtr screenDc = GetDC(IntPtr.Zero);
            IntPtr memDc = CreateCompatibleDC(screenDc);
            IntPtr hBitmap = bmp.GetHbitmap(Color.FromArgb(0));
            IntPtr oldBitmap = SelectObject(memDc, hBitmap);
            try
            {
                POINT dst = new POINT { x = x, y = y };
                SIZE size = new SIZE { cx = bmp.Width, cy = bmp.Height };
                POINT src = new POINT { x = 0, y = 0 };
                BLENDFUNCTION blend = new BLENDFUNCTION { BlendOp = 0, BlendFlags = 0, SourceConstantAlpha = 255, AlphaFormat = 1 };
                if (!indirect)
                {
                    UpdateLayeredWindow(hwnd, screenDc, ref dst, ref size, memDc, ref src, 0, ref blend, ULW_ALPHA);
                    return;
                }
                RECT rect = dirty.HasValue
                    ? new RECT { left = dirty.Value.Left, top = dirty.Value.Top, right = dirty.Value.Right, bottom = dirty.Value.Bottom }
                    : new RECT { left = 0, top = 0, right = bmp.Width, bottom = bmp.Height };
                GCHandle hDst = GCHandle.Alloc(dst, GCHandleType.Pinned);
                GCHandle hSize = GCHandle.Alloc(size, GCHandleType.Pinned);
                GCHandle hSrc = GCHandle.Alloc(src, GCHandleType.Pinned);
                GCHandle hBlend = GCHandle.Alloc(blend, GCHandleType.Pinned);
                GCHandle hRect = GCHandle.Alloc(rect, GCHandleType.Pinned);
                try
                {
                    UPDATELAYEREDWINDOWINFO info = new UPDATELAYEREDWINDOWINFO();
                    info.cbSize = Marshal.SizeOf(typeof(UPDATELAYEREDWINDOWINFO));
                    info.hdcDst = screenDc;
                    info.pptDst = hDst.AddrOfPinnedObject();
                    info.psize = hSize.AddrOfPinnedObject();
                    info.hdcSrc = memDc;
                    info.pptSrc = hSrc.AddrOfPinnedObject();
                    info.pblend = hBlend.AddrOfPinnedObject();
                    info.dwFlags = ULW_ALPHA;
                    info.prcDirty = hRect.AddrOfPinnedObject();
                    UpdateLayeredWindowIndirect(hwnd, ref info);
                }
                finally
                {
                    hDst.Free(); hSize.Free(); hSrc.Free(); hBlend.Free(); hRect.Free();
                }
            }
            finally
            {
                SelectObject(memDc, oldBitmap);
                DeleteObject(hBitmap);
                DeleteDC(memDc);
                ReleaseDC(IntPtr.Zero, screenDc);
            }
        }
    }

    /// <summary>
    /// The drawing surface of the second engine's watermark window (the whole virtual screen),
    /// put on the window part by part.
    /// </summary>
    public class SWFW_UpdateLayeredWindowHelper
    {
        protected Bitmap buffer;
        protected Graphics graphics;

        public SWFW_UpdateLayeredWindowHelper()
        {
            Rectangle screen = System.Windows.Forms.SystemInformation.VirtualScreen;
            buffer = new Bitmap(Math.Max(1, screen.Width), Math.Max(1, screen.Height), PixelFormat.Format32bppArgb);
            graphics = Graphics.FromImage(buffer);
        }

        public Graphics getUpdateGraphics()
        {
            return graphics;
        }

        public virtual void UpdateLayeredWindowIndirect(IntPtr wnd, int x, int y, Rectangle dirtyRect)
        {
            try
            {
                graphics.Flush();
                LayeredNative.update(wnd, buffer, x, y, dirtyRect, true);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }
    }

    /// <summary>XP has no UpdateLayeredWindowIndirect: the whole surface goes each time.</summary>
    public class SWFW_UpdateLayeredWindowHelper_XP : SWFW_UpdateLayeredWindowHelper
    {
        public override void UpdateLayeredWindowIndirect(IntPtr wnd, int x, int y, Rectangle dirtyRect)
        {
            try
            {
                graphics.Flush();
                LayeredNative.update(wnd, buffer, x, y, null, false);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }
    }

    /// <summary>
    /// The drawing surface of a CysatoFrame window (the size of its main window); a process that
    /// isn't DPI aware sees the frame scaled, so the surface is in its logical pixels.
    /// </summary>
    public class UpdateLayeredWindowIndirectHelper
    {
        protected IntPtr wnd;
        protected Bitmap buffer;
        protected Graphics graphics;
        protected NativeMethods.PROCESS_DPI_AWARENESS aware;

        public UpdateLayeredWindowIndirectHelper(IntPtr wnd, int width, int height, NativeMethods.PROCESS_DPI_AWARENESS aware)
        {
            this.wnd = wnd;
            this.aware = aware;
            buffer = new Bitmap(Math.Max(1, width), Math.Max(1, height), PixelFormat.Format32bppArgb);
            graphics = Graphics.FromImage(buffer);
        }

        public Graphics getUpdateGraphics()
        {
            return graphics;
        }

        /// <summary>Puts bmp (null: this surface) on the frame window; dirtyRect is what changed.</summary>
        public virtual void UpdateLayeredWindowIndirect(Bitmap bmp, Rectangle dirtyRect)
        {
            try
            {
                graphics.Flush();
                LayeredNative.update(wnd, bmp == null ? buffer : bmp, 0, 0, dirtyRect, true);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }
    }

    public class UpdateLayeredWindowIndirectHelper_XP : UpdateLayeredWindowIndirectHelper
    {
        public UpdateLayeredWindowIndirectHelper_XP(IntPtr wnd, int width, int height, NativeMethods.PROCESS_DPI_AWARENESS aware)
            : base(wnd, width, height, aware)
        {
        }

        public override void UpdateLayeredWindowIndirect(Bitmap bmp, Rectangle dirtyRect)
        {
            try
            {
                graphics.Flush();
                LayeredNative.update(wnd, bmp == null ? buffer : bmp, 0, 0, null, false);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }
    }
}
