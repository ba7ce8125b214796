using System;
using System.Collections.Generic;
using System.IO;
using ClientStub_CSharp;
using DSShared.com.lanmeno.dsclient.util;

namespace DSShared.com.lanmeno.dsclient.watermark
{
    /// <summary>
    /// The watermark templates of the client (.config\wmTemplate\*.ini, sent with the server's
    /// config files): a template is named after its file, without ".ini".
    /// </summary>
    public class WMTemplateCtrl
    {
        private static WMTemplateCtrl thisInstance;

        public static WMTemplateCtrl getInstance()
        {
            if (thisInstance == null)
            {
                thisInstance = new WMTemplateCtrl();
            }
            return thisInstance;
        }

        public List<String> listWMTemplate()
        {
            List<String> list = new List<String>();
            String dir = Global.getWorkingConfigDirFile("wmTemplate");
            if (Directory.Exists(dir))
            {
                foreach (String f in Directory.GetFiles(dir, "*.ini"))
                {
                    list.Add(Path.GetFileNameWithoutExtension(f));
                }
                list.Sort(StringComparer.Ordinal);
            }
            return list;
        }

        /// <summary>
        /// The template of that name, null when there is no such file.
        /// </summary>
        public WatermarkTemplateIni getWMTemplate(String name)
        {
            String filename = Global.getWMTemplate(name + ".ini");
            if (!File.Exists(filename))
            {
                return null;
            }
            return new WatermarkTemplateIni(name, filename);
        }
    }

    /// <summary>
    /// One watermark template: section [Watermark] with FontName, FontSize, ColorR, ColorG, ColorB,
    /// HAlign, VAlign, Angle, Opacity and Text; a key the file lacks leaves the value as it was.
    /// </summary>
    public class WatermarkTemplateIni
    {
        public const String Section = "Watermark";

        public String name;
        public String filename;

        public WatermarkTemplateIni(String name, String filename)
        {
            this.name = name;
            this.filename = filename;
        }

        public void setWMInfo(WatermarkInfo info)
        {
            info.FontName = NativeMethods.getPrivateProfileString(Section, "FontName", info.FontName, filename);
            info.FontSize = NativeMethods.getPrivateProfileInt(Section, "FontSize", info.FontSize, filename);
            info.ColorR = NativeMethods.getPrivateProfileInt(Section, "ColorR", info.ColorR, filename);
            info.ColorG = NativeMethods.getPrivateProfileInt(Section, "ColorG", info.ColorG, filename);
            info.ColorB = NativeMethods.getPrivateProfileInt(Section, "ColorB", info.ColorB, filename);
            info.HAlign = NativeMethods.getPrivateProfileInt(Section, "HAlign", info.HAlign, filename);
            info.VAlign = NativeMethods.getPrivateProfileInt(Section, "VAlign", info.VAlign, filename);
            info.Angle = NativeMethods.getPrivateProfileInt(Section, "Angle", info.Angle, filename);
            info.Opacity = NativeMethods.getPrivateProfileInt(Section, "Opacity", info.Opacity, filename);
            info.Text = NativeMethods.getPrivateProfileString(Section, "Text", info.Text, filename);
        }
    }
}
