using System;
using System.Windows.Forms;

namespace DSAgent.com.lanmeno.dsclient.agent.form
{
    /// <summary>
    /// Another process's window as the owner of a dialog.
    /// </summary>
    public class WindowWrapper : IWin32Window
    {
        private IntPtr hwnd;

        public WindowWrapper(IntPtr handle)
        {
            hwnd = handle;
        }

        public IntPtr Handle
        {
            get { return hwnd; }
        }
    }
}
