/*
 * Draws an image, instead of text, as a semi-transparent watermark. initFrameSWByWMInfo copies
 * alignment, angle, colour and opacity from a WatermarkInfo, and takes the image path from its
 * Text after the first five characters. prepareWatermark then builds the paint mode, an
 * alpha-scaling colour matrix and the rotated bitmap. PerformPaint_Watermark only sets quality
 * options on the buffer graphics and hands the prepared image and attributes to the paint mode. It
 * therefore depends on prepareWatermark having run first, because paintModeInstance,
 * watermarkImage and imageAttributes are only assigned there.
 */
using ClientStub_CSharp;
using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSAgent.com.lanmeno.dsclient.agent.watermark.paint_mode;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark.mark {
    public class FrameSW_Image : FrameSW {
        private String imagePath = null;
        private Bitmap watermarkImage = null;
        private ImageAttributes imageAttributes = null;

        public FrameSW_Image() {
            this.fontSize = 42;
            this.fontName = "新細明體";
            this.colorR = 100;
            this.colorG = 100;
            this.colorB = 255;
            this.alginH = 0;
            this.alginV = 0;
            this.gridX = 0;
            this.gridY = 0;
            this.angle = 0;
            this.opacity = 0;
            this.text = "";
        }

        public override void initFrameSWByWMInfo(WatermarkInfo WMInfo) {

            // Any Text of five characters or fewer returns early, leaving the constructor defaults
            // and a null imagePath, because Substring(5) below needs at least one character after
            // the prefix.
            if (WMInfo == null || WMInfo.Text.Length == 0 || WMInfo.Text.Length <= 5) {
                return;
            }

            this.angle = WMInfo.Angle;
            this.colorB = WMInfo.ColorB;
            this.colorG = WMInfo.ColorG;
            this.colorR = WMInfo.ColorR;
            this.fontName = WMInfo.FontName;
            this.fontSize = WMInfo.FontSize;
            this.opacity = WMInfo.Opacity;
            this.text = WMInfo.Text;

            // The first five characters are dropped. Environment variables in the rest are
            // expanded, so a path can be relative to a user or system folder.
            this.imagePath = DSEnv.expandEnvironmentVariables(WMInfo.Text.Substring(5));

            this.alginH = WMInfo.HAlign;
            this.alginV = WMInfo.VAlign;

            uint wmRepaintFlag =
            DSShared.com.lanmeno.dsclient.watermark.WMInfoUtil.getInstance().getRepaintFlag(WMInfo.HAlign, WMInfo.VAlign);

            // A repaint flag of 1 selects paint mode 1. Both 0 and any unexpected value fall back
            // to mode 0.
            if (wmRepaintFlag == 0) {
                this.paintMode = 0;
            } else if (wmRepaintFlag == 1) {
                this.paintMode = 1;
            } else {
                this.paintMode = 0;
            }

            // The grid cells come from the alignment codes alone, through the same shared helper
            // used for the repaint flag.
            this.gridX = DSShared.com.lanmeno.dsclient.watermark.WMInfoUtil.getInstance().getGridX(WMInfo.HAlign);
            this.gridY = DSShared.com.lanmeno.dsclient.watermark.WMInfoUtil.getInstance().getGridY(WMInfo.VAlign);
        }

        public override void prepareWatermark(PolicyProcess pp) {
            // The factory is given this frame, so it sees the paintMode, grid and alignment set by
            // initFrameSWByWMInfo, which must therefore run first.
            this.paintModeInstance = CenterPM.factoryPM(this);

            this.imageAttributes = new ImageAttributes();

            // The identity matrix keeps RGB unchanged and multiplies alpha by (255 - opacity) /
            // 255. For example, opacity 0 gives 1.0 (opaque), 128 gives about 0.498, and 255 gives
            // 0 (invisible).
            float[][] ptsArray ={ new float[] {1, 0, 0, 0, 0},
                                    new float[] {0, 1, 0, 0, 0},
                                    new float[] {0, 0, 1, 0, 0},
                                    new float[] {0, 0, 0, (255f-this.opacity)/255f, 0},
                                    new float[] {0, 0, 0, 0, 1} };
            ColorMatrix clrMatrix = new ColorMatrix(ptsArray);
            // ColorAdjustType.Bitmap limits this adjustment to bitmap drawing done with these
            // attributes.
            imageAttributes.SetColorMatrix(clrMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            // The image is loaded and rotated once here, not on every paint, so angle changes take
            // effect only when prepareWatermark runs again.
            this.watermarkImage = ImageHelper.loadImageFormFileAndRotate(this.imagePath, this.angle);
        }

        public override void PerformPaint_Watermark(Graphics paintG, Graphics bufferImageG,
                                                    PolicyProcess policyProcess,
                                                    Rectangle _rScreen, Rectangle client, bool needCleanBeforePaint, Color debugColor) {

            bufferImageG.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            bufferImageG.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            bufferImageG.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

            bufferImageG.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            // SourceOver blends the semi-transparent image with what is already in the buffer
            // instead of replacing those pixels.
            bufferImageG.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;

            this.paintModeInstance.paint(this, bufferImageG, this.watermarkImage, this.imageAttributes, client);
        }

        /// <summary>
        /// This reports no change for any policy. The image and attributes stay as prepareWatermark
        /// built them.
        /// </summary>
        public override bool isWatermarkChange(PolicyProcess policyProcess) {
            return false;
        }
    }
}
