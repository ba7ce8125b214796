/*
 * Works out where the screen watermark is drawn and which window areas must be cut out of it.
 * WndCtrl_New.getShowList clears the lists and then chooses one of two modes: full-screen, with
 * one rectangle per monitor, or per-window, where a top-level window pass fills showList and
 * showWndList. In per-window mode, when the watermark must stay on top,
 * EnumWindowsClass_CheckHidenList walks the top-level windows in z-order. It collects the
 * rectangles of visible windows lying above the watermarked foreground window into hidenList, and
 * builds a text table of them for debugging. EnumWindowsClass gathers the child-window rectangles
 * of one process that match a ScreenCheckProcess. WndCtrlHelper holds static helpers for matching
 * a root-to-child window path against patterns, DPI point conversion, sample points and ancestry
 * tests.
 */
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.platform;
using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSAgent.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using static DSShared.com.lanmeno.dsclient.util.NativeMethods;
using EnumChildWindowsDelegate = DSShared.com.lanmeno.dsclient.util.NativeMethods.EnumWindowsProc;
using CheckProcess = DSShared.com.lanmeno.dsclient.property.config.ScreenCheckProcess;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark.wnd
{

    /// <summary>
    /// Callback state for a single EnumWindows pass. It shares the caller's lists, so every
    /// rectangle it adds lands directly in the WndCtrl's hidenList.
    /// </summary>
    public class EnumWindowsClass_CheckHidenList
    {
        public ArrayList processList;
        public List<ShowRectangle> showList;
        public List<IntPtr> showWndList;
        public List<Rectangle> hidenList;
        public WatermarkWindow wmWindow;
        private WndCtrl wndCtrl;

        /// <summary>
        /// Column-aligned table with two lines per collected window: process/pid, class and text,
        /// then the [left,top,right,bottom] edges and (width,height).
        /// </summary>
        public StringBuilder hidenList_DebugSB;

        /// <summary>
        /// Counts every window the callback is handed, hidden ones included, up to the point where
        /// enumeration stops.
        /// </summary>
        public int wndCount;


        public EnumWindowsClass_CheckHidenList(ArrayList pl, List<ShowRectangle> sList, List<IntPtr> swList, List<Rectangle> hList, WatermarkWindow wm, WndCtrl ctrl)
        {
            this.processList = pl;
            this.wmWindow = wm;
            this.showList = sList;
            this.showWndList = swList;
            this.hidenList = hList;
            this.wndCtrl = ctrl;

            // The three header lines use the same 20-character left-aligned columns as the rows
            // that getWindowRect appends later.
            hidenList_DebugSB = new StringBuilder();
            hidenList_DebugSB.AppendLine(String.Format("{0, -20} {1, -20} {2, -20}", "Process", "ClassName", "WindowText"));
            hidenList_DebugSB.AppendLine(String.Format("{0, -20} {1, -20} {2, -20}", "", "Rect", "Size"));
            hidenList_DebugSB.AppendLine(String.Format("{0, -20} {1, -20} {2, -20}", "====================", "====================", "===================="));

        }

        /// <summary>
        /// Linear search that returns the first ShowRectangle whose windowWnd is hwnd, or null when
        /// there is none.
        /// </summary>
        protected ShowRectangle getShowRectangleByHwnd(IntPtr hwnd)
        {
            foreach (var sr in showList) if (sr.windowWnd == hwnd) return sr;
            return null;
        }


        /// <summary>
        /// EnumWindows reports top-level windows from the top of the z-order downward. Every
        /// visible window reported before the first watermarked window therefore lies above it, and
        /// its rectangle goes into hidenList. Returning false ends the enumeration.
        /// </summary>
        public bool EnumWindowsDelegate(IntPtr hwnd, IntPtr lParam)
        {
            wndCount += 1;
            // Hidden windows and windows on other virtual desktops cannot cover anything, so they
            // are skipped and enumeration continues.
            if (!NativeMethods.IsWindowVisible(hwnd)) return true;
            if (!PlatformCtrl.getInstance().isWindowOnCurrentVirtualDesktop(hwnd))
                return true;

            if (this.showWndList.Contains(hwnd))
            {
                // A watermarked window that is not in the foreground stops the pass without adding
                // itself. Only the windows already collected above it remain in hidenList.
                if (hwnd != NativeMethods.GetForegroundWindow()) return false;
                // 需要顯示浮水印, 要更精確的擷取遮住的 window rect, 最後放到 hidenList 裡面
                try
                {
                    int lpdwProcessId = 0;
                    NativeMethods.GetWindowThreadProcessId(hwnd, out lpdwProcessId);
                    PolicyProcess p = null;
                    // Finds the policy entry for the window's process by pid. If no entry matches,
                    // p stays null, neither branch below runs, and nothing is added.
                    foreach (PolicyProcess f_p in processList)
                        if (f_p.pid == lpdwProcessId)
                        {
                            p = f_p;
                            break;
                        }


                    // The acl value -1 is handled on its own and adds a rectangle only when
                    // EnablePlainTextScreenWatermark is 0. Any other acl adds one only when bit
                    // 0x1000 is clear.
                    if (p != null && p.acl == -1)
                    {
                        if (ConfigListCtrl.getInstance().EnablePlainTextScreenWatermark == 0)
                        {
                            ShowRectangle sr = getShowRectangleByHwnd(hwnd);
                            // If there is no ShowRectangle or it has no client rectangles, the
                            // whole window rectangle is cut out. Otherwise only the first client
                            // rectangle is cut out, and only when the entry is flagged as the
                            // foreground window.
                            if (sr == null || sr.clientList.Count == 0)
                            {
                                getWindowRect(hwnd);

                            }
                            else if (sr.isForeWindowWnd)
                            {
                                this.hidenList.Add(sr.clientList[0]);

                            }
                        }
                    }
                    else if (p != null && (p.acl & 0x1000) == 0)
                    {
                        ShowRectangle sr = getShowRectangleByHwnd(hwnd);
                        if (sr == null || sr.clientList.Count == 0)
                        {
                            getWindowRect(hwnd);

                        }
                        else if (sr.isForeWindowWnd)
                        {
                            this.hidenList.Add(sr.clientList[0]);

                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.getInstance().logException(ex);
                }


                // The pass stops at the first watermarked window even if an exception was logged,
                // so windows below it are never examined.
                return false;
            }
            if (NativeMethods.IsWindowVisible(hwnd)) getWindowRect(hwnd);
            return true;
        }
        public void getWindowRect(IntPtr hwnd)
        {
            // The watermark window itself is skipped, which keeps it from cutting a hole in its
            // own drawing.
            if (hwnd == this.wmWindow.Handle)
                return;

            NativeMethods.RECT wndRect = PlatformCtrl.getInstance().getWindowRect_Logical(hwnd);
            // A window is dropped only when all four edges are negative. For example,
            // (-8,-8,1928,1048) is kept because Right is not negative.
            if (wndRect.Left >= 0 || wndRect.Top >= 0 || wndRect.Right >= 0 || wndRect.Bottom >= 0)
            {
                // A true result means the window is excluded by the filter list, so it adds
                // neither a rectangle nor a debug row.
                if (!isFilterByFilterHiddenWndList(hwnd))
                {
                    // Converts the edge-based RECT to x/y/width/height. For example,
                    // (100,50,500,350) becomes Rectangle(100,50,400,300).
                    Rectangle rect = new Rectangle(wndRect.Left, wndRect.Top, wndRect.Right - wndRect.Left, wndRect.Bottom - wndRect.Top);
                    this.hidenList.Add(rect);

                    int lpdwProcessId = 0;
                    NativeMethods.GetWindowThreadProcessId(hwnd, out lpdwProcessId);

                    string procName = AgentMgr.getInstance().getProcessName_Cache(lpdwProcessId);

                    // The class name is read into a 256-character buffer, so longer names come
                    // back cut short.
                    const int nChars = 256;
                    StringBuilder sb = new StringBuilder(nChars);

                    string className = "";
                    string windowText = "";

                    NativeMethods.GetClassName(hwnd, sb, sb.Capacity);
                    className = sb.ToString();
                    if (className == null) className = "";

                    windowText = NativeMethods.getWindowText(hwnd);
                    if (windowText == null) windowText = "";

                    this.hidenList_DebugSB.AppendLine(String.Format("{0, -20} {1, -20} {2, -20}", procName + "/" + lpdwProcessId, className, windowText));
                    // Right and Bottom are printed as edges, not sizes. The size goes in the third
                    // column.
                    this.hidenList_DebugSB.AppendLine(String.Format("{0, -20} {1, -20} {2, -20}", "", "[" + rect.X + "," + rect.Y + "," + rect.Right + "," + rect.Bottom + "]", "(" + rect.Width + "," + rect.Height + ")"));
                }
            }
        }

        /// <summary>
        /// Returns true when the window must not be cut out of the watermark. Windows whose process
        /// name cannot be resolved also return true, so they never add a hole.
        /// </summary>
        protected bool isFilterByFilterHiddenWndList(IntPtr hwnd)
        {
            try
            {
                int lpdwProcessId = 0;
                NativeMethods.GetWindowThreadProcessId(hwnd, out lpdwProcessId);

                string procName = AgentMgr.getInstance().getProcessName_Cache(lpdwProcessId);
                if (procName == null) return true;


                string className = null;
                string windowText = null;
                // Entries are checked in order and the first one that matches wins. className and
                // windowText are read lazily, at most once each, and only for entries whose
                // process name matches ignoring case.
                foreach (var c_p in this.wndCtrl.filterHiddenWndList)
                {
                    if (c_p.processName.ToLower() == procName.ToLower())
                    {
                        //取得檢查視窗class
                        if (className == null)
                        {
                            const int nChars = 256;
                            StringBuilder sb = new StringBuilder(nChars);
                            NativeMethods.GetClassName(hwnd, sb, sb.Capacity);
                            className = sb.ToString();
                            if (className == null) className = "";
                        }

                        //進行檢查視窗class名稱比對
                        if (Regex.Match(className, c_p.mainClass, RegexOptions.IgnoreCase).Success)
                        {
                            //如果符合時就
                            if (c_p.windowText == "") return true;

                            //取得檢查視窗內容
                            if (windowText == null)
                            {
                                windowText = NativeMethods.getWindowText(hwnd);
                                if (windowText == null) windowText = "";
                            }
                            //進行檢查視窗內容比對
                            if (Regex.Match(windowText, c_p.windowText, RegexOptions.IgnoreCase).Success)
                                return true;
                        }
                    }
                }

                // The class name may not have been read yet if no filter entry matched the
                // process. It is still needed for the fixed prefix checks below.
                if (className == null)
                {
                    const int nChars = 256;
                    StringBuilder sb = new StringBuilder(nChars);
                    NativeMethods.GetClassName(hwnd, sb, sb.Capacity);
                    className = sb.ToString();
                    if (className == null) className = "";
                }

                // Windows whose class starts with either fixed prefix are always excluded,
                // whatever the filter list holds.
                if (className.StartsWith("CysatoFrame_")) return true;
                if (className.StartsWith("CysatoRdpFrame_")) return true;
                return false;
            }
            catch (Exception ex)
            {
                DebugConsole.writeException(ex);
                // On an exception the window is treated as not filtered, so its rectangle is still
                // cut out.
                return false;
            }
        }
    }

    /// <summary>
    /// Collects, for one process id, the rectangles of descendant windows that match a
    /// ScreenCheckProcess's main class, child class and text patterns.
    /// </summary>
    public class EnumWindowsClass
    {
        public int pid;
        public List<IntPtr> showWndList;
        public List<ShowRectangle> showList;
        public CheckProcess checkProcess;

        public EnumWindowsClass(int p, CheckProcess cp, List<ShowRectangle> list, List<IntPtr> swList)
        {
            this.pid = p;
            this.checkProcess = cp;
            this.showList = list;
            this.showWndList = swList;
        }

        /// <summary>
        /// Keeps showWndList free of duplicates. Several matching children of one top-level window
        /// all report the same parent handle here.
        /// </summary>
        public void addWndToShowWndList(IntPtr wnd)
        {
            if (this.showWndList.Contains(wnd)) return;
            this.showWndList.Add(wnd);

        }

        /// <summary>
        /// Runs as the top-level EnumWindows callback and always returns true, so every top-level
        /// window is visited.
        /// </summary>
        public bool EnumWindowsDelegate(IntPtr hwnd, IntPtr lParam)
        {
            if (!PlatformCtrl.getInstance().isWindowOnCurrentVirtualDesktop(hwnd))
                return true;

            int lpdwProcessId = 0;
            NativeMethods.GetWindowThreadProcessId(hwnd, out lpdwProcessId);

            if (lpdwProcessId == this.pid && NativeMethods.IsWindowVisible(hwnd))
            {
                const int nChars = 256;
                StringBuilder sb = new StringBuilder(nChars);

                NativeMethods.GetClassName(hwnd, sb, sb.Capacity);
                if (Regex.Match(sb.ToString(), this.checkProcess.mainClass, RegexOptions.IgnoreCase).Success)
                {
                    // The top-level handle is passed as lParam, so the child callback knows which
                    // top-level window to record in showWndList. EnumChildWindows visits all
                    // descendants, not only direct children.
                    NativeMethods.EnumChildWindows(hwnd, new EnumChildWindowsDelegate(EnumChildWindowsDelegate), hwnd);
                }

                sb.Length = 0;
                sb = null;
            }
            return true;
        }

        /// <summary>
        /// A child must match childClass. When the checkProcess windowText is non-empty, it must
        /// also have non-empty text matching that pattern. Both regexes are unanchored and
        /// case-insensitive.
        /// </summary>
        public bool EnumChildWindowsDelegate(IntPtr hwnd, IntPtr lParam)
        {
            const int nChars = 256;
            StringBuilder sb = new StringBuilder(nChars);
            NativeMethods.GetClassName(hwnd, sb, sb.Capacity);

            if (Regex.Match(sb.ToString(), this.checkProcess.childClass, RegexOptions.IgnoreCase).Success)
            {
                if (this.checkProcess.windowText.Length > 0)
                {

                    string textStr = NativeMethods.getWindowText(hwnd);
                    if (textStr.Length > 0 &&
                        Regex.Match(textStr, this.checkProcess.windowText, RegexOptions.IgnoreCase).Success)
                    {
                        this.getWindowRect(hwnd);
                        this.addWndToShowWndList(lParam);

                    }
                }
                else
                {
                    this.getWindowRect(hwnd);
                    this.addWndToShowWndList(lParam);
                }
            }

            sb.Length = 0;
            sb = null;
            return true;
        }

        /// <summary>
        /// Uses GetWindowRect directly, not the logical-coordinate wrapper used by
        /// EnumWindowsClass_CheckHidenList. A rectangle is added only if at least one edge is
        /// non-negative.
        /// </summary>
        public void getWindowRect(IntPtr hwnd)
        {
            NativeMethods.RECT wndRect = new NativeMethods.RECT();
            NativeMethods.GetWindowRect(hwnd, ref wndRect);

            if (wndRect.Left >= 0 || wndRect.Top >= 0 || wndRect.Right >= 0 || wndRect.Bottom >= 0)
            {
                this.showList.Add(
                    new ShowRectangle(new Rectangle(wndRect.Left, wndRect.Top, wndRect.Right - wndRect.Left, wndRect.Bottom - wndRect.Top))
                    );
            }
        }
    }

    public class WndCtrlHelper
    {

        /// <summary>
        /// Sequential layout keeps X then Y in memory order, which the DPI conversion calls rely on
        /// when they fill the struct by reference.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;

            public POINT(int x, int y)
            {
                this.X = x;
                this.Y = y;
            }

            /// <summary>
            /// The implicit conversions let System.Drawing.Point and this struct be used
            /// interchangeably, copying X and Y.
            /// </summary>
            public static implicit operator Point(POINT p)
            {
                return new Point(p.X, p.Y);
            }

            public static implicit operator POINT(Point p)
            {
                return new POINT(p.X, p.Y);
            }
        }

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "LogicalToPhysicalPointForPerMonitorDPI")]
        private static extern bool LogicalToPhysicalPointForPerMonitorDPI(IntPtr hWnd, ref POINT lpPoint);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "PhysicalToLogicalPointForPerMonitorDPI")]
        private static extern bool PhysicalToLogicalPointForPerMonitorDPI(IntPtr hWnd, ref POINT lpPoint);

        public static string getWndClass(IntPtr wnd)
        {
            const int nChars = 256;
            StringBuilder sb = new StringBuilder(nChars);

            NativeMethods.GetClassName(wnd, sb, sb.Capacity);
            return sb.ToString();
        }

        public static string getWndText(IntPtr wnd)
        {
            return NativeMethods.getWindowText(wnd);
        }

        public static Rectangle toRectangle(NativeMethods.RECT mainRect)
        {
            return new Rectangle(mainRect.Left, mainRect.Top, mainRect.Right - mainRect.Left, mainRect.Bottom - mainRect.Top);
        }

        /// <summary>
        /// A pattern wrapped in double quotes is compared exactly and case-sensitively with the
        /// quotes removed. For example, "\"Edit\"" matches only "Edit". Any other pattern is an
        /// unanchored, case-insensitive regex.
        /// </summary>
        public static bool isMatchFunc(string str, string pattern)
        {
            if (pattern.StartsWith("\"") && pattern.EndsWith("\""))
            {
                string s = pattern.Substring(1, pattern.Length - 2);
                return (str == s);
            }
            else
            {
                return Regex.Match(str, pattern, RegexOptions.IgnoreCase).Success;
            }
        }

        /// <summary>
        /// wndPath runs from the root window at index 0 down to the clicked window. The root must
        /// match mainClass. childClassList is then matched in order as a subsequence: path windows
        /// that do not match the current child class are skipped without advancing. An empty path
        /// returns false.
        /// </summary>
        public static bool isMatchPattern(List<IntPtr> wndPath, ScreenCheckProcess scProc)
        {
            int matchClassPos = 0;
            bool isMatch = false;

            for (int i = 0; i < wndPath.Count; ++i)
            {
                if (i == 0) //是否符合根視窗
                {
                    if (!WndCtrlHelper.isMatchFunc(WndCtrlHelper.getWndClass(wndPath[0]), scProc.mainClass))
                    {
                        isMatch = false;
                        break;
                    }

                    // If there are no child classes, the decision rests on the root alone. When
                    // windowText is set, the root must have non-empty text that matches it.
                    if (scProc.childClassList.Count == 0)
                    {
                        if (scProc.windowText != null && scProc.windowText.Length > 0)
                        {
                            string txt = WndCtrlHelper.getWndText(wndPath[0]);
                            if (txt.Length > 0)
                            {
                                if (!WndCtrlHelper.isMatchFunc(txt, scProc.windowText))
                                {
                                    isMatch = false;
                                    break;
                                }
                            }
                            else
                            {
                                isMatch = false;
                                break;
                            }
                        }
                        isMatch = true;
                        break;
                    }
                }
                else
                {
                    if (matchClassPos >= scProc.childClassList.Count)
                    {
                        isMatch = false;
                        break;
                    }

                    // Example: path classes [A, B, C, D], mainClass A, childClassList [B, D],
                    // windowText empty. B advances the position to 1, C is skipped, and D matches
                    // the last entry, so the result is true.
                    if (WndCtrlHelper.isMatchFunc(WndCtrlHelper.getWndClass(wndPath[i]), scProc.childClassList[matchClassPos]))
                    {
                        if (matchClassPos + 1 >= scProc.childClassList.Count)
                        {
                            //檢查子視窗內容
                            if (scProc.windowText.Length > 0)
                            {

                                string txt = WndCtrlHelper.getWndText(wndPath[i]);
                                // If the text fails here, the position does not advance. Deeper
                                // windows in the path are compared with the same last child class,
                                // so a later window can still match.
                                if (txt.Length > 0 && WndCtrlHelper.isMatchFunc(txt, scProc.windowText))
                                {
                                    isMatch = true;
                                    break;
                                }
                            }
                            else
                            {
                                isMatch = true;
                                break;
                            }
                        }
                        else
                        {
                            matchClassPos += 1;
                        }
                    }
                }
            }

            return isMatch;
        }

        /// <summary>
        /// Converts the top-left and bottom-right corners from logical to physical coordinates one
        /// point at a time. A null window handle is passed to the Win32 call, so hwnd has no
        /// effect. Only the first corner is logged before and after conversion.
        /// </summary>
        public static void logicToPhical(IntPtr hwnd, NativeMethods.RECT windowRect)
        {
            POINT p = new POINT(windowRect.Left, windowRect.Top);
            DebugConsole.debug("pt-L: " + p.X + "," + p.Y);
            LogicalToPhysicalPointForPerMonitorDPI(IntPtr.Zero, ref p);
            DebugConsole.debug("pt-P: " + p.X + "," + p.Y);
            windowRect.Left = p.X;
            windowRect.Top = p.Y;

            p = new POINT(windowRect.Right, windowRect.Bottom);
            LogicalToPhysicalPointForPerMonitorDPI(IntPtr.Zero, ref p);
            windowRect.Right = p.X;
            windowRect.Bottom = p.Y;
        }

        /// <summary>
        /// Logs the clicked and root window rectangles, then a line of the form
        /// process=class1=class2=...=text-of-last-window built from the path. Each
        /// ScreenCheckProcess for that process is then listed with [O] or [X], depending on
        /// isMatchPattern.
        /// </summary>
        public static void debugWndPath(IntPtr rootWnd, IntPtr clickWnd, List<IntPtr> wndPath)
        {
            IntPtr rootWnd2 = wndPath[0];

            int pid = 0;
            NativeMethods.GetWindowThreadProcessId(rootWnd2, out pid);
            // The process name comes from the first path window, which is the root after
            // debugWatermarkWnd reverses the list.
            string processName = AgentMgr.getInstance().getProcessName_Must(pid);

            NativeMethods.RECT wndRect = new NativeMethods.RECT();
            NativeMethods.GetWindowRect(clickWnd, ref wndRect);
            DebugConsole.debug(DebugConsole.watermarkColor, "ClickWnd: (0x" + clickWnd.ToString("X8") + ") - Rect(" + wndRect.Left + "," + wndRect.Top + " - " + wndRect.Right + "," + wndRect.Bottom + ")");

            logicToPhical(clickWnd, wndRect);
            DebugConsole.debug(DebugConsole.watermarkColor, "ClickWnd: (0x" + clickWnd.ToString("X8") + ") - PhysicalRect(" + wndRect.Left + "," + wndRect.Top + " - " + wndRect.Right + "," + wndRect.Bottom + ")");

            NativeMethods.GetWindowRect(rootWnd, ref wndRect);
            DebugConsole.debug(DebugConsole.watermarkColor, "RootWnd: (0x" + rootWnd.ToString("X8") + ") - Rect(" + wndRect.Left + "," + wndRect.Top + " - " + wndRect.Right + "," + wndRect.Bottom + ")");

            logicToPhical(clickWnd, wndRect);
            DebugConsole.debug(DebugConsole.watermarkColor, "RootWnd: (0x" + rootWnd.ToString("X8") + ") - PhysicalRect(" + wndRect.Left + "," + wndRect.Top + " - " + wndRect.Right + "," + wndRect.Bottom + ")");



            DebugConsole.debug(DebugConsole.watermarkColor, "==== Watermark Wnd Info ==== [" + processName + "]");
            Logger.getInstance().logMsg("==== Watermark Wnd Info ==== [" + processName + "]");

            string wndPathStr = processName + "=";

            for (int i = 0; i < wndPath.Count; ++i)
            {
                wndPathStr += getWndClass(wndPath[i]) + "=";
            }
            wndPathStr += getWndText(wndPath[wndPath.Count - 1]);

            DebugConsole.debug(DebugConsole.watermarkColor, wndPathStr);
            Logger.getInstance().logMsg(wndPathStr);

            DebugConsole.debug(DebugConsole.watermarkColor, "---- Pattern ----");
            Logger.getInstance().logMsg("---- Pattern ----");
            foreach (ScreenCheckProcess pp in ScreenListCtrl.getInstance().lookupCheckProcess(processName))
            {
                bool isMatch = WndCtrlHelper.isMatchPattern(wndPath, pp);
                DebugConsole.debug(DebugConsole.watermarkColor, (isMatch ? "[O]" : "[X]") + " " + pp.patternStr);
                Logger.getInstance().logMsg((isMatch ? "[O]" : "[X]") + " " + pp.patternStr);
            }
            DebugConsole.debug(DebugConsole.watermarkColor, "==== End ====");
            Logger.getInstance().logMsg("==== End ====");
        }

        /// <summary>
        /// Builds the path by following GetParent upward from the given window. The walk stops at
        /// the GetAncestor root, at a null handle, or at a repeated handle, which guards against
        /// parent cycles.
        /// </summary>
        public static void debugWatermarkWnd(IntPtr hwnd)
        {
            if (hwnd == IntPtr.Zero) return;
            try
            {
                IntPtr clickWnd = hwnd;
                IntPtr rootWnd = NativeMethods.GetAncestor(hwnd, NativeMethods.GetAncestorFlags.GetRoot);


                List<IntPtr> ptrs = new List<IntPtr>();
                while (hwnd != IntPtr.Zero)
                {
                    if (ptrs.Contains(hwnd)) break;
                    ptrs.Add(hwnd);
                    if (hwnd == rootWnd) break;
                    hwnd = NativeMethods.GetParent(hwnd);
                }

                if (ptrs.Count == 0) return;

                // The walk collects child-first, so reversing puts the root at index 0, the order
                // isMatchPattern and debugWndPath expect.
                ptrs.Reverse();
                debugWndPath(rootWnd, clickWnd, ptrs);
            }
            catch (Exception ex)
            {
                DebugConsole.writeException(ex);
                Logger.getInstance().logException(ex);
            }
        }

        /// <summary>
        /// Returns 13 sample points: four corners inset 10 pixels, the centre, the four edge
        /// midpoints inset 10 pixels, and four quarter points. For (0,0,100,80), halfW=50,
        /// halfH=40, quartW=25 and quartH=20, giving corners (10,10), (10,70), (90,10), (90,70),
        /// centre (50,40) and quarter points (25,20), (75,20), (25,60), (75,60).
        /// </summary>
        public static List<NativeMethods.POINT> getVisiblePoints(NativeMethods.RECT rect)
        {
            int nWidth = rect.Right - rect.Left;
            int nHeight = rect.Bottom - rect.Top;
            int halfW = nWidth / 2;
            int halfH = nHeight / 2;
            int quartW = nWidth / 4;
            int quartH = nHeight / 4;

            return new List<NativeMethods.POINT>() {
                new NativeMethods.POINT() {x = rect.Left + 10, y = rect.Top + 10},
                new NativeMethods.POINT() {x = rect.Left + 10, y = rect.Bottom - 10},
                new NativeMethods.POINT() {x = rect.Right - 10, y = rect.Top + 10},
                new NativeMethods.POINT() {x = rect.Right - 10, y = rect.Bottom - 10},
                new NativeMethods.POINT() {x = rect.Left + halfW, y = rect.Top + halfH},
                new NativeMethods.POINT() {x = rect.Left + halfW, y = rect.Top + 10},
                new NativeMethods.POINT() {x = rect.Left + halfW, y = rect.Bottom - 10},
                new NativeMethods.POINT() {x = rect.Left + 10, y = rect.Top + halfH},
                new NativeMethods.POINT() {x = rect.Right - 10, y = rect.Top + halfH},
                new NativeMethods.POINT() {x = rect.Left + quartW, y = rect.Top + quartH},
                new NativeMethods.POINT() {x = rect.Right - quartW, y = rect.Top + quartH},
                new NativeMethods.POINT() {x = rect.Left + quartW, y = rect.Bottom - quartH},
                new NativeMethods.POINT() {x = rect.Right - quartW, y = rect.Bottom - quartH},
            };
        }

        /// <summary>
        /// Rectangle.Right and Bottom are already edge coordinates, so the conversion copies them
        /// directly and the points come out the same as for the equal RECT.
        /// </summary>
        public static List<NativeMethods.POINT> getVisiblePoints(Rectangle rect)
        {

            return getVisiblePoints(new NativeMethods.RECT()
            {
                Top = rect.Top,
                Bottom = rect.Bottom,
                Left = rect.Left,
                Right = rect.Right
            });
        }

        public static void drawVisiblePoint(Graphics grap, Pen pen, NativeMethods.POINT point)
        {
            grap.DrawRectangle(pen, point.x, point.y, 1, 1);
        }

        /// <summary>
        /// Returns true when test_hwnd is hwnd itself or has hwnd somewhere in its GetParent chain.
        /// The Hashtable records every handle visited, and a repeat ends the walk with false
        /// instead of looping forever.
        /// </summary>
        public static bool checkIsChildWnd(IntPtr hwnd, IntPtr test_hwnd)
        {
            if (hwnd == test_hwnd) return true;
            Hashtable ht = new Hashtable();
            ht.Add(test_hwnd, test_hwnd);
            for (IntPtr pwnd = NativeMethods.GetParent(test_hwnd); pwnd != IntPtr.Zero; pwnd = NativeMethods.GetParent(pwnd))
            {
                if (ht.ContainsKey(pwnd))
                {
                    DebugConsole.debug(DebugConsole.watermarkColor, "[錯誤] checkIsChildWnd 時, 發現 parent widnow 被重複使用了...");
                    return false;
                }

                if (hwnd == pwnd) return true;
                ht.Add(pwnd, pwnd);
            }
            return false;
        }

        /// <summary>
        /// Tests only the window's four corners against the screen. Example: screen (0,0,1920,1080)
        /// and window (1900,1000,100,100) give true through the top-left corner. A window larger
        /// than the screen on every side gives false because no corner lies inside.
        /// </summary>
        public static bool ContainsByPoint(Rectangle screen, Rectangle window)
        {
            Point p = new Point();
            p.X = window.X;
            p.Y = window.Y;

            // Rectangle.Contains excludes the right and bottom edges, so the corners built from
            // window.Right or window.Bottom count only when they fall strictly inside those edges.
            if (screen.Contains(p)) return true;
            p.X = window.Right;
            if (screen.Contains(p)) return true;
            p.Y = window.Bottom;
            if (screen.Contains(p)) return true;
            p.X = window.X;
            if (screen.Contains(p)) return true;
            return false;
        }
    }

    public class WndCtrl_New : WndCtrl
    {
        /// <summary>
        /// Set by getShowList on each refresh and read by alwaysOnTopScreenWatermark, so
        /// full-screen mode always forces the watermark on top.
        /// </summary>
        public bool isFullScreenWatermarkFlag = false;
        public WndCtrl_New(WatermarkWindow wm) : base(wm) { }

        public override bool alwaysOnTopScreenWatermark()
        {
            if (isFullScreenWatermarkFlag
                || ConfigListCtrl.getInstance().alwaysOnTopScreenWatermark())
                return true;
            return false;
        }

        /// <summary>
        /// Falls back to full-screen mode whenever there is no supported process list. Otherwise
        /// the policy decides.
        /// </summary>
        protected bool isFullScreenWatermark()
        {
            if (!ScreenListCtrl.getInstance().hasSupportProcess()) return true;
            return PolicyMgr.getInstance().haveFullScreenWatermark();
        }

        public override void getShowList()
        {
            // Clearing first matters because both branches only append to showList, and the
            // per-window branch also appends to showWndList and hidenList.
            cleanList();

            isFullScreenWatermarkFlag = isFullScreenWatermark();
            if (isFullScreenWatermarkFlag)
            {
                // screenWMType records the mode: 1 for full-screen, 2 for per-window.
                screenWMType = 1;
                getFullScreenWatermark();
            }
            else
            {
                screenWMType = 2;
                getSupportScreenWatermark();
            }

            // Reverses the order in which entries were collected, so the last rectangle added
            // comes first.
            showList.Reverse();
        }

        //Render FullScreenWatermark on showList
        public void getFullScreenWatermark()
        {
            // One rectangle per monitor, using each screen's full bounds in the order AllScreens
            // returns them.
            foreach (var item in System.Windows.Forms.Screen.AllScreens)
            {
                showList.Add(new ShowRectangle(item.Bounds));
            }
        }

        //Render SupportWatermark on showList
        public virtual void getSupportScreenWatermark()
        {
            ArrayList pl = PolicyMgr.getInstance().getDisplayWatermarkProcess();
            // With no processes from the policy, the method returns before any pass runs and
            // leaves hidenList_DebugString as it was.
            if (pl.Count == 0) return;

            NativeMethods.EnumWindows(
                    new EnumWindowsClass_GetSupportScreenWatermark(pl, showList, showWndList).EnumWindowsDelegate,
                    IntPtr.Zero
                );

            if (showWndList.Count > 0)
            {
                // getShowList clears isFullScreenWatermarkFlag before this method runs, so here
                // the configuration setting alone decides whether the hidden-window pass runs.
                if (alwaysOnTopScreenWatermark())
                {
                    EnumWindowsClass_CheckHidenList evc2 = new EnumWindowsClass_CheckHidenList(pl, showList, showWndList, hidenList, this.wmWindow, this);
                    NativeMethods.EnumWindows(evc2.EnumWindowsDelegate, IntPtr.Zero);
                    hidenList_DebugString = evc2.hidenList_DebugSB.ToString();
                }
            }
            else
            {
                hidenList_DebugString = "";
            }
        }


    }
}
