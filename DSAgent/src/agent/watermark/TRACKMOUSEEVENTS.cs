/*
 * Sequential-layout structure for the Win32 TrackMouseEvent call; cbSize must hold this struct's
 * marshalled size.
 */
using System;
using System.Runtime.InteropServices;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark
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
