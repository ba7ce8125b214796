/*
 * Draws a moving spotlight at a view point on a layered output surface: the image buffer's region
 * around the point is masked so it is transparent at the center and fades back to the image toward
 * the rim, optionally combined with a separate watermark layer. getImageBuffer allocates the
 * image, watermark and mix buffers and the spotlight scratch bitmaps at the surface size.
 * initOutputBuffer composes the mix buffer and pushes it through the SWViewPointUpdateHandler.
 * updateViewPoint then repeatedly erases the previous spot from the mix buffer and paints the new
 * one via paintViewPoint. In single-layer mode the image buffer also serves as watermark and mix
 * buffer, and the spot grows by spotInterval pixels per animation step.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.detector;
using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSAgent.com.lanmeno.dsclient.agent.watermark.mark;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.target;
using DSAgent.com.lanmeno.dsclient.agent.util;
using DSShared.com.lanmeno.dsclient.property.config;
using SWFloatingWindow;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark2.viewpoint
{
    public class SWViewPointPaint_Spotlight
    {
        /// <summary>
        /// spotlightMode picks single layer (image buffer only) or multi layer (separate watermark
        /// and mix buffers); layerMode matters only in multi layer, where Top puts the image over
        /// the watermark and Bottom puts it under.
        /// </summary>
        public const int SpotlightMode_SingleLayer = 0;
        public const int SpotlightMode_MultiLayer = 1;
        public const int SpotlightLayer_Top = 0;
        public const int SpotlightLayer_Bottom = 1;

        protected int spotlightMode;
        protected int layerMode;
        /// <summary>
        /// State of the last painted spot, used to erase it on the next update or in
        /// cleanViewPoint; oldClientRect is the clip that was in force then.
        /// </summary>
        public bool hasOldViewPoint = false;
        public System.Drawing.Point oldViewPoint;
        public System.Drawing.Rectangle oldRectangle;
        public System.Drawing.Rectangle oldClientRect;
        public float spotlightFPS = 0;
        /// <summary>
        /// Full-surface buffers; in single-layer mode watermarkBuffer and mixBuffer stay null and
        /// the accessors return imageBuffer instead.
        /// </summary>
        public Bitmap imageBuffer = null;
        public Bitmap watermarkBuffer = null;
        public Bitmap mixBuffer = null;

        public SWTarget swTarget = null;
        public SWMain swMain = null;
        /// <summary>
        /// Scratch bitmaps sized for the largest spot; spotLightMask is also reused as a
        /// compositing surface in multi-layer painting, which is why paintViewPoint redraws it on
        /// every call.
        /// </summary>
        public Bitmap spotLightImage;
        public Bitmap spotLightMask;

        /// <summary>
        /// The base spot is 200x200 and grows by spotInterval per animation step on each axis, e.g.
        /// step 3 gives 260x260.
        /// </summary>
        public static System.Drawing.Size spotSize = new System.Drawing.Size(200, 200);
        public static int spotInterval = 20;
        private SWViewPointUpdateHandler updateHandler;

        public SWViewPointPaint_Spotlight(int mode, int layer_mode)
        {
            spotlightMode = mode;
            layerMode = layer_mode;
        }

        public virtual Boolean supportMask()
        {
            return ConfigListCtrl.getInstance().SW_SupportMask();
        }

        public virtual Boolean supportAnimate()
        {
            // Animation needs the global config flag and, when a main window is attached, that
            // window's consent; with no swMain only the config decides.
            return ConfigListCtrl.getInstance().SW_SupportAnimate() && (this.swMain != null ? swMain.supportViewPointAnimate() : true);
        }

        public virtual long animateInterval()
        {
            return 100;
        }

        public virtual int animateTime()
        {
            return 5;
        }
        public virtual int getStartAnimateTime()
        {
            // Without animation the spot starts at the final step and appears at full size at
            // once: step 0 (200x200) versus animateTime() (300x300 with the defaults).
            if (supportAnimate())
            {
                return 0;
            }
            return animateTime();
        }

        public virtual System.Drawing.Size getSpotlightSize(int width, int height)
        {
            return spotSize;
        }

        protected virtual Bitmap makeSpotlightImage(int width, int height)
        {
            // Sized to match viewPointRect at animateTime() steps, 300x300 with the defaults, so
            // every frame rectangle up to that step fits; the width and height arguments don't
            // change the size.
            return new Bitmap(spotSize.Width + spotInterval * animateTime(), spotSize.Height + spotInterval * animateTime());
        }

        protected virtual Bitmap makeSpotlightMask(int width, int height)
        {
            return new Bitmap(spotSize.Width + spotInterval * animateTime(), spotSize.Height + spotInterval * animateTime());
        }

        protected virtual System.Drawing.Rectangle viewPointRect(System.Drawing.Rectangle client, System.Drawing.Point viewPoint, int animateTime)
        {
            // Centers a square that grows with the step on the view point, e.g. view point
            // (500,400) at step 2 gives 240x240 at (380,280). It may reach past the client
            // rectangle; updateViewPoint clips drawing to the client.
            System.Drawing.Size ss = new System.Drawing.Size(spotSize.Width + animateTime * spotInterval, spotSize.Height + animateTime * spotInterval);
            return new System.Drawing.Rectangle(viewPoint.X - ss.Width / 2, viewPoint.Y - ss.Height / 2, ss.Width, ss.Height);
        }

        protected virtual void drawSpotlightMask(Bitmap _Bitmap, System.Drawing.Rectangle rect)
        {
            using (Graphics g = Graphics.FromImage(_Bitmap))
            {
                System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
                path.AddEllipse(rect);
                System.Drawing.Drawing2D.PathGradientBrush pathBrush = new System.Drawing.Drawing2D.PathGradientBrush(path);
                //中心色  
                pathBrush.CenterColor = System.Drawing.Color.Transparent;
                //外圍色(這是一个顏色数?组,理論上可以定義多个外圍色,  
                //但暂时没发现有啥用啊.)  
                System.Drawing.Color[] colors = { System.Drawing.Color.White };
                pathBrush.SurroundColors = colors;
                pathBrush.FocusScales = new PointF(0.8f, 0.8f);
                // The rectangle is first made opaque white; with SourceCopy the transparent fill
                // and the gradient then replace pixels inside the ellipse instead of blending, so
                // mask alpha is 0 in the inner 80% region, rises to 255 at the rim and stays 255
                // outside the ellipse.
                g.FillRectangle(new SolidBrush(Color.White), rect);
                g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                g.FillEllipse(Brushes.Transparent, rect);
                g.FillEllipse(pathBrush, rect);
            }
        }

        protected virtual void drawSpotlight(Graphics g, System.Drawing.Rectangle paintArea)
        {
            // Without mask support the spot is a hard-edged ellipse of transparent pixels; it
            // clears the area only when the caller has set SourceCopy, as updateViewPoint does.
            g.FillEllipse(Brushes.Transparent, paintArea);
        }

        public virtual System.Drawing.Rectangle paintViewPoint(Graphics g, Rectangle client, System.Drawing.Point viewPoint, int animateTime, System.Drawing.Drawing2D.CompositingMode cmode)
        {
            // updateRect addresses the full-surface buffers and the output graphics, while work in
            // the scratch bitmaps uses the same size anchored at (0,0).
            Rectangle updateRect = this.viewPointRect(client, viewPoint, animateTime);

            // The mask path requires swMain to be set, since its supportViewPointMask is read once
            // the config allows masks.
            if (supportMask() && swMain.supportViewPointMask())
            {

                // Copies the image buffer's spot region into the scratch image; the next two steps
                // rebuild the mask and punch the fading hole into that copy.
                ImageHelper.fastDrawBitmap(imageBuffer, updateRect, spotLightImage, new Rectangle(0, 0, updateRect.Width, updateRect.Height));

                //draw point image
                this.drawSpotlightMask(spotLightMask, new Rectangle(0, 0, updateRect.Width, updateRect.Height));
                this.alphaMask(spotLightImage, new Rectangle(0, 0, updateRect.Width, updateRect.Height), spotLightMask, new Rectangle(0, 0, updateRect.Width, updateRect.Height));

                if (this.spotlightMode == SpotlightMode_MultiLayer)
                {
                    if (this.layerMode == SpotlightLayer_Top)
                    {
                        // Top layer: the watermark region is copied into spotLightMask, now used
                        // as scratch, and the masked image is blended over it.
                        ImageHelper.fastDrawBitmap(this.getWatermarkBuffer(), updateRect, spotLightMask, new Rectangle(0, 0, updateRect.Width, updateRect.Height));
                        using (Graphics c = Graphics.FromImage(spotLightMask))
                        {
                            c.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                            c.DrawImage(spotLightImage, new Rectangle(0, 0, updateRect.Width, updateRect.Height), new Rectangle(0, 0, updateRect.Width, updateRect.Height), GraphicsUnit.Pixel);
                        }
                    }
                    else
                    {
                        // Bottom layer: the masked image is copied first and the watermark region
                        // is blended over it.
                        ImageHelper.fastDrawBitmap(spotLightImage, new Rectangle(0, 0, updateRect.Width, updateRect.Height), spotLightMask, new Rectangle(0, 0, updateRect.Width, updateRect.Height));
                        using (Graphics c = Graphics.FromImage(spotLightMask))
                        {
                            c.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                            c.DrawImage(this.getWatermarkBuffer(), new Rectangle(0, 0, updateRect.Width, updateRect.Height), updateRect, GraphicsUnit.Pixel);
                        }
                    }
                    // The composite already holds the final pixels, so it replaces the output area
                    // with SourceCopy instead of blending.
                    g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                    g.DrawImage(spotLightMask, updateRect, new Rectangle(0, 0, updateRect.Width, updateRect.Height), GraphicsUnit.Pixel);
                }
                else
                {
                    // Single layer draws the masked image straight to the output with the caller's
                    // mode.
                    g.CompositingMode = cmode;
                    g.DrawImage(spotLightImage, updateRect, new Rectangle(0, 0, updateRect.Width, updateRect.Height), GraphicsUnit.Pixel);
                }
            }
            else
            {
                g.CompositingMode = cmode;
                drawSpotlight(g, updateRect);
            }
            // The caller pushes this rectangle to the layered window as the dirty region.
            return updateRect;
        }

        protected unsafe void alphaMask(Bitmap sourceImage, Rectangle sourceRectangle, Bitmap maskImage, Rectangle maskRectangle)
        {
            // Both bitmaps must be 32 bits per pixel with alpha at byte 3, and the mask must share
            // the source's stride, because one offset indexes both. The mask is locked read-only
            // and the source read-write, and the nested finally blocks unlock them in reverse
            // order even if the loop throws.
            BitmapData maskData = maskImage.LockBits(maskRectangle, ImageLockMode.ReadOnly, maskImage.PixelFormat);
            try
            {
                BitmapData sourceData = sourceImage.LockBits(sourceRectangle, ImageLockMode.ReadWrite, sourceImage.PixelFormat);
                try
                {
                    byte* sArray = (byte*)sourceData.Scan0.ToPointer();
                    byte* mArray = (byte*)maskData.Scan0.ToPointer();
                    for (int y = 0; y < sourceData.Height; y++)
                    {
                        for (int x = 0; x < sourceData.Width; x++)
                        {
                            int offsetAlpha = y * sourceData.Stride + x * 4 + 3;
                            byte* sAlPtr = sArray + offsetAlpha;
                            byte* mAlPtr = mArray + offsetAlpha;
                            //mask alpha
                            if (*sAlPtr != 0 && *mAlPtr != 0xFF)
                            {
                                if (*sAlPtr == 0xFF)
                                {
                                    *sAlPtr = *mAlPtr;
                                }
                                else
                                {
                                    Byte ab = (Byte)((Convert.ToUInt32(*sAlPtr) * Convert.ToUInt32(*mAlPtr)) / 0xFF);
                                    *sAlPtr = ab;
                                }
                            }
                        }
                    }

                }
                finally
                {
                    sourceImage.UnlockBits(sourceData);
                }
            }
            finally
            {
                maskImage.UnlockBits(maskData);
            }
        }

        /// <summary>
        /// Builds a new standalone mask of the given size with the same gradient as
        /// drawSpotlightMask; the caller owns the returned Bitmap.
        /// </summary>
        protected Bitmap spotlisthMask(int Width, int Height)
        {
            Bitmap bitmap = new Bitmap(Width, Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
                path.AddEllipse(0, 0, Width, Height);
                System.Drawing.Drawing2D.PathGradientBrush pathBrush = new System.Drawing.Drawing2D.PathGradientBrush(path);
                //中心色  
                pathBrush.CenterColor = System.Drawing.Color.Transparent;
                //外圍色(這是一个顏色数?组,理論上可以定義多个外圍色,  
                //但暂时没发现有啥用啊.)  
                System.Drawing.Color[] colors = { System.Drawing.Color.White };
                pathBrush.SurroundColors = colors;
                pathBrush.FocusScales = new PointF(0.8f, 0.8f);
                g.FillRectangle(new SolidBrush(Color.White), 0, 0, Width, Height);
                g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                g.FillEllipse(Brushes.Transparent, 0, 0, Width, Height);
                g.FillEllipse(pathBrush, 0, 0, Width, Height);
            }
            return bitmap;
        }

        public virtual void updateViewPoint(System.Drawing.Rectangle client, System.Drawing.Point viewPoint, int animateTime)
        {
            System.Drawing.Rectangle updateRect = new System.Drawing.Rectangle();
            // updateHandler is set only by initOutputBuffer, which must run before this method.
            Graphics g = this.updateHandler.getUpdateGraphics();
            g.IntersectClip(client);
            g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
            if (this.hasOldViewPoint)
            {
                // Erases the previous spot by copying the same rectangle back from the mix buffer,
                // before the new spot is painted, so overlapping areas end up showing the new
                // spot.
                g.DrawImage(this.getMixBuffer(), this.oldRectangle, this.oldRectangle, GraphicsUnit.Pixel);
            }
            if (this.spotlightMode == SpotlightMode_SingleLayer)
            {
                updateRect = this.paintViewPoint(g, client, viewPoint, animateTime, System.Drawing.Drawing2D.CompositingMode.SourceCopy);
            }
            else//SpotlightMode_MultiLayer
            {
                updateRect = this.paintViewPoint(g, client, viewPoint, animateTime, System.Drawing.Drawing2D.CompositingMode.SourceCopy);
            }
            updateHandler.resetUpdateGraphicsClip();
            // Both the old and the new rectangles are pushed, so the layered window shows the
            // erased area as well as the new spot.
            if (this.hasOldViewPoint)
            {
                updateHandler.UpdateLayeredWindowIndirect(this.oldRectangle);
            }
            updateHandler.UpdateLayeredWindowIndirect(updateRect);
            hasOldViewPoint = true;
            oldViewPoint = viewPoint;
            oldRectangle = updateRect;
            oldClientRect = client;
        }

        public virtual void cleanViewPoint()
        {
            // Does nothing when no spot is shown; otherwise restores the last spot's rectangle
            // from the mix buffer, clipped to the client rectangle in force when it was painted,
            // and pushes that area.
            if (this.hasOldViewPoint)
            {
                swMain.getWnRectangle();
                Graphics g = this.updateHandler.getUpdateGraphics();
                g.IntersectClip(this.oldClientRect);
                g.DrawImage(this.getMixBuffer(), this.oldRectangle, this.oldRectangle, GraphicsUnit.Pixel);
                updateHandler.resetUpdateGraphicsClip();
                this.updateHandler.UpdateLayeredWindowIndirect(this.oldRectangle);
                this.hasOldViewPoint = false;
            }
        }

        public Bitmap getImageBuffer(int width, int height)
        {
            // Reallocates only when the size changes, disposing and rebuilding every buffer and
            // both scratch bitmaps together; on the first call there is nothing to dispose.
            if (this.imageBuffer == null || this.imageBuffer.Width != width || this.imageBuffer.Height != height)
            {
                if (this.imageBuffer != null)
                {
                    this.imageBuffer.Dispose();
                    if (this.watermarkBuffer != null) this.watermarkBuffer.Dispose();
                    if (this.mixBuffer != null) this.mixBuffer.Dispose();
                    this.watermarkBuffer = null;
                    this.mixBuffer = null;
                    this.spotLightImage.Dispose();
                    this.spotLightMask.Dispose();
                }
                this.imageBuffer = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                // Only multi-layer mode gets separate watermark and mix buffers.
                if (spotlightMode == SpotlightMode_MultiLayer)
                {
                    this.watermarkBuffer = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                    this.mixBuffer = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                }
                this.spotLightImage = makeSpotlightImage(width, height);
                this.spotLightMask = makeSpotlightMask(width, height);

                if (DSAgent.com.lanmeno.dsclient.agent.mode.AgentDebugConfig.watermark_Debug == 1)
                {
                    DSAgent.com.lanmeno.dsclient.debug.DebugConsole.debug(DSAgent.com.lanmeno.dsclient.debug.DebugConsole.watermarkColor,
                        "[SWViewPointPaint_Spotlight] create imageBuffer Bitmap(" + width + "," + height + ")");
                }
            }
            return this.imageBuffer;
        }

        public Bitmap getWatermarkBuffer(int width, int height)
        {
            // Makes sure the buffers exist at this size before choosing; the parameterless
            // overload below does not allocate and returns null before the first sized call.
            getImageBuffer(width, height);
            if (this.spotlightMode == SpotlightMode_SingleLayer) {
                return this.imageBuffer;
            } else {
                return this.watermarkBuffer;
            }
        }
        public Bitmap getWatermarkBuffer()
        {
            if (this.spotlightMode == SpotlightMode_SingleLayer)
            {
                return this.imageBuffer;
            }
            else
            {
                return this.watermarkBuffer;
            }
        }
        
        public Bitmap getMixBuffer(int width, int height)
        {
            getImageBuffer(width, height);
            if (spotlightMode == SpotlightMode_SingleLayer) {
                return this.imageBuffer;
            } else {
                return this.mixBuffer;
            }
        }
        public Bitmap getMixBuffer()
        {
            if (spotlightMode == SpotlightMode_SingleLayer)
            {
                return this.imageBuffer;
            }
            else
            {
                return this.mixBuffer;
            }
        }
        public void initOutputBuffer(SWViewPointUpdateHandler handler)
        {
            //mixBuffer for combine watermarkBuffer and imageBuffer
            if (this.spotlightMode == SpotlightMode_MultiLayer)
            {
                // Top copies the watermark first and blends the image over it; Bottom does the
                // reverse, matching the layering in paintViewPoint.
                if (this.layerMode == SpotlightLayer_Top)
                {
                    ImageHelper.fastDrawBitmap(this.watermarkBuffer, this.mixBuffer);
                    using (Graphics g = Graphics.FromImage(this.mixBuffer))
                    {
                        g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                        //draw spotlightBuffer(imageBuffer)
                        g.DrawImageUnscaled(this.imageBuffer, new System.Drawing.Point(0, 0));
                    }

                }
                else
                {
                    ImageHelper.fastDrawBitmap(this.imageBuffer, this.mixBuffer);
                    using (Graphics g = Graphics.FromImage(this.mixBuffer))
                    {
                        g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                        //draw watermarkBuffer
                        g.DrawImageUnscaled(this.watermarkBuffer, new System.Drawing.Point(0, 0));
                    }
                }
            }
            // Stores the handler used by updateViewPoint and cleanViewPoint and sends the whole
            // mix buffer, or the image buffer in single-layer mode, as the initial output.
            this.updateHandler = handler;
            updateHandler.initOutputBuffer(this.getMixBuffer());
        }

        public Point dpiMousePoint(Point pt)
        {
            // Returns the point unchanged; dpiMousePoint2 copies it field by field into a POINT
            // struct.
            return pt;
        }

        public POINT dpiMousePoint2(Point pt)
        {
            return new POINT()
            {
                x = pt.X,
                y = pt.Y
            };
        }

        public Boolean containPoint(Point pt)
        {
            // Hit test against the target's rectangle; swTarget must be set before calling.
            if (this.swTarget.getTargetRectangle().Contains(pt))
            {
                return true;
            }
            return false;
        }
    }
}
