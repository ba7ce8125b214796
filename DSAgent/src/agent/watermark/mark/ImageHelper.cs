using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark.mark
{
    /// <summary>
    /// Bitmap work of the watermark painters: loading (without keeping the file open), rotating,
    /// scaling and copying pixel blocks.
    /// </summary>
    public static class ImageHelper
    {
        public static Bitmap loadImageFromFile(String filename)
        {
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (Image img = Image.FromStream(fs))
            {
                return new Bitmap(img);
            }
        }

        /// <summary>The image turned by angle degrees, on a transparent canvas that holds all of it.</summary>
        public static Bitmap loadImageFormFileAndRotate(String filename, int angle)
        {
            Bitmap src = loadImageFromFile(filename);
            if (angle % 360 == 0)
            {
                return src;
            }
            double rad = angle * Math.PI / 180.0;
            double cos = Math.Abs(Math.Cos(rad));
            double sin = Math.Abs(Math.Sin(rad));
            int w = (int)Math.Ceiling(src.Width * cos + src.Height * sin);
            int h = (int)Math.Ceiling(src.Width * sin + src.Height * cos);
            Bitmap dst = new Bitmap(w, h, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(dst))
            {
                g.Clear(Color.Transparent);
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.TranslateTransform(w / 2f, h / 2f);
                g.RotateTransform(angle);
                g.DrawImage(src, -src.Width / 2f, -src.Height / 2f, src.Width, src.Height);
            }
            src.Dispose();
            return dst;
        }

        /// <summary>The bitmap scaled by x_per and y_per over the background colour.</summary>
        public static Bitmap KiScale(Bitmap bmp, float x_per, float y_per, Color background)
        {
            int w = Math.Max(1, (int)(bmp.Width * x_per));
            int h = Math.Max(1, (int)(bmp.Height * y_per));
            Bitmap dst = new Bitmap(w, h, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(dst))
            {
                g.Clear(background);
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(bmp, new Rectangle(0, 0, w, h), new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
            }
            return dst;
        }

        /// <summary>
        /// Copies the pixels of srcRect in src over dstRect in dst (alpha included), clipped to
        /// both bitmaps.
        /// </summary>
        public static void fastDrawBitmap(Bitmap src, Rectangle srcRect, Bitmap dst, Rectangle dstRect)
        {
            int w = Math.Min(srcRect.Width, dstRect.Width);
            int h = Math.Min(srcRect.Height, dstRect.Height);
            Rectangle s = new Rectangle(srcRect.X, srcRect.Y, w, h);
            Rectangle d = new Rectangle(dstRect.X, dstRect.Y, w, h);
            // Clip both rectangles to their bitmaps by the same amount.
            int dx = Math.Max(Math.Max(0, -s.X), -d.X);
            int dy = Math.Max(Math.Max(0, -s.Y), -d.Y);
            s.X += dx; d.X += dx; s.Width -= dx; d.Width -= dx;
            s.Y += dy; d.Y += dy; s.Height -= dy; d.Height -= dy;
            int cw = Math.Min(Math.Min(s.Width, src.Width - s.X), dst.Width - d.X);
            int ch = Math.Min(Math.Min(s.Height, src.Height - s.Y), dst.Height - d.Y);
            if (cw <= 0 || ch <= 0)
            {
                return;
            }
            BitmapData sd = src.LockBits(new Rectangle(s.X, s.Y, cw, ch), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                BitmapData dd = dst.LockBits(new Rectangle(d.X, d.Y, cw, ch), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                try
                {
                    byte[] row = new byte[cw * 4];
                    for (int y = 0; y < ch; y++)
                    {
                        Marshal.Copy(new IntPtr(sd.Scan0.ToInt64() + (long)y * sd.Stride), row, 0, row.Length);
                        Marshal.Copy(row, 0, new IntPtr(dd.Scan0.ToInt64() + (long)y * dd.Stride), row.Length);
                    }
                }
                finally
                {
                    dst.UnlockBits(dd);
                }
            }
            finally
            {
                src.UnlockBits(sd);
            }
        }

        public static void fastDrawBitmap(Bitmap src, Bitmap dst)
        {
            fastDrawBitmap(src, new Rectangle(0, 0, src.Width, src.Height), dst, new Rectangle(0, 0, dst.Width, dst.Height));
        }
    }
}
