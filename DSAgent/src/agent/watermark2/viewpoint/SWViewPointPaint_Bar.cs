/*
 * Highlights a full-width horizontal band centred on the mouse's Y coordinate, and the band grows
 * while animating. Its height starts at BarHeight and rises by BarInterval per animation step,
 * while image and mask bitmaps are allocated at the largest height so every step fits. The mask
 * clears the band and fades to black over its top and bottom fifth. Mask and animation support
 * come from configuration, and animation also needs swMain's consent when swMain is set.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.property.config;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.target;


namespace DSAgent.com.lanmeno.dsclient.agent.watermark2.viewpoint
{
    //条带性 高亮模式
    public class SWViewPointPaint_Bar : SWViewPointPaint_Spotlight
    {
        /// <summary>
        /// Band height in pixels at animation step 0.
        /// </summary>
        public static int BarHeight = 50;
        //动画执行的时候 每步扩大的间隔
        public static int BarInterval = 20;
        public SWViewPointPaint_Bar(int mode, int layer_mode)
            : base(mode, layer_mode)
        {

        }

        
        public override bool supportMask()
        {
            return ConfigListCtrl.getInstance().SW_SupportMask();
        }

        public override bool supportAnimate()
        {
            // The non-short-circuit & evaluates both sides; with no swMain only the configuration
            // decides.
            return ConfigListCtrl.getInstance().SW_SupportAnimate() & (this.swMain != null ? this.swMain.supportViewPointAnimate() : true);
        }

        public override long animateInterval()
        {
            return 100;
        }

        public override int animateTime()
        {
            return 5;
        }

        public override Size getSpotlightSize(int width, int height)
        {
            return new Size(width, BarHeight);
        }
       
        protected override Bitmap makeSpotlightImage(int width, int height)
        {
            //按动画最大高度分配
            Bitmap image = new Bitmap(width, BarHeight + BarInterval * this.animateTime());
            return image;
        }

        protected override Bitmap makeSpotlightMask(int width, int height)
        {
            Bitmap mask = new Bitmap(width, BarHeight + BarInterval * this.animateTime());
            return mask;
        }

        protected override Rectangle viewPointRect(Rectangle client, Point viewPoint, int animateTime)
        {
            // Step 2 gives 50 + 40 = 90 pixels, starting 45 above the mouse; the band spans the
            // client width and can extend past the client's top or bottom.
            int Height = BarHeight + (animateTime * BarInterval); //扩大 同时扩大两边
            return new Rectangle(new Point(client.X,  viewPoint.Y - Height / 2), new Size(client.Width, Height));
        }

        protected override void drawSpotlightMask(Bitmap _Bitmap, Rectangle rect)
        {
            //拿一个 图形
            using (Graphics g = Graphics.FromImage(_Bitmap))
            {
                // SourceCopy makes the transparent fill replace the existing pixels instead of
                // blending into them.
                g.CompositingMode = CompositingMode.SourceCopy;
                // A 90-pixel band gets an 18-pixel gradient at each edge, black at the outer edge
                // fading to transparent inward.
                int deta = (int)(rect.Height * 0.2); //缩放 shadow 模糊过渡
                g.FillRectangle(Brushes.Transparent, rect);
                Color c1 = Color.Black;
                Color c2 = Color.Transparent;
                LinearGradientBrush lgb1 = new LinearGradientBrush(new Point(1, rect.Y), new Point(1, rect.Y + deta), c1, c2);
                lgb1.GammaCorrection = true;
                LinearGradientBrush lgb2 = new LinearGradientBrush(new Point(1, rect.Bottom - deta), new Point(1, rect.Bottom), c2, c1);
                lgb2.GammaCorrection = true;
                g.FillRectangle(lgb1, new Rectangle(rect.X, rect.Y, rect.Width, deta));
                g.FillRectangle(lgb2, new Rectangle(rect.X, rect.Bottom - deta, rect.Width, deta));
            }
        }

        protected override void drawSpotlight(Graphics g, Rectangle paintArea)
        {
            g.FillRectangle(Brushes.Transparent, paintArea);
        }
    }
}
