/*
 * Callback object for EnumWindows that finds top-level windows of watermark-targeted processes and
 * records where the watermark must be drawn. EnumWindowsDelegate filters each window by
 * visibility, current virtual desktop, process id, and the screen rules looked up by process name
 * and class. Matching windows, or matching children found through EnumChildWindowsDelegate, pass
 * through getWindowRect, which keeps one ShowRectangle per main window in showList. The callers
 * add the handle to showWndList. The two static fields carry the focus result across instances, so
 * the constructor resets the found flag for each pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using DSAgent.com.lanmeno.dsclient.agent.policy;

using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.property.register;

using DSAgent.com.lanmeno.dsclient.agent;
using DSAgent.com.lanmeno.dsclient.agent.platform;
using DSAgent.com.lanmeno.dsclient.agent.sec;
using DSAgent.com.lanmeno.dsclient.agent.mode;


using System.Runtime.InteropServices;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark.wnd {

    public class EnumWindowsClass_GetSupportScreenWatermark {
        /// <summary>
        /// Shared by all instances. The flag means focus was found in the current pass, while
        /// foreWindowWnd keeps the last focused child so a later pass can still mark it.
        /// </summary>
        public static bool haveForeWindowWnd = false;
        public static IntPtr foreWindowWnd = IntPtr.Zero;

        /// <summary>
        /// Counts every top-level window handed to the callback, skipped ones included, so a
        /// ShowRectangle records its window's position in the enumeration.
        /// </summary>
        public int zOrder = 0;
        public System.Collections.ArrayList processList;
        public List<ShowRectangle> showList;
        public List<IntPtr> showWndList;

        public PolicyProcess targetProcess;
        public ScreenCheckProcess checkProcess;


        public IntPtr mainWnd = IntPtr.Zero;
        public bool isForeMainWnd;


        public EnumWindowsClass_GetSupportScreenWatermark(System.Collections.ArrayList pl, List<ShowRectangle> list, List<IntPtr> swList) {
            this.processList = pl;
            this.showList = list;
            this.showWndList = swList;
            zOrder = 0;
            haveForeWindowWnd = false;

        }

        /// <summary>
        /// Returns true on every path, including after a logged exception, so one failing window
        /// never ends the enumeration.
        /// </summary>
        public virtual bool EnumWindowsDelegate(IntPtr hwnd, IntPtr lParam) {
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

            // Reset for each window so a match from the previous callback is not carried over.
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
            foreach (ScreenCheckProcess cp in cpList) {


                // A rule with an empty childClass watermarks the top-level window itself and ends
                // the rule loop; any other rule walks the children.
                if (cp.childClass == "") {

                    getWindowRect(hwnd, hwnd);
                    this.addWndToShowWndList(hwnd);
                    break;
                }
                // checkProcess and mainWnd are read by EnumChildWindowsDelegate, so they must be
                // set before EnumChildWindows runs. hwnd is passed as lParam and is what ends up
                // in showWndList.
                checkProcess = cp;
                mainWnd = hwnd;
                NativeMethods.EnumChildWindows(hwnd, this.EnumChildWindowsDelegate, hwnd);
            }
            sb.Length = 0;
            sb = null;

            } catch (Exception ex) {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
            }

            return true;
        }






        /// <summary>
        /// EnumChildWindows calls this for every descendant of mainWnd. A child is recorded under
        /// mainWnd's entry when its class matches checkProcess.childClass as a case-insensitive
        /// regex and, if windowText is set, its non-empty title matches that too. Returning false
        /// after an exception stops the child walk for this window.
        /// </summary>
        public bool EnumChildWindowsDelegate(IntPtr hwnd, IntPtr lParam) {
            StringBuilder sb = new StringBuilder(256);
            NativeMethods.GetClassName(hwnd, sb, sb.Capacity);

            try {
                if (Regex.Match(sb.ToString(), checkProcess.childClass, RegexOptions.IgnoreCase).Success) {

                    if (checkProcess.windowText.Length > 0) {
                        string tmpText = NativeMethods.getWindowText(hwnd);
                        if (tmpText.Length > 0 && Regex.Match(tmpText, checkProcess.windowText, RegexOptions.IgnoreCase).Success) {

                            getWindowRect(mainWnd, hwnd);
                            this.addWndToShowWndList(lParam);

                            return true;
                        }
                    } else {
                        getWindowRect(mainWnd, hwnd);
                        this.addWndToShowWndList(lParam);
                        return true;
                    }
                }
            } catch (Exception ex) {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
                return false;
            } finally {
                sb.Length = 0;
                sb = null;
            }
            return true;
        }

        /// <summary>
        /// Keeps showWndList free of duplicates, so a main window with several matching children is
        /// listed once.
        /// </summary>
        public void addWndToShowWndList(IntPtr wnd) {
            if (this.showWndList.Contains(wnd)) {
                return;
            } else {
                this.showWndList.Add(wnd);
            }
        }






        /// <summary>
        /// Rejects a rectangle only when all four edges are negative, i.e. it lies wholly left of
        /// and above the origin; any other rectangle counts as visible.
        /// </summary>
        protected virtual bool isVisibleWindow(IntPtr hwnd, NativeMethods.RECT rect) {
            if (rect.Left < 0 && rect.Top < 0
                && rect.Right < 0 && rect.Bottom < 0) {

                return false;
            }

            return true;
        }






        
        /// <summary>
        /// Works in logical coordinates from PlatformCtrl. The first accepted child of a main
        /// window creates its ShowRectangle, with the main window bounds and the child as first
        /// client; later children are added as clients. RECT edges become width and height, e.g.
        /// Left 10 and Right 110 give width 100.
        /// </summary>
        public virtual void getWindowRect(IntPtr mainWnd, IntPtr childWnd) {
            NativeMethods.RECT rect_Logical = PlatformCtrl.getInstance().getWindowRect_Logical(childWnd);
            if (!this.isVisibleWindow(childWnd, rect_Logical)) {
                return;
            }

            ShowRectangle showRectangle = this.getShowRectangleByMainWnd(mainWnd);
            if (showRectangle == null) {
                NativeMethods.RECT mainWndRect_Logical = PlatformCtrl.getInstance().getWindowRect_Logical(mainWnd);
                showRectangle = new ShowRectangle(
                    mainWnd, zOrder,
                    new Rectangle(mainWndRect_Logical.Left, mainWndRect_Logical.Top, mainWndRect_Logical.Right - mainWndRect_Logical.Left, mainWndRect_Logical.Bottom - mainWndRect_Logical.Top),
                    new Rectangle(rect_Logical.Left, rect_Logical.Top, rect_Logical.Right - rect_Logical.Left, rect_Logical.Bottom - rect_Logical.Top)
                    );

                this.addToShowList(showRectangle);

            } else {
                showRectangle.addClient(new Rectangle(rect_Logical.Left, rect_Logical.Top, rect_Logical.Right - rect_Logical.Left, rect_Logical.Bottom - rect_Logical.Top));
            }

            // Focus is searched only until one child in this pass is found to hold it.
            if (!haveForeWindowWnd) {
                //查看当前是否具有焦点
                int win32ThreadId;
                int win32processId;
                win32ThreadId = NativeMethods.GetWindowThreadProcessId(childWnd, out win32processId);
                NativeMethods.GUITHREADINFO lpgui = new NativeMethods.GUITHREADINFO();
                lpgui.cbSize = Marshal.SizeOf(lpgui);
                // GetGUIThreadInfo reports the focused window of the child's GUI thread, and
                // cbSize must be filled in first for the call to succeed.
                NativeMethods.GetGUIThreadInfo((UInt32)win32ThreadId, ref lpgui);
                if (lpgui.hwndFocus != IntPtr.Zero) {
                    // checkIsChildWnd is tried with the two handles in both orders, so a relation
                    // either way marks this rectangle as foreground.
                    if (WndCtrlHelper.checkIsChildWnd(childWnd, lpgui.hwndFocus)) {
                        haveForeWindowWnd = true;
                        foreWindowWnd = childWnd;
                        showRectangle.changeToForeWindowWnd();
                    }
                    if (!haveForeWindowWnd) {
                        if (WndCtrlHelper.checkIsChildWnd(lpgui.hwndFocus, childWnd)) {
                            haveForeWindowWnd = true;
                            foreWindowWnd = childWnd;
                            showRectangle.changeToForeWindowWnd();
                        }
                    }
                }
            }

            // When no child got focus in this pass, a child equal to the foreWindowWnd remembered
            // from an earlier pass is marked again.
            if (!haveForeWindowWnd && foreWindowWnd != IntPtr.Zero) {
                if (foreWindowWnd == childWnd)
                    showRectangle.changeToForeWindowWnd();
            }
        }




        /// <summary>
        /// Linear search by main window handle; null means this main window has no entry yet.
        /// </summary>
        protected ShowRectangle getShowRectangleByMainWnd(IntPtr mainWnd) {
            if (this.showList.Count == 0)
                return null;
            foreach (ShowRectangle sr in this.showList) {
                if (sr.windowWnd == mainWnd)
                    return sr;
            }
            return null;
        }



        /// <summary>
        /// Attaches the policy process found by the rectangle's process id, if there is one, before
        /// storing the rectangle.
        /// </summary>
        protected void addToShowList(ShowRectangle rectangle) {
            PolicyProcess pp = PolicyMgr.getInstance().getPolicyProcessByPid(rectangle.processId);
            if (pp != null)
                rectangle.setPolicyProcess(pp);
            this.showList.Add(rectangle);
        }


    }



}
