/*
 * Default view-point painter: viewPoint_Height reports a fixed band height of 100, reset_ViewPoint
 * draws a saved image back over the band, and paintViewPoint clears the band to transparent. The
 * band starts at active_client.X and is centred vertically on backup_ViewImage_PT.Y; for example,
 * Y 300 with height 100 puts its top at 250.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using DSAgent.com.lanmeno.dsclient.agent.watermark.mark;

using DSShared.com.lanmeno.dsclient.util;
using DSAgent.com.lanmeno.dsclient.debug;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark.viewpoint {
    public class ViewPointPaint {

        public virtual int viewPoint_Height() {
            return 100;
        }


        public virtual void reset_ViewPoint(Graphics graphics1,
            Image backup_ViewImage,
            Rectangle active_client,
            Point backup_ViewImage_PT,
            Size viewSize) {
            graphics1.DrawImage(backup_ViewImage, new Point(active_client.X, backup_ViewImage_PT.Y - viewSize.Height / 2));
        }

        public virtual void paintViewPoint(Graphics graphics1,
            Rectangle active_client,
            Point backup_ViewImage_PT,
            Size viewSize) {
            // SourceCopy lets the transparent brush actually erase; the mode stays set on the
            // caller's Graphics afterwards.
            graphics1.CompositingMode = CompositingMode.SourceCopy;
            graphics1.FillRectangle(Brushes.Transparent, new Rectangle(new Point(active_client.X, backup_ViewImage_PT.Y - viewSize.Height / 2), new Size(viewSize.Width, viewSize.Height)));
        }
    }
}
