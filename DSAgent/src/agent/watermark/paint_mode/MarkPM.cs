/*
 * MarkPM ignores the path and covers the whole show rectangle with a small checkerboard hatch. Its
 * cells are the watermark colour at full alpha, so opacity has no effect, and its other cells are
 * transparent. The image overload is inherited from RepaintPM.
 */
using DSAgent.com.lanmeno.dsclient.agent.watermark.mark;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark.paint_mode
{
    public class MarkPM : RepaintPM
    {
        public override void paint( DSAgent.com.lanmeno.dsclient.agent.watermark.mark.FrameSW watermark, System.Drawing.Graphics g, System.Drawing.SolidBrush _brush, System.Drawing.Drawing2D.GraphicsPath _gp, System.Drawing.Rectangle showRectangle )
        {
            HatchBrush brush1 = new HatchBrush( HatchStyle.SmallCheckerBoard,
                System.Drawing.Color.FromArgb( 255, watermark.colorR, watermark.colorG, watermark.colorB ),
                System.Drawing.Color.Transparent );
            g.FillRectangle( brush1, new System.Drawing.Rectangle( 0, 0, showRectangle.Width, showRectangle.Height ) );
        }
    }
}
