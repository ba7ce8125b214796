/*
 * Converts raw watermark settings into a dictionary of named string values. Each alignment int
 * packs several fields: the low 4 bits select the alignment, bits 4 to 7 hold a repaint flag, and
 * bits 8 and up hold a grid count. getWMInfo decodes these fields with the helper methods and
 * converts angle and opacity. It then expands placeholders in the text through one Parser, first
 * pass before clock pass. A shared instance is available through getInstance.
 */
namespace LorviTo.ContextMenu.watermark
{
    using System;
    using System.Collections.Generic;

    public class WMInfoUtil
    {

        /*
         * @ align = [   Repaint Flags   |    grid  X     |        grid  Y |  Watermark Align  ] 4 byte
         *           |  High 4 Bits 2^4*  | 0xF * 2^8 <<8 |  0xF * 2^8 <<16|  Align(2^4)       |
         */
        public const uint Watermark_Algin_Mark = 0x0000000F;
        /// <summary>
        /// Selects bits 4 to 7 of each align value, which are shifted down by 4 to form the repaint
        /// flag.
        /// </summary>
        public const uint Watermark_RepaintFlag_Mask = 0x000000F0;
        /// <summary>
        /// The whole upper 24 bits, shifted right by 8, form the grid count.
        /// </summary>
        public const uint Watermark_Grid_Mask = 0xFFFFFF00;

        /* 
         *  ValueF_n   : There are no valid values. 
         *  Value0_A4  : repaint whole page.
         *  Value0_grid: repaint with grid(unit:A4).
         */
        public const uint Watermark_RepaintFlag_FullPage = 0x00000000;
        /// <summary>
        /// A non-zero repaint nibble on either axis selects this tile mode; both zero select
        /// FullPage.
        /// </summary>
        public const uint Watermark_RepaingFlag_A4 = 0x00000001;

        /// <summary>
        /// Alignment codes are 1 to 3 on each axis; a low nibble of 0 or 4 to 15 maps to an empty
        /// string.
        /// </summary>
        public const int WATERMARK_HALIGN_CENTER = 0x00000001;
        public const int WATERMARK_HALIGN_LEFT = 0x00000002;
        public const int WATERMARK_HALIGN_RIGHT = 0x00000003;

        public const int WATERMARK_VALIGN_CENTER = 0x00000001;
        public const int WATERMARK_VALIGN_TOP = 0x00000002;
        public const int WATERMARK_VALIGN_BOTTOM = 0x00000003;

        static public WMInfoUtil thisInstance;
        private Parser parser;
        public static WMInfoUtil getInstance()
        {
            if (thisInstance == null)
            {
                thisInstance = new WMInfoUtil();
            }

            return thisInstance;
        }

        public WMInfoUtil()
        {
            parser = new Parser();
        }

        public Dictionary<String, String> getWMInfo(
            String fontName, int fontSize,
            int colorR, int colorG, int colorB,
            int hAlign, int vAlign, int angle,
            int opacity, String text
        )
        {
            /* convert font infomation */
            Dictionary<String, String> param = new Dictionary<string, string>();

            // Any "@..." suffix is cut off, so "Arial@E" stores "Arial".
            param.Add("FontName", getFontName(fontName));

            // emptry font
            if (isEmptyFont(fontName))
            {
                // Added only when the suffix after '@' is exactly "E"; otherwise no FontStyle key
                // is present.
                param.Add("FontStyle", "Outline");
            }

            param.Add("FontSize", "" + fontSize);

            /* convet font coloor infomation */
            param.Add("ColorR", "" + colorR);
            param.Add("ColorG", "" + colorG);
            param.Add("ColorB", "" + colorB);

            /* convert align infromation */
            param.Add("HAlign", getAlignStrH(hAlign));
            param.Add("VAlign", getAlignStrV(vAlign));

            // A grid takes precedence: if either grid count is non-zero, View_Grid is added;
            // otherwise View_Repaint is added. Exactly one of the two keys is present.
            String gridInfo = this.getGridStr(hAlign, vAlign);
            if (gridInfo != "")
            {
                param.Add("View_Grid", gridInfo);
            }
            else
            {
                param.Add("View_Repaint", getRepaintFlagStr(hAlign, vAlign));
            }

            /* convert angle */
            param.Add("Angle", "" + getAngle(angle));

            /* convert opacity */
            param.Add("Opacity", "" + getOpacity(opacity));

            /* convert text */
            String text_real = text;
            // The first pass runs before the clock pass, and text without tags passes through
            // unchanged.
            parser.firstParse(ref text_real);
            parser.dynamicPsrse(ref text_real);
            param.Add("Text", text_real);

            return param;
        }

        public String getFontName(String fontName)
        {
            // Null or empty input is returned as given.
            if (fontName == null || fontName.Length == 0)
            {
                return fontName;
            }

            int indexAt = fontName.IndexOf('@');

            if (indexAt == -1)
            {
                return fontName;
            }

            // Cuts at the first '@': "Arial@E" gives "Arial", and "@E" gives an empty name.
            return fontName.Substring(0, indexAt);
        }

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

            indexAt += 1;   // skip '@' charactor.

            String suffix = fontName.Substring(indexAt, fontName.Length - indexAt);
            // Only an exact "E" after the first '@' counts; "Arial@e" and "Arial@Ex" return false.
            if (suffix.Equals("E"))
            {
                return true;
            }

            return false;
        }

        /*
        * halign
        */

        public int getAlignH(int alignH)
        {
            // Keeps the low nibble: 0x00000312 gives 2, which is "Left" horizontally or "Top"
            // vertically.
            return (int)(alignH & Watermark_Algin_Mark);
        }

        public String getAlignStrH(int alignH)
        {
            int value = getAlignH(alignH);
            switch (value)
            {
                case WATERMARK_HALIGN_CENTER:
                    return "Center";
                case WATERMARK_HALIGN_LEFT:
                    return "Left";
                case WATERMARK_HALIGN_RIGHT:
                    return "Right";
                default:
                    return ""; ;
            }
        }

        /*
         * valign
         */

        public int getAlignV(int alignV)
        {
            return (int)(alignV & Watermark_Algin_Mark);
        }

        public String getAlignStrV(int alignV)
        {
            int value = getAlignV(alignV);
            switch (value)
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

        /*
         * repaint flag
         */

        public uint getRepaintFlag(int alignH, int alignV)
        {
            // For example, alignH 0x10 gives flag 1. Any non-zero nibble on either axis yields the
            // A4 tile flag, and both zero give full page.
            int flagH = (int)((alignH & Watermark_RepaintFlag_Mask) >> 4);
            int flagV = (int)((alignV & Watermark_RepaintFlag_Mask) >> 4);

            if (flagH == 0 && flagV == 0)
            {
                return Watermark_RepaintFlag_FullPage;
            }

            return Watermark_RepaingFlag_A4;
        }

        public String getRepaintFlagStr(int alignH, int alignV)
        {
            uint sign = getRepaintFlag(alignH, alignV);
            switch (sign)
            {
                case Watermark_RepaintFlag_FullPage:
                    return "Full Page";
                case Watermark_RepaingFlag_A4:
                    return "Tile (A4)";
                default:
                    return "";
            }
        }

        /*
         * gird
         */

        public int getGridX(int alignH)
        {
            // Drops the low 8 bits: 0x00000312 gives grid 3.
            int grid_x = (int)((alignH & Watermark_Grid_Mask) >> 8);
            return grid_x;
        }

        public int getGridY(int alignV)
        {
            int grid_y = (int)((alignV & Watermark_Grid_Mask) >> 8);
            return grid_y;
        }

        public String getGridStr(int alignH, int alignV)
        {
            int grid_x = getGridX(alignH);
            int grid_y = getGridY(alignV);

            if (grid_x == 0 && grid_y == 0)
            {
                return "";
            }

            // hAlign 0x312 with vAlign 0x212 gives "3 x 2"; one axis may be 0, as in "3 x 0".
            return "" + grid_x + " x " + grid_y;
        }

        /*
         * angle
         */

        public int getAngle(int args_angle)
        {
            // 0 and 360 are kept as they are, and any other value becomes 360 minus it, so 90
            // gives 270.
            int angle = 0;
            if (args_angle != 0)
            {
                if (args_angle == 360)
                {
                    angle = 360;
                }
                else
                {
                    angle = 360 - args_angle;
                }
            }

            return angle;
        }

        public int getOpacity(int args_opacity)
        {
            // Scales 0 to 255 down to a 0 to 100 percentage, truncating the fraction: 140 gives 54
            // (from 54.9).
            int opacity = (int)(args_opacity * 100.0 / 255.0);

            // Adding 5 before the integer division rounds to the nearest ten: 54 gives 50, 55
            // gives 60, and 100 stays 100.
            opacity = (opacity + 5) / 10 * 10;  // round to ten.

            return opacity;
        }
    }
}
