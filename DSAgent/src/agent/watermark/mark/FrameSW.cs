/*
 * FrameSW holds the settings of a text watermark and turns them into a drawn GraphicsPath.
 * initFrameSWByWMInfo copies the settings and picks the paint mode. prepareWatermark builds the
 * brush, font and string format, splits the text into textList and chooses a CenterPM painter.
 * PerformPaint_Watermark expands the tags in each line and stacks the lines into _gp, each centred
 * against the width of the raw text. It then rotates the path, moves its bounds to the origin and
 * hands it to the painter. The calls must run in that order, because painting reads what prepare
 * sets, and isWatermarkChange compares against the lines the last paint recorded.
 */
using DSAgent.com.lanmeno.dsclient.agent.watermark.paint_mode;
using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.viewpoint;
using DSShared.com.lanmeno.dsclient.watermark;
using DSShared.com.lanmeno.dsclient.util;
using ClientStub_CSharp;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark.mark
{
    public class FrameSW
    {
        /// <summary>
        /// Default size in points; the Arial fallback font and the GraphicsPath em size both use
        /// it.
        /// </summary>
        public int fontSize = 42;
        public string fontName = "新細明體";
        /// <summary>
        /// Raw alignment codes; CenterPM maps them through WMInfoUtil.getAlignH and getAlignV
        /// before placing a single copy.
        /// </summary>
        public int alginH = 0;
        public int alginV = 0;
        public int colorR = 100;
        public int colorG = 100;
        public int colorB = 255;
        /// <summary>
        /// Subtracted from 255 to give alpha, so 0 is fully opaque and 255 is fully transparent.
        /// </summary>
        public int opacity = 0;
        /// <summary>
        /// Rotation in degrees, applied to the whole path around its origin before it is moved back
        /// to (0,0).
        /// </summary>
        public int angle = 0;
        /// <summary>
        /// When both gridX and gridY are nonzero, CenterPM.factoryPM picks GridPM whatever
        /// paintMode is.
        /// </summary>
        public int gridX = 0;
        public int gridY = 0;
        public string text = "";

        // 繪圖模式
        public int paintMode = PM_Center;
        public const int PM_Center = 0; // 舊有繪圖模式
        public const int PM_Repaint = 1; // 舊有繪圖模式 - 平舖
        public const int PM_Bar = 2; //區域性繪圖模式 - 柵欄
        public const int PM_Mask = 3; //區域性繪圖模式 - 遮罩
        public const int PM_Black = 4; // 區域性繪圖模式 - 黑屏
        public const int PM_Color = 5; // 區域性繪圖模式 - 色屏
        public const string PM_Bar_Str = "柵欄";
        public const string PM_Mask_Str = "遮罩";
        public const string PM_Black_Str = "黑屏";
        public const string PM_Color_Str = "色屏";

        // 顯示模式
        public int showMode = SM_ByFullScreen;
        public const int SM_ByFullScreen = 0;
        public const int SM_ByApplication = 1;

        // 繪圖模式實作
        public CenterPM paintModeInstance;
        /// <summary>
        /// The brush, format and font are all set by prepareWatermark, and painting uses them as
        /// they are.
        /// </summary>
        public SolidBrush _brush;
        public StringFormat _stringFormat;
        public Font _textFont;
        // 在繪圖步驟前取得的屬性
        public bool isEmptyFont;
        public string _text;

        /// <summary>
        /// Rebuilt on every paint; the painter may translate or scale it further, so its
        /// coordinates hold only until the next paint.
        /// </summary>
        public GraphicsPath _gp;
        //(角度)
        public int _rotate;

        /// <summary>
        /// Text starting with "[IMG]" in any letter case gives the image subclass; null or empty
        /// Text gives a plain FrameSW. The caller must still call initFrameSWByWMInfo on the
        /// result.
        /// </summary>
        public static FrameSW factoryFrameSWByWatermarkInfo( ClientStub_CSharp.WatermarkInfo WMInfo )
        {
            if ( WMInfo.Text != null && WMInfo.Text.Length > 0 && WMInfo.Text.ToUpper().StartsWith( "[IMG]" ) )
            {
                return new FrameSW_Image();
            }

            return new FrameSW();
        }

        /**
         * 依照浮水印的文字判別是否為繪圖模式
         */
        public static int GetPaintModeByText( int originalPaintMode, string text )
        {
            // Only an exact match of the whole text switches the mode. Text that merely contains a
            // label keeps originalPaintMode.
            if ( text == PM_Bar_Str )
            {
                return PM_Bar;
            }
            if ( text == PM_Mask_Str )
            {
                return PM_Mask;
            }
            if ( text == PM_Black_Str )
            {
                return PM_Black;
            }
            if ( text == PM_Color_Str )
            {
                return PM_Color;
            }
            return originalPaintMode;
        }

        /// <summary>
        /// Bar, Mask and Color qualify; Black, Center and Repaint do not.
        /// </summary>
        public static bool SupportViewPointPaintMode(int paintMode) {
            switch(paintMode) {
                case PM_Bar:
                case PM_Mask:
                case PM_Color:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsSpecialPaintModeByText(string text) {
            if ( text == PM_Bar_Str) return true;
            if ( text == PM_Mask_Str) return true;
            if ( text == PM_Black_Str) return true;
            if ( text == PM_Color_Str) return true;
            return false;
        }
        /// <summary>
        /// text must be non-null, since StartsWith is called on it directly.
        /// </summary>
        public static bool IsSpecialPaintModeByStartText(string text) {
            if ( text.StartsWith(PM_Bar_Str)) return true;
            if ( text.StartsWith(PM_Mask_Str)) return true;
            if ( text.StartsWith(PM_Black_Str)) return true;
            if ( text.StartsWith(PM_Color_Str)) return true;
            return false;
        }
        public static bool IsSpecialPaintModeByEndText(string text) {
            if ( text.EndsWith(PM_Bar_Str)) return true;
            if ( text.EndsWith(PM_Mask_Str)) return true;
            if ( text.EndsWith(PM_Black_Str)) return true;
            if ( text.EndsWith(PM_Color_Str)) return true;
            return false;
        }

        /// <summary>
        /// Bar, Mask and Color get a Spotlight built with 1, and Repaint gets the Bar subclass
        /// built with 0. topOrBottom true passes 0 as the second argument and false passes 1.
        /// Center and Black return null, so callers must check the result.
        /// </summary>
        public static SWViewPointPaint_Spotlight FactoryViewPointByPaintMode(int paintMode, bool topOrBottom) {
            switch(paintMode) {
                case PM_Bar:
                case PM_Mask:
                case PM_Color:
                    return new SWViewPointPaint_Spotlight(
                        1,
                        topOrBottom ? 0 : 1
                    );
                case PM_Repaint:
                    return new SWViewPointPaint_Bar(
                        0,
                        topOrBottom ? 0 : 1
                    );
            }
            return null;
        }

        // 模組化展開式標籤解析器
        private Parser dynamicParser = new Parser();

        public FrameSW()
        {
        }
        public virtual void initFrameSWByWMInfo( ClientStub_CSharp.WatermarkInfo WMInfo )
        {
            // A null WMInfo or empty Text returns at once and leaves every field at its default or
            // previous value.
            if ( WMInfo == null || WMInfo.Text.Length == 0 ) return;
            angle = WMInfo.Angle;
            colorB = WMInfo.ColorB;
            colorG = WMInfo.ColorG;
            colorR = WMInfo.ColorR;
            fontName = WMInfo.FontName;
            fontSize = WMInfo.FontSize;
            opacity = WMInfo.Opacity;
            text = WMInfo.Text;

            alginH = WMInfo.HAlign;
            alginV = WMInfo.VAlign;
            // A repaint flag of 1 selects tiling; every other value, 0 included, selects the
            // centred mode.
            uint repaint = WMInfoUtil.getInstance().getRepaintFlag(WMInfo.HAlign, WMInfo.VAlign);
            if ( repaint != 0 ) {
                if ( repaint == 1 ) {
                    paintMode = PM_Repaint;
                } else {
                    paintMode = PM_Center;
                }
            } else {
                paintMode = PM_Center;
            }
            // The label text overrides the alignment-derived mode; for example, a flag of 1 with
            // text equal to PM_Mask_Str ends as PM_Mask.
            paintMode = GetPaintModeByText( paintMode, text );

            gridX = WMInfoUtil.getInstance().getGridX( WMInfo.HAlign );
            gridY = WMInfoUtil.getInstance().getGridY( WMInfo.VAlign );
        }

        /**
         * (父類別)
         * 作業: 基於輸入的屬性中, 繪圖前的準備工作 ....
         */
        public virtual void prepareWatermark(PolicyProcess pp) {
            // The painter is fixed here from gridX, gridY and paintMode, so later changes to those
            // fields only take effect after prepareWatermark runs again.
            paintModeInstance = CenterPM.factoryPM( this );

            System.Drawing.Color FontColor = System.Drawing.Color.FromArgb(colorR, colorG, colorB);
            // Arial at the same size stays in use if building the mapped font throws; the
            // exception is only logged and preparation continues.
            Font _font = new Font( "Arial", fontSize, System.Drawing.FontStyle.Regular );
            try
            {
                _font = new Font( WMInfoUtil.getInstance().getFontName( fontName ), fontSize, System.Drawing.FontStyle.Regular );
            }
            catch ( Exception e )
            {
                Logger.getInstance().logException( e );
            }
            isEmptyFont = WMInfoUtil.getInstance().isEmptyFont( fontName );

            // For example, opacity 55 gives alpha 200. An opacity below 0 or above 255 makes
            // Convert.ToByte throw OverflowException.
            alpha = System.Convert.ToByte( 255 - opacity );
            _rotate = angle;

            _brush = new SolidBrush( System.Drawing.Color.FromArgb( alpha, FontColor ) );
            _textFont = _font;
            _text = text;

            System.Drawing.Rectangle _rScreen = Screen.PrimaryScreen.Bounds;
            // The format is created once and reused by later prepare calls.
            if ( _stringFormat == null )
            {
                _stringFormat = new StringFormat();
                _stringFormat.Alignment = StringAlignment.Near;
                _stringFormat.LineAlignment = StringAlignment.Near;
                _stringFormat.Trimming = StringTrimming.EllipsisWord;
            }

            // textList is rebuilt on each prepare. "\r\n" is listed first so a CRLF splits once
            // rather than leaving an empty line. StringSplitOptions.None keeps blank lines, so
            // "A\r\n\r\nB" gives "A", "" and "B".
            textList = new List<FrameSW.TextObj>();
            string[] splits = _text.Split(new string[] { "\r\n" , "\r", "\n"}, StringSplitOptions.None);
            foreach (string line in splits) {
                FrameSW.TextObj textObj = new FrameSW.TextObj();
                textObj.text = line;
                textList.Add(textObj);
            }
        }

        public virtual void PerformPaint_Watermark( Graphics paintG, System.Drawing.Graphics bufferImageG, ShowRectangle showRectangle,
            System.Drawing.Rectangle _rScreen , Rectangle client, bool needCleanBeforePaint, Color debugColor) {
            // Overload that takes the PolicyProcess from the ShowRectangle.
            PerformPaint_Watermark(paintG, bufferImageG, showRectangle.policyProcess, _rScreen, client, needCleanBeforePaint, debugColor);
        }

        /**
         * 利用外部傳進來的 policyProcess, 避免展開標記 (解析動態浮水印標記) 時 物件不同.
         */
        public virtual void PerformPaint_Watermark(Graphics paintG, System.Drawing.Graphics bufferImageG, PolicyProcess policyProcess, 
            System.Drawing.Rectangle _rScreen , Rectangle client, bool needCleanBeforePaint, Color debugColor) {
            // The previous path is disposed because every paint builds a fresh one.
            if ( _gp != null) _gp.Dispose();
            _gp = new GraphicsPath();

            // 展開文字浮水印的標籤 (或可稱作變數)
            int px = 0;
            int py = 0;
            // Measured on the raw, unexpanded text, wrapping at the screen width. Each line is
            // centred against this width: a raw width of 300 and a line width of 200 give x = 50.
            System.Drawing.SizeF _textSize = paintG.MeasureString( _text, _textFont, _rScreen.Width, _stringFormat );
            showTextList = new List<string>();
            foreach(TextObj t in textList) {
                string tempText = t.text;
                dynamicParser.dynamicPsrse( ref tempText, policyProcess );
                // The expanded text is stored before a blank line becomes a space, so
                // isWatermarkChange compares the same strings.
                showTextList.Add(tempText);
                if(tempText == "") {
                    // A space gives a blank line a real measured height, so py still advances and
                    // the vertical gap is kept.
                    tempText = " ";
                }
                t.size = paintG.MeasureString(tempText, _textFont, _rScreen.Width, _stringFormat);
                t.x = px + (int)((float)(_textSize.Width - t.size.Width)/2);
                t.y = py;
                // Converts points to device pixels for the em size; 42 pt at 96 dpi gives 56.
                _gp.AddString( tempText, _textFont.FontFamily, (int)_textFont.Style, (float)(( bufferImageG.DpiY * _textFont.SizeInPoints ) / 72), new System.Drawing.Point( t.x, t.y ), _stringFormat );
                // Lines stack downward by their truncated measured heights.
                py += (int)t.size.Height;
            }

            if ( this._rotate != 0 )
            {
                Matrix m;
                m = new Matrix();
                m.Rotate( this._rotate );
                _gp.Transform( m );
            }

            // 將浮水印路徑移至左上角 (0,0)
            Matrix m2;
            m2 = new Matrix();
            // Shifts the path so its bounds start at (0,0), which the painters rely on when they
            // add their offsets. Bounds at left -40 and top 15 are translated by (40, -15).
            m2.Translate( _gp.GetBounds().Left * -1, _gp.GetBounds().Top * -1 );
            _gp.Transform( m2 );

            // The painter may transform _gp in place; that is harmless because the next paint
            // rebuilds it.
            paintModeInstance.paint( this, bufferImageG, _brush, _gp, client );
        }

        /**
         * 判斷浮水印是否有改變
         */
        public virtual bool isWatermarkChange(PolicyProcess policyProcess) {
            // Reports a change when nothing has been painted yet, or when a later prepare changed
            // the number of lines.
            if(showTextList == null || showTextList.Count != textList.Count) {
                return true;
            }

            int i = 0;
            foreach(TextObj t in textList) {
                string tempText = t.text;
                dynamicParser.dynamicPsrse( ref tempText, policyProcess );
                // Tags are expanded again for each line, and the first line that differs from what
                // was painted returns true.
                if(tempText != showTextList[i++]) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// textList holds the raw lines from prepare; showTextList holds the expanded lines from
        /// the last paint.
        /// </summary>
        public System.Collections.Generic.List<TextObj> textList;
        public System.Collections.Generic.List<string> showTextList;

        // 依照文絡行為拆切文字組成的單位類別。
        public class TextObj {
            /// <summary>
            /// 是否顯示
            /// </summary>
            public bool isShow;
            /// <summary>
            /// 文字
            /// </summary>
            public string text;
            /// <summary>
            /// 文字量測大小
            /// </summary>
            public System.Drawing.SizeF size;
            /// <summary>
            /// 左邊界
            /// </summary>
            public int x;
            /// <summary>
            /// 上邊界
            /// </summary>
            public int y;
        }
          /// <summary>
          /// Set by prepareWatermark and used as the alpha of _brush.
          /// </summary>
          public byte alpha;
    }
}
