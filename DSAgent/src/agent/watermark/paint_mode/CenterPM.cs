/*
 * CenterPM is both the base painter and the factory for all paint modes. factoryPM returns GridPM
 * when both grid counts are nonzero; otherwise it maps paintMode to a subclass, and unknown values
 * fall back to CenterPM. The base paint methods place one copy of the text path or bitmap in the
 * show rectangle. WMInfoUtil alignment code 2 means left or top, 3 means right or bottom, and any
 * other code centres. The path version translates _gp in place and either fills it or outlines it.
 */
using DSAgent.com.lanmeno.dsclient.agent.watermark.mark;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using DSShared.com.lanmeno.dsclient.watermark;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark.paint_mode
{
    /**
     *  1. 浮水印繪圖模式基底 (置中)
     */
    public class CenterPM
    {
        /// <summary>
        /// Private mapping from mode number to painter; the public overload reaches it only when
        /// grid tiling does not apply.
        /// </summary>
        private static CenterPM factoryPM( int paintMode )
        {
            switch ( paintMode )
            {
                case FrameSW.PM_Repaint:
                    return new RepaintPM();
                case FrameSW.PM_Bar:
                    return new BarPM();
                case FrameSW.PM_Mask:
                    return new MarkPM();
                case FrameSW.PM_Black:
                    return new BlackPM();
                case FrameSW.PM_Color:
                    return new ColorPM();
                case FrameSW.PM_Center:
                default:
                    return new CenterPM();
            }
        }

        /**
         * factory 繪圖的物件
         * @param sw
         * @return
         */
        public static CenterPM factoryPM( FrameSW sw )
        {
            // Grid tiling takes precedence over every paint mode, special ones included; if either
            // grid count is 0, the mode decides.
            if ( sw.gridX != 0 && sw.gridY != 0 )
            {
                return new GridPM();
            }
            return factoryPM( sw.paintMode );
        }

        /**
         * <pre>
         * windows 2008 TR1
         *  1. 併行模式. 與舊版差不多 (只不過是文字的繪製)
         * </pre>
         */
        public virtual void paint( DSAgent.com.lanmeno.dsclient.agent.watermark.mark.FrameSW watermark, System.Drawing.Graphics g, System.Drawing.SolidBrush _brush, System.Drawing.Drawing2D.GraphicsPath _gp, System.Drawing.Rectangle showRectangle )
        {
            // Because FrameSW moved the path's bounds to (0,0), the bounds size is the full extent
            // to align; Convert.ToInt32 rounds it.
            int hwidth = System.Convert.ToInt32( _gp.GetBounds().Size.Width );
            int hheight = System.Convert.ToInt32( _gp.GetBounds().Size.Height );

            int x, y;

            int alignH = WMInfoUtil.getInstance().getAlignH( watermark.alginH );
            switch ( alignH )
            {
                case 2: // 靠左
                    x = 0;
                    break;
                case 3: // 靠右
                    x = showRectangle.Width - hwidth; // -2 是舊的行為, 但是會造成, 繪圖還未完, 畫布就將 hwidth 截掉.
                    break;
                case 1: // 置中
                default:
                    // For example, a width of 1920 with hwidth 400 gives x = 760. A watermark
                    // wider than the rectangle gives a negative x and is clipped on both sides.
                    x = ( showRectangle.Width - hwidth ) / 2;
                    break;
            }
            int alignV = WMInfoUtil.getInstance().getAlignV( watermark.alginV );
            switch ( alignV )
            {
                case 2: // 靠上
                    y = 0;
                    break;
                case 3: // 靠下
                    y = showRectangle.Height - hheight; // -2 是舊的行為, 但是會造成, 繪圖還未完, 畫布就將 hheight 截掉.
                    break;
                case 1: // 置中
                default:
                    y = ( showRectangle.Height - hheight ) / 2;
                    break;
            }
            Matrix m3 = new Matrix();
            m3.Translate( x, y );
            // Moves _gp itself, so the path keeps this offset after the call.
            _gp.Transform( m3 );
            // An empty font is outlined with a one-pixel pen at alpha 255 minus opacity instead of
            // being filled with the brush.
            if (watermark.isEmptyFont) {
                g.DrawPath( new Pen( System.Drawing.Color.FromArgb( 255 - watermark.opacity, watermark.colorR, watermark.colorG, watermark.colorB ) ), _gp );
            } else {
                g.FillPath( _brush, _gp );
            }
        }

        /**
         * <pre>
         * 浮水印繪圖
         * </pre>
         */
        public virtual void paint( DSAgent.com.lanmeno.dsclient.agent.watermark.mark.FrameSW watermark, System.Drawing.Graphics g, System.Drawing.Bitmap watermarkImage, System.Drawing.Imaging.ImageAttributes imageAttributes, System.Drawing.Rectangle showRectangle )
        {
            // The bitmap is placed at its own pixel size with no scaling, using the same alignment
            // rules as the path version.
            int hwidth = watermarkImage.Width;
            int hheight = watermarkImage.Height;

            int x, y;

            int alignH = WMInfoUtil.getInstance().getAlignH( watermark.alginH );
            switch ( alignH )
            {
                case 2: // 靠左
                    x = 0;
                    break;
                case 3: // 靠右
                    x = showRectangle.Width - hwidth; // -2 是舊的行為, 但是會造成, 繪圖還未完, 畫布就將 hwidth 截掉.
                    break;
                case 1: // 置中
                default:
                    x = ( showRectangle.Width - hwidth ) / 2;
                    break;
            }
            int alignV = WMInfoUtil.getInstance().getAlignV( watermark.alginV );
            switch ( alignV )
            {
                case 2: // 靠上
                    y = 0;
                    break;
                case 3: // 靠下
                    y = showRectangle.Height - hheight; // -2 是舊的行為, 但是會造成, 繪圖還未完, 畫布就將 hheight 截掉.
                    break;
                case 1: // 置中
                default:
                    y = ( showRectangle.Height - hheight ) / 2;
                    break;
            }
            // The source rectangle covers the whole bitmap, and imageAttributes is applied while
            // drawing.
            g.DrawImage( watermarkImage, new System.Drawing.Rectangle( x, y, hwidth, hheight ), 0, 0, hwidth, hheight, GraphicsUnit.Pixel, imageAttributes );
        }
    }
}
