/*
 * Declares the LOGBRUSH structure and P/Invoke entry points into the Windows GDI library for
 * combining and selecting clip regions, creating brushes and memory device contexts, pattern fills
 * and text output, so other code can draw directly on a device context.
 */
using System;
using System.Runtime.InteropServices;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark
{
/// <summary>
/// Sequential layout keeps the three 32-bit fields in declared order, matching the native brush
/// description that CreateBrushIndirect reads.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
    public struct LOGBRUSH
    {
        public UInt32 lbStyle;
        public UInt32 lbColor;
        public UInt32 lbHatch;
    }
    

internal class Gdi32
{

    /// <summary>
    /// The destination region handle must already exist, because the combined region is written
    /// into it; the return value is the resulting region type.
    /// </summary>
    [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
    internal static extern Int32 CombineRgn(IntPtr dest,IntPtr src1,IntPtr src2,Int32 flags);
    /// <summary>
    /// The returned brush handle is a GDI object and stays allocated until it is passed to
    /// DeleteObject.
    /// </summary>
    [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
    internal static extern IntPtr CreateBrushIndirect(ref LOGBRUSH brush);
    [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
    internal static extern IntPtr CreateCompatibleDC(IntPtr hDC);
    [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
    internal static extern IntPtr CreateRectRgnIndirect(ref RECT rect);
    [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
    internal static extern bool DeleteDC(IntPtr hDC);
    [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
    internal static extern IntPtr DeleteObject(IntPtr hObject);
    [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
    internal static extern Int32 GetClipBox(IntPtr hDC,ref RECT rectBox);
    /// <summary>
    /// The last argument is a raster-operation code telling GDI how the selected brush combines
    /// with the pixels in the rectangle.
    /// </summary>
    [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
    internal static extern bool PatBlt(IntPtr hDC,int x,int y,int width,
                                       int height,uint flags);
    [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
    internal static extern Int32 SelectClipRgn(IntPtr hDC,IntPtr hRgn);
    [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
    internal static extern IntPtr SelectObject(IntPtr hDC,IntPtr hObject);
    /// <summary>
    /// With CharSet.Auto the Unicode entry point is used on current Windows, so cbString counts
    /// characters, not bytes.
    /// </summary>
    [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
    internal static extern bool TextOut(IntPtr hdc,int nXStart,int nYStart,
                                        string lpString,int cbString);
    /// <summary>
    /// This ensures that the class cannot be instantiated.
    /// </summary>
    private Gdi32() : base()
    {
    }
}
}
