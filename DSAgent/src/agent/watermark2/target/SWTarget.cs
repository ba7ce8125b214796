using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.platform;
using DSAgent.com.lanmeno.dsclient.agent.watermark.mark;
using ScreenWatermark = DSAgent.com.lanmeno.dsclient.agent.watermark2.mark.ScreenWatermark;
using DSAgent.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark2.target
{
    /// <summary>
    /// A window (a main window or one of its parts that ScreenListEx names) that carries the
    /// watermark of its process: the active one when it is the process's foreground target, the
    /// background one otherwise.
    /// </summary>
    public class SWTarget
    {
        public SWMain swMain;
        public IntPtr targetWnd;
        public ScreenCheckProcess screenCheckProcess;
        public bool isSWForeTargetWnd = false;
        public bool isSWProcessForeTargetWnd = false;
        public bool isVisible = true;
        protected Rectangle targetRectangle;
        protected SWInfo swInfo = null;

        public SWTarget(SWMain main, IntPtr wnd, ScreenCheckProcess scp)
        {
            this.swMain = main;
            this.targetWnd = wnd;
            this.screenCheckProcess = scp;
            try
            {
                NativeMethods.RECT r = PlatformCtrl.getInstance().getWindowRect_Physical(wnd);
                targetRectangle = new Rectangle(r.Left, r.Top, r.Right - r.Left, r.Bottom - r.Top);
                isVisible = NativeMethods.IsWindowVisible(wnd) && targetRectangle.Width > 0 && targetRectangle.Height > 0;
            }
            catch (Exception e)
            {
                DebugConsole.writeException(e);
                targetRectangle = Rectangle.Empty;
                isVisible = false;
            }
        }

        public Rectangle getTargetRectangle()
        {
            return targetRectangle;
        }

        public void setSWForeTargetWnd()
        {
            this.isSWForeTargetWnd = true;
        }

        public void setSWProcessForeTargetWnd()
        {
            this.isSWProcessForeTargetWnd = true;
        }

        public SWInfo getSWInfo()
        {
            return swInfo;
        }

        public void setSWInfo()
        {
            if (swMain.swProcess == null || swMain.swProcess.swPolicyProcess == null)
            {
                return;
            }
            ISWPolicyProcess pp = swMain.swProcess.swPolicyProcess;
            swInfo = (isSWProcessForeTargetWnd || isSWForeTargetWnd) ? pp.getActiveSWInfo() : pp.getBackgroundSWInfo();
        }

        /// <summary>
        /// Keeps the previous scan's watermark (and its prepared painters) while it is unchanged.
        /// </summary>
        public void updateSWInfo(SWTarget oldTarget)
        {
            if (oldTarget.swInfo != null && swInfo != null && !swInfo.isChange(oldTarget.swInfo))
            {
                swInfo = oldTarget.swInfo;
            }
        }

        /// <summary>
        /// The foreground target of the foreground window takes the watermark's view point.
        /// </summary>
        public void updateSWInfoCompleted()
        {
            if (swInfo == null || !isSWForeTargetWnd || !swMain.isSWForeMainWnd)
            {
                return;
            }
            if (swInfo.isViewPoint())
            {
                swInfo.viewPointPaint.swTarget = this;
                swInfo.viewPointPaint.swMain = swMain;
                swMain.swViewPointPaint = swInfo.viewPointPaint;
            }
        }

        public bool isChange(SWTarget t2)
        {
            return t2 == null || this.targetWnd != t2.targetWnd || this.targetRectangle != t2.targetRectangle
                || this.isVisible != t2.isVisible || this.isSWForeTargetWnd != t2.isSWForeTargetWnd;
        }

        /// <summary>
        /// The watermark differs from t2's: another setting, or dynamic text (file name, time...)
        /// that reads differently now.
        /// </summary>
        public bool isWatermarkChange(SWTarget t2)
        {
            if (swInfo == null || t2.swInfo == null)
            {
                return swInfo != t2.swInfo;
            }
            if (swInfo.isChange(t2.swInfo))
            {
                return true;
            }
            if (swInfo.paintInstanceList != null)
            {
                foreach (FrameSW fsw in swInfo.paintInstanceList)
                {
                    if (fsw.isWatermarkChange(swInfo.policyProcess))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public virtual void PerformPaint(ScreenWatermark sw, Graphics paintG, Graphics wmImageBufferG, Graphics srcImageBufferG, Rectangle _rScreen, bool passBuffer)
        {
            if (swInfo == null || !swInfo.isShowWatermark() || swInfo.wmInfoList == null || swInfo.wmInfoList.Count == 0)
            {
                return;
            }
            Rectangle client = Rectangle.Intersect(targetRectangle, swMain.getWnRectangle());
            // The painters draw from (0,0): the buffer is moved to the window and clipped to it.
            GraphicsState state = wmImageBufferG.Save();
            wmImageBufferG.TranslateTransform(client.X - _rScreen.X, client.Y - _rScreen.Y);
            wmImageBufferG.SetClip(new Rectangle(Point.Empty, client.Size), CombineMode.Intersect);
            foreach (FrameSW fsw in swInfo.getPaintInstanceList())
            {
                fsw.PerformPaint_Watermark(paintG, wmImageBufferG, swInfo.policyProcess, _rScreen, client, !passBuffer, swMain.debugColor);
            }
            wmImageBufferG.Restore(state);
        }

        public virtual void PerformViewPoint(ScreenWatermark sw, Graphics paintG, Graphics wmImageBufferG, Rectangle _rScreen, int animateTime)
        {
            if (swMain.swViewPointPaint == null)
            {
                return;
            }
            Point p = swMain.swViewPointPaint.dpiMousePoint(SWatermarkCtrl.getInstance().swViewPointCtrl.getViewPoint());
            swMain.swViewPointPaint.updateViewPoint(targetRectangle, p, animateTime);
        }

        public SWTarget_CysatoFrame changeToSWTarget_CysatoFrame(SWMain_CysatoFrame m)
        {
            SWTarget_CysatoFrame t = new SWTarget_CysatoFrame(m, this.targetWnd, this.screenCheckProcess);
            t.isSWForeTargetWnd = this.isSWForeTargetWnd;
            t.isSWProcessForeTargetWnd = this.isSWProcessForeTargetWnd;
            t.swInfo = this.swInfo;
            return t;
        }

        protected String dumpLine()
        {
            return String.Format("  SWTarget [{0}] Fore:{1} ProcessFore:{2} Visible:{3} {4} ({5})",
                targetWnd.ToString("X8"), isSWForeTargetWnd, isSWProcessForeTargetWnd, isVisible, targetRectangle,
                swInfo == null ? "" : "acl:" + Global.getACLDebugStr(swInfo.acl) + " file:" + swInfo.activeFilename);
        }

        public void dumpTargetWindow()
        {
            DebugConsole.debug(DebugConsole.debugColor, dumpLine());
        }

        public void dumpTargetWindow(DumpFile dumpFile)
        {
            dumpFile.dumpMsg(dumpLine());
        }
    }

    /// <summary>
    /// A target inside a CysatoFrame: the frame window over its main window carries the
    /// watermark, in the main window's own coordinates.
    /// </summary>
    public class SWTarget_CysatoFrame : SWTarget
    {
        public SWTarget_CysatoFrame(SWMain_CysatoFrame main, IntPtr wnd, ScreenCheckProcess scp)
            : base(main, wnd, scp)
        {
        }

        public override void PerformPaint(ScreenWatermark sw, Graphics paintG, Graphics wmImageBufferG, Graphics srcImageBufferG, Rectangle _rScreen, bool passBuffer)
        {
            if (swInfo == null || !swInfo.isShowWatermark() || swInfo.wmInfoList == null || swInfo.wmInfoList.Count == 0)
            {
                return;
            }
            Rectangle main = swMain.getWnRectangle();
            Rectangle client = Rectangle.Intersect(targetRectangle, main);
            client.Offset(-main.X, -main.Y);
            foreach (FrameSW fsw in swInfo.getPaintInstanceList())
            {
                fsw.PerformPaint_Watermark(paintG, wmImageBufferG, swInfo.policyProcess, new Rectangle(0, 0, main.Width, main.Height), client, !passBuffer, swMain.debugColor);
            }
        }
    }
}
