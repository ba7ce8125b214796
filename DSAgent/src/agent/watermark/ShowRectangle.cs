using System;
using System.Collections.Generic;
using System.Drawing;
using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark
{
    /// <summary>
    /// A main window that gets the screen watermark, with the rectangles of its parts that show
    /// it (the first is the focused one once the window is the foreground's).
    /// </summary>
    public class ShowRectangle
    {
        public IntPtr windowWnd = IntPtr.Zero;
        public int zOrder = 0;
        public int processId = -1;
        public Rectangle window;
        public List<Rectangle> clientList = new List<Rectangle>();
        public bool isForeWindowWnd = false;
        public PolicyProcess policyProcess = null;

        /// <summary>A whole area (a screen) without a window.</summary>
        public ShowRectangle(Rectangle window)
        {
            this.window = window;
            this.clientList.Add(window);
        }

        public ShowRectangle(IntPtr wnd, int zOrder, Rectangle window, Rectangle client)
        {
            this.windowWnd = wnd;
            this.zOrder = zOrder;
            this.window = window;
            NativeMethods.GetWindowThreadProcessId(wnd, out this.processId);
            this.clientList.Add(client);
        }

        public void addClient(Rectangle client)
        {
            clientList.Add(client);
        }

        /// <summary>
        /// The window holds the focus: the part added last (the focused one) comes first.
        /// </summary>
        public void changeToForeWindowWnd()
        {
            isForeWindowWnd = true;
            if (clientList.Count > 1)
            {
                Rectangle fore = clientList[clientList.Count - 1];
                clientList.RemoveAt(clientList.Count - 1);
                clientList.Insert(0, fore);
            }
        }

        public void setPolicyProcess(PolicyProcess pp)
        {
            this.policyProcess = pp;
        }
    }
}
