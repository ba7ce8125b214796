/*
 * Paints a striped bar pattern as a watermark repaint mode. Each stripe is a horizontal gradient
 * between the watermark colour and its RGB inverse, and painted stripes alternate with unpainted
 * gaps across the width. paint draws straight onto the supplied Graphics. getBarImageBuffer and
 * paintBarImage can render the same pattern into a cached bitmap that is kept until the requested
 * size changes.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.watermark.mark;

using DSShared.com.lanmeno.dsclient.util;

using DSAgent.com.lanmeno.dsclient.debug;



namespace DSAgent.com.lanmeno.dsclient.agent.watermark.paint_mode {
    public class BarPM : RepaintPM {
        /// <summary>
        /// Cached off-screen bitmap. getBarImageBuffer disposes the old one before it creates a
        /// replacement of a new size.
        /// </summary>
        protected Bitmap barImageBuffer;

        public BarPM() {
        }


        protected Bitmap getBarImageBuffer(int width, int height) {
            if (barImageBuffer == null || barImageBuffer.Width != width || barImageBuffer.Height != height) {
                if (barImageBuffer != null)
                    barImageBuffer.Dispose();

                barImageBuffer = new Bitmap(width, height);
                if (AgentDebugConfig.watermark_Debug == 1) {
                    DebugConsole.debug(DebugConsole.watermarkColor, "[BarPM] create barImageBuffer Bitmap(" + width + "," + height + ")");
                }
            }
            return barImageBuffer;
        }



        protected void painBar(System.Drawing.Graphics g, System.Drawing.Rectangle showRectangle, System.Drawing.Color c1) {

            int width = 12;

            // XOR with 0x00FFFFFF flips the RGB bits and keeps alpha, so opaque red (255,0,0)
            // pairs with cyan (0,255,255).
            System.Drawing.Color c2 = System.Drawing.Color.FromArgb(c1.ToArgb() ^ 0x00FFFFFF);


            // Each gradient spans 6 pixels along x (12/2). GDI+ tiles a LinearGradientBrush beyond
            // its end points, so every stripe starting at a multiple of 6 gets the same ramp.
            System.Drawing.Drawing2D.LinearGradientBrush org = new System.Drawing.Drawing2D.LinearGradientBrush(
                new System.Drawing.Point(0, 1),
                new System.Drawing.Point(width / 2, 1), c1, c2);
            org.GammaCorrection = true;

            System.Drawing.Drawing2D.LinearGradientBrush gray = new System.Drawing.Drawing2D.LinearGradientBrush(
                new System.Drawing.Point(0, 1),
                new System.Drawing.Point(width / 2, 1), c2, c1);
            gray.GammaCorrection = true;




            // Steps 12 pixels at a time and paints only every other step. With width 12, x 0–5
            // gets c1→c2, x 6–11 gets c2→c1, x 12–23 is left untouched, and the cycle repeats from
            // 24. Only showRectangle's size is used; drawing starts at the Graphics origin.
            bool oFlash = true;
            for (int i = 0; i < showRectangle.Width; ) {
                if (oFlash) {
                    g.FillRectangle(org, new Rectangle(new Point(i, 0), new Size(width / 2, showRectangle.Height)));
                    g.FillRectangle(gray, new Rectangle(new Point(i + width / 2, 0), new Size(width / 2, showRectangle.Height)));
                }
                i += width;
                oFlash = !oFlash;
            }


        }

        protected void paintBarImage(System.Drawing.Rectangle showRectangle, System.Drawing.Color c1) {
            // Returns early when the cached bitmap already has the requested size, so the pattern
            // is drawn only once per size, whatever c1 is on later calls.
            if (barImageBuffer != null
                && barImageBuffer.Width == showRectangle.Width
                && barImageBuffer.Height == showRectangle.Height) {
                return;
            }

            barImageBuffer = getBarImageBuffer(showRectangle.Width, showRectangle.Height);
            using (System.Drawing.Graphics graphics1 = System.Drawing.Graphics.FromImage(barImageBuffer)) {
                painBar(graphics1, showRectangle, c1);
            }

        }

        public override void paint(FrameSW watermark, System.Drawing.Graphics g, System.Drawing.SolidBrush _brush, System.Drawing.Drawing2D.GraphicsPath _gp, System.Drawing.Rectangle showRectangle) {
            // Builds the colour from the watermark's RGB, with alpha forced to 255.
            painBar(g, showRectangle, System.Drawing.Color.FromArgb(255, watermark.colorR, watermark.colorG, watermark.colorB));
        }

    }



}
