/*
 * Routes spotlight output to a layered window. The base handler gets its drawing surface and
 * update helper from the platform for a CysatoFrame main window, copies the whole initial buffer
 * onto that surface and pushes dirty rectangles through it. The SWFW subclass instead targets a
 * given window handle and position, skips the initial copy, and resets clipping through its
 * ScreenWatermark.
 */
using System;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.layered;
using System.Drawing;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.mark;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.target;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark2.viewpoint
{
    public class SWViewPointUpdateHandler
    {
        private UpdateLayeredWindowIndirectHelper updateLayeredHelper;

        public SWViewPointUpdateHandler(SWMain_CysatoFrame swMain)
        {
            updateLayeredHelper = DSAgent.com.lanmeno.dsclient.agent.platform.PlatformCtrl.getInstance().factoryUpdateLayeredWindowIndirectHelper(swMain);
        }

        /// <summary>
        /// Leaves updateLayeredHelper null, so it suits only subclasses that override every member,
        /// as SWViewPointUpdateHandler_SWFW does.
        /// </summary>
        public SWViewPointUpdateHandler() { 
        }

        public virtual void initOutputBuffer(Bitmap imageBuffer)
        {
            Graphics g = this.updateLayeredHelper.getUpdateGraphics();
            // SourceCopy makes the buffer's alpha replace the surface pixels instead of blending
            // over old content.
            g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
            g.DrawImageUnscaled(imageBuffer, new System.Drawing.Point(0, 0));
        }

        public virtual Graphics getUpdateGraphics()
        {
            return updateLayeredHelper.getUpdateGraphics();
        }

        public virtual void resetUpdateGraphicsClip()
        {
            updateLayeredHelper.getUpdateGraphics().ResetClip();
        }

        public virtual void UpdateLayeredWindowIndirect(Rectangle dirtyRect)
        {
            updateLayeredHelper.UpdateLayeredWindowIndirect(null, dirtyRect);
        }
    }

    public class SWViewPointUpdateHandler_SWFW : SWViewPointUpdateHandler
    {
        private ScreenWatermark watermark;
        private int locationX;
        private int locationY;
        private IntPtr wndHandler;
        private SWFW_UpdateLayeredWindowHelper updateLayeredWindowHelper;

        public SWViewPointUpdateHandler_SWFW(IntPtr handlerIntPtr, int x, int y, SWFW_UpdateLayeredWindowHelper handler, ScreenWatermark sw)
        {
            this.wndHandler = handlerIntPtr;
            this.updateLayeredWindowHelper = handler;
            this.locationX = x;
            this.locationY = y;
            this.watermark = sw;
        }

        /// <summary>
        /// Does nothing, so with this handler the mix buffer is not copied to the output during
        /// initOutputBuffer.
        /// </summary>
        public override void initOutputBuffer(Bitmap imageBuffer)
        {
        }

        public override System.Drawing.Graphics getUpdateGraphics()
        {
            return updateLayeredWindowHelper.getUpdateGraphics();
        }

        public override void resetUpdateGraphicsClip()
        {
            // The clip is reset through the ScreenWatermark's resetExcludeClip instead of a plain
            // ResetClip.
            watermark.resetExcludeClip(updateLayeredWindowHelper.getUpdateGraphics());
        }

        public override void UpdateLayeredWindowIndirect(System.Drawing.Rectangle dirtyRect)
        {
            // Pushes the dirty rectangle for the stored window handle at its stored position
            // (locationX, locationY).
            updateLayeredWindowHelper.UpdateLayeredWindowIndirect(this.wndHandler, locationX, locationY, dirtyRect);
        }
    }
}
