using System.Drawing;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.util
{
    public class GUIUtil
    {
        /// <summary>
        /// Paint handler of the logo bars: above 96 DPI the picture box grows with the form while
        /// its image keeps its pixel size, so the image is drawn again scaled to the same factor.
        /// </summary>
        public static void PictureBox_Fix_DPI_Paint(object sender, PaintEventArgs e)
        {
            PictureBox pb = sender as PictureBox;
            if (pb == null || pb.Image == null)
                return;
            float scale = e.Graphics.DpiX / 96f;
            if (scale <= 1f)
                return;
            e.Graphics.Clear(pb.BackColor);
            e.Graphics.DrawImage(pb.Image, 0, 0, pb.Image.Width * scale, pb.Image.Height * scale);
        }
    }
}
