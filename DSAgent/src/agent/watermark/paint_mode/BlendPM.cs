/*
 * Repaint mode that overlays a translucent noise layer. The layer is a cached 32-bit ARGB bitmap
 * whose pixels get random alpha values and are then passed through GaussianBlur; each paint draws
 * it unscaled at the origin. The noise is regenerated only when the requested size differs from
 * the cached bitmap, so repeated paints at one size reuse the same image. BlendColor and
 * FrostedEffect are a separate static pair: for each output pixel, FrostedEffect samples random
 * nearby pixels and BlendColor averages them with alpha weighting.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.watermark.mark;

using DSShared.com.lanmeno.dsclient.util;

using DSAgent.com.lanmeno.dsclient.debug;
using System.Drawing.Imaging;


namespace DSAgent.com.lanmeno.dsclient.agent.watermark.paint_mode {

    public class BlendPM : RepaintPM {
        /// <summary>
        /// Cached noise layer. After paintBarImage it holds the bitmap returned by the blur step,
        /// so later size checks compare against that bitmap.
        /// </summary>
        protected Bitmap barImageBuffer;


        public BlendPM() {
        }
        protected Bitmap getBarImageBuffer(int width, int height) {
            if (barImageBuffer == null || barImageBuffer.Width != width || barImageBuffer.Height != height) {
                if (barImageBuffer != null)
                    barImageBuffer.Dispose();

                // Format32bppArgb fixes 4 bytes per pixel in B,G,R,A order, which paintBarImage
                // relies on when it writes alpha at offset 3.
                barImageBuffer = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                if (AgentDebugConfig.watermark_Debug == 1) {
                    DebugConsole.debug(DebugConsole.watermarkColor, "[BlendPM] create barImageBuffer Bitmap(" + width + "," + height + ")");
                }

            }
            return barImageBuffer;
        }

        /// <summary>
        /// Averages the colours, weighting each RGB channel by its alpha, and takes alpha as a
        /// plain mean. For example, (A255,R200) and (A0,R0) give r = 200*255/255 = 200 and a =
        /// 255/2 = 127. An empty array, or one where every alpha is 0, yields Transparent, which
        /// also keeps the divisions away from zero.
        /// </summary>
        public static Color BlendColor(Color[] colors) {
            if (colors.Length == 0)
                return Color.Transparent;

            // initial color components
            ulong a = 0;
            ulong r = 0;
            ulong g = 0;
            ulong b = 0;

            for (int i = 0, l = colors.Length; i < l; i++) {
                a += colors[i].A;
                // The ulong sums leave ample room, since each term is at most 255*255 = 65025.
                r += (ulong)(colors[i].A * colors[i].R); //and premultiply
                g += (ulong)(colors[i].G * colors[i].A);
                b += (ulong)(colors[i].B * colors[i].A);
            }

            //No visible color only transparent ones
            if (a == 0)
                return Color.Transparent;

            r /= a;
            g /= a;
            b /= a;
            a /= (ulong)colors.Length;

            //all done
            return Color.FromArgb((int)a, (int)r, (int)g, (int)b);
        }

        /// <summary>
        /// For every pixel, takes `samples` random points at a distance from minRadius up to but
        /// excluding maxRadius (Random.Next's upper bound is exclusive), in a random direction. It
        /// clamps them to the image edges and writes their BlendColor average into a new bitmap of
        /// the same size and pixel format. The byte offsets assume a B,G,R(,A) layout, as in 24-
        /// and 32-bit RGB formats. Random.Next throws when minRadius is greater than maxRadius.
        /// </summary>
        public static unsafe Bitmap FrostedEffect(Bitmap srcBmp, int minRadius, int maxRadius, int samples) {
            int width = srcBmp.Width;
            int height = srcBmp.Height;
            Bitmap resultBmp = new Bitmap(width, height, srcBmp.PixelFormat);

            // Locks both bitmaps for raw pointer access; GDI+ can only use them again after the
            // UnlockBits calls at the end.
            BitmapData srcData = srcBmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, srcBmp.PixelFormat);
            BitmapData resultData = resultBmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, resultBmp.PixelFormat);
            int pixelSize = Bitmap.GetPixelFormatSize(srcBmp.PixelFormat) / 8;//每個pixel幾個byte        
            bool hasAlpha = Bitmap.IsAlphaPixelFormat(srcBmp.PixelFormat);

            int stride = srcData.Stride;
            int w = srcData.Width;

            Random ram = new Random();

            Color[] srcColors = new Color[samples];
            byte* baseSrcAddr = (byte*)srcData.Scan0;
            for (int y = 0; y < height; y++) {
                for (int x = 0; x < width; x++) {
                    for (int i = 0; i < samples; i++) {
                        double randomR = ram.Next(minRadius, maxRadius);
                        double randomA = ram.NextDouble() * Math.PI * 2;
                        //dest image coordinate
                        double sin = Math.Sin(randomA);
                        int row = (int)((double)y + Math.Sin(randomA) * randomR);
                        int col = (int)((double)x + Math.Cos(randomA) * randomR);
                        // Clamping pins samples that fall outside to the nearest edge pixel, e.g.
                        // row -3 becomes 0 and row height+2 becomes height-1.
                        row = row < 0 ? 0 : row > height - 1 ? height - 1 : row;
                        col = col < 0 ? 0 : col > w - 1 ? w - 1 : col;

                        byte* addr = baseSrcAddr + row * srcData.Stride + col * pixelSize;
                        if (hasAlpha) {
                            srcColors[i] = Color.FromArgb(addr[3], addr[2], addr[1], addr[0]);
                        } else {
                            srcColors[i] = Color.FromArgb(addr[2], addr[1], addr[0]);
                        }
                    }
                    Color toColor = BlendColor(srcColors);
                    // The result rows are addressed with the source stride, which matches because
                    // both bitmaps share width and pixel format.
                    byte* targetAddr = (byte*)(resultData.Scan0) + srcData.Stride * y + x * pixelSize;
                    targetAddr[0] = toColor.B;
                    targetAddr[1] = toColor.G;
                    targetAddr[2] = toColor.R;
                    if (hasAlpha) {
                        targetAddr[3] = toColor.A;
                    }
                    
                }
            }
            srcBmp.UnlockBits(srcData);
            resultBmp.UnlockBits(resultData);
            return resultBmp;
        }


        /// <summary>
        /// Builds the noise layer in three steps: clear the buffer, give each pixel a random alpha,
        /// then blur.
        /// </summary>
        protected unsafe void paintBarImage(System.Drawing.Rectangle showRectangle, System.Drawing.Color c1) {
            if (barImageBuffer != null
                && barImageBuffer.Width == showRectangle.Width
                && barImageBuffer.Height == showRectangle.Height) {
                return;
            }

            barImageBuffer = getBarImageBuffer(showRectangle.Width, showRectangle.Height);
            Random rand = new Random();
            using (Graphics graphics1 = Graphics.FromImage(barImageBuffer)) {
                // SourceCopy makes the transparent fill replace the existing pixels; under the
                // default SourceOver a fully transparent brush would leave them unchanged.
                graphics1.CompositingMode = CompositingMode.SourceCopy;
	            graphics1.FillRectangle(Brushes.Transparent, new Rectangle(new Point(0, 0), new Size(showRectangle.Width, showRectangle.Height)));
            }

            BitmapData data = barImageBuffer.LockBits(new Rectangle(0, 0, showRectangle.Width, showRectangle.Height), ImageLockMode.ReadWrite, barImageBuffer.PixelFormat);
            try {
                // get a pointer to the first element of frame
                byte* ptr = (byte*)data.Scan0.ToPointer();
                for (int y = 0; y < data.Height; y++) {
                    for (int x = 0; x < data.Width; x++) {
                        
                        // Byte offset of pixel (x,y) at 4 bytes per pixel, e.g. x=3, y=2 with
                        // stride 4000 gives 8012, and +3 is its alpha byte.
                        int i = y * data.Stride + x * 4;

                        // alpha
                        ptr[i + 3] = (byte)rand.Next(10, 100);
                        
                    }
                }
            } finally {
                // Unlocking in finally ensures the bits are released even if a write fails, before
                // the bitmap is handed to the blur.
                barImageBuffer.UnlockBits(data);
            }

            GaussianBlur gb = new GaussianBlur(barImageBuffer);
            // The bitmap returned by Process(1) becomes the cached layer, so draws and later size
            // checks use the blurred result.
            barImageBuffer = gb.Process(1);
        }

        public override void paint(FrameSW watermark, System.Drawing.Graphics g, System.Drawing.SolidBrush _brush, System.Drawing.Drawing2D.GraphicsPath _gp, System.Drawing.Rectangle showRectangle) {
            // Regenerates the layer only if the size changed, then draws it 1:1 at the Graphics
            // origin.
            paintBarImage(showRectangle, System.Drawing.Color.FromArgb(255, watermark.colorR, watermark.colorG, watermark.colorB));
            g.DrawImageUnscaled(barImageBuffer, 0, 0);
        }

    }



}
