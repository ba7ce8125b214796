/*
 * ColorPM ignores the text path and fills the whole show rectangle, from (0,0), with the watermark
 * colour at alpha 255 minus opacity. The image overload is still RepaintPM's tiling.
 */
using DSAgent.com.lanmeno.dsclient.agent.watermark.mark;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark.paint_mode
{
    public class ColorPM : RepaintPM
    {
        public override void paint( DSAgent.com.lanmeno.dsclient.agent.watermark.mark.FrameSW watermark, System.Drawing.Graphics g, System.Drawing.SolidBrush _brush, System.Drawing.Drawing2D.GraphicsPath _gp, System.Drawing.Rectangle showRectangle )
        {
            SolidBrush brush1 = new SolidBrush( System.Drawing.Color.FromArgb( 255 - watermark.opacity, watermark.colorR, watermark.colorG, watermark.colorB ) );
            g.FillRectangle( brush1, new System.Drawing.Rectangle( 0, 0, showRectangle.Width, showRectangle.Height ) );
        }
    }
}
