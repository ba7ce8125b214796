using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.target;
using DSAgent.com.lanmeno.dsclient.debug;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark.mark
{
    /// <summary>
    /// The screen watermark drawn in the watermark window: each window of showList gets its
    /// process's watermark (the active one in the foreground part, the background one elsewhere),
    /// and the covering windows of hidenList are left clear.
    /// </summary>
    public class ScreenWatermark
    {
        public WatermarkWindow wmWindow;
        public FrameSW frameSW = new FrameSW();
        public List<Rectangle> hidenList = new List<Rectangle>();
        public List<ShowRectangle> showList = new List<ShowRectangle>();

        public ScreenWatermark(WatermarkWindow ww)
        {
            this.wmWindow = ww;
        }

        public virtual void PerformPaint(Graphics paintG, Rectangle _rScreen)
        {
            resetExcludeClip(paintG);
            foreach (ShowRectangle sr in showList)
            {
                if (sr.policyProcess == null)
                {
                    continue;
                }
                try
                {
                    for (int i = 0; i < sr.clientList.Count; i++)
                    {
                        bool isFore = sr.isForeWindowWnd && i == 0;
                        SWInfo info = isFore ? sr.policyProcess.getActiveSWInfo() : sr.policyProcess.getBackgroundSWInfo();
                        if (info == null || info.wmInfoList == null || info.wmInfoList.Count == 0)
                        {
                            continue;
                        }
                        // The painters draw from (0,0): the surface is moved to this part and clipped to it.
                        GraphicsState state = paintG.Save();
                        paintG.TranslateTransform(sr.clientList[i].X - _rScreen.X, sr.clientList[i].Y - _rScreen.Y);
                        paintG.SetClip(new Rectangle(Point.Empty, sr.clientList[i].Size), CombineMode.Intersect);
                        foreach (FrameSW fsw in info.getPaintInstanceList())
                        {
                            fsw.PerformPaint_Watermark(paintG, paintG, sr, _rScreen, sr.clientList[i], false, isFore ? Color.Red : Color.Green);
                        }
                        paintG.Restore(state);
                    }
                }
                catch (Exception e)
                {
                    if (AgentDebugConfig.watermark_Debug == 1)
                    {
                        DebugConsole.writeException(e);
                    }
                }
            }
        }

        public void resetExcludeClip(Graphics g)
        {
            g.ResetClip();
            foreach (Rectangle r in hidenList)
            {
                g.ExcludeClip(r);
            }
        }
    }
}
