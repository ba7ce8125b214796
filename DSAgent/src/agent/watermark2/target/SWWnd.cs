using System;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.platform;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.mark;
using DSAgent.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark2.target
{
    /// <summary>
    /// The kinds of windows a scan lists in z-order.
    /// </summary>
    public class SWType
    {
        /// <summary>A window of another program, drawn over the marked windows below it.</summary>
        public const int SWTYPE_FLOATING = 0;
        /// <summary>A main window of a policy process, marked (SWMain).</summary>
        public const int SWTYPE_MAIN = 1;
    }

    /// <summary>
    /// The part of the watermark window that a paint changed.
    /// </summary>
    public class SWRectangle
    {
        public Rectangle rect;

        public SWRectangle(Rectangle r)
        {
            this.rect = r;
        }
    }

    /// <summary>
    /// A top-level window met by a scan, at its place in the z-order; the base kind is a window
    /// of another program, which the watermark leaves clear.
    /// </summary>
    public class SWWnd
    {
        public SWindowList swList;
        public IntPtr mainWnd;
        public int zOrder;
        protected Rectangle wnRectangle;

        public SWWnd(SWindowList list, IntPtr wnd, int order)
        {
            this.swList = list;
            this.mainWnd = wnd;
            this.zOrder = order;
            try
            {
                NativeMethods.RECT r = PlatformCtrl.getInstance().getWindowRect_Physical(wnd);
                wnRectangle = new Rectangle(r.Left, r.Top, r.Right - r.Left, r.Bottom - r.Top);
            }
            catch (Exception e)
            {
                DebugConsole.writeException(e);
                wnRectangle = Rectangle.Empty;
            }
        }

        public Rectangle getWnRectangle()
        {
            return wnRectangle;
        }

        public virtual int getWndType()
        {
            return SWType.SWTYPE_FLOATING;
        }

        /// <summary>
        /// Windows the hidden filter of ScreenListEx names, and the agent's own frames, never
        /// count as covering.
        /// </summary>
        public bool isFilterByFilterHiddenWndList()
        {
            try
            {
                int pid = 0;
                NativeMethods.GetWindowThreadProcessId(mainWnd, out pid);
                String procName = AgentMgr.getInstance().getProcessName_Cache(pid);
                if (procName == null)
                {
                    return true;
                }
                StringBuilder sb = new StringBuilder(256);
                NativeMethods.GetClassName(mainWnd, sb, sb.Capacity);
                String className = sb.ToString();
                if (className.StartsWith("CysatoFrame_") || className.StartsWith("CysatoRdpFrame_"))
                {
                    return true;
                }
                if (ScreenListCtrl.getInstance().hiddenFilterList != null)
                {
                    foreach (ScreenCheckProcess c_p in ScreenListCtrl.getInstance().hiddenFilterList)
                    {
                        if (c_p.processName.ToLower() != procName.ToLower())
                        {
                            continue;
                        }
                        if (!Regex.Match(className, c_p.mainClass, RegexOptions.IgnoreCase).Success)
                        {
                            continue;
                        }
                        if (c_p.windowText == null || c_p.windowText == "")
                        {
                            return true;
                        }
                        String windowText = NativeMethods.getWindowText(mainWnd);
                        if (windowText != null && Regex.Match(windowText, c_p.windowText, RegexOptions.IgnoreCase).Success)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                DebugConsole.writeException(e);
                return false;
            }
        }

        public virtual bool isChange(SWWnd w2)
        {
            return w2 == null || this.mainWnd != w2.mainWnd || this.wnRectangle != w2.wnRectangle || this.getWndType() != w2.getWndType();
        }

        public virtual void dumpTargetWindow()
        {
            DebugConsole.debug(DebugConsole.debugColor, String.Format("SWWnd ({0}) [{1}] {2}", zOrder, mainWnd.ToString("X8"), wnRectangle));
        }

        public virtual void dumpTargetWindow(DumpFile dumpFile)
        {
            dumpFile.dumpMsg(String.Format("SWWnd ({0}) [{1}] {2}", zOrder, mainWnd.ToString("X8"), wnRectangle));
        }

        /// <summary>
        /// A window of another program draws nothing; the watermark leaves its area clear.
        /// </summary>
        public virtual SWRectangle PerformPaint(ScreenWatermark sw, Graphics paintG, Graphics wmImageBufferG, Rectangle _rScreen)
        {
            return null;
        }

        public virtual SWRectangle PerformViewPoint(ScreenWatermark sw, Graphics paintG, Graphics wmImageBufferG, Rectangle _rScreen, int animateTime)
        {
            return null;
        }
    }
}
