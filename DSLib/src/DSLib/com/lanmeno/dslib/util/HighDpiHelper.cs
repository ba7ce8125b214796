using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.util
{
    /// <summary>
    /// Scales layout values and images drawn for 96 DPI to the screen's DPI.
    /// </summary>
    public class HighDpiHelper
    {
        /// <summary>
        /// A control whose window is not made yet is measured on the screen, so its window is
        /// still made later by the thread that shows it (DSClientProxy's DebugFormThread).
        /// </summary>
        public static float GetDpiScale(Control control)
        {
            using (Graphics g = control.IsHandleCreated ? control.CreateGraphics() : Graphics.FromHwnd(System.IntPtr.Zero))
            {
                return g.DpiX / 96f;
            }
        }

        /// <summary>
        /// Scales the images of buttons, labels and picture boxes in the control tree. Nothing
        /// changes at 96 DPI.
        /// </summary>
        public static void AdjustControlImagesDpiScale(Control container)
        {
            float scale = GetDpiScale(container);
            if (scale == 1f)
                return;
            AdjustControlImages(container, scale);
        }

        private static void AdjustControlImages(Control container, float scale)
        {
            foreach (Control child in container.Controls)
            {
                if (child is ButtonBase && (child as ButtonBase).Image != null)
                {
                    (child as ButtonBase).Image = ScaleImage((child as ButtonBase).Image, scale);
                }
                else if (child is PictureBox && (child as PictureBox).Image != null)
                {
                    (child as PictureBox).Image = ScaleImage((child as PictureBox).Image, scale);
                }
                else if (child is Label && (child as Label).Image != null)
                {
                    (child as Label).Image = ScaleImage((child as Label).Image, scale);
                }
                AdjustControlImages(child, scale);
            }
        }

        /// <summary>
        /// A new list of the images scaled to the factor; at 1 the list is returned as it is.
        /// </summary>
        public static ImageList AdjustImageList(ImageList imageList, float scale)
        {
            if (imageList == null || scale == 1f)
                return imageList;
            ImageList result = new ImageList();
            result.ColorDepth = imageList.ColorDepth;
            result.TransparentColor = imageList.TransparentColor;
            result.ImageSize = ScaleSize(imageList.ImageSize, scale);
            for (int i = 0; i < imageList.Images.Count; i++)
            {
                string key = imageList.Images.Keys[i];
                Image img = ScaleImage(imageList.Images[i], scale);
                if (string.IsNullOrEmpty(key))
                    result.Images.Add(img);
                else
                    result.Images.Add(key, img);
            }
            return result;
        }

        public static Image ScaleImage(Image image, float scale)
        {
            if (image == null || scale == 1f)
                return image;
            Size size = ScaleSize(image.Size, scale);
            Bitmap bmp = new Bitmap(size.Width, size.Height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, 0, 0, size.Width, size.Height);
            }
            return bmp;
        }

        public static Rectangle ScaleRectangle(Rectangle rect, float scale)
        {
            return new Rectangle((int)(rect.X * scale), (int)(rect.Y * scale),
                (int)(rect.Width * scale), (int)(rect.Height * scale));
        }

        public static Size ScaleSize(Size size, float scale)
        {
            return new Size((int)(size.Width * scale), (int)(size.Height * scale));
        }

        public static SizeF ScaleSize(SizeF size, float scale)
        {
            return new SizeF(size.Width * scale, size.Height * scale);
        }
    }
}
