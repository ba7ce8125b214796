/*
 * Tracks one top-level window and the target windows, either itself or its descendants, that match
 * ScreenCheckProcess rules, and paints their watermark. SCP_CheckMainWnd matches rules without a
 * child-class chain against the main window's title. It hands chained rules to a depth-first child
 * walk that carries per-rule progress counters. Matches are stored in targetList and targetTable,
 * keyed by window handle. setSWForeMainWnd picks the foreground target from the focused window
 * (cached), visibility or list order, and getSWInfo and isWatermarkChange then follow it.
 * PerformPaint clears the main window's rectangle and paints visible targets, optionally through
 * spotlight view-point buffers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.util;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.util;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.watermark;
using DSAgent.com.lanmeno.dsclient.agent.watermark.wnd;
using DSAgent.com.lanmeno.dsclient.agent.watermark2;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.mark;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.wnd;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.viewpoint;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.wnjframe3;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark2.target
{
    /// <summary>
    /// SWMain
    /// </summary>
    public class SWMain : SWWnd
    {
        /// <summary>
        /// Owning process; PerformPaint asks it for the order in which targets are painted.
        /// </summary>
        public SWProcess swProcess = null;

        /// <summary>
        /// Green by default; setSWForeMainWnd switches it to Red, and changeToSWMain_CysatoFrame
        /// copies it across.
        /// </summary>
        public Color debugColor = Color.Green;

        /// <summary>
        /// True when no rule matched this window or any of its descendants.
        /// </summary>
        public bool isEmpty()
        {
            return targetList.Count == 0;
        }

        /// <summary>
        /// Each add goes into both collections, so they stay in step. The list order matters
        /// because isChange compares targets by index, and the foreground fallbacks pick the first
        /// visible or first target.
        /// </summary>
        public List<SWTarget> targetList = new List<SWTarget>();
        public Hashtable targetTable = new Hashtable();

        /// <summary>
        /// isSWForeMainWnd is compared in isChange; isSWProcessForeMainWnd is only set and copied
        /// here.
        /// </summary>
        public bool isSWForeMainWnd = false;
        public bool isSWProcessForeMainWnd = false;

        public ScreenCheckProcess screenCheckProcess = null;
        /// <summary>
        /// Chosen by setSWForeMainWnd; getSWInfo and isWatermarkChange rely on it.
        /// </summary>
        public SWTarget swForeTarget = null;

        /// <summary>
        /// When non-null, PerformPaint draws into this object's off-screen buffers and then runs
        /// PerformViewPoint.
        /// </summary>
        public SWViewPointPaint_Spotlight swViewPointPaint = null;

        /// <summary>
        /// Zero means "not cached", so a lookup that finds no focused target is repeated on the
        /// next call.
        /// </summary>
        protected IntPtr detectFocusWndCache = IntPtr.Zero;

        public SWMain(SWProcess proc, SWindowList list, IntPtr wnd, int order) : base(list, wnd, order)
        {
            this.swProcess = proc;
        }
        /// <summary>
        /// Overridable hook; both add methods create targets only through it, so a subclass can
        /// supply its own target type.
        /// </summary>
        public virtual SWTarget factorySWTarget(IntPtr wnd, ScreenCheckProcess scp)
        {
            return new SWTarget(this, wnd, scp);
        }
        /// <summary>
        /// Overridable capability flag; the base window supports the view-point mask.
        /// </summary>
        public virtual bool supportViewPointMask()
        {
            return true;
        }
        /// <summary>
        /// Overridable capability flag; the base window supports view-point animation.
        /// </summary>
        public virtual bool supportViewPointAnimate()
        {
            return true;
        }
        /// <summary>
        /// Returns null when empty, and the sole target's info when there is one. With several
        /// targets it uses swForeTarget, or else the last target flagged isSWForeTargetWnd, falling
        /// back to the first. Example: three targets with the second and third flagged gives the
        /// third, because the loop does not break.
        /// </summary>
        public SWInfo getSWInfo()
        {
            if (targetList.Count == 0) return null;
            if (targetList.Count == 1)
            {
                return targetList[0].getSWInfo();
            }
            else
            {
                if (swForeTarget != null)
                {
                    return swForeTarget.getSWInfo();
                }
                else
                {
                    SWTarget target = targetList[0];
                    foreach (SWTarget t in targetList)
                    {
                        if (t.isSWForeTargetWnd)
                        {
                            target = t;
                        }
                    }
                    return target.getSWInfo();
                }
            }
        }

        /// <summary>
        /// Reuses the frame the shared controller already holds for this main window, or creates
        /// and registers one so that later conversions find it. It then builds a SWMain_CysatoFrame
        /// carrying that frame's handle. The current object is left as it was.
        /// </summary>
        public SWMain_CysatoFrame changeToSWMain_CysatoFrame()
        {
            SCysatoFrame wnjframe = SWatermarkCtrl.getInstance().swnjFrameCtrl.getCysatoFrameByTargetWnd(this.mainWnd);
            if (wnjframe == null)
            {
                //table is null
                //init the wnjframe
                wnjframe = new SCysatoFrame();
                wnjframe.CreateWindowWithTargetWnd(this.mainWnd);
                SWatermarkCtrl.getInstance().swnjFrameCtrl.addCysatoFrame(wnjframe);
            }

            SWMain_CysatoFrame m = new SWMain_CysatoFrame(this.swProcess, this.swList, this.mainWnd, this.zOrder, wnjframe.m_hCysatoFrameWnd);
            m.swProcess = this.swProcess;
            m.isSWForeMainWnd = this.isSWForeMainWnd;
            m.isSWProcessForeMainWnd = this.isSWProcessForeMainWnd;
            m.debugColor = this.debugColor;
            m.screenCheckProcess = this.screenCheckProcess;

            // Converting in list order keeps index-based isChange comparisons aligned, and
            // swForeTarget is remapped to its converted counterpart.
            foreach (SWTarget target in this.targetList)
            {
                SWTarget_CysatoFrame st = target.changeToSWTarget_CysatoFrame(m);
                m.targetList.Add(st);
                m.targetTable[st.targetWnd] = st;
                if (this.swForeTarget == target)
                {
                    m.swForeTarget = st;
                }
            }
            return m;
        }

        #region Scan Target Window By Setting
        /**
         * 扫描目标窗口,并存储信息
         * 终止条件: 匹配到相应的窗口
         */
        //class name
        //window text
        //child count
        //child window text or class name
        public void SCP_CheckMainWnd(MainWindowScanner mwScanner, ArrayList checkList)
        {
            // Rules with a non-empty childClass are deferred to the child walk, each starting at
            // chain position 0 in checkChildTable.
            List<ScreenCheckProcess> checkChildList = new List<ScreenCheckProcess>();
            Hashtable checkChildTable = new Hashtable();
            foreach (ScreenCheckProcess scp in checkList)
            {
                if (scp.childClass != "")
                {
                    checkChildList.Add(scp);
                    checkChildTable[scp] = 0;
                    continue;
                }

                //check windowText
                if (scp.windowText != null && scp.windowText.Length > 0)
                {
                    string windowText = NativeMethods.getWindowText(this.mainWnd);
                    if (windowText.Length <= 0 || !(WndCtrlHelper.isMatchFunc(windowText, scp.windowText))) continue;
                }
                //addMainTargetWnd
                addMainTargetWnd(this.mainWnd, scp);
                // The first main-window match wins. Clearing the deferred list stops the child
                // walk, even for chained rules collected before this one.
                checkChildList.Clear();
                mwScanner.dumpOneLevelWindow(0, mainWnd, "[match: " + scp.patternStr + "]");
                break;
            }
            if (checkChildList.Count == 0)
            {
                mwScanner.dumpOneLevelWindow(0, mainWnd, "[NotTargetWindow]");
            }
            else
            {
                mwScanner.dumpOneLevelWindow(0, mainWnd, "[Trace]");
                // Child windows are logged and checked from depth 1, with the main window as the
                // first parent.
                SCP_EnumChildWnd(mwScanner, 1, this.mainWnd, checkChildList, checkChildTable);
            }
        }
        /// <summary>
        /// Visits each direct child of parent via GW_CHILD and then GW_HWNDNEXT.
        /// SCP_CheckChildWindow recurses into each child, so the whole subtree is walked
        /// depth-first. An exception is logged and abandons the remaining siblings at this level.
        /// </summary>
        public void SCP_EnumChildWnd(MainWindowScanner mwScanner, int level, IntPtr parent, List<ScreenCheckProcess> checkChildList, Hashtable checkChildTable)
        {
            new RegionChecker();
            try
            {
                IntPtr childWnd = NativeMethods.GetWindow(parent, NativeMethods.GetWindowType.GW_CHILD);
                while (childWnd != IntPtr.Zero)
                {
                    //check match
                    SCP_CheckChildWindow(mwScanner, level, childWnd, checkChildList, checkChildTable);
                    //next child wnd
                    childWnd = NativeMethods.GetWindow(childWnd, NativeMethods.GetWindowType.GW_HWNDNEXT);
                }
            }
            catch (System.Exception e)
            {
                DebugConsole.writeException(e);
                Logger.getInstance().logException(e);
            }
        }
        /// <summary>
        /// A pattern wrapped in double quotes is an exact, case-sensitive comparison against the
        /// text between the quotes. Anything else is an unanchored, case-insensitive regex search.
        /// Example: "\"Edit\"" matches only Edit, while edit also matches RichEdit20W.
        /// </summary>
        protected bool isMatch(string str, string pattern)
        {
            if (pattern.StartsWith("\"") && pattern.EndsWith("\""))
            {
                string p = pattern.Substring(1, pattern.Length - 2);
                return str == p;
            }
            return Regex.Match(str, pattern, RegexOptions.IgnoreCase).Success;
        }
        /// <summary>
        /// Each rule's childClassList is a chain of class patterns, and table[scp] counts how many
        /// have matched on the path from the main window. The chain advances only when a window's
        /// class matches its next element. Non-matching windows in between leave the count
        /// unchanged, so the chain can skip levels. Example: chain [A, B] reaches 1 at a class-A
        /// window and completes at a class-B descendant at any depth.
        /// </summary>
        public void SCP_CheckChildWindow(MainWindowScanner mwScanner, int level, IntPtr childWnd, List<ScreenCheckProcess> checkChildList, Hashtable checkChildTable)
        {
            // Cloning keeps progress made at this window flowing only to its descendants, not to
            // its siblings.
            Hashtable table = (Hashtable)checkChildTable.Clone();
            StringBuilder calssName = new StringBuilder(256);
            NativeMethods.GetClassName(childWnd, calssName, calssName.Capacity);

            bool hasMatch = false;
            ScreenCheckProcess match = null;
            foreach (ScreenCheckProcess scp in checkChildList)
            {
                int index = (int)table[scp];
                // A rule whose chain is already complete is skipped, so it matches no further
                // descendants on this path.
                if (index >= scp.childClassList.Count)
                    continue;
                if (isMatch(calssName.ToString(), scp.childClassList[index]))
                {
                    // On the last chain element the window must also pass the rule's text pattern,
                    // if it has one. On a text mismatch the count is not advanced, so a deeper
                    // window can still complete the chain.
                    if (index + 1 >= scp.childClassList.Count)
                    {
                        if (scp.windowText.Length > 0)
                        {
                            string windowText = NativeMethods.getWindowText(childWnd);
                            if (windowText.Length > 0 && isMatch(windowText, scp.windowText))
                            {
                                hasMatch = true;
                                match = scp;
                                ++index;
                                table[scp] = index;
                            }
                        }
                        else
                        {
                            hasMatch = true;
                            match = scp;
                            ++index;
                            table[scp] = index;
                        }
                    }
                    else
                    {
                        ++index;
                        table[scp] = index;
                    }
                }
            }
            // If several rules complete at the same window, only the last one in checkChildList is
            // recorded, and the window is added once.
            if (hasMatch)
            {
                addChildTargetWnd(childWnd, match);
                mwScanner.dumpWindow(level, childWnd, "[match: " + match.patternStr + "]");
            }
            else
            {
                mwScanner.dumpWindow(level, childWnd, "[NotTargetWindow]");
            }
            // Descendants inherit this window's updated counters.
            SCP_EnumChildWnd(mwScanner, level + 1, childWnd, checkChildList, table);
        }
        /// <summary>
        /// Goes through the factory and fills both collections. A duplicate handle appears twice in
        /// the list, while the table keeps the latest target.
        /// </summary>
        public void addMainTargetWnd(IntPtr hwnd, ScreenCheckProcess scp)
        {
            SWTarget target = factorySWTarget(hwnd, scp);
            targetList.Add(target);
            targetTable[target.targetWnd] = target;
        }
        /// <summary>
        /// Same as addMainTargetWnd, used for descendants matched by a child-class chain.
        /// </summary>
        public void addChildTargetWnd(IntPtr hwnd, ScreenCheckProcess scp)
        {
            SWTarget target = factorySWTarget(hwnd, scp);
            targetList.Add(target);
            targetTable[target.targetWnd] = target;
        }
        #endregion

        /// <summary>
        /// Logs the z-order, the handle as eight hex digits, the foreground flag, the title and the
        /// rectangle, then each target.
        /// </summary>
        public override void dumpTargetWindow()
        {
            string msg = string.Format("SWMain ({0}) [{1}] Fore:{2} ({3}) [{4}, {5} - {6}, {7}]"
                , this.zOrder, this.mainWnd.ToString("X8"), this.isSWForeMainWnd
                , NativeMethods.getWindowText(this.mainWnd)
                , this.getWnRectangle().X, this.getWnRectangle().Y
                , this.getWnRectangle().Width, this.getWnRectangle().Height);
            DebugConsole.debug(DebugConsole.debugColor, msg);
            foreach (SWTarget target in this.targetList)
            {
                target.dumpTargetWindow();
            }
        }
        /// <summary>
        /// Same line as the console dump, written to the dump file, followed by each target.
        /// </summary>
        public override void dumpTargetWindow(DSAgent.com.lanmeno.dsclient.debug.DumpFile dumpFile)
        {
            string msg = string.Format("SWMain ({0}) [{1}] Fore:{2} ({3}) [{4}, {5} - {6}, {7}]"
                , this.zOrder, this.mainWnd.ToString("X8"), this.isSWForeMainWnd
                , NativeMethods.getWindowText(this.mainWnd)
                , this.getWnRectangle().X, this.getWnRectangle().Y
                , this.getWnRectangle().Width, this.getWnRectangle().Height);
            dumpFile.dumpMsg(msg);
            foreach (SWTarget target in this.targetList)
            {
                target.dumpTargetWindow(dumpFile);
            }
        }
        public override int getWndType()
        {
            // Type code 1 marks a main window.
            return 1; //Main window
        }


        /// <summary>
        /// Uses the main window's GUI thread to find its focused window. It returns the first
        /// target whose subtree contains that window, caching the result for later calls.
        /// </summary>
        protected IntPtr detectFocusWnd()
        {
            if (detectFocusWndCache != IntPtr.Zero)
                return detectFocusWndCache;
            int pid;
            int tid = NativeMethods.GetWindowThreadProcessId(this.mainWnd, out pid);
            NativeMethods.GUITHREADINFO gti = new NativeMethods.GUITHREADINFO();
            // GetGUIThreadInfo requires cbSize to be set before the call.
            gti.cbSize = Marshal.SizeOf(gti);
            NativeMethods.GetGUIThreadInfo((uint)tid, ref gti);
            foreach (SWTarget swTarget in targetList)
            {
                if (WndCtrlHelper.checkIsChildWnd(swTarget.targetWnd, gti.hwndFocus))
                {
                    detectFocusWndCache = swTarget.targetWnd;
                    return detectFocusWndCache;
                }
            }
            detectFocusWndCache = IntPtr.Zero;
            return detectFocusWndCache;
        }

        /// <summary>
        /// 设置该窗口为当前进程的活动窗口
        /// 设置该窗口中焦点所在的子窗口为当前进程活动窗口,设置该窗口下第一个可见窗口为当前进程活动窗口
        /// </summary>
        public void setSWForeMainWnd()
        {
            // One target becomes the foreground target directly. Several targets resolve in this
            // order: the focused one, then the first visible one, then the first. With no targets
            // only the flag and colour change, and swForeTarget is left as it was.
            this.isSWForeMainWnd = true;
            if (this.targetList.Count == 1)
            {
                this.targetList[0].setSWForeTargetWnd();
                this.swForeTarget = this.targetList[0];
            }
            else if (this.targetList.Count > 0)
            {
                IntPtr focusWnd = detectFocusWnd();
                if (focusWnd != IntPtr.Zero)
                {
                    ((SWTarget)targetTable[focusWnd]).setSWForeTargetWnd();
                    this.swForeTarget = ((SWTarget)targetTable[focusWnd]);
                }
                else
                {
                    this.swForeTarget = targetList[0];
                    for (int i = 0; i < targetList.Count; i++)
                    {
                        if (NativeMethods.IsWindowVisible(this.targetList[i].targetWnd))
                        {
                            this.swForeTarget = targetList[i];
                            break;
                        }
                    }
                    swForeTarget.setSWForeTargetWnd();    //!!important
                }
            }
            this.debugColor = Color.Red;
        }
        /// <summary>
        /// Same selection as setSWForeMainWnd, including the single-target case, but it marks the
        /// target as process-foreground and leaves swForeTarget unchanged.
        /// </summary>
        public void setSWProcessForeMainWnd()
        {
            this.isSWProcessForeMainWnd = true;
            if (this.targetList.Count > 0)
            {
                IntPtr focusWnd = detectFocusWnd();
                if (focusWnd != IntPtr.Zero)
                {
                    ((SWTarget)targetTable[focusWnd]).setSWProcessForeTargetWnd();
                }
                else
                {
                    SWTarget target = targetList[0];
                    for (int i = 0; i < targetList.Count; i++)
                    {
                        if (NativeMethods.IsWindowVisible(this.targetList[i].targetWnd))
                        {
                            target = targetList[i];
                            break;
                        }
                    }
                    target.setSWProcessForeTargetWnd();
                }
            }
        }

        /// <summary>
        /// Lets every target compute its own info.
        /// </summary>
        public void setSWInfo()
        {
            foreach (SWTarget target in this.targetList)
            {
                target.setSWInfo();
            }
        }
        /// <summary>
        /// Pairs each target with the previous scan's target by window handle to carry state
        /// forward. updateSWInfoCompleted runs for every target, even when oldMain is null or has
        /// no counterpart.
        /// </summary>
        public void updateSWInfo(DSAgent.com.lanmeno.dsclient.agent.watermark2.target.SWMain oldMain)
        {
            foreach (SWTarget target in this.targetList)
            {
                if (oldMain != null)
                {
                    SWTarget oldTarget = (SWTarget)oldMain.targetTable[target.targetWnd];
                    if (oldTarget != null)
                    {
                        target.updateSWInfo(oldTarget);
                    }
                }
                target.updateSWInfoCompleted();
            }
        }

        /// <summary>
        /// Reports a change on a base difference, a different foreground flag, a different count,
        /// or any index-wise target difference. The same targets in a different order therefore
        /// count as changed.
        /// </summary>
        public override bool isChange(SWWnd m2)
        {
            if (base.isChange(m2)) return true;
            SWMain _m2 = m2 as SWMain;
            if (this.isSWForeMainWnd != _m2.isSWForeMainWnd)
                return true;
            if (this.targetList.Count != _m2.targetList.Count)
                return true;
            for (int i = 0; i < this.targetList.Count; i++)
            {
                SWTarget t1 = this.targetList[i];
                SWTarget t2 = _m2.targetList[i];
                if (t1.isChange(t2))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false when either side lacks a foreground target or they are different windows.
        /// Only changes within the same foreground window are delegated to the target.
        /// </summary>
        public bool isWatermarkChange(DSAgent.com.lanmeno.dsclient.agent.watermark2.target.SWMain main2)
        {
            if (this.swForeTarget == null || main2.swForeTarget == null) return false;
            if (this.swForeTarget.targetWnd != main2.swForeTarget.targetWnd) return false;
            return this.swForeTarget.isWatermarkChange(main2.swForeTarget);
        }

        public bool needDetectScreenWatermark()
        {
            return true;
        }

        #region Perform Watermark
        /// <summary>
        /// Without a view point, targets draw straight into paintG; _wmImageBufferG is then paintG
        /// too, and the caller's wmImageBufferG is passed alongside. With a view point,
        /// screen-sized buffers are drawn into and then merged back into paintG.
        /// </summary>
        public override SWRectangle PerformPaint(ScreenWatermark sw, Graphics paintG, Graphics wmImageBufferG, System.Drawing.Rectangle _rScreen)
        {
            try
            {
                System.Drawing.Rectangle imageClipRect = getWnRectangle();
                Graphics _paintG = paintG;
                Graphics _wmImageBufferG = paintG;
                _paintG.InterpolationMode = global::System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                _paintG.SmoothingMode = global::System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                _paintG.PixelOffsetMode = global::System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                _paintG.CompositingQuality = global::System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                if (this.swViewPointPaint != null)
                {
                    _paintG = Graphics.FromImage(this.swViewPointPaint.getWatermarkBuffer(_rScreen.Width, _rScreen.Height));
                    _wmImageBufferG = Graphics.FromImage(this.swViewPointPaint.getImageBuffer(_rScreen.Width, _rScreen.Height));

                    _paintG.InterpolationMode = global::System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    _paintG.SmoothingMode = global::System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    _paintG.PixelOffsetMode = global::System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                    _paintG.CompositingQuality = global::System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                    _wmImageBufferG.InterpolationMode = global::System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    _wmImageBufferG.SmoothingMode = global::System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    _wmImageBufferG.PixelOffsetMode = global::System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                    _wmImageBufferG.CompositingQuality = global::System.Drawing.Drawing2D.CompositingQuality.HighQuality;

                    _wmImageBufferG.CompositingMode = global::System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                    // SourceCopy makes the transparent fill replace pixels; blending a transparent
                    // brush would leave the old content in place.
                    _wmImageBufferG.FillRectangle(Brushes.Transparent, imageClipRect);
                }

                _paintG.CompositingMode = global::System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                _paintG.FillRectangle(Brushes.Transparent, imageClipRect);

                // Iterating from the end means the first entry of the returned order is painted
                // last, on top.
                List<SWTarget> targetListOrder = this.swProcess.getPaintTargetOrder(targetList);
                bool passBuffer = false;
                for (int i = targetListOrder.Count - 1; i >= 0; i--)
                {
                    SWTarget target = targetListOrder[i];
                    if (target.isVisible)
                    {
                        target.PerformPaint(sw, _paintG, _wmImageBufferG, wmImageBufferG, _rScreen, passBuffer);
                        // Only the first visible target painted gets passBuffer false; later ones
                        // are told a buffer pass has already happened.
                        passBuffer = true;
                    }
                }
                if (this.swViewPointPaint != null)
                {
                    // Only the buffer graphics created here are disposed; paintG and
                    // wmImageBufferG belong to the caller.
                    _paintG.Dispose();
                    _wmImageBufferG.Dispose();
                    // The output handler is built from the shared watermark window's handle,
                    // location, layered-window helper and watermark before the buffer is
                    // initialised.
                    SWViewPointUpdateHandler_SWFW swfw = new SWViewPointUpdateHandler_SWFW(
                        SWatermarkCtrl.getInstance().wmWindow.getWndHandler(),
                        SWatermarkCtrl.getInstance().wmWindow.Location.X,
                        SWatermarkCtrl.getInstance().wmWindow.Location.Y,
                        SWatermarkCtrl.getInstance().wmWindow.updateLayeredWindowHelper,
                        SWatermarkCtrl.getInstance().wmWindow.watermark);
                    this.swViewPointPaint.initOutputBuffer(swfw);

                    // SourceCopy copies the mix buffer's pixels, alpha included, over the main
                    // window's rectangle instead of blending them.
                    paintG.CompositingMode = global::System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                    paintG.DrawImage(this.swViewPointPaint.getMixBuffer(_rScreen.Width, _rScreen.Height),
                        imageClipRect, imageClipRect, GraphicsUnit.Pixel);
                    PerformViewPoint(sw, paintG, wmImageBufferG, _rScreen, this.swViewPointPaint.animateTime());
                }
                return new SWRectangle(imageClipRect);
            }
            catch (System.Exception e)
            {
                if (AgentDebugConfig.watermark_Debug == 1)
                {
                    DebugConsole.writeException(e);
                }
                return null;
            }
        }
        /// <summary>
        /// Returns null when there is no view point or no image buffer yet. It converts the current
        /// view point with dpiMousePoint and lets the spotlight target draw it when the point lies
        /// inside that target's rectangle. Otherwise the spotlight is cleared. Exceptions return
        /// null and are logged only when watermark_Debug is 1.
        /// </summary>
        public override SWRectangle PerformViewPoint(ScreenWatermark sw, Graphics paintG, Graphics wmImageBufferG, System.Drawing.Rectangle _rScreen, int animateTime)
        {
            if (this.swViewPointPaint == null || this.swViewPointPaint.imageBuffer == null) return null;
            try
            {
                System.Drawing.Rectangle imageClipRect = getWnRectangle();
                Point dpiP = this.swViewPointPaint.dpiMousePoint(SWatermarkCtrl.getInstance().swViewPointCtrl.getViewPoint());
                if (this.swViewPointPaint.swTarget.getTargetRectangle().Contains(dpiP))
                {
                    this.swViewPointPaint.swTarget.PerformViewPoint(sw, null, null, _rScreen, animateTime);
                }
                else
                {
                    this.swViewPointPaint.cleanViewPoint();
                }
                return new SWRectangle(imageClipRect);
            }
            catch (System.Exception ex)
            {
                if (AgentDebugConfig.watermark_Debug == 1)
                {
                    DebugConsole.writeException(ex);
                }
                return null;
            }
        }
        #endregion
    }
}
