using System;
using System.Collections.Generic;
using System.Drawing;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.target;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark2.mark
{
    /// <summary>
    /// The second engine's screen watermark: every marked main window of a scan draws itself,
    /// from the bottom of the z-order up, and the other programs' windows in front of the
    /// foreground window are left clear.
    /// </summary>
    public class ScreenWatermark
    {
        public SWindowList windowList;
        public List<Rectangle> excludeList = new List<Rectangle>();

        public ScreenWatermark(SWindowList list)
        {
            this.windowList = list;
            foreach (SWWnd wnd in list.TopLevel.foreWndList)
            {
                if (wnd.getWndType() == SWType.SWTYPE_FLOATING)
                {
                    excludeList.Add(wnd.getWnRectangle());
                }
            }
        }

        /// <summary>The changed parts of the watermark window.</summary>
        public List<SWRectangle> PerformPaint(Graphics paintG, Graphics wmImageBufferG, Rectangle _rScreen)
        {
            List<SWRectangle> dirty = new List<SWRectangle>();
            resetExcludeClip(paintG);
            List<SWMain> mains = windowList.TopLevel.allMainList;
            for (int i = mains.Count - 1; i >= 0; i--)
            {
                SWRectangle r = mains[i].PerformPaint(this, paintG, wmImageBufferG, _rScreen);
                if (r != null)
                {
                    dirty.Add(r);
                }
            }
            return dirty;
        }

        public void resetExcludeClip(Graphics g)
        {
            g.ResetClip();
            foreach (Rectangle r in excludeList)
            {
                g.ExcludeClip(r);
            }
        }
    }
}
