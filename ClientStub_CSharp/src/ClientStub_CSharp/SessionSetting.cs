using System;
using System.Collections.Generic;

namespace ClientStub_CSharp
{
    /// <summary>
    /// Watermark: FontName;FontSize;ColorR;ColorG;ColorB;HAlign;VAlign;Angle;Opacity;Text on the wire
    /// and in the constructor.
    /// </summary>
    public class WatermarkInfo
    {
        public String FontName = "";
        public int FontSize;
        public int ColorR;
        public int ColorG;
        public int ColorB;
        public int HAlign;
        public int VAlign;
        public int Angle;
        public int Opacity;
        public String Text = "";

        public WatermarkInfo(String fontName, int fontSize, int colorR, int colorG, int colorB,
            int hAlign, int vAlign, int angle, int opacity, String text)
        {
            this.FontName = fontName;
            this.FontSize = fontSize;
            this.ColorR = colorR;
            this.ColorG = colorG;
            this.ColorB = colorB;
            this.HAlign = hAlign;
            this.VAlign = vAlign;
            this.Angle = angle;
            this.Opacity = opacity;
            this.Text = text;
        }

        /// <summary>The text is the rest of the record, so it may hold ';'.</summary>
        public static WatermarkInfo Parse(String data)
        {
            String[] tokens = data.Split(';');
            if (tokens.Length < 10)
                throw new Exception("Parse WatermarkInfo object fail!");

            return new WatermarkInfo(tokens[0], int.Parse(tokens[1]), int.Parse(tokens[2]), int.Parse(tokens[3]),
                int.Parse(tokens[4]), int.Parse(tokens[5]), int.Parse(tokens[6]), int.Parse(tokens[7]),
                int.Parse(tokens[8]), String.Join(";", tokens, 9, tokens.Length - 9));
        }

        public override String ToString()
        {
            return FontName + ";" + FontSize + ";" + ColorR + ";" + ColorG + ";" + ColorB + ";" +
                HAlign + ";" + VAlign + ";" + Angle + ";" + Opacity + ";" + Text;
        }

        public WatermarkInfo cloneWMInfo()
        {
            return new WatermarkInfo(FontName, FontSize, ColorR, ColorG, ColorB, HAlign, VAlign, Angle, Opacity, Text);
        }
    }

    /// <summary>
    /// The user's rights, "CanLogout;CanFreeViewer;CanDecryptFiles;LogoutProtection;AutoUpdate[;CanAuthorizeFiles
    /// [;isDCCMember[;CanOutofDecrypt[;CanOutofEncrypt]]]]" as 1/0, optionally followed by "," and the watermark,
    /// the layout of the user-setting line of the policy licence file.
    /// </summary>
    public class UserSetting
    {
        public bool CanLogout;
        public bool CanFreeViewer;
        public bool CanDecryptFiles;
        public bool LogoutProtection;
        public bool AutoUpdate;
        public bool CanAuthorizeFiles;
        public bool isDCCMember;
        public bool CanOutofDecrypt;
        public bool CanOutofEncrypt;
        public WatermarkInfo WMInfo;

        public void Parse(String data)
        {
            int comma = data.IndexOf(',');
            String flagStr = (comma < 0) ? data : data.Substring(0, comma);
            String[] flags = flagStr.Trim().Split(';');
            if (flags.Length < 5)
                throw new Exception("Parse UserSetting object fail!");

            CanLogout = int.Parse(flags[0]) == 1;
            CanFreeViewer = int.Parse(flags[1]) == 1;
            CanDecryptFiles = int.Parse(flags[2]) == 1;
            LogoutProtection = int.Parse(flags[3]) == 1;
            AutoUpdate = int.Parse(flags[4]) == 1;
            if (flags.Length > 5)
                CanAuthorizeFiles = int.Parse(flags[5]) == 1;
            if (flags.Length > 6)
                isDCCMember = int.Parse(flags[6]) == 1;
            if (flags.Length > 7)
                CanOutofDecrypt = int.Parse(flags[7]) == 1;
            if (flags.Length > 8)
                CanOutofEncrypt = int.Parse(flags[8]) == 1;

            if (comma >= 0)
                WMInfo = WatermarkInfo.Parse(data.Substring(comma + 1).Trim());
        }

        public UserSetting cloneUserSetting()
        {
            UserSetting us = (UserSetting)this.MemberwiseClone();
            if (this.WMInfo != null)
                us.WMInfo = this.WMInfo.cloneWMInfo();
            return us;
        }
    }

    /// <summary>
    /// "write;count;read1;read2...", the layout of the token line of the policy licence file.
    /// </summary>
    public class UserTokens
    {
        public int WriteToken;
        public int[] ReadTokens = new int[0];

        public void Parse(String data)
        {
            String[] tokens = data.Trim().Split(';');
            if (tokens.Length < 2)
                throw new Exception("Parse UserTokens object fail!");

            WriteToken = int.Parse(tokens[0]);
            int count = int.Parse(tokens[1]);
            if (tokens.Length < count + 2)
                throw new Exception("Parse UserTokens object fail!");

            ReadTokens = new int[count];
            for (int i = 0; i < count; i++)
                ReadTokens[i] = int.Parse(tokens[i + 2]);
        }

        public UserTokens cloneUserTokens()
        {
            UserTokens ut = new UserTokens();
            ut.WriteToken = this.WriteToken;
            ut.ReadTokens = (this.ReadTokens == null) ? null : (int[])this.ReadTokens.Clone();
            return ut;
        }
    }

    /// <summary>
    /// One policy line, "appName;extName;flags".
    /// </summary>
    public class SecurityPolicy
    {
        public String ApplicationName = "";
        public String ExtensionName = "";
        public long AccessFlags;
        /// <summary>Set on a copy made for a child process that inherits its parent's policy.</summary>
        public bool childProcExtend;

        public SecurityPolicy()
        {
        }

        public SecurityPolicy(SecurityPolicy src)
        {
            this.ApplicationName = src.ApplicationName;
            this.ExtensionName = src.ExtensionName;
            this.AccessFlags = src.AccessFlags;
            this.childProcExtend = src.childProcExtend;
        }

        public void Parse(String data)
        {
            String[] tokens = data.Trim().Split(';');
            if (tokens.Length != 3)
                throw new Exception("Parse SecurityPolicy object fail!");

            ApplicationName = tokens[0];
            ExtensionName = tokens[1];
            AccessFlags = long.Parse(tokens[2]);
        }

        public SecurityPolicy cloneSecurityPolicy()
        {
            return new SecurityPolicy(this);
        }
    }

    public class SecurityPolicys
    {
        public long CurrentTime;
        public SecurityPolicy[] Policys;

        public SecurityPolicys(long currentTime, SecurityPolicy[] policys)
        {
            this.CurrentTime = currentTime;
            this.Policys = policys;
        }

        public void appendPolicy(List<SecurityPolicy> list)
        {
            List<SecurityPolicy> all = new List<SecurityPolicy>();
            if (this.Policys != null)
                all.AddRange(this.Policys);
            all.AddRange(list);
            this.Policys = all.ToArray();
        }
    }
}
