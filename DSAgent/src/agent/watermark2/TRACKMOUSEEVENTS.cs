/*
 * Same TRACKMOUSEEVENT layout for this namespace; hWnd is pointer-sized, so the struct size
 * differs between 32-bit and 64-bit processes.
 */
using System;
using System.Runtime.InteropServices;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark2
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct TRACKMOUSEEVENTS
    {
        public uint cbSize;
        public uint dwFlags;
        public IntPtr hWnd;
        public uint dwHoverTime;
    }
}
