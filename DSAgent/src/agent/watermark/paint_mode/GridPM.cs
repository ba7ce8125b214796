using DSAgent.com.lanmeno.dsclient.agent.watermark.mark;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.debug;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark.paint_mode
{
    /// <summary>
    /// Fits one copy of the mark into each of gridX by gridY cells, scaled down or up to the cell
    /// and centred in it.
    /// </summary>
    public class GridPM : RepaintPM
    {
        /**
         * 網格模式
         */
        public override void paint( DSAgent.com.lanmeno.dsclient.agent.watermark.mark.FrameSW watermark, System.Drawing.Graphics g, System.Drawing.SolidBrush _brush, System.Drawing.Drawing2D.GraphicsPath _gp, System.Drawing.Rectangle showRectangle )
        {
            int hwidth = System.Convert.ToInt32( _gp.GetBounds().Size.Width );
            int hheight = System.Convert.ToInt32( _gp.GetBounds().Size.Height );

            // Cell size is truncated, e.g. 1920 / 3 gives 640 and 1080 / 4 gives 270.
            int gr_width = showRectangle.Width / watermark.gridX;
            int gr_height = showRectangle.Height / watermark.gridY;
            // With a zero cell size the loops below would never advance x or y, so painting stops
            // here.
            if ( gr_width == 0 || gr_height == 0)
            {
                DebugConsole.debug(DebugConsole.watermarkColor, 
                    "[GridPM] 計算出的 grid_x / grid_y ({0}/{1}) 為 0, 不做 paint 動作. (showRectangle: {2}/{3}) (grid: {4}/{5})", 
                    gr_width, gr_height,
                    showRectangle.Width, showRectangle.Height,
                    watermark.gridX, watermark.gridY);
                return;
            }
            float x_per = ( float)gr_width / ( float)hwidth;
            float y_per = ( float)gr_height / ( float)hheight;
            // brush:
            //  Since the scaling is only content based and brush based, we need to make sure it scales nicely.
            //  So we use whatever the minimum is to scale it nicely so it doesn't get cut off.
            x_per = x_per < y_per ? x_per : y_per;
            // One scale for both axes keeps the aspect ratio. For example, cell 640x270 and mark
            // 800x200 give ratios 0.8 and 1.35, so 0.8 is used and the mark becomes 640x160.
            y_per = x_per;
            Matrix m = new Matrix();
            m.Scale( x_per, y_per );
            _gp.Transform( m );

            // Bounds are measured again after scaling to centre the mark in the cell. In the
            // example above, y_align = (270 - 160) / 2 = 55.
            hwidth = System.Convert.ToInt32( _gp.GetBounds().Size.Width );
            hheight = System.Convert.ToInt32( _gp.GetBounds().Size.Height );
            int x_align = ( gr_width - hwidth ) / 2;
            int y_align = ( gr_height - hheight ) / 2;
            Matrix m3 = new Matrix();
            m3.Translate( x_align, y_align );
            _gp.Transform( m3 );

            // The path itself is moved one cell at a time, so x and y only count how far it has
            // travelled.
            int y = 0; // -2 是舊的行為, 但是會造成, 繪圖還未完, 畫布就將 hheight 截掉.
            Matrix mTy = new Matrix();
            mTy.Translate( 0, gr_height );
            Matrix mTx = new Matrix();
            mTx.Translate( gr_width, 0 );
            // Using <= also draws the partly visible cells past the right and bottom edges.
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
                    _gp.Transform( mTx );
                    x += gr_width;
                }
                Matrix m7 = new Matrix();
                // After a row, x equals the total shift applied in that row, so moving back by -x
                // returns the path to the first column.
                m7.Translate( x * -1, 0 ); // 保持在正常的位置上
                _gp.Transform( m7 );

                _gp.Transform( mTy );
                y += gr_height;
            }
        }

        /**
         * 浮水印繪圖網格模式
         * paintWatermarkGrid
         */
        public override void paint( DSAgent.com.lanmeno.dsclient.agent.watermark.mark.FrameSW watermark, System.Drawing.Graphics g, System.Drawing.Bitmap watermarkImage, System.Drawing.Imaging.ImageAttributes imageAttributes, System.Drawing.Rectangle showRectangle )
        {
            int hwidth = watermarkImage.Width;
            int hheight = watermarkImage.Height;

            



            int gr_width = showRectangle.Width / watermark.gridX;
            int gr_height = showRectangle.Height / watermark.gridY;
            if ( gr_width == 0 || gr_height == 0)
            {
                DebugConsole.debug(DebugConsole.watermarkColor, 
                    "[GridPM] 計算出的 grid_x / grid_y ({0}/{1}) 為 0, 不做 paint 動作. (showRectangle: {2}/{3}) (grid: {4}/{5})", 
                    gr_width, gr_height,
                    showRectangle.Width, showRectangle.Height,
                    watermark.gridX, watermark.gridY);
                return;
            }
            float x_per = ( float)gr_width / ( float)hwidth;
            float y_per = ( float)gr_height / ( float)hheight;
            // brush:
            //  Since the scaling is only content based and brush based, we need to make sure it scales nicely.
            //  So we use whatever the minimum is to scale it nicely so it doesn't get cut off.
            x_per = x_per < y_per ? x_per : y_per;
            y_per = x_per;
            // The image is resized once, outside the loops, and the same copy is drawn in every
            // cell.
            System.Drawing.Bitmap resizedBitmap = ImageHelper.KiScale( watermarkImage, x_per, y_per, System.Drawing.Color.Transparent );
            hwidth = resizedBitmap.Width;
            hheight = resizedBitmap.Height;
            int x_align = ( gr_width - hwidth ) / 2;
            int y_align = ( gr_height - hheight ) / 2;




            int y = 0; // -2 是舊的行為, 但是會造成, 繪圖還未完, 畫布就將 hheight 截掉.
            while ( y <= showRectangle.Height )
            {
                int x = 0; // -2 是舊的行為, 但是會造成, 繪圖還未完, 畫布就將 hwidth 截掉.

                while ( x <= showRectangle.Width )
                {
                    // Each copy goes at the cell origin plus the centring offset, so the source
                    // bitmap is never moved.
                    g.DrawImage( resizedBitmap, new System.Drawing.Rectangle( x + x_align, y + y_align, hwidth, hheight ), 0, 0, hwidth, hheight, GraphicsUnit.Pixel, imageAttributes );
                    x += gr_width; // -2 是舊的行為, 但是會造成, 繪圖還未完, 畫布就將 hwidth 截掉.
                }
                y += gr_height; // -2 是舊的行為, 但是會造成, 繪圖還未完, 畫布就將 hheight 截掉.
            }
            if ( !object.ReferenceEquals( resizedBitmap, watermarkImage ) )
            {
                resizedBitmap.Dispose();
            }
        }
    }
}
