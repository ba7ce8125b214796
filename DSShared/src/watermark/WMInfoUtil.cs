using System;
using ClientStub_CSharp;

namespace DSShared.com.lanmeno.dsclient.watermark
{
    /// <summary>
    /// Reads the packed fields of a watermark's align values and copies watermarks. Each align
    /// int holds the alignment in bits 0-3, the repaint flag in bits 4-7 and the grid count from
    /// bit 8 up (the same layout as LorviTo's WMInfoUtil).
    /// </summary>
    public class WMInfoUtil
    {
        public const uint Watermark_Algin_Mark = 0x0000000F;
        public const uint Watermark_RepaintFlag_Mask = 0x000000F0;
        public const uint Watermark_Grid_Mask = 0xFFFFFF00;

        public const uint Watermark_RepaintFlag_FullPage = 0x00000000;
        public const uint Watermark_RepaingFlag_A4 = 0x00000001;

        public const int WATERMARK_HALIGN_CENTER = 0x00000001;
        public const int WATERMARK_HALIGN_LEFT = 0x00000002;
        public const int WATERMARK_HALIGN_RIGHT = 0x00000003;

        public const int WATERMARK_VALIGN_CENTER = 0x00000001;
        public const int WATERMARK_VALIGN_TOP = 0x00000002;
        public const int WATERMARK_VALIGN_BOTTOM = 0x00000003;

        public static WMInfoUtil thisInstance;
        public static WMInfoUtil getInstance()
        {
            if (thisInstance == null)
            {
                thisInstance = new WMInfoUtil();
            }
            return thisInstance;
        }

        /// <summary>
        /// A font name may carry a style after '@': "Arial@E" is the font Arial.
        /// </summary>
        public String getFontName(String fontName)
        {
            if (fontName == null || fontName.Length == 0)
            {
                return fontName;
            }
            int indexAt = fontName.IndexOf('@');
            if (indexAt == -1)
            {
                return fontName;
            }
            return fontName.Substring(0, indexAt);
        }

        /// <summary>
        /// "@E" after the font name asks for outline (empty) letters.
        /// </summary>
        public bool isEmptyFont(String fontName)
        {
            if (fontName == null || fontName.Length == 0)
            {
                return false;
            }
            int indexAt = fontName.IndexOf('@');
            if (indexAt == -1)
            {
                return false;
            }
            return fontName.Substring(indexAt + 1).Equals("E");
        }

        public int getAlignH(int alignH)
        {
            return (int)(alignH & Watermark_Algin_Mark);
        }

        public String getAlignStrH(int alignH)
        {
            switch (getAlignH(alignH))
            {
                case WATERMARK_HALIGN_CENTER:
                    return "Center";
                case WATERMARK_HALIGN_LEFT:
                    return "Left";
                case WATERMARK_HALIGN_RIGHT:
                    return "Right";
                default:
                    return "";
            }
        }

        public int getAlignV(int alignV)
        {
            return (int)(alignV & Watermark_Algin_Mark);
        }

        public String getAlignStrV(int alignV)
        {
            switch (getAlignV(alignV))
            {
                case WATERMARK_VALIGN_CENTER:
                    return "Center";
                case WATERMARK_VALIGN_TOP:
                    return "Top";
                case WATERMARK_VALIGN_BOTTOM:
                    return "Bottom";
                default:
                    return "";
            }
        }

        /// <summary>
        /// A repaint nibble set in either align value selects A4 tiling, else the full page.
        /// </summary>
        public uint getRepaintFlag(int alignH, int alignV)
        {
            int flagH = (int)((alignH & Watermark_RepaintFlag_Mask) >> 4);
            int flagV = (int)((alignV & Watermark_RepaintFlag_Mask) >> 4);
            if (flagH == 0 && flagV == 0)
            {
                return Watermark_RepaintFlag_FullPage;
            }
            return Watermark_RepaingFlag_A4;
        }

        public int getGridX(int alignH)
        {
            return (int)((alignH & Watermark_Grid_Mask) >> 8);
        }

        public int getGridY(int alignV)
        {
            return (int)((alignV & Watermark_Grid_Mask) >> 8);
        }

        public WatermarkInfo cloneWatermarkInfo(WatermarkInfo info)
        {
            if (info == null)
            {
                return null;
            }
            return info.cloneWMInfo();
        }

        /// <summary>
        /// The screen watermark shown for a file's print watermark: a copy of it, or null when the
        /// file has no watermark text.
        /// </summary>
        public WatermarkInfo changePrintToScreenWatermark(WatermarkInfo info)
        {
            if (info == null || info.Text == null || info.Text.Length == 0)
            {
                return null;
            }
            return info.cloneWMInfo();
        }
    }
}
