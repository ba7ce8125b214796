/*
 * Mirrors the GDI LOGBRUSH structure in sequential layout for native brush-creation calls.
 */
using System.Runtime.InteropServices;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark2
{
    [StructLayout(LayoutKind.Sequential)]
    public struct LOGBRUSH
    {
        public uint lbStyle;
        public uint lbColor;
        public uint lbHatch;
    }
}
