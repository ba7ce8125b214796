/*
 * Delegate shaped like a Win32 window procedure: handle, message, two parameters and a result.
 */
using System;
using System.Windows.Forms;

namespace DSAgent.com.lanmeno.dsclient.agent.rdp.rdpframe {
    internal delegate IntPtr WndProc(IntPtr hWnd, UInt32 msg, IntPtr wParam, IntPtr lParam);
}
