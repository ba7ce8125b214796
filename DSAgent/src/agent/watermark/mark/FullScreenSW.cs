/*
 * Paints a text watermark across the whole screen into a cached off-screen bitmap, then copies
 * only the visible window regions onto the target graphics. Each call clears the bitmap to
 * transparent, clips out hidden rectangles, and rebuilds the frame's text path from its text
 * objects. It then optionally rotates the path and lets the frame's paint mode fill it. Any
 * exception is logged and swallowed, so a failed paint leaves the target untouched.
 */
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.watermark.paint_mode;
using DSAgent.com.lanmeno.dsclient.debug;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark.mark {

    public class FullScreenSW : ScreenWatermark {
        /// <summary>
        /// The bitmap is reused while the screen size stays the same, and is disposed and recreated
        /// when either dimension changes.
        /// </summary>
        private Bitmap bitmap1 = null;

        public FullScreenSW(WatermarkWindow ww)
            : base(ww) {
        }

        public override void PerformPaint(Graphics paintG, Rectangle _rScreen) {
            Graphics g1 = null;
            try {

                // An empty or negative size returns early, since a Bitmap cannot be created with
                // such dimensions.
                if (_rScreen.Width <= 0 || _rScreen.Height <= 0)
                    return;

                if (bitmap1 == null || _rScreen.Width != bitmap1.Width || _rScreen.Height != bitmap1.Height) {
                    if (bitmap1 != null) {
                        bitmap1.Dispose();
                    }
                    bitmap1 = new Bitmap(_rScreen.Width, _rScreen.Height);

                    if (AgentDebugConfig.watermark_Debug == 1) {
                        DebugConsole.debug(DebugConsole.watermarkColor, "[FullScreenSW] create Bitmap(" + _rScreen.Width + "," + _rScreen.Height + ")");
                    }
                }

                g1 = Graphics.FromImage(bitmap1);
                // SourceCopy makes the transparent fill actually overwrite the previous frame's
                // pixels. Under SourceOver, a transparent fill would leave the old text behind.
                g1.CompositingMode = CompositingMode.SourceCopy;
                g1.FillRectangle(System.Drawing.Brushes.Transparent, new RectangleF(0, 0, bitmap1.Width, bitmap1.Height));
                g1.SmoothingMode = SmoothingMode.HighQuality;

                foreach (Rectangle r in hidenList) {
                    g1.ExcludeClip(r);
                }
                // The path is rebuilt on every paint, and the previous one is disposed first.
                if (this.frameSW._gp != null) {
                    this.frameSW._gp.Dispose();
                }
                this.frameSW._gp = new GraphicsPath();
                foreach (FrameSW.TextObj obj in this.frameSW.textList) {
                    // The font size is converted from points to pixels as DpiY × points / 72. For
                    // example, 12 pt at 96 dpi gives 16 px.
                    frameSW._gp.AddString(obj.text, frameSW._textFont.FontFamily, (int)frameSW._textFont.Style,
                                         g1.DpiY * frameSW._textFont.SizeInPoints / 72,
                                         new Point(obj.x, obj.y), frameSW._stringFormat);
                }

                if (this.frameSW._rotate != 0) {
                    // Matrix.Rotate turns the whole path by _rotate degrees about the origin, not
                    // about the text's centre.
                    Matrix mx = new Matrix();
                    mx.Rotate(this.frameSW._rotate);
                    this.frameSW._gp.Transform(mx);
                }

                this.frameSW.paintModeInstance.paint(this.frameSW, g1, frameSW._brush, frameSW._gp, _rScreen);

                foreach (ShowRectangle r in showList) {

                    // The source rectangle equals the destination, so each window receives the
                    // bitmap region at its own screen position.
                    paintG.DrawImage(bitmap1, r.window, r.window.X, r.window.Y, r.window.Width, r.window.Height, GraphicsUnit.Pixel);
                }

            } catch (Exception e) {
                DebugConsole.writeException(e);
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
            } finally {
                if (g1 != null) {
                    g1.Dispose();
                }
            }
        }
    }
}
