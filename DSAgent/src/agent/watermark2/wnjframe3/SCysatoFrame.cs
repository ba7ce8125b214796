using System;
using System.Runtime.InteropServices;
using DSAgent.com.lanmeno.dsclient.agent.platform;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark2.wnjframe3
{
    /// <summary>
    /// A CysatoFrame: a layered, click-through window owned by a target window and lying over it,
    /// of the window class "CysatoFrame_&lt;target handle in hex&gt;" (so scans know the window it
    /// covers).
    /// </summary>
    public class SCysatoFrame
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WNDCLASSEX
        {
            public uint cbSize;
            public uint style;
            public WndProc lpfnWndProc;
            public int cbClsExtra;
            public int cbWndExtra;
            public IntPtr hInstance;
            public IntPtr hIcon;
            public IntPtr hCursor;
            public IntPtr hbrBackground;
            public string lpszMenuName;
            public string lpszClassName;
            public IntPtr hIconSm;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern ushort RegisterClassExW(ref WNDCLASSEX lpwcx);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateWindowExW(uint dwExStyle, string lpClassName, string lpWindowName, uint dwStyle,
            int x, int y, int nWidth, int nHeight, IntPtr hWndParent, IntPtr hMenu, IntPtr hInstance, IntPtr lpParam);

        [DllImport("user32.dll")]
        private static extern nint DefWindowProcW(nint hWnd, uint msg, nint wParam, nint lParam);

        public IntPtr m_hCysatoFrameWnd = IntPtr.Zero;
        public IntPtr m_hTargetWnd = IntPtr.Zero;
        private WndProc wndProc;

        public void CreateWindowWithTargetWnd(IntPtr targetWnd)
        {
            m_hTargetWnd = targetWnd;
            try
            {
                String className = "CysatoFrame_" + targetWnd.ToInt64().ToString("X");
                wndProc = new WndProc(DefWindowProcW);
                WNDCLASSEX wc = new WNDCLASSEX();
                wc.cbSize = (uint)Marshal.SizeOf(typeof(WNDCLASSEX));
                wc.lpfnWndProc = wndProc;
                wc.hInstance = Marshal.GetHINSTANCE(typeof(SCysatoFrame).Module);
                wc.lpszClassName = className;
                RegisterClassExW(ref wc);
                NativeMethods.RECT r = PlatformCtrl.getInstance().getWindowRect_Physical(targetWnd);
                // WS_EX_LAYERED | WS_EX_TRANSPARENT | WS_EX_TOOLWINDOW | WS_EX_NOACTIVATE; WS_POPUP | WS_VISIBLE.
                m_hCysatoFrameWnd = CreateWindowExW(0x080800A0, className, "", 0x90000000,
                    r.Left, r.Top, r.Right - r.Left, r.Bottom - r.Top, targetWnd, IntPtr.Zero, wc.hInstance, IntPtr.Zero);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }
    }
}
