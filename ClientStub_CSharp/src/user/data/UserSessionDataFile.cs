/*
 * Loads a user session from a text file in which each line is Base64-encoded UTF-8 text.
 * readFromFile decodes lines in a fixed order and hands each one to a parse_ method that fills one
 * public field. The server-policy and app-name sections are counted blocks, a count line followed
 * by that many lines, so their parse_ methods read from the stream themselves. Most parse_ methods
 * wrap a failure in an Exception that names the section and carries the decoded line. serverTime
 * must be parsed before the server policy, which is built with it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace ClientStub_CSharp.com.lanmeno.clientstub.user.data
{
    public class UserSessionDataFile
    {
        public UserSetting userSetting;
        public WatermarkInfo userWMInfo;
        public UserTokens userTokens;
        public int[] roleTokenList;
        public Boolean canScreenWatermark;
        public WatermarkInfo screenWMInfo;
        public Int64 serverTime;
        public SecurityPolicys serverPolicy;
        public String[] appPackName;
        public int uiMode;
        public bool isAutoSyncLicense;
        public bool isAutoSyncConfig;
        public List<ClientAlertRule> decryptRuleList;
        public List<ClientAlertRule> deleteRuleList;
        public List<ClientAlertRule> copyRuleList;
        /// <summary>
        /// License type codes 1 to 4. licenseType starts at NodeLock, and readFromFile replaces it
        /// with the number stored in the file without checking it against these codes.
        /// </summary>
        public const int LicenseType_NodeLock = 1;
        public const int LicenseType_Floating = 2;
        public const int LicenseType_NodeLock_And_Floating = 3;
        public const int LicenseType_ADP = 4;

        public int licenseType = UserSessionDataFile.LicenseType_NodeLock;

        /// <summary>
        /// Maps a license type code to its display name; any code outside 1 to 4 falls back to
        /// "NodeLock", the same text as code 1.
        /// </summary>
        public static String getLicenseTypeStr(int licenseType)
        {
            switch (licenseType)
            {
                case UserSessionDataFile.LicenseType_NodeLock:
                    return "NodeLock";
                case UserSessionDataFile.LicenseType_Floating:
                    return "Floating";
                case UserSessionDataFile.LicenseType_NodeLock_And_Floating:
                    return "NodeLock And Floating";
                case UserSessionDataFile.LicenseType_ADP:
                    return "ADP";
            }

            return "NodeLock";
        }

        /// <summary>
        /// Default of 30 * 60 * 1000 = 1,800,000, kept only until readFromFile reads the stored
        /// value.
        /// </summary>
        public Int64 idleTimeOut = 30 * 60 * 1000;

        public UserSessionDataFile()
        {
        }


        /// <summary>
        /// At end of file ReadLine returns null and Convert.FromBase64String throws
        /// ArgumentNullException, so a short file fails at its first missing line. Malformed Base64
        /// throws FormatException.
        /// </summary>
        protected String readLine(StreamReader sr)
        {
            String line = sr.ReadLine();
            return Encoding.UTF8.GetString(Convert.FromBase64String(line));
        }

        /// <summary>
        /// Sections that take one line each, in order: user setting, watermark, user tokens, role
        /// tokens, screen watermark and server time. Then come the policy block and the app-name
        /// block. After them come one line each for UI mode, auto-sync flags, license type and idle
        /// timeout, and for the decrypt, delete and copy rules. A file with two policies and no app
        /// names therefore has 6 + 3 + 1 + 7 = 17 lines.
        /// </summary>
        public void readFromFile(String filename)
        {
            FileStream fis = new FileStream(filename, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fis, Encoding.UTF8);
            try
            {
                String line;
                
                line = readLine(sr);
                // The decoded user-setting text is logged before it is parsed, so it is recorded
                // even when parsing fails.
                ClientStub.log("[UserSessionDataFile] userSettingStr: (" + line + ")");
                parse_UserSetting(line);

                line = readLine(sr);
                parse_WatermarkInfo(line);

                line = readLine(sr);
                parse_UserTokens(line);

                line = readLine(sr);
                parse_RoleTokenList(line);

                line = readLine(sr);
                parse_ScreenWatermarkInfo(line);

                // Server time must be read before parse_ServerPolicy, because the policy object is
                // built with serverTime.
                line = readLine(sr);
                parse_ServerTime(line);

                parse_ServerPolicy(sr);


                parse_AppPackName(sr);

                line = readLine(sr);
                parse_UIMode(line);
                
                line = readLine(sr);
                parse_AutoSyncLicense(line);

                // License type and idle timeout are converted inline, so a bad value surfaces as
                // the raw conversion exception without a section-naming wrapper.
                line = readLine(sr);
                this.licenseType = Convert.ToInt32(line);

                line = readLine(sr);
                this.idleTimeOut = Convert.ToInt64(line);

                parse_ClientAlertRule_Decrypt(readLine(sr));
                parse_ClientAlertRule_Delete(readLine(sr));
                parse_ClientAlertRule_Copy(readLine(sr));
            }
            finally
            {
                // The reader is closed before the stream it wraps, and the finally block releases
                // the file even when a parse step throws.
                sr.Close();
                fis.Close();
            }
        }


        /// <summary>
        /// Expects at least seven ';'-separated booleans. The eighth and ninth are optional and
        /// keep the UserSetting defaults when absent, so lines with seven, eight or nine fields all
        /// load.
        /// </summary>
        public void parse_UserSetting( String line )
        {
            try
            {
                // userSetting is replaced before any field is parsed, so after a failure it holds
                // a partly filled object.
                userSetting = new UserSetting();

                // Empty entries are dropped, so "True;;False" counts as two fields; Boolean.Parse
                // accepts "True" or "false" in any letter case.
                String[] tokens = line.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                userSetting.CanLogout = Boolean.Parse(tokens[0]);
                userSetting.CanFreeViewer = Boolean.Parse(tokens[1]);
                userSetting.CanDecryptFiles = Boolean .Parse(tokens[2]);
                userSetting.LogoutProtection = Boolean.Parse(tokens[3]);
                userSetting.AutoUpdate = Boolean.Parse(tokens[4]);
                userSetting.CanAuthorizeFiles = Boolean.Parse(tokens[5]);
                userSetting.isDCCMember = Boolean.Parse(tokens[6]);

                if (tokens.Length > 7)
                    userSetting.CanOutofDecrypt = Boolean.Parse(tokens[7]);
                if (tokens.Length > 8)
                    userSetting.CanOutofEncrypt = Boolean.Parse(tokens[8]);
            }
            catch (Exception e)
            {
                throw new Exception("[UserSessionDataFile] parse UserSetting error.(" + line + ")", e);
            }
        }

        /// <summary>
        /// Expects ten ';'-separated fields: text, eight integers and the image in Base64. Empty
        /// entries are dropped, so every field must be non-empty or the later fields shift to the
        /// wrong positions.
        /// </summary>
        public void parse_WatermarkInfo(String line)
        {
            try
            {
                String[] tokens = line.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                String text = tokens[0];
                int type = Int32.Parse(tokens[1]);
                int orientation = Int32.Parse(tokens[2]);
                int transparent = Int32.Parse(tokens[3]);
                int rowSpace = Int32.Parse(tokens[4]);
                int columnSpace = Int32.Parse(tokens[5]);
                int rotation = Int32.Parse(tokens[6]);
                int fontSize = Int32.Parse(tokens[7]);
                int fontColor = Int32.Parse(tokens[8]);
                String imgBase64 = tokens[9];

                // The marker "@NULL@" stands for no image and becomes an empty string.
                if (imgBase64.Equals("@NULL@"))
                {
                    imgBase64 = "";
                }
                userWMInfo = new WatermarkInfo(text, type, orientation, transparent, rowSpace, columnSpace,
                            rotation, fontSize, fontColor, imgBase64);
            }
            catch (Exception e)
            {
                throw new Exception("[UserSessionDataFile] parse WatermarkInfo error.(" + line + ")", e);
            }
        }

        public void parse_UserTokens(String line)
        {
            try
            {
                // Both ',' and ';' separate values. The first value is the write token and the
                // rest are read tokens, so "5;1,2" gives WriteToken 5 and ReadTokens [1, 2], and
                // "5" alone gives an empty ReadTokens array. An empty line throws, wrapped,
                // because tokens[0] does not exist.
                String[] tokens = line.Split(",;".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                userTokens = new UserTokens();
                userTokens.WriteToken = Int32.Parse(tokens[0]);
                userTokens.ReadTokens = new Int32[tokens.Length - 1];

                for (int i = 0; i < userTokens.ReadTokens.Length; i++)
                {
                    userTokens.ReadTokens[i] = Int32.Parse(tokens[i + 1]);
                }
            }
            catch (Exception e)
            {
                throw new Exception("[UserSessionDataFile] parse UserTokens error.(" + line + ")", e);
            }
        }

        public void parse_RoleTokenList(String line)
        {
            try
            {
                // An empty line gives an empty array rather than null; otherwise "4,7" gives [4,
                // 7].
                if (line == null || line.Length == 0)
                {
                    this.roleTokenList = new Int32[0];
                    return;
                }
                String[] tokens = line.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                this.roleTokenList = new Int32[tokens.Length];
                for (int i = 0; i < tokens.Length; i++)
                {
                    this.roleTokenList[i] = Int32.Parse(tokens[i]);
                }
            }
            catch (Exception e)
            {
                throw new Exception("[UserSessionDataFile] parse RoleTokenList error.(" + line + ")", e);
            }
        }

        /// <summary>
        /// Uses the parse_WatermarkInfo layout with a leading boolean, eleven fields in all.
        /// canScreenWatermark is set first, so it keeps its new value even when a later field
        /// fails.
        /// </summary>
        public void parse_ScreenWatermarkInfo(String line)
        {
            try
            {
                String[] tokens = line.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                this.canScreenWatermark = Boolean.Parse(tokens[0]);

                String text = tokens[1];
                int type = Int32.Parse(tokens[2]);
                int orientation = Int32.Parse(tokens[3]);
                int transparent = Int32.Parse(tokens[4]);
                int rowSpace = Int32.Parse(tokens[5]);
                int columnSpace = Int32.Parse(tokens[6]);
                int rotation = Int32.Parse(tokens[7]);
                int fontSize = Int32.Parse(tokens[8]);
                int fontColor = Int32.Parse(tokens[9]);
                String imgBase64 = tokens[10];

                if (imgBase64.Equals("@NULL@"))
                    imgBase64 = "";

                this.screenWMInfo = new WatermarkInfo(text, type, orientation, transparent, rowSpace, columnSpace,
                            rotation, fontSize, fontColor, imgBase64);
            }
            catch (Exception e)
            {
                throw new Exception("[UserSessionDataFile] parse Screen WatermarkInfo error.(" + line + ")", e);
            }
        }

        public void parse_ServerTime(String line)
        {
            try
            {
                this.serverTime = Convert.ToInt64(line);
            }
            catch (Exception e)
            {
                throw new Exception("[UserSessionDataFile] parse Server-Time error.(" + line + ")", e);
            }
        }

        // appName;extName;flags
        public SecurityPolicy parse_SecurityPolicy(String line)
        {
            try
            {
                // Only the first three fields are read, and AccessFlags is a 64-bit integer:
                // "a.exe;doc;6" gives flags 6.
                String[] tokens = line.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                SecurityPolicy sp = new SecurityPolicy();
                sp.ApplicationName = tokens[0];
                sp.ExtensionName = tokens[1];
                sp.AccessFlags = Convert.ToInt64(tokens[2]);
                return sp;
            }
            catch (Exception e)
            {
                throw new Exception("[UserSessionDataFile] parse SecurityPolicy error.(" + line + ")", e);
            }
        }

        /// <summary>
        /// Reads a count line and then that many policy lines. A count of 0 builds the policy set
        /// with a null array, not an empty one. The count line is converted without a wrapper,
        /// while a bad policy line fails with a message naming SecurityPolicy.
        /// </summary>
        public void parse_ServerPolicy(StreamReader sr)
        {
            int count = Convert.ToInt32(readLine(sr));
            if (count == 0)
            {
                serverPolicy = new SecurityPolicys(serverTime, null);
                return;
            }

            SecurityPolicy[] sps = new SecurityPolicy[count];
            for (int i = 0; i < count; i++)
            {
                String line = readLine(sr);
                sps[i] = parse_SecurityPolicy(line);
            }

            serverPolicy = new SecurityPolicys(serverTime, sps);
        }

        /// <summary>
        /// Reads a count line and then that many names, each stored as decoded text; a count of 0
        /// leaves appPackName null rather than an empty array.
        /// </summary>
        public void parse_AppPackName(StreamReader sr)
        {
            int count = Convert.ToInt32(readLine(sr));

            if (count == 0)
            {
                appPackName = null;
                return;
            }

            appPackName = new String[count];
            for (int i = 0; i < count; i++)
            {
                appPackName[i] = readLine(sr);
            }
        }

        public void parse_UIMode(String line)
        {
            // Converted without a wrapper, so a non-integer line throws FormatException directly.
            this.uiMode = Convert.ToInt32(line);
        }

        public void parse_AutoSyncLicense(String line)
        {
            try
            {
                // Expects two ';'-separated booleans, license sync then config sync, e.g.
                // "true;false".
                String[] tokens = line.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                this.isAutoSyncLicense = Convert.ToBoolean(tokens[0]);
                this.isAutoSyncConfig = Convert.ToBoolean(tokens[1]);
            }
            catch (Exception e)
            {
                throw new Exception("[UserSessionDataFile] parse AutoSyncLicense setting error.(" + line + ")", e);
            }
        }

        public void parse_ClientAlertRule_Decrypt(String line)
        {
            // The list is created before parsing, so after a failure it keeps the rules added so
            // far and the wrapped exception propagates.
            decryptRuleList = new List<ClientAlertRule>();
            try
            {
                String[] tokens = line.Split(";".ToCharArray());
                // The first field is a rule count. When it is above 0, every later field is parsed
                // as one ClientAlertRule, so the number of rules comes from the fields present and
                // not from the count. "2;1,M,10,3;2,M,5,1" gives two rules and "0" gives none.
                if (Convert.ToInt32(tokens[0]) > 0)
                {
                    for (int i = 1; i < tokens.Length; i++)
                    {
                        decryptRuleList.Add(new ClientAlertRule(tokens[i]));
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("[UserSessionDataFile] parse decryptRuleList setting error.(" + line + ")", e);
            }
        }

        /// <summary>
        /// Same format and rules as parse_ClientAlertRule_Decrypt, filling deleteRuleList.
        /// </summary>
        public void parse_ClientAlertRule_Delete(String line)
        {
            deleteRuleList = new List<ClientAlertRule>();
            try
            {
                String[] tokens = line.Split(";".ToCharArray());
                if (Convert.ToInt32(tokens[0]) > 0)
                {
                    for (int i = 1; i < tokens.Length; i++)
                    {
                        deleteRuleList.Add(new ClientAlertRule(tokens[i]));
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("[UserSessionDataFile] parse deleteRuleList setting error.(" + line + ")", e);
            }
        }


        /// <summary>
        /// Same format as the decrypt rules, filling copyRuleList; this is the last line
        /// readFromFile reads, and lines after it are ignored.
        /// </summary>
        public void parse_ClientAlertRule_Copy(String line)
        {
            copyRuleList = new List<ClientAlertRule>();
            try
            {
                String[] tokens = line.Split(";".ToCharArray());
                if (Convert.ToInt32(tokens[0]) > 0)
                {
                    for (int i = 1; i < tokens.Length; i++)
                    {
                        copyRuleList.Add(new ClientAlertRule(tokens[i]));
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("[UserSessionDataFile] parse copyRuleList setting error.(" + line + ")", e);
            }
        }
    }
}
