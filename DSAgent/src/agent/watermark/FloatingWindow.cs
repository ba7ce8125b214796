/*
 * Shows a watermark as a layered popup window built on NativeWindow, with its whole image drawn
 * off-screen and pushed to the screen with per-pixel alpha. Show or ShowAnimate creates the handle
 * through CreateWindowOnly, which calls UpdateLayeredWindow. That method repaints bitmap1 through
 * PerformPaint and hands it to updateLayeredWindowByBitmap, which composes it with the constant
 * alpha _alpha. A background thread started by startViewPoint sleeps on viewPaintEvent;
 * viewPoint() stores the pointer position and wakes it, and repaintViewPoint then draws a
 * horizontal band at that row over bitmap1. Before drawing, it saves the pixels underneath so the
 * next band can restore them. lock_update serialises every change to bitmap1 and bitmap1_Graphics
 * between the UI caller and that thread.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.form;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.agent.watermark.mark;
using DSAgent.com.lanmeno.dsclient.agent.watermark.viewpoint;
using DSShared.com.lanmeno.dsclient.util;
using System.Threading;
using System.Drawing.Imaging;
using System.IO;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark
{
    public class FloatingWindow : NativeWindow, IDisposable
    {
        /// <summary>
        /// Chooses the effect used by ShowAnimate and HideAnimate. Every mode except Blend maps to
        /// well-known AnimateWindow flags: AW_SLIDE, AW_CENTER and the AW_HOR_/AW_VER_ direction
        /// bits. Blend sets AW_BLEND, but that flag is only used as a marker to route the call to
        /// AnimateWithBlend.
        /// </summary>
        public enum AnimateMode
        {
            Blend = 0,
            SlideRightToLeft = 1,
            SlideLeftToRight = 2,
            SlideTopToBottom = 3,
            SlideBottmToTop = 4,
            RollRightToLeft = 5,
            RollLeftToRight = 6,
            RollTopToBottom = 7,
            RollBottmToTop = 8,
            ExpandCollapse = 9,
        }

        bool _disposed = false;
        /// <summary>
        /// Constant alpha (0–255) applied to the whole window on top of each pixel's own alpha.
        /// AnimateWithBlend overwrites it temporarily and restores it at the end.
        /// </summary>
        private byte _alpha = 250;
        /// <summary>
        /// Window size and position are cached in these fields. Before a handle exists they are the
        /// only state; CreateWindowOnly clamps the position against the screen when it builds the
        /// window.
        /// </summary>
        private Size _size = new Size(250, 50);
        private Point _location = new Point(50, 50);
        public IntPtr hWndInsertAfter = new IntPtr(-1);
        /// <summary>
        /// Full-window 32bpp ARGB image. It is recreated only when Size changes, and its Graphics
        /// stays open between updates so the view-point thread can draw onto the same image.
        /// </summary>
        private Bitmap bitmap1;
        private Graphics bitmap1_Graphics;
        /// <summary>
        /// These three values are stored by setForegroundWindowInfo and read by repaintViewPoint.
        /// fg_Client is used both to test the pointer and as the rectangle addressed inside
        /// bitmap1. A fg_FrameSW with paintMode 0 suppresses the band.
        /// </summary>
        public ShowRectangle fg_ShowRectangle;
        public Rectangle fg_Client;
        public FrameSW fg_FrameSW;

        /// <summary>
        /// Row centre of the band currently drawn. backup_ViewImage holds the bitmap1 pixels that
        /// band covered, so they can be copied back before the band moves.
        /// </summary>
        private Point backup_ViewImage_PT;
        private Bitmap backup_ViewImage = null;
        /// <summary>
        /// Written by the thread calling viewPoint() and read by the repaint thread after it wakes.
        /// Only the latest value between two wakes is ever drawn.
        /// </summary>
        private Point mousePoint;
        private Thread viewPointThread = null;
        private ViewPointPaint viewPointPaint;
        /// <summary>
        /// Loop flag for the repaint thread. It also keeps startViewPoint from starting a second
        /// thread while one is running.
        /// </summary>
        private bool isRepaintViewPoint = false;

        /// <summary>
        /// Set while the window is meant to be visible. Exceptions in the drawing paths are only
        /// logged while this is true.
        /// </summary>
        public bool isShown = false;

        /// <summary>
        /// Picks the band painter once: an image-based painter when the ViewPoint.png file exists
        /// in the working config directory, otherwise the default painter. No window handle is
        /// created here.
        /// </summary>
        public FloatingWindow()
        {
            String viewImagePath = Global.getWorkingConfigDirFile("watermark\\ViewPoint.png");
            if (File.Exists(viewImagePath))
            {
                viewPointPaint = new ViewPointPaint_Image();
            }
            else
            {
                viewPointPaint = new ViewPointPaint();
            }
        }

        /// <summary>
        /// Default content: a gradient over Bound with a placeholder text, meant to be overridden.
        /// It is called both with bitmap1's Graphics from UpdateLayeredWindow and with bitmap2's
        /// from the WM_PAINT path.
        /// </summary>
        protected virtual void PerformPaint(PaintEventArgs e)
        {
            using (LinearGradientBrush brush = new LinearGradientBrush(
                    this.Bound,
                    Color.LightBlue,
                    Color.DarkGoldenrod,
                    45f))
            {
                e.Graphics.FillRectangle(brush, this.Bound);
            }
            e.Graphics.DrawString("Overide this PerformPaint method...", new Font(FontFamily.GenericSansSerif, 12, FontStyle.Regular), new SolidBrush(Color.FromArgb(170, Color.Red)), new PointF(0, 10));
        }

        /// <summary>
        /// Redraws by rebuilding and republishing the layered image, not by posting a paint
        /// message.
        /// </summary>
        protected internal void Invalidate()
        {
            UpdateLayeredWindow();
        }

        /// <summary>
        /// Re-owns the window through GWL_HWNDPARENT, but only while it is shown with a live handle
        /// and the current parent differs. The SW_HIDE (0) then SW_SHOW (5) pair redisplays the
        /// window after the owner change.
        /// </summary>
        public void setParent(IntPtr hwnd)
        {
            if (!isShown || Handle == IntPtr.Zero)
            {
                return;
            }
            IntPtr currentParent = User32.GetParent(Handle);
            if (currentParent.ToInt32() != hwnd.ToInt32())
            {
                if (AgentDebugConfig.watermark_Debug == 1)
                {
                    DebugConsole.debug(DebugConsole.watermarkColor, "[FloatingWindow] (setParent) set parent to Wnd(" + hwnd.ToInt32().ToString("X2") + ")");
                }
                //GWL_HWNDPARENT
                User32.SetWindowLong(Handle, -8, hwnd.ToInt32());
                User32.ShowWindow(Handle, 0);
                User32.ShowWindow(Handle, 5);
            }
        }

        object lock_update = new Object();
        /// <summary>
        /// First sets the z-order: HWND_TOPMOST (-1) or HWND_NOTOPMOST (-2), depending on the
        /// watermark controller. Flags 0x0a are SWP_NOMOVE|SWP_NOREDRAW, so the position arguments
        /// are ignored but Size is applied; 0x1a also adds SWP_NOACTIVATE. Then, under lock_update,
        /// it rebuilds bitmap1 and publishes it. Failures in either stage are swallowed.
        /// </summary>
        protected void UpdateLayeredWindow()
        {
            try
            {
                if (AgentMgr.getInstance().watermarkCtrl.wndCtrl.alwaysOnTopScreenWatermark())
                {
                    //强制为顶层窗口
                    User32.SetWindowPos(Handle, new IntPtr(-1), Location.X, Location.Y, Size.Width, Size.Height, 0x0a);
                }
                else
                {
                    if (AgentDebugConfig.watermark_Debug == 1)
                    {
                        DebugConsole.debug(DebugConsole.watermarkColor, "[FloatingWindow] (UpdateLayeredWindow) change to Not-TopMost.");
                    }
                    User32.SetWindowPos(Handle, new IntPtr(-2), Location.X, Location.Y, Size.Width, Size.Height, 0x1a);
                }
            }
            catch (Exception ex)
            {
                if (isShown)
                {
                    DebugConsole.writeException(ex);
                    Logger.getInstance().logException(ex);
                }
            }

            Object obj = this.lock_update;
            lock (obj)
            {

                DebugConsole.debug(DebugConsole.watermarkColor, "== FloatingWindow.UpdateLayeredWindow ==");

                try
                {
                    // The old Graphics must be released before bitmap1 may be disposed and
                    // replaced below.
                    if (bitmap1_Graphics != null)
                    {
                        bitmap1_Graphics.Dispose();
                        bitmap1_Graphics = null;
                    }
                    if (bitmap1 == null || Size.Width != bitmap1.Width || Size.Height != bitmap1.Height)
                    {
                        if (AgentDebugConfig.watermark_Debug == 1)
                        {
                            DebugConsole.debug(DebugConsole.watermarkColor, "[FloatingWindow] (UpdateLayeredWindow) create Bitmap( " + Size.Width + "," + Size.Height + ")");
                        }
                        if (bitmap1 != null)
                        {
                            bitmap1.Dispose();
                        }
                        bitmap1 = new Bitmap(Size.Width, Size.Height, PixelFormat.Format32bppArgb);
                    }

                    bitmap1_Graphics = Graphics.FromImage(bitmap1);
                    // SourceCopy makes the Transparent fill overwrite pixels with alpha 0. Under
                    // the default SourceOver, a fully transparent fill would leave the previous
                    // frame in place.
                    bitmap1_Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                    bitmap1_Graphics.FillRectangle(Brushes.Transparent, new RectangleF(0, 0, bitmap1.Width, bitmap1.Height));
                    PerformPaint(new PaintEventArgs(bitmap1_Graphics, new Rectangle(0, 0, Size.Width, Size.Height)));

                    updateLayeredWindowByBitmap();
                }
                catch (Exception ex)
                {
                    if (isShown)
                    {
                        DebugConsole.writeException(ex);
                        Logger.getInstance().logException(ex);
                    }
                }

                // The saved band pixels belong to the image just replaced. Dropping them makes the
                // next repaintViewPoint start a fresh backup instead of restoring stale pixels
                // over new content.
                backup_ViewImage = null;
            }
        }

        /// <summary>
        /// Copies bitmap1 to the screen through UpdateLayeredWindow. The method does not take
        /// lock_update itself; the callers shown hold it when they call here.
        /// </summary>
        public void updateLayeredWindowByBitmap()
        {
            try
            {
                //Get DC
                IntPtr screenHdc = User32.GetDC(IntPtr.Zero);
                IntPtr memoryHdc = Gdi32.CreateCompatibleDC(screenHdc);

                //作为源图像
                IntPtr oldBitmap;
                // Converts the ARGB bitmap to a GDI HBITMAP and selects it into a memory DC
                // compatible with the screen DC, which serves as the source surface.
                IntPtr hBitmap = this.bitmap1.GetHbitmap(Color.FromArgb(0));
                oldBitmap = Gdi32.SelectObject(memoryHdc, hBitmap);

                SIZE size;
                size.cx = this.Size.Width;
                size.cy = this.Size.Height;

                // Despite its name, pointSource carries the window's screen position and is passed
                // as the destination point; topPos is the source origin inside the bitmap.
                POINT pointSource;
                pointSource.x = this.Location.X;
                pointSource.y = this.Location.Y;

                POINT topPos;
                topPos.x = 0;
                topPos.y = 0;

                BLENDFUNCTION blend = new BLENDFUNCTION();
                blend.BlendOp = 0;
                blend.BlendFlags = 0;
                blend.SourceConstantAlpha = this._alpha;
                // AlphaFormat 1 is AC_SRC_ALPHA, so each pixel's alpha is honoured and multiplied
                // by SourceConstantAlpha. The final argument 2 is ULW_ALPHA, so the colour key 0
                // is not used.
                blend.AlphaFormat = 1;

                User32.UpdateLayeredWindow(this.Handle, screenHdc, ref pointSource, ref size, memoryHdc, ref topPos, 0, ref blend, 2);

                // The original bitmap is reselected before hBitmap is deleted, because a GDI
                // object should not be deleted while it is selected into a DC.
                Gdi32.SelectObject(memoryHdc, oldBitmap);
                User32.ReleaseDC(IntPtr.Zero, screenHdc);
                Gdi32.DeleteObject(hBitmap);
                Gdi32.DeleteDC(memoryHdc);
            }
            catch (Exception ex)
            {
                if (isShown)
                {
                    DebugConsole.writeException(ex);
                    Logger.getInstance().logException(ex);
                }
            }
        }

        /// <summary>
        /// Stores the foreground layout the band painter needs. The first parameter is not stored.
        /// </summary>
        public void setForegroundWindowInfo(Rectangle _rScreen, ShowRectangle showRectangle, Rectangle client, FrameSW frameSW)
        {
            this.fg_ShowRectangle = showRectangle;
            this.fg_Client = client;
            this.fg_FrameSW = frameSW;
        }

        /// <summary>
        /// Records the pointer and signals the repaint thread. Calls arriving faster than the
        /// thread can repaint collapse into one repaint at the latest position.
        /// </summary>
        public void viewPoint(Point viewPoint)
        {
            if (viewPointPaint == null)
            {
                return;
            }
            this.mousePoint = viewPoint;
            viewPaintEvent.Set();
        }

        /// <summary>
        /// Starts the repaint thread only if none is flagged as running. The event is reset first
        /// so a signal left over from before cannot trigger an immediate repaint.
        /// </summary>
        public void startViewPoint()
        {
            if (viewPointPaint == null)
            {
                return;
            }
            if (!isRepaintViewPoint)
            {
                viewPaintEvent.Reset();
                isRepaintViewPoint = true;
                viewPointThread = new Thread(repaintViewPoint);
                viewPointThread.Start();
            }
        }

        /// <summary>
        /// Clears the loop flag and sets the event, so a thread blocked in WaitOne wakes, sees the
        /// flag false and leaves its loop. Abort follows as a fallback, and any exception from it
        /// is ignored.
        /// </summary>
        public void stopViewPoint()
        {
            if (viewPointPaint == null)
            {
                return;
            }
            isRepaintViewPoint = false;
            viewPaintEvent.Set();
            if (viewPointThread != null)
            {
                try
                {
                    viewPointThread.Abort();
                }
                catch (Exception)
                {
                }
                viewPointThread = null;
            }
        }
        /// <summary>
        /// Manual-reset event: it stays signalled until the repaint thread resets it after waking.
        /// </summary>
        System.Threading.ManualResetEvent viewPaintEvent = new System.Threading.ManualResetEvent(false);

        /// <summary>
        /// Thread body. The flag is checked again after waking because stopViewPoint sets the event
        /// only to release the wait, not to request a paint.
        /// </summary>
        public void repaintViewPoint()
        {
            while (isRepaintViewPoint)
            {
                viewPaintEvent.WaitOne();
                viewPaintEvent.Reset();
                if (isRepaintViewPoint)
                {
                    repaintViewPoint(mousePoint);
                }
            }
        }

        /// <summary>
        /// Moves the band to viewPoint. If the point falls outside fg_Client, it restores the saved
        /// pixels and publishes. Otherwise it clamps the row, restores the previous band if the
        /// backup matches the band size, saves the pixels under the new band, paints it and
        /// publishes. It returns early when there is no bitmap, when the point equals the last band
        /// centre, or when no FrameSW is set or its paintMode is 0.
        /// </summary>
        public void repaintViewPoint(Point viewPoint)
        {
            int viewPoint_h = viewPointPaint.viewPoint_Height();

            if (bitmap1 == null)
            {
                return;
            }

            if (viewPoint == backup_ViewImage_PT)
            {
                return;
            }

            Object obj = this.lock_update;
            lock (obj)
            {
                try
                {
                    if (fg_FrameSW == null)
                    {
                        return;
                    }
                    Rectangle _client = fg_Client;
                    if (fg_FrameSW.paintMode == 0)
                    {
                        return;
                    }
                    Size size = new Size(_client.Width, viewPoint_h);

                    //check is in Screen?
                    if (!_client.Contains(viewPoint))
                    {
                        if (backup_ViewImage != null)
                        {
                            viewPointPaint.reset_ViewPoint(bitmap1_Graphics, backup_ViewImage, _client, backup_ViewImage_PT, size);
                            updateLayeredWindowByBitmap();
                            backup_ViewImage = null;
                        }
                        return;
                    }

                    //Fit ScreenLocation
                    {
                        if (viewPoint.Y < _client.Y + viewPoint_h / 2)
                        {
                            viewPoint.Y = _client.Y + viewPoint_h / 2;
                        }
                        if (viewPoint.Y > _client.Bottom - viewPoint_h / 2)
                        {
                            viewPoint.Y = _client.Bottom - viewPoint_h / 2;
                        }
                    }

                    //Paint
                    if (viewPoint == backup_ViewImage_PT)
                    {
                        return;
                    }
                    Graphics graphics = this.bitmap1_Graphics;

                    // The old band is restored only if the saved image matches the current band
                    // size; otherwise a new, empty backup is allocated and nothing is restored.
                    if (backup_ViewImage != null && backup_ViewImage.Width == size.Width && backup_ViewImage.Height == size.Height)
                    {
                        viewPointPaint.reset_ViewPoint(graphics, backup_ViewImage, _client, backup_ViewImage_PT, size);
                    }
                    else
                    {
                        backup_ViewImage = new Bitmap(size.Width, size.Height);
                    }

                    backup_ViewImage_PT = viewPoint;

                    //backup original
                    using (Graphics graphics2 = Graphics.FromImage(this.backup_ViewImage))
                    {
                        // SourceCopy clears the backup to transparent and then copies bitmap1's
                        // pixels, alpha included, exactly instead of blending them.
                        graphics2.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                        graphics2.FillRectangle(Brushes.Transparent, new RectangleF(0, 0, size.Width, size.Height));

                        // The source rectangle is the strip of bitmap1 starting at the client's
                        // left edge and half a band height above the new centre. That is the same
                        // area paintViewPoint is given next.
                        graphics2.DrawImage(this.bitmap1,
                            new Rectangle(
                                0,
                                0,
                                size.Width,
                                size.Height),
                            new Rectangle(
                                new Point(_client.X, this.backup_ViewImage_PT.Y - size.Height / 2),
                                new Size(size.Width,
                                    size.Height)), GraphicsUnit.Pixel);
                    }

                    viewPointPaint.paintViewPoint(graphics, _client, backup_ViewImage_PT, size);

                    updateLayeredWindowByBitmap();
                }
                catch (Exception ex)
                {
                    if (isShown)
                    {
                        DebugConsole.writeException(ex);
                        Logger.getInstance().logException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the window on first use, shows it with SW_SHOWNOACTIVATE (4) so focus stays
        /// where it is, and starts the view-point thread.
        /// </summary>
        public virtual void Show()
        {
            if (Handle == IntPtr.Zero)
            {
                CreateWindowOnly();
            }
            User32.ShowWindow(Handle, 4

               );

            this.isShown = true;
            startViewPoint();
        }

        /// <summary>
        /// Writes the field directly rather than through Location, so no SetWindowPos is issued.
        /// The value is used when the handle is created and by the next layered update, which
        /// places the window at Location.
        /// </summary>
        public virtual void Show(int x, int y)
        {
            this._location.X = x;
            this._location.Y = y;
            this.Show();
        }

        /// <summary>
        /// An unlisted mode leaves the flag at 0. isShown is set before the animation runs, so
        /// errors raised during it are logged.
        /// </summary>
        public virtual void ShowAnimate(AnimateMode mode, uint time)
        {
            uint flag = 0;
            switch (mode)
            {
                case AnimateMode.Blend: flag = 0x00080000; break;
                case AnimateMode.ExpandCollapse: flag = 0x00000010; break;
                case AnimateMode.SlideLeftToRight: flag = 0x00040000 | 0x00000001; break;
                case AnimateMode.SlideRightToLeft: flag = 0x00040000 | 0x00000002; break;
                case AnimateMode.SlideTopToBottom: flag = 0x00040000 | 0x00000004; break;
                case AnimateMode.SlideBottmToTop: flag = 0x00040000 | 0x00000008; break;
                case AnimateMode.RollLeftToRight: flag = 0x00000001; break;
                case AnimateMode.RollRightToLeft: flag = 0x00000002; break;
                case AnimateMode.RollBottmToTop: flag = 0x00000008; break;
                case AnimateMode.RollTopToBottom: flag = 0x00000004; break;
            }

            if (Handle == IntPtr.Zero)
            {
                CreateWindowOnly();
            }

            this.isShown = true;
            if ((flag & 0x00080000) != 0)
            {
                AnimateWithBlend(true, time);
            }
            else
            {
                User32.AnimateWindow(Handle, time, flag);
            }
            startViewPoint();
        }

        public virtual void ShowAnimate(int x, int y, AnimateMode mode, uint time)
        {
            _location.X = x;
            _location.Y = y;
            ShowAnimate(mode, time);
        }

        /// <summary>
        /// isShown is cleared first, so failures during teardown go unlogged. The handle is
        /// destroyed, so the next Show builds a new window, re-clamped and repainted. The
        /// view-point thread is not stopped here.
        /// </summary>
        public virtual void Hide()
        {
            this.isShown = false;
            if (Handle == IntPtr.Zero)
            {
                return;
            }

            User32.ShowWindow(Handle, 0

                );

            DestroyHandle();
        }

        /// <summary>
        /// Does nothing when no window exists. 0x10000 is AW_HIDE. After the effect, Hide destroys
        /// the handle.
        /// </summary>
        public virtual void HideAnimate(AnimateMode mode, uint time)
        {
            if (Handle == IntPtr.Zero)
            {
                return;
            }

            uint flag = 0;
            switch (mode)
            {
                case AnimateMode.Blend: flag = 0x00080000; break;
                case AnimateMode.ExpandCollapse: flag = 0x00000010; break;
                case AnimateMode.SlideLeftToRight: flag = 0x00040000 | 0x00000001; break;
                case AnimateMode.SlideRightToLeft: flag = 0x00040000 | 0x00000002; break;
                case AnimateMode.SlideTopToBottom: flag = 0x00040000 | 0x00000004; break;
                case AnimateMode.SlideBottmToTop: flag = 0x00040000 | 0x00000008; break;
                case AnimateMode.RollLeftToRight: flag = 0x00000001; break;
                case AnimateMode.RollRightToLeft: flag = 0x00000002; break;
                case AnimateMode.RollBottmToTop: flag = 0x00000008; break;
                case AnimateMode.RollTopToBottom: flag = 0x00000004; break;
            }

            flag |= 0x10000;

            if ((flag & 0x00080000) != 0)
            {
                AnimateWithBlend(false, time);
            }
            else
            {
                User32.AnimateWindow(Handle, time, flag);
            }

            Hide();
        }

        /// <summary>
        /// Hides and destroys the window, ends the repaint thread, then marks the object disposed;
        /// Dispose's DestroyHandle call is repeated only once, guarded by _disposed.
        /// </summary>
        public virtual void Close()
        {
            Hide();
            stopViewPoint();
            this.Dispose();
        }

        /// <summary>
        /// Fades by stepping _alpha and fully redrawing each frame, with one step per 10 ms of
        /// time. For example, alpha 250 and time 500 give a step of 250/50 = 5, so about 50 frames.
        /// With time 5000 the step would be 250/500 = 0 and is raised to 1.
        /// </summary>
        private void AnimateWithBlend(bool show, uint time)
        {
            byte blend = _alpha;
            byte step = (byte)(blend / (time / 10));
            if (step == 0)
            {
                step++;
            }

            // On show, the first frame is published at alpha 0 before ShowWindow, so the window
            // appears fully transparent rather than at full strength.
            if (show)
            {
                _alpha = 0;
                UpdateLayeredWindow();
                User32.ShowWindow(Handle, 4);
            }

            byte i = show ? (byte)0 : blend;
            // For a byte, i >= 0 is always true, so the inner break is what ends a fade-out. With
            // blend 250 and step 5, showing paints 0, 5 … 250 and stops once i > 245; hiding
            // paints 250 … 0 and stops once i < 5.
            while (show ? (i <= blend) : (i >= 0))
            {
                this._alpha = i;
                UpdateLayeredWindow();
                if ((show && i > (blend - step)) || (!show && (i < step)))
                {
                    break;
                }
                // When hiding, (byte)(step * -1) wraps, for example -5 becomes 251, and adding it
                // to the byte i wraps back around, so i decreases by step.
                i += (byte)(step * (show ? 1 : -1));
            }

            // The configured alpha is restored. Only the show path republishes with it; on hide
            // the last, transparent frame stays until Hide removes the window.
            _alpha = blend;
            if (show)
            {
                UpdateLayeredWindow();
            }
        }

        /// <summary>
        /// Builds the native window at the cached position and size, clamped so the right and
        /// bottom edges fit within the screen bounds. For example, x=1800 with width 250 on a
        /// 1920-wide screen becomes 1670. The main form's handle is passed as Parent, and the first
        /// content is published right after creation.
        /// </summary>
        private void CreateWindowOnly()
        {
            CreateParams param = new CreateParams();
            param.Caption = "CysatoWindow";

            int LocationX = _location.X;
            int LocationY = _location.Y;
            Screen screen = Screen.FromHandle(Handle);
            if (LocationX + _size.Width > screen.Bounds.Width)
            {
                LocationX = screen.Bounds.Width - _size.Width;
            }
            if (LocationY + _size.Height > screen.Bounds.Height)
            {
                LocationY = screen.Bounds.Height - _size.Height;
            }
            _location = new Point(LocationX, LocationY);

            Size size = _size;

            param.X = LocationX;
            param.Y = LocationY;
            param.Height = size.Height;
            param.Width = size.Width;
            param.Parent = GUICtrl.getInstance().mainForm.Handle;

            //WS_POPUP | WS_VISIBLE
            uint dwStyle = 0x90000000;
            param.Style = (int)dwStyle;

            //WS_EX_NOACTIVATE | WS_EX_LAYERED | WS_EX_TOOLWINDOW | WS_EX_TRANSPARENT
            param.ExStyle = 0x080800A0;

            if (AgentMgr.getInstance().watermarkCtrl.wndCtrl.alwaysOnTopScreenWatermark())
            {
                //强制为顶层窗口
                param.ExStyle = param.ExStyle | 0x8;
            }

            CreateHandle(param);

            UpdateLayeredWindow();
        }


        /// <summary>
        /// Serves WM_PAINT through BeginPaint/EndPaint and WM_PRINTCLIENT through the DC passed in
        /// wParam. It sizes the buffer from the window rectangle, renders PerformPaint into bitmap2
        /// and copies the result unscaled to the target DC.
        /// </summary>
        private void PerformWmPaint_WmPrintClient(ref Message m, bool isPaintMessage)
        {
            PAINTSTRUCT ps = new PAINTSTRUCT();
            IntPtr hDc = (isPaintMessage ? User32.BeginPaint(m.HWnd, ref ps) : m.WParam);
            if (hDc == IntPtr.Zero)
            {
                return;
            }

            RECT rect = new RECT();
            User32.GetWindowRect(this.Handle, ref rect);
            Rectangle ClientRectangle = new Rectangle(0, 0, rect.right - rect.left, rect.bottom - rect.top);

            //双缓冲
            using (Graphics graphics = Graphics.FromHdc(hDc))
            {
                if (bitmap2 == null || bitmap2.Width != ClientRectangle.Width || bitmap2.Height != ClientRectangle.Height)
                {
                    if (bitmap2 != null)
                    {
                        bitmap2.Dispose();
                    }
                    bitmap2 = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
                    if (AgentDebugConfig.watermark_Debug == 1)
                    {
                        DebugConsole.debug(DebugConsole.watermarkColor, "[FloatingWindow] (PerformWmPaint_WmPrintClient) create Bitmap(" + ClientRectangle.Width + "," + ClientRectangle.Height + ")");
                    }
                }

                using (Graphics g = Graphics.FromImage(this.bitmap2))
                {
                    g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                    g.FillRectangle(Brushes.Transparent, new RectangleF(0, 0, this.bitmap2.Width, this.bitmap2.Height));
                    PerformPaint(new PaintEventArgs(g, ClientRectangle));
                }

                graphics.DrawImageUnscaled(this.bitmap2, 0, 0);
            }

            if (isPaintMessage)
            {
                User32.EndPaint(m.HWnd, ref ps);
            }
        }

        /// <summary>
        /// Paint and print-client messages are handled here and return without reaching the base
        /// procedure; every other message is forwarded. Exceptions in either stage are logged and
        /// not rethrown.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            try
            {
                switch (m.Msg)
                {
                    case WindowMessages.WM_PAINT: PerformWmPaint_WmPrintClient(ref m, true); return;
                    case WindowMessages.WM_PRINTCLIENT: PerformWmPaint_WmPrintClient(ref m, false); return;
                }
            } catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }

            try
            {
                base.WndProc(ref m);
            }catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }

        /// <summary>
        /// With a handle, moves or resizes through SetWindowPos, keeping z-order and activation,
        /// and adds NOMOVE or NOSIZE for whichever part is unchanged relative to the cached fields.
        /// Without a handle, it goes through the Location and Size setters, which then just store
        /// the values.
        /// </summary>
        protected virtual void SetBoundsCore(int x, int y, int width, int height)
        {
            if (this.X != x || this.Y != y || this.Width != width || this.Height != height)
            {
                if (Handle != IntPtr.Zero)
                {
                    uint flags = (uint)WindowPositionFlags.SWP_NOACTIVATE | (uint)WindowPositionFlags.SWP_NOZORDER;
                    if (this.X == x && this.Y == y)
                        flags |= (uint)WindowPositionFlags.SWP_NOMOVE;
                    if (this.Width == width && this.Height == height)
                        flags |= (uint)WindowPositionFlags.SWP_NOSIZE;

                    User32.SetWindowPos(Handle, IntPtr.Zero, x, y, width, height, flags);
                }
                else
                {
                    this.Location = new Point(x, y);
                    this.Size = new Size(width, height);
                }
            }
        }

        /// <summary>
        /// With a handle, the setter applies the move and then reads the position back from
        /// GetWindowRect, so the cached value is what Windows actually applied.
        /// </summary>
        public virtual Point Location
        {
            get
            {
                return this._location;
            }
            set
            {
                if (Handle != IntPtr.Zero)
                {
                    SetBoundsCore(value.X, value.Y, this._size.Width, this._size.Height);
                    RECT rect = new RECT();
                    User32.GetWindowRect(this.Handle, ref rect);
                    this._location = new Point(rect.left, rect.top);
                }
                else
                {
                    this._location = value;
                }
            }
        }

        /// <summary>
        /// Same read-back as Location, for the window's extent.
        /// </summary>
        public virtual Size Size
        {
            get
            {
                return this._size;
            }
            set
            {
                if (Handle != IntPtr.Zero)
                {
                    SetBoundsCore(this._location.X, this._location.Y, value.Width, value.Height);
                    RECT rect = new RECT();
                    User32.GetWindowRect(this.Handle, ref rect);
                    this._size = new Size(rect.right - rect.left, rect.bottom - rect.top);
                }
                else
                {
                    this._size = value;
                }
            }
        }

        /// <summary>
        /// Changes only the cached size without touching the window. The new height takes effect on
        /// the next UpdateLayeredWindow, which resizes both the window and bitmap1. X and Y, by
        /// contrast, go through Location and move the window at once.
        /// </summary>
        public int Height
        {
            get
            {
                return this._size.Height;
            }
            set
            {
                this._size = new Size(this._size.Width, value);
            }
        }

        public int Width
        {
            get
            {
                return this._size.Width;
            }
            set
            {
                this._size = new Size(value, this._size.Height);
            }
        }

        public int X
        {
            get
            {
                return this._location.X;
            }
            set
            {
                this.Location = new Point(value, this.Location.Y);
            }
        }

        public int Y
        {
            get
            {
                return this._location.Y;
            }
            set
            {
                this.Location = new Point(this.Location.X, value);
            }
        }

        /// <summary>
        /// Window-local rectangle at the origin, used as the paint area.
        /// </summary>
        public Rectangle Bound
        {
            get
            {
                return new Rectangle(new Point(0, 0), this._size);
            }
        }

        /// <summary>
        /// Republishes only when the value actually changes.
        /// </summary>
        public byte Alpha
        {
            get
            {
                return _alpha;
            }
            set
            {
                if (_alpha == value)
                {
                    return;
                }
                _alpha = value;
                UpdateLayeredWindow();
            }
        }

        /// <summary>
        /// Back buffer for the WM_PAINT/WM_PRINTCLIENT path, resized to the window rectangle and
        /// kept apart from bitmap1.
        /// </summary>
        private Bitmap bitmap2;

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destroys the handle at most once, whatever the disposing argument.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                DestroyHandle();
                this._disposed = true;
            }
        }



    }





    /// <summary>
    /// Mirrors the Win32 UPDATELAYEREDWINDOWINFO layout, field for field in declaration order.
    /// </summary>
    internal struct UPDATELAYEREDWINDOWINFO
    {
        public int cbSize;
        public IntPtr hdcDst;
        public POINT pptDst;
        public SIZE psize;
        public IntPtr hdcSrc;
        public POINT pptSrc;
        public Int32 crKey;
        public BLENDFUNCTION pblend;
        public BlendFlags dwFlags;
        public RECT prcDirty;
        /// <summary>
        /// Marshalled byte size of the struct, computed once, for the cbSize field.
        /// </summary>
        public static readonly int Size = Marshal.SizeOf(typeof(UPDATELAYEREDWINDOWINFO));
    }


}
