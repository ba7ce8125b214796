/*
 * Finds visible top-level windows whose class name starts with "CysatoFrame_" and adds each to
 * windowList as an SWMain_CysatoFrame. getShowList creates a fresh callback object per scan, so
 * the z-order counter starts again at zero each time. EnumWindows calls the delegate once per
 * top-level window, and each entry gets the handle parsed from the class-name suffix, its z-order
 * position and the frame's own hwnd. windowList is created once and not cleared here, so repeated
 * scans add to it.
 */
using System;
using System.Text;

using DSShared.com.lanmeno.dsclient.util;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.target;
using DSAgent.com.lanmeno.dsclient.debug;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark2.wnd
{


    public class CysatoFrameScanner
    {
        public SWindowList windowList;
        public CysatoFrameScanner()
        {
            this.windowList = new SWindowList();
        }

        public void getShowList()
        {

            EnumWindowsClass_CysatoFrameScanner clazz = new EnumWindowsClass_CysatoFrameScanner(this);

            NativeMethods.EnumWindows(clazz.EnumWindowsDelegate, IntPtr.Zero);

            clazz.clean();
        }
    }

    public class EnumWindowsClass_CysatoFrameScanner
    {
        /// <summary>
        /// Counts every enumerated window, invisible ones included, so the first window gets 1 and
        /// positions follow the full enumeration order.
        /// </summary>
        private int zOrder;
        private CysatoFrameScanner mwScanner;
        public EnumWindowsClass_CysatoFrameScanner(CysatoFrameScanner scanner)
        {
            this.mwScanner = scanner;
        }

        public void clean()
        {
        }

        /// <summary>
        /// Always returns true, so enumeration continues past invisible windows and failures.
        /// </summary>
        public virtual bool EnumWindowsDelegate(IntPtr hwnd,  IntPtr lParam)
        {
            zOrder++;
            try
            {
                if (!NativeMethods.IsWindowVisible(hwnd))
                {
                    return true;
                }
                StringBuilder lpClassName = new StringBuilder(256);
                NativeMethods.GetClassName(hwnd, lpClassName, lpClassName.Capacity);
                if (lpClassName.ToString().StartsWith("CysatoFrame_"))
                {
                    // The class name suffix is parsed as hex, e.g. "CysatoFrame_1A2B" gives
                    // handle 0x1A2B; a non-hex suffix throws and is logged, and that window is
                    // skipped.
                    String strHandle = lpClassName.ToString().Substring("CysatoFrame_".Length);
                    IntPtr winHandle = new IntPtr(Convert.ToInt32(strHandle,16));
                    // The entry is created with a null first argument and added to the top-level
                    // list.
                    SWMain_CysatoFrame swHandle = new SWMain_CysatoFrame(null, mwScanner.windowList, winHandle, zOrder, hwnd);
                    mwScanner.windowList.TopLevel.allMainList.Add(swHandle);
                }
               
            }
            catch (Exception e)
            {
                DebugConsole.writeException(e);
                Logger.getInstance().logException(e);
            }
            return true;
        }
    }
}
