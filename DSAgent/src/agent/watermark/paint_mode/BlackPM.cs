/*
 * Repaint mode that covers the target area with opaque black, filling from the Graphics origin
 * over showRectangle's width and height; the watermark, brush and path arguments play no part.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.watermark.mark;

using DSShared.com.lanmeno.dsclient.util;

using DSAgent.com.lanmeno.dsclient.debug;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark.paint_mode {
    public class BlackPM : RepaintPM {

        public BlackPM() {
        }

        public override void paint(FrameSW watermark, System.Drawing.Graphics g, System.Drawing.SolidBrush _brush, System.Drawing.Drawing2D.GraphicsPath _gp, System.Drawing.Rectangle showRectangle) {
            Brush b = new SolidBrush(Color.Black);
            g.FillRectangle(b, new Rectangle(new Point(0, 0), new Size(showRectangle.Width, showRectangle.Height)));
        }



    }
}
