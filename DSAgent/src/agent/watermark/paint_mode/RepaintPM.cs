/*
 * RepaintPM tiles the text path or the bitmap across the show rectangle row by row, starting at
 * (0,0). The step is the tile's own size, so neighbouring tiles touch. The loops run while the
 * position is at most the width or height, so the last column and row may extend past the edges
 * and be clipped. The path version moves _gp itself between tiles.
 */
using DSAgent.com.lanmeno.dsclient.agent.watermark.mark;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark.paint_mode
{
    public class RepaintPM : CenterPM
    {
        public override void paint( DSAgent.com.lanmeno.dsclient.agent.watermark.mark.FrameSW watermark, System.Drawing.Graphics g, System.Drawing.SolidBrush _brush, System.Drawing.Drawing2D.GraphicsPath _gp, System.Drawing.Rectangle showRectangle )
        {
            int hwidth = System.Convert.ToInt32( _gp.GetBounds().Size.Width );
            int hheight = System.Convert.ToInt32( _gp.GetBounds().Size.Height );
            // An empty path, for example text that is all blank, returns here; a step of 0 would
            // keep the loops from ever ending.
            if ( hwidth <= 0 || hheight <= 0 )
                return;
            int y = 0; // -2 是舊的行為, 但是會造成, 繪圖還未完, 畫布就將 hheight 截掉.
            // These two matrices are reused for every step: mTx moves the path one tile right and
            // mTy moves it one tile down.
            Matrix mTy = new Matrix();
            mTy.Translate( 0, hheight );
            Matrix mTx = new Matrix();
            mTx.Translate( hwidth, 0 );
            while ( y <= showRectangle.Height )
            {
                int x = 0; // -2 是舊的行為, 但是會造成, 繪圖還未完, 畫布就將 hwidth 截掉.

                while ( x <= showRectangle.Width )
                {
                    if ( watermark.isEmptyFont) {
                        g.DrawPath( new Pen( System.Drawing.Color.FromArgb( 255 - watermark.opacity, watermark.colorR, watermark.colorG, watermark.colorB ) ), _gp );
                    } else {
                        g.FillPath( _brush, _gp );
                    }

                    // With watermark debugging on, each tile's cell is outlined in red.
                    if(AgentDebugConfig.watermark_Debug == 1)
                         g.DrawRectangle(new Pen(System.Drawing.Color.Red), x, y, hwidth, hheight);

                    _gp.Transform( mTx );
                    x += hwidth;
                }
                // After a row, x equals the total rightward shift, so translating by -x brings the
                // path back to column 0 before it moves down. A width of 1000 with hwidth 300
                // draws at 0, 300, 600 and 900, ends with x = 1200, and translates by -1200.
                Matrix m7 = new Matrix();
                m7.Translate( x * -1, 0 ); // 保持在正常的位置上
                _gp.Transform( m7 );

                _gp.Transform( mTy );
                y += hheight;
            }
        }

        /// <summary>
        /// 對應舊版的 paintWatermarkRepaint
        /// </summary>
        /// <param name="watermark"></param>
        /// <param name="g"></param>
        /// <param name="watermarkImage"></param>
        /// <param name="imageAttributes"></param>
        /// <param name="showRectangle"></param>
        public override void paint( DSAgent.com.lanmeno.dsclient.agent.watermark.mark.FrameSW watermark, System.Drawing.Graphics g, System.Drawing.Bitmap watermarkImage, System.Drawing.Imaging.ImageAttributes imageAttributes, System.Drawing.Rectangle showRectangle )
        {
            // The bitmap is drawn at its native size, and the destination rectangle moves instead
            // of a transform.
            int hwidth = watermarkImage.Width;
            int hheight = watermarkImage.Height;
            int y = 0; // -2 是舊的行為, 但是會造成, 繪圖還未完, 畫布就將 hheight 截掉.
            while ( y <= showRectangle.Height )
            {
                int x = 0; // -2 是舊的行為, 但是會造成, 繪圖還未完, 畫布就將 hwidth 截掉.

                while ( x <= showRectangle.Width )
                {
                    g.DrawImage( watermarkImage, new System.Drawing.Rectangle( x, y, hwidth, hheight ), 0, 0, hwidth, hheight, GraphicsUnit.Pixel, imageAttributes );
                    x += hwidth;
                }
                y += hheight;
            }
        }
    }
}
