/*
 * Second window scan for the screen watermark. WndCtrl_New2.getSupportScreenWatermark runs
 * EnumWindowsClass_GetSupportScreenWatermark2 over all top-level windows and makes sure one
 * recorded rectangle is flagged foreground. If any window was selected, it runs a second
 * EnumWindows pass that fills the hidden list and its debug text. The enumerator differs from its
 * base in three ways. Top-level rules may also require a title. Child rules match a chain of class
 * names level by level while the enumerator walks the window tree itself. Candidate children must
 * be at least 100x100 and, under the foreground window, reachable at sample points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using DSAgent.com.lanmeno.dsclient.agent.watermark.mark;
using DSAgent.com.lanmeno.dsclient.agent.watermark.paint_mode;

using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSAgent.com.lanmeno.dsclient.agent.platform;
using DSAgent.com.lanmeno.dsclient.agent.watermark.wnd;

using DSShared.com.lanmeno.dsclient.property;
using DSShared.com.lanmeno.dsclient.property.config;

using System.Text.RegularExpressions;
using DSShared.com.lanmeno.dsclient.util;

using ClientStub_CSharp;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark.wnd {
    public class EnumWindowsClass_GetSupportScreenWatermark2 : EnumWindowsClass_GetSupportScreenWatermark {
        public EnumWindowsClass_GetSupportScreenWatermark2(System.Collections.ArrayList pl, List<ShowRectangle> list, List<IntPtr> swList)
            : base(pl, list, swList) {
        }
        /// <summary>
        /// Guarantees a foreground rectangle: if none is flagged, the first entry of showList is
        /// flagged. An empty list is left alone, and the local flag here is independent of the
        /// static field.
        /// </summary>
        public void clean() {
            if (this.showList.Count > 0) {
                bool haveForeWindowWnd = false;
                foreach (ShowRectangle sr in this.showList) {
                    if (sr.isForeWindowWnd == true) {
                        haveForeWindowWnd = true;
                        break;
                    }
                }
                if (!haveForeWindowWnd) {
                    this.showList[0].isForeWindowWnd = true;
                }
            }
        }



        /// <summary>
        /// An empty-childClass rule watermarks hwnd itself, optionally only when its title matches,
        /// and then ends the rule loop. Every other rule joins checkChildList with progress 0 in
        /// checkChildTable, and one tree walk serves all of them.
        /// </summary>
        public override bool EnumWindowsDelegate(IntPtr hwnd, IntPtr lParam) {
            zOrder++;

            StringBuilder sb;
            try {
            if (!NativeMethods.IsWindowVisible(hwnd)) {
                return true;
            }

            if (!PlatformCtrl.getInstance().isWindowOnCurrentVirtualDesktop(hwnd)) {
                return true;
            }



            int processId = 0;
            int threadId = NativeMethods.GetWindowThreadProcessId(hwnd, out processId);

            targetProcess = null;
            foreach (PolicyProcess pp in processList) {
                if (pp.pid == processId) {
                    targetProcess = pp;
                    break;
                }
            }
            if (targetProcess == null) {
                return true;
            }

            sb = new StringBuilder(256);
            NativeMethods.GetClassName(hwnd, sb, sb.Capacity);



            ArrayList cpList = DSShared.com.lanmeno.dsclient.property.config.ScreenListCtrl.getInstance().lookupCheckProcess(targetProcess.processName, sb.ToString());
            List<ScreenCheckProcess> checkChildList = new List<ScreenCheckProcess>();
            Hashtable checkChildTable = new Hashtable();
            foreach (ScreenCheckProcess cp in cpList) {

                if (cp.childClass == "") {
                    if (cp.windowText != null && cp.windowText.Length != 0) {

                        string tmpText = NativeMethods.getWindowText(hwnd);
                        // Moves on to the next rule when the title is empty or does not match.
                        if (!(tmpText.Length > 0 && isMatch(tmpText, cp.windowText))) {
                            continue;
                        }

                    }
                    getWindowRect(hwnd, hwnd);
                    this.addWndToShowWndList(hwnd);
                    // Clearing the list skips the child walk below, even for rules queued earlier.
                    checkChildList.Clear();
                    break;
                }
                checkChildList.Add(cp);
                checkChildTable[cp] = 0;

            }
            if (checkChildList.Count != 0) {
                mainWnd = hwnd;
                // Set before the walk because isVisibleWindow uses it to decide whether the
                // point-sampling test applies.
                isForeMainWnd = (mainWnd == NativeMethods.GetForegroundWindow());
                this.enumChildWindow(hwnd, checkChildList, checkChildTable);
            }

            sb.Length = 0;
            sb = null;

            } catch (Exception ex) {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
            }

            return true;
        }
        /// <summary>
        /// Walks parent's direct children in sibling order via GW_CHILD and GW_HWNDNEXT.
        /// checkChildWindow calls back here, so the subtree is covered depth first. Children
        /// failing IsWindowVisible or the RegionChecker test are skipped together with their
        /// subtrees, and each call uses its own RegionChecker for its siblings.
        /// </summary>
        public void enumChildWindow(IntPtr parent, List<ScreenCheckProcess> checkChildList, Hashtable checkChildTable) {
            RegionChecker regionChecker = new RegionChecker();

            StringBuilder sb = new StringBuilder(256);
            NativeMethods.GetClassName(parent, sb, sb.Capacity);

            try {
                IntPtr lastChildWnd = NativeMethods.GetWindow(parent, NativeMethods.GetWindowType.GW_CHILD); ;

                while (lastChildWnd != IntPtr.Zero) {
                    Boolean isVisibleWindow = NativeMethods.IsWindowVisible(lastChildWnd);
                    if (isVisibleWindow) {
                        isVisibleWindow = regionChecker.isVisibleAndCombine(lastChildWnd);
                    }
                    if (isVisibleWindow) {

                        checkChildWindow(lastChildWnd, checkChildList, checkChildTable);

                    }

                    lastChildWnd = NativeMethods.GetWindow(lastChildWnd, NativeMethods.GetWindowType.GW_HWNDNEXT);
                }
            } catch (Exception ex) {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
            }
        }
        /// <summary>
        /// A pattern wrapped in double quotes is an exact, case-sensitive comparison with the text
        /// between the quotes, so "Edit" matches only Edit. Anything else is an unanchored,
        /// case-insensitive regex search, so Edit also matches RichEdit20W.
        /// </summary>
        protected bool isMatch(string str, string pattern) {
            if (pattern.StartsWith("\"") && pattern.EndsWith("\"")) {
                string gateStr = pattern.Substring(1, pattern.Length - 2);
                return str == gateStr;
            } else {
                return Regex.Match(str, pattern, RegexOptions.IgnoreCase).Success;
            }
        }
        /// <summary>
        /// checkChildTable maps each rule to how many entries of its childClassList are already
        /// matched on the path from the main window. The clone confines this window's progress to
        /// its own subtree, so siblings keep the parent's progress. A window matching nothing keeps
        /// the index, so matched levels need not be direct parent and child.
        /// </summary>
        public void checkChildWindow(IntPtr childWnd, List<ScreenCheckProcess> checkChildList, Hashtable checkChildTable) {
            Hashtable newCheckChildTable = (Hashtable)checkChildTable.Clone();
            StringBuilder sb1 = new StringBuilder(256);
            NativeMethods.GetClassName(childWnd, sb1, sb1.Capacity);

            bool addLog = false;
            foreach (ScreenCheckProcess cp in checkChildList) {
                int idx = (int)newCheckChildTable[cp];

                // A rule whose chain is already complete on this path is not checked again.
                if (idx >= cp.childClassList.Count) {
                    continue;
                }
                if (isMatch(sb1.ToString(), cp.childClassList[idx])) {

                    // Example with childClassList [A, B]: a window of class A moves progress from
                    // 0 to 1. A later descendant of class B then matches the last entry and is
                    // recorded, provided windowText is empty or its title matches; progress
                    // becomes 2.
                    if (idx + 1 >= cp.childClassList.Count) {

                        if (cp.windowText.Length > 0) {
                            string tmpText = NativeMethods.getWindowText(childWnd);


                            if (tmpText.Length > 0 && isMatch(tmpText, cp.windowText)) {
                                addLog = true;
                                idx++;
                                newCheckChildTable[cp] = idx;
                            }
                        } else {
                            addLog = true;
                            idx++;
                            newCheckChildTable[cp] = idx;
                        }


                    } else {
                        idx++;
                        newCheckChildTable[cp] = idx;
                    }


                }
            }

            // A completed rule records the child's rectangle under mainWnd and adds mainWnd, not
            // the child, to showWndList.
            if (addLog) {
                getWindowRect(mainWnd, childWnd);
                  addWndToShowWndList(mainWnd);
            }


            // The walk continues into this child even after a match, carrying the updated
            // progress.
            this.enumChildWindow(childWnd, checkChildList, newCheckChildTable);

        }


        /// <summary>
        /// Adds to the base rule: a rectangle narrower or shorter than 100 pixels, e.g. 300x80, is
        /// rejected. When the main window is not in the foreground the size test suffices.
        /// Otherwise the window counts only if WindowFromPoint, at one of the points from
        /// getVisiblePoints, returns a window that checkIsChildWnd relates to hwnd.
        /// </summary>
        protected override bool isVisibleWindow(IntPtr hwnd, NativeMethods.RECT rect) {
            if (rect.Left < 0 && rect.Top < 0
                && rect.Right < 0 && rect.Bottom < 0) {

                return false;
            }

            int w = rect.Right - rect.Left;
            int h = rect.Bottom - rect.Top;
            if (w < 100 || h < 100) {
                return false;
            }



            if (!isForeMainWnd) {
                return true;
            }


            List<NativeMethods.POINT> vpList = WndCtrlHelper.getVisiblePoints(rect);

            bool isVisible = false;
            foreach (NativeMethods.POINT newPoint in vpList) {
                IntPtr tmpWnd = NativeMethods.WindowFromPoint(newPoint);
                if (WndCtrlHelper.checkIsChildWnd(hwnd, tmpWnd)) {
                    isVisible = true;
                    break;
                }
            }
            return isVisible;



        }




    }



    public class WndCtrl_New2 : WndCtrl_New {
        public WndCtrl_New2(WatermarkWindow wm)
            : base(wm) {
        }



        /// <summary>
        /// Returns without touching the lists when no process needs a watermark; otherwise the
        /// enumerator appends to the inherited showList and showWndList.
        /// </summary>
        public override void getSupportScreenWatermark() {
            ArrayList processList = PolicyMgr.getInstance().getDisplayWatermarkProcess();

            if (processList.Count == 0) {
                return;
            }

            EnumWindowsClass_GetSupportScreenWatermark2 ew = new EnumWindowsClass_GetSupportScreenWatermark2(processList, showList, showWndList);
            NativeMethods.EnumWindows(ew.EnumWindowsDelegate, IntPtr.Zero);
            // Runs after the enumeration, once every rectangle is recorded.
            ew.clean();



            // The hidden-list pass runs only when something was selected; otherwise its debug text
            // is reset to empty.
            if (showWndList.Count > 0) {
                EnumWindowsClass_CheckHidenList ewHiden = new EnumWindowsClass_CheckHidenList(processList, showList, showWndList, hidenList, wmWindow, this);
                NativeMethods.EnumWindows(ewHiden.EnumWindowsDelegate, IntPtr.Zero);
                hidenList_DebugString = ewHiden.hidenList_DebugSB.ToString();
            } else {
                hidenList_DebugString = "";
            }
        }








    }
}
