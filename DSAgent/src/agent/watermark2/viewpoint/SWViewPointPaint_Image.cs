/*
 * Draws a fixed image, loaded once from the working config directory, centred on the mouse point
 * at roughly half opacity. Neither mask nor animation is supported, so the spotlight size is
 * always the image's own size. paintViewPoint replaces the base painting: it clears the target
 * rectangle and then draws the image through a colour matrix.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using DSAgent.com.lanmeno.dsclient.agent.watermark.mark;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.target;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark2.viewpoint
{
    public class SWViewPointPaint_Image : SWViewPointPaint_Spotlight
    {
        //鼠标区域 高亮显示图片
        private Image viewPointImage;
        /// <summary>
        /// Holds a colour matrix that keeps red, green and blue and scales alpha by about 0.498.
        /// </summary>
        private ImageAttributes imageAttributes;
        /// <summary>
        /// Image dimensions are cached at construction and used for sizing and centring.
        /// </summary>
        private int viewPointImage_Width;
        private int viewPointImage_Height;

        public override bool supportMask()
        {
            return false;
        }

        public override bool supportAnimate()
        {
            return false;
        }

        public override Size getSpotlightSize(int width, int height)
        {
            return new Size(this.viewPointImage_Width, this.viewPointImage_Height);
        }
        public SWViewPointPaint_Image(int mode, int layer_mode)
            : base(mode, layer_mode)
        {
            this.imageAttributes = new ImageAttributes();
            ColorMatrix cmp = new ColorMatrix(new float[][]
                    {
                        new float[] {1, 0, 0, 0, 0},
                        new float[] {0, 1, 0, 0, 0},
                        new float[] {0, 0, 1, 0, 0},
                        new float[] {0, 0, 0, 0.498039225F, 0},
                        new float[] {0, 0, 0, 0, 1}
                    });
            this.imageAttributes.SetColorMatrix(cmp, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

            this.viewPointImage = ImageHelper.loadImageFromFile(Global.getWorkingConfigDirFile("watermark\\ViewPoint.png"));
            this.viewPointImage_Width = this.viewPointImage.Width;
            this.viewPointImage_Height = this.viewPointImage.Height;

        }

        protected override Rectangle viewPointRect(Rectangle client, Point viewPoint, int animateTime)
        {
            // A 64x64 image at (200, 100) gives the rectangle (168, 68, 64, 64); client and
            // animateTime do not affect the result.
            int viewPointImage_X = viewPoint.X - viewPointImage_Width/2;
            int viewPointImage_Y = viewPoint.Y - viewPointImage_Height/2;
            return new Rectangle(viewPointImage_X, viewPointImage_Y, this.viewPointImage_Width, this.viewPointImage_Height);
        }

        public override Rectangle paintViewPoint(Graphics g, Rectangle client, Point viewPoint, int animateTime, CompositingMode cmode)
        {
            // With SourceCopy both the transparent fill and the drawn image overwrite pixels, so
            // the reduced alpha is stored as is rather than blended.
            g.CompositingMode = CompositingMode.SourceCopy;
            Rectangle viewPointRect = this.viewPointRect(client, viewPoint, animateTime);
            g.FillRectangle(Brushes.Transparent, viewPointRect);
            g.DrawImage(this.viewPointImage, viewPointRect, 0, 0, this.viewPointImage_Width, this.viewPointImage_Height, GraphicsUnit.Pixel, this.imageAttributes);
            return viewPointRect;
        }
    }
}
