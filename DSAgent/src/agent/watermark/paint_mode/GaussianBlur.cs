using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark.paint_mode
{
    /// <summary>
    /// A Gaussian blur of a 32-bit bitmap (all four channels), as two one-dimensional passes.
    /// </summary>
    public class GaussianBlur
    {
        private Bitmap source;

        public GaussianBlur(Bitmap image)
        {
            this.source = image;
        }

        public Bitmap Process(int radius)
        {
            int w = source.Width;
            int h = source.Height;
            byte[] pixels = read(source);
            if (radius < 1)
            {
                return write(pixels, w, h);
            }
            double[] kernel = makeKernel(radius);
            byte[] tmp = new byte[pixels.Length];
            pass(pixels, tmp, w, h, kernel, radius, true);
            pass(tmp, pixels, w, h, kernel, radius, false);
            return write(pixels, w, h);
        }

        private static double[] makeKernel(int radius)
        {
            double sigma = Math.Max(radius / 2.0, 0.5);
            double[] k = new double[radius * 2 + 1];
            double sum = 0;
            for (int i = -radius; i <= radius; i++)
            {
                k[i + radius] = Math.Exp(-(i * i) / (2 * sigma * sigma));
                sum += k[i + radius];
            }
            for (int i = 0; i < k.Length; i++)
            {
                k[i] /= sum;
            }
            return k;
        }

        private static void pass(byte[] src, byte[] dst, int w, int h, double[] kernel, int radius, bool horizontal)
        {
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    double[] acc = new double[4];
                    for (int k = -radius; k <= radius; k++)
                    {
                        int sx = horizontal ? Math.Min(w - 1, Math.Max(0, x + k)) : x;
                        int sy = horizontal ? y : Math.Min(h - 1, Math.Max(0, y + k));
                        int si = (sy * w + sx) * 4;
                        double f = kernel[k + radius];
                        for (int c = 0; c < 4; c++)
                        {
                            acc[c] += src[si + c] * f;
                        }
                    }
                    int di = (y * w + x) * 4;
                    for (int c = 0; c < 4; c++)
                    {
                        dst[di + c] = (byte)Math.Min(255, Math.Max(0, (int)Math.Round(acc[c])));
                    }
                }
            }
        }

        private static byte[] read(Bitmap bmp)
        {
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                byte[] pixels = new byte[bmp.Width * bmp.Height * 4];
                for (int y = 0; y < bmp.Height; y++)
                {
                    Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), pixels, y * bmp.Width * 4, bmp.Width * 4);
                }
                return pixels;
            }
            finally
            {
                bmp.UnlockBits(data);
            }
        }

        private static Bitmap write(byte[] pixels, int w, int h)
        {
            Bitmap bmp = new Bitmap(w, h, PixelFormat.Format32bppArgb);
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            try
            {
                for (int y = 0; y < h; y++)
                {
                    Marshal.Copy(pixels, y * w * 4, new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), w * 4);
                }
            }
            finally
            {
                bmp.UnlockBits(data);
            }
            return bmp;
        }
    }
}
