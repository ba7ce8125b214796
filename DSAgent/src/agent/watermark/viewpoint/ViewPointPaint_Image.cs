/*
 * View-point painter that shows a picture instead of an empty band. The constructor prepares a
 * colour matrix that halves alpha, loads the picture from the watermark folder of the working
 * config directory and caches its size, which then drives viewPoint_Height. reset_ViewPoint clears
 * the band before restoring the saved image. paintViewPoint clears the band and draws the picture
 * centred and semi-transparent inside it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using DSAgent.com.lanmeno.dsclient.agent.watermark.mark;

using DSShared.com.lanmeno.dsclient.util;
using DSAgent.com.lanmeno.dsclient.debug;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark.viewpoint {
    public class ViewPointPaint_Image : ViewPointPaint {
        private System.Drawing.Image viewPointImage;
       
        private System.Drawing.Imaging.ImageAttributes imageAttributes;

        private int viewPointImage_Width;
        private int viewPointImage_Height;

	    public ViewPointPaint_Image(){
		    imageAttributes = new ImageAttributes();
            // Identity matrix except that alpha is scaled by 0.49803922, so a fully opaque pixel
            // (255) comes out at about 127.
            ColorMatrix cmPicture = new ColorMatrix(new float[][] {  
                                                          new float[]{1, 0, 0, 0, 0},  
                                                          new float[]{0, 1, 0, 0, 0},  
                                                          new float[]{0, 0, 1, 0, 0},  
                                                          new float[]{0, 0, 0, 0.49803922f, 0},  
                                                          new float[]{0, 0, 0, 0, 1} });
            // ColorAdjustType.Bitmap applies the matrix when bitmaps are drawn with these
            // attributes.
            imageAttributes.SetColorMatrix(cmPicture, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

            viewPointImage = ImageHelper.loadImageFromFile(Global.getWorkingConfigDirFile("watermark\\"+ "ViewPoint.png"));

            // The size is read once here and reused for every later layout and height query.
            viewPointImage_Width = viewPointImage.Width;
            viewPointImage_Height = viewPointImage.Height;
	    }

        public override int viewPoint_Height(){
            return viewPointImage_Height;
        }

        public override void reset_ViewPoint(Graphics graphics1,
            Image backup_ViewImage,
            Rectangle active_client,
            Point backup_ViewImage_PT,
            Size viewSize) {
            graphics1.CompositingMode = CompositingMode.SourceCopy;
		    graphics1.FillRectangle(Brushes.Transparent, new Rectangle(new Point(active_client.X, backup_ViewImage_PT.Y - viewSize.Height / 2), new Size(viewSize.Width, viewSize.Height)));
            // Drawing happens while SourceCopy is still set, so the saved pixels, alpha included,
            // replace the band rather than blend into it.
            graphics1.DrawImage(backup_ViewImage, new Point(active_client.X, backup_ViewImage_PT.Y - viewSize.Height / 2));
	    }
	    public override void paintViewPoint(Graphics graphics1, Rectangle active_client, Point backup_ViewImage_PT, Size viewSize) {
            graphics1.CompositingMode = CompositingMode.SourceCopy;
            graphics1.FillRectangle(Brushes.Transparent, new Rectangle(new Point(active_client.X, backup_ViewImage_PT.Y - viewSize.Height / 2), new Size(viewSize.Width, viewSize.Height)));

            // Centres the picture with a 1-pixel inset. A band of 200x100 with a picture of 120x60
            // gives offset (41,21) and draw size 118x58. A picture larger than the band gets
            // offset 0 and is cropped to the band size minus 2.
            int offsetX = (viewSize.Width - viewPointImage_Width) / 2 + 1;
            if (offsetX < 0) {
                offsetX = 0;
            }
            int offsetY = (viewSize.Height - viewPointImage_Height) / 2 + 1;
            if (offsetY < 0) {
                offsetY = 0;
            }
            int drawWidth = System.Math.Min(viewPointImage_Width, viewSize.Width) - 2;
            int drawHeight = System.Math.Min(viewPointImage_Height, viewSize.Height) - 2;

		    // Source and destination sizes are equal, so the picture is cropped from its top-left
		    // rather than scaled; imageAttributes applies the alpha halving.
		    graphics1.DrawImage(viewPointImage,
				    new Rectangle(active_client.X + offsetX, backup_ViewImage_PT.Y - viewSize.Height / 2 + offsetY,
				    drawWidth,
				    drawHeight),
				    0,
				    0,
				    drawWidth,
                    drawHeight,
				    GraphicsUnit.Pixel,
				    imageAttributes);
	    }
    }
}
