using System.Drawing;
using System.Windows.Forms;
using DSAgent.com.lanmeno.dsclient.agent.watermark.mark;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark
{
    /// <summary>
    /// The layered window over the whole desktop that shows the screen watermark.
    /// </summary>
    public class WatermarkWindow : FloatingWindow
    {
        public ScreenWatermark watermark = null;

        public WatermarkWindow()
        {
            Rectangle screen = SystemInformation.VirtualScreen;
            this.Location = screen.Location;
            this.Size = screen.Size;
        }

        protected override void PerformPaint(PaintEventArgs e)
        {
            if (watermark != null)
            {
                watermark.PerformPaint(e.Graphics, new Rectangle(new Point(0, 0), this.Size));
            }
        }

        /// <summary>Draws the watermark again.</summary>
        public void updateWatermark()
        {
            Invalidate();
        }
    }
}
