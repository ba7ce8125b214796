using System;
using System.Drawing;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.platform;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.layered;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.mark;
using DSAgent.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.property.config;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark2.target
{
    /// <summary>
    /// A main window of a process that ScreenListEx marks through a CysatoFrame: the frame window
    /// (cysatoFrameWnd) lies over the main window and carries its watermark, so nothing is drawn
    /// for it in the shared watermark window.
    /// </summary>
    public class SWMain_CysatoFrame : SWMain
    {
        public IntPtr cysatoFrameWnd;
        private UpdateLayeredWindowIndirectHelper updateHelper = null;

        public SWMain_CysatoFrame(SWProcess proc, SWindowList list, IntPtr wnd, int order, IntPtr frameWnd)
            : base(proc, list, wnd, order)
        {
            this.cysatoFrameWnd = frameWnd;
        }

        public override SWTarget factorySWTarget(IntPtr wnd, ScreenCheckProcess scp)
        {
            return new SWTarget_CysatoFrame(this, wnd, scp);
        }

        public override bool supportViewPointMask()
        {
            return false;
        }

        public override SWRectangle PerformPaint(ScreenWatermark sw, Graphics paintG, Graphics wmImageBufferG, Rectangle _rScreen)
        {
            try
            {
                Rectangle r = getWnRectangle();
                if (r.Width <= 0 || r.Height <= 0 || swProcess == null)
                {
                    return null;
                }
                if (updateHelper == null)
                {
                    updateHelper = PlatformCtrl.getInstance().factoryUpdateLayeredWindowIndirectHelper(this);
                }
                Graphics g = updateHelper.getUpdateGraphics();
                g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                g.FillRectangle(Brushes.Transparent, new Rectangle(0, 0, r.Width, r.Height));
                g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                bool passBuffer = false;
                foreach (SWTarget target in swProcess.getPaintTargetOrder(targetList))
                {
                    if (target.isVisible)
                    {
                        target.PerformPaint(sw, g, g, g, _rScreen, passBuffer);
                        passBuffer = true;
                    }
                }
                updateHelper.UpdateLayeredWindowIndirect(null, new Rectangle(0, 0, r.Width, r.Height));
            }
            catch (Exception e)
            {
                if (AgentDebugConfig.watermark_Debug == 1)
                {
                    DebugConsole.writeException(e);
                }
            }
            return null;
        }

        public override SWRectangle PerformViewPoint(ScreenWatermark sw, Graphics paintG, Graphics wmImageBufferG, Rectangle _rScreen, int animateTime)
        {
            return null;
        }
    }
}
