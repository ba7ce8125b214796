/*
 * Declares Win32 interop types: flag enums for RedrawWindow and UpdateLayeredWindow, and structs
 * laid out like BLENDFUNCTION, PAINTSTRUCT, POINT, SIZE, RECT and MSG.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using System.Runtime.InteropServices;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark {
    #region class and enum definition
    /// <summary>
    /// Each value is a single bit, so flags combine with bitwise OR; for example, Invalidate |
    /// UpdateNow gives 0x0101.
    /// </summary>
    public enum RedrawWindowFlags : uint {
        Invalidate = 0x0001,
        InternalPaint = 0x0002,
        Erase = 0x0004,
        Validate = 0x0008,
        NoInternalPaint = 0x0010,
        NoErase = 0x0020,
        NoChildren = 0x0040,
        AllChildren = 0x0080,
        UpdateNow = 0x0100,
        EraseNow = 0x0200,
        Frame = 0x0400,
        NoFrame = 0x0800,
    }

    // If the source bitmap has an alpha channel, use ULW_ALPHA instead of this flag.
    public enum BlendFlags : uint {
        None = 0x00000000,
        ULW_COLORKEY = 0x00000001,
        ULW_ALPHA = 0x00000002,
        ULW_OPAQUE = 0x00000004
    }

    /// <summary>
    /// Pack = 1 keeps the four bytes adjacent, so the struct is exactly four bytes, the size the
    /// native call expects.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct BLENDFUNCTION {
        public byte BlendOp;
        public byte BlendFlags;
        public byte SourceConstantAlpha;
        public byte AlphaFormat;
    };

    internal struct PAINTSTRUCT {
        public IntPtr hdc;
        public int fErase;
        public Rectangle rcPaint;
        public int fRestore;
        public int fIncUpdate;
        /// <summary>
        /// The eight Reserved ints fill the 32 reserved bytes at the end of the native structure.
        /// </summary>
        public int Reserved1;
        public int Reserved2;
        public int Reserved3;
        public int Reserved4;
        public int Reserved5;
        public int Reserved6;
        public int Reserved7;
        public int Reserved8;
    }

    internal struct POINT {
        public int x;
        public int y;
    }

    internal struct SIZE {
        public int cx;
        public int cy;
    }

    internal struct RECT {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    internal struct MSG {
        public IntPtr hwnd;
        public int message;
        public IntPtr wParam;
        public IntPtr lParam;
        public int time;
        /// <summary>
        /// pt_x and pt_y hold the message point as two ints in place of a nested POINT, which gives
        /// the same layout.
        /// </summary>
        public int pt_x;
        public int pt_y;
    }
    #endregion   
}
