/*
 * Answers access questions about files and writes protection data into them. Read paths either
 * load the file header with FileFormat.GetHeaderEx and compare its ACE role IDs and permission
 * masks, or take the token from the core broker and split it with TokenInfoUtil. Both are compared
 * with the session values that NetCtrl holds for the current user. Most checks first ask whether
 * the file is a WJFS5 secure file and let anything else pass. Write paths set a default custom
 * payload before rewriting the header, and the free-view overloads make the output file first and
 * only then attach a watermark.
 */
using System;
using ClientStub_CSharp;
using MINOZA;
using MINOZA.Headers;
using DSLib.com.lanmeno.dslib.util;
using DSShared.com.lanmeno.dsclient.logger;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.property;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.watermark;
using DSUI.com.lanmeno.dsclient.ui.net;

namespace DSUI.com.lanmeno.dsclient.ui.broker
{
    /// <summary>
    /// Adapter between the UI and the MINOZA file format: reads and writes secure-file headers and
    /// checks the session user's tokens, roles and security level against them.
    /// </summary>
    public class Wjfs_MINOZAInterface : MINOZAInterface
    {

        /// <summary>
        /// Copies every field one to one, with no conversion or defaults, so wmInfo must not be
        /// null.
        /// </summary>
        public WaterMarkHeader toWMHeader(WatermarkInfo wmInfo)
        {
            return new WaterMarkHeader()
            {
                Angle = wmInfo.Angle,
                ColorB = wmInfo.ColorB,
                ColorG = wmInfo.ColorG,
                ColorR = wmInfo.ColorR,
                FontName = wmInfo.FontName,
                FontSize = wmInfo.FontSize,
                HAlign = wmInfo.HAlign,
                Opacity = wmInfo.Opacity,
                Text = wmInfo.Text,
                VAlign = wmInfo.VAlign
            };
        }

        /// <summary>
        /// Returns the RoleID of each ACE in header order. It returns null when the file is not
        /// secure, has no ACEs, or reading fails; a failure is logged, not thrown. Callers here
        /// treat null and empty alike.
        /// </summary>
        public int[] getFileRoleList(String filename)
        {
            try
            {
                if (!FileFormat.IsSecuFileEx(filename))
                {
                    return null;
                }
                DTFileHeader header = FileFormat.GetHeaderEx(filename);
                if (header.ACEs == null || header.ACEs.Length == 0)
                {
                    return null;
                }

                int[] ary = new int[header.ACEs.Length];
                int count = 0;
                foreach (DS_ACE ace in header.ACEs)
                {
                    ary[count++] = ace.RoleID;
                }
                return ary;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                return null;
            }
        }

        /// <summary>
        /// Parallel to getFileRoleList: both walk the same ACE array, so entry i here is the
        /// permission mask of the role at entry i there.
        /// </summary>
        public int[] getFileAclList(String filename)
        {
            try
            {
                if (!FileFormat.IsSecuFileEx(filename))
                {
                    return null;
                }
                DTFileHeader header = FileFormat.GetHeaderEx(filename);
                if (header.ACEs == null || header.ACEs.Length == 0)
                {
                    return null;
                }

                int[] ary = new int[header.ACEs.Length];
                int count = 0;
                foreach (DS_ACE ace in header.ACEs)
                {
                    ary[count++] = ace.Permissions;
                }
                return ary;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                return null;
            }
        }

        /// <summary>
        /// Returns the raw WriteToken field of the session tokens, whereas getUserWriteToken goes
        /// through sessionData.getUserWriteToken.
        /// </summary>
        protected int getUserWTandSL()
        {
            return NetCtrl.getInstance().sessionData.userTokens.WriteToken;
        }

        protected int getUserWriteToken()
        {
            return NetCtrl.getInstance().sessionData.getUserWriteToken();
        }

        protected int[] getUserReadToken()
        {
            return NetCtrl.getInstance().sessionData.userTokens.ReadTokens;
        }

        /// <summary>
        /// Read tokens and role lists may be null; every caller in this class checks for null or
        /// empty before looping.
        /// </summary>
        protected int[] getUserRoleList()
        {
            return NetCtrl.getInstance().sessionData.roleTokenList;
        }

        protected int getUserSecureLevel()
        {
            return NetCtrl.getInstance().sessionData.getUserSecureLevel();
        }

        /// <summary>
        /// Reads the header straight from disk, with no secure-file check first.
        /// </summary>
        public int getEffectiveFileAclByRole(String fullname, int[] roles)
        {
            DTFileHeader header = FileFormat.GetHeaderEx(fullname);
            return getEffectiveFileAclByRole(header, roles);
        }

        /// <summary>
        /// ORs together the permission masks of every ACE whose RoleID matches any given role, so a
        /// duplicate role adds nothing. For example, ACEs (3, 0x0001) and (5, 0x4000) with roles
        /// {5, 9} give 0x4000, and with roles {3, 5} they give 0x4001. A header with no ACEs yields
        /// 0.
        /// </summary>
        public int getEffectiveFileAclByRole(DTFileHeader header, int[] roles)
        {
            int result = 0x00;
            if (header.ACEs == null || header.ACEs.Length == 0)
            {
                return result;
            }
            foreach (DS_ACE ace in header.ACEs)
            {
                for (int i = 0; i < roles.Length; i++)
                {
                    if (ace.RoleID == roles[i])
                    {
                        result |= ace.Permissions;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// A file that is not secure, or that carries no ACEs, is open to everyone. Otherwise a
        /// user with no roles is refused. A user holding the first ACE's role is allowed unless
        /// that role is -1, and anyone else needs bit 0x4000 in the combined permissions of their
        /// roles.
        /// </summary>
        public bool canAuthroizeThisFile(String fullname)
        {
            if (!isSecuFileEx(fullname))
            {
                return true;
            }
            DTFileHeader header = FileFormat.GetHeaderEx(fullname);
            if (header.ACEs == null || header.ACEs.Length == 0)
            {
                return true;
            }
            int[] roles = getUserRoleList();
            if (roles == null || roles.Length == 0)
            {
                return false;
            }
            int normalACE = header.ACEs[0].RoleID;
            if (normalACE != -1)
            {
                foreach (int role in roles)
                {
                    if (role == normalACE)
                    {
                        return true;
                    }
                }
            }
            // For example, roles {7} with ACEs (2, 0x0) and (7, 0x4000) fail the first-ACE test
            // but pass here.
            if ((getEffectiveFileAclByRole(header, roles) & 0x4000) != 0x00)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// A WJFS5 secure file is readable when its write token equals the user's write token or
        /// any of their read tokens, or when a file role matches a user role. A zero write token
        /// and an empty role list both count as no restriction, so haveToken stays false and
        /// reading is allowed. Once either restriction exists and nothing matched, the result is
        /// false. Files that are not WJFS5 secure files are always allowed.
        /// </summary>
        public bool haveCanReadFileToken(String fullname)
        {
            if (FileFormat.WJFS5.IsSecuFile(fullname))
            {
                bool haveToken = false;
                int fileToken = GUICtrl.getInstance().getDSCoreBroker().getFileToken(fullname);
                // The broker returns a combined token; only its write-token part is compared, and
                // 0 means the file carries none.
                fileToken = TokenInfoUtil.getInstance().getWriteToken(fileToken);
                if (fileToken != 0x00)
                {
                    haveToken = true;
                    int userWriteToken = getUserWriteToken();
                    if (fileToken == userWriteToken)
                    {
                        return true;
                    }
                    int[] readTokens = getUserReadToken();
                    if (readTokens != null && readTokens.Length != 0)
                    {
                        foreach (int readToken in readTokens)
                        {
                            if (fileToken == readToken)
                            {
                                return true;
                            }
                        }
                    }
                }
                int[] FileRoleList = getFileRoleList(fullname);
                if (FileRoleList != null && FileRoleList.Length != 0)
                {
                    haveToken = true;
                    int[] userRoleList = getUserRoleList();
                    if (userRoleList != null && userRoleList.Length != 0)
                    {
                        foreach (int fileRole in FileRoleList)
                        {
                            foreach (int userRole in userRoleList)
                            {
                                if (fileRole == userRole)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                if (!haveToken)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Stricter than cehckFileToken_ReadWriteToken: only an exact write-token match passes, and
        /// read tokens are ignored. On a mismatch, res (when given) receives both tokens for the
        /// caller to report.
        /// </summary>
        public bool checkFileToken(String fullname, ErrorTokenResponse res)
        {
            if (FileFormat.WJFS5.IsSecuFile(fullname))
            {
                int fileToken = GUICtrl.getInstance().getDSCoreBroker().getFileToken(fullname);
                fileToken = TokenInfoUtil.getInstance().getWriteToken(fileToken);
                if (fileToken != 0x00)
                {
                    int userWriteToken = getUserWriteToken();
                    if (fileToken != userWriteToken)
                    {
                        if (res != null)
                        {
                            res.fileWriteToken = fileToken;
                            res.userWriteToken = userWriteToken;
                        }
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Passes when the file's write token is 0, equals the user's write token, or is among the
        /// user's read tokens. On failure, res records the file token and the user's write token,
        /// not the read tokens.
        /// </summary>
        public bool cehckFileToken_ReadWriteToken(String fullname, ErrorTokenResponse res)
        {
            if (FileFormat.WJFS5.IsSecuFile(fullname))
            {
                int fileToken = GUICtrl.getInstance().getDSCoreBroker().getFileToken(fullname);
                fileToken = TokenInfoUtil.getInstance().getWriteToken(fileToken);
                if (fileToken != 0x00)
                {
                    int userWriteToken = getUserWriteToken();
                    if (fileToken == userWriteToken)
                    {
                        return true;
                    }
                    int[] userReadTokens = getUserReadToken();
                    if (userReadTokens != null && userReadTokens.Length != 0)
                    {
                        foreach (int userRead in userReadTokens)
                        {
                            if (fileToken == userRead)
                            {
                                return true;
                            }
                        }
                    }
                    if (res != null)
                    {
                        res.fileWriteToken = fileToken;
                        res.userWriteToken = userWriteToken;
                    }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Applies the same role rule as haveCanReadFileToken, without its token part. A secure
        /// file with no ACE roles passes, a user without roles fails, and any shared role passes.
        /// </summary>
        public bool checkFileRole(String fullname)
        {
            if (FileFormat.WJFS5.IsSecuFile(fullname))
            {
                int[] fileRoles = getFileRoleList(fullname);
                if (fileRoles == null || fileRoles.Length == 0)
                {
                    return true;
                }
                int[] userRoles = getUserRoleList();
                if (userRoles == null || userRoles.Length == 0)
                {
                    return false;
                }
                foreach (int fileRole in fileRoles)
                {
                    foreach (int userRole in userRoles)
                    {
                        if (fileRole == userRole)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns 0 when allowed, -1 when the file's level reaches the caller's ceiling, and -2
        /// when the user's level is below the file's; res, if given, gets the two levels involved.
        /// A limitSL of -1 disables the ceiling. For example, limitSL 3 with file level 3 gives -1.
        /// With limitSL -1, file level 3 and user level 2 give -2, and user level 3 gives 0.
        /// </summary>
        public int checkFileSecureLevel(String fullname, int limitSL, ErrorSecureLevelResponse res)
        {
            if (FileFormat.WJFS5.IsSecuFile(fullname))
            {
                int fileToken = GUICtrl.getInstance().getDSCoreBroker().getFileToken(fullname);
                int fileSL = TokenInfoUtil.getInstance().getSecureLevel(fileToken);
                // The ceiling test runs first, so a file that fails both tests reports -1.
                if (limitSL != -1 && fileSL >= limitSL)
                {
                    if (res != null)
                    {
                        res.limitSL = limitSL;
                        res.fileSL = fileSL;
                    }
                    return -1;
                    //(fileSL >= limitSL)
                }
                int userSL = getUserSecureLevel();
                if (userSL < fileSL)
                {
                    if (res != null)
                    {
                        res.userSL = userSL;
                        res.fileSL = fileSL;
                    }
                    return -2;
                    // (userSL < fileSL)
                }
            }
            return 0x00;
        }

        /// <summary>
        /// Returns the index of the first pkAry entry equal to the header's PrivateKey, so with
        /// duplicates the lowest index wins. It returns -1 when nothing matches and -1024 when the
        /// file is not a WJFS5 secure file or its header is null.
        /// </summary>
        public int checkFilePrivateKey(String fullname, String[] pkAry)
        {
            if (!FileFormat.WJFS5.IsSecuFile(fullname))
            {
                return -1024;
            }
            DTFileHeader Header = FileFormat.GetHeaderEx(fullname);
            if (Header == null)
            {
                return -1024;
            }
            for (int i = 0; i < pkAry.Length; i++)
            {
                if (Header.PrivateKey == pkAry[i])
                {
                    return i;
                }
            }
            return -1;
        }

        public bool isSecuFileEx(String fullname)
        {
            return FileFormat.IsSecuFileEx(fullname);
        }


        /// <summary>
        /// Sets a default custom payload on dst, then reads dst's header back and optionally
        /// replaces ArchiveId with file_md5. It then rebuilds the ACE list with one entry per role,
        /// each with zero permissions, and writes the header back. A null or empty role array
        /// leaves an empty ACE list, which the read checks treat as unrestricted.
        /// </summary>
        public bool authorizeFileEx(String privatekey, String src, String dst, int[] role, bool isChangeFileMd5, String file_md5)
        {
            FileFormat.Default.SetCustomPayload(dst, DTCustomFileHeaderMgr.GetCustomHeader(default(DT_PAYLOAD_TYPE)));
            DTFileHeader header = FileFormat.GetHeaderEx(dst);
            if (isChangeFileMd5)
            {
                header.ArchiveId = file_md5;
            }

            if (role == null || role.Length == 0)
            {
                header.ACEs = new DS_ACE[0];
            }
            else
            {
                header.ACEs = new DS_ACE[role.Length];
                int count = 0;
                foreach (int R in role)
                {
                    header.ACEs[count] = new DS_ACE();
                    header.ACEs[count].RoleID = R;
                    header.ACEs[count].Permissions = 0x00;
                    count++;
                }
            }

            FileFormat.Default.SetHeader(dst, header);

            return true;
        }

        /// <summary>
        /// Like the overload above, except that ACE i takes acl[i] as its permissions. acl is
        /// matched to role by position, so it needs at least as many entries as role. Each ACE
        /// written is logged with its role and mask.
        /// </summary>
        public bool authorizeFileEx(String privatekey, String src, String dst, int[] role, int[] acl, bool isChangeFileMd5, String file_md5)
        {
            FileFormat.Default.SetCustomPayload(dst, DTCustomFileHeaderMgr.GetCustomHeader(default(DT_PAYLOAD_TYPE)));
            DTFileHeader header = FileFormat.GetHeaderEx(dst);
            if (isChangeFileMd5)
            {
                header.ArchiveId = file_md5;
            }

            if (role == null || role.Length == 0)
            {
                header.ACEs = new DS_ACE[0];
            }
            else
            {
                header.ACEs = new DS_ACE[role.Length];
                int count = 0;
                foreach (int R in role)
                {
                    header.ACEs[count] = new DS_ACE();
                    header.ACEs[count].RoleID = R;
                    header.ACEs[count].Permissions = acl[count];
                    Logger.getInstance().logMsg("[authorizeFileEx] - " + header.ACEs[count].RoleID + ", acl:" + header.ACEs[count].Permissions);
                    count++;
                }
            }

            FileFormat.Default.SetHeader(dst, header);

            return true;
        }

        /// <summary>
        /// Encrypts under the session user's write token, which is the value the later token checks
        /// compare against.
        /// </summary>
        public bool encryptFileEx(String privatekey, String src, String dst, String file_md5)
        {
            int writetoken = getUserWriteToken();
            return FileFormat.EncryptFileEx(privatekey, src, dst, writetoken, file_md5);
        }

        /// <summary>
        /// Whether the default private key may be converted is read from the config list at each
        /// call.
        /// </summary>
        public bool decryptFileEx(String privatekey, String src, String dst)
        {
            return FileFormat.DecryptFileEx(privatekey, src, dst, ConfigListCtrl.getInstance().allowConvertDefaultPrivateKey());

        }

        /// <summary>
        /// When restricted external files are enabled, the configured agent version is passed to
        /// FVTool. A null, empty or "CurrentVersion" setting is replaced by the locally reported
        /// agent version, and this overload passes an acl of 0 on that path. Otherwise the shorter
        /// FVTool overload is used.
        /// </summary>
        public void makeFreeViewFile(String src, String dst, String key, String clientID, String mac, String password, int times, DateTime startTime, DateTime endTime)
        {

            if (ConfigListCtrl.getInstance().enableRestrictExFile())
            {
                String agentVersion = ConfigListCtrl.getInstance().RestrictExFileVersion;
                if (agentVersion == null || agentVersion.Length == 0 || agentVersion == "CurrentVersion")
                {
                    agentVersion = new DSSettingCtrl().getAgentVersion();
                }
                FVTool.MakeFreeViewFile(src, dst, key, clientID, mac, password, times, startTime, endTime, 0, agentVersion);
            }
            else
            {
                FVTool.MakeFreeViewFile(src, dst, key, clientID, mac, password, times, startTime, endTime);
            }
        }

        /// <summary>
        /// Uses the same branching as above but forwards the caller's acl on both paths; both
        /// watermark overloads build on this one.
        /// </summary>
        public void makeFreeViewFile(String src, String dst, String key, String clientID, String mac, String password, int times, DateTime startTime, DateTime endTime, int acl)
        {
            if (ConfigListCtrl.getInstance().enableRestrictExFile())
            {
                String agentVersion = ConfigListCtrl.getInstance().RestrictExFileVersion;
                if (agentVersion == null || agentVersion.Length == 0 || agentVersion == "CurrentVersion")
                {
                    agentVersion = new DSSettingCtrl().getAgentVersion();
                }
                FVTool.MakeFreeViewFile(src, dst, key, clientID, mac, password, times, startTime, endTime, acl, agentVersion);
            }
            else
            {
                FVTool.MakeFreeViewFile(src, dst, key, clientID, mac, password, times, startTime, endTime, acl);
            }
        }


        /// <summary>
        /// The free-view file is made before the template is looked up, so a missing template
        /// throws only after that step has run.
        /// </summary>
        public void makeFreeViewFile(String src, String dst, String key, String clientID, String mac, String password, int times, DateTime startTime, DateTime endTime, int acl, String wmTemplate)
        {
            makeFreeViewFile(src, dst, key, clientID, mac, password, times, startTime, endTime, acl);
            if (wmTemplate != null && wmTemplate.Length != 0)
            {
                WatermarkTemplateIni tempIni = WMTemplateCtrl.getInstance().getWMTemplate(wmTemplate);
                if (tempIni == null)
                {
                    throw new Exception("Fail to make FreeViewFile. ( Cann't get the watermark template. (" + wmTemplate + ")");
                }

                // These fixed values are the starting watermark. The template's setWMInfo is
                // applied to this same object before it is converted into the header.
                WatermarkInfo Info = new WatermarkInfo("新細明體", 42, 128, 128, 128, 0, 0, 0, 128, "");
                tempIni.setWMInfo(Info);

                WaterMarkHeader header = toWMHeader(Info);

                FileFormat.Default.SetWatermark(dst, header);
            }
        }

        /// <summary>
        /// A null wmInfo leaves the file without a watermark.
        /// </summary>
        public void makeFreeViewFile(String src, String dst, String key, String clientID, String mac, String password, int times, DateTime startTime, DateTime endTime, int acl, WatermarkInfo wmInfo)
        {
            makeFreeViewFile(src, dst, key, clientID, mac, password, times, startTime, endTime, acl);
            if (wmInfo != null)
            {
                WaterMarkHeader header = toWMHeader(wmInfo);

                FileFormat.Default.SetWatermark(dst, header);
            }
        }

        /// <summary>
        /// Errors from the notification are logged and swallowed, so a failed icon refresh does not
        /// interrupt the caller.
        /// </summary>
        public void iconChangeNotify(String fullpath)
        {
            try
            {
                LorviTo.Sockets.DSSocketClient.IconChangeNotify(fullpath);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }


        /// <summary>
        /// Uses an is test, so subclasses of MINOZAWarning also count as warnings.
        /// </summary>
        public bool isWarning(Exception ex)
        {
            if (ex is MINOZAWarning)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null for files that are not secure and for a null, empty or 32-character
        /// all-zero ArchiveId, so callers see a single value for "no ID".
        /// </summary>
        public String getArchiveID(String filename)
        {
            if (!isSecuFileEx(filename))
            {
                return null;
            }
            String archiveID = FileFormat.GetHeaderEx(filename).ArchiveId;
            if (archiveID == null || archiveID == "" || archiveID == "00000000000000000000000000000000")
            {
                return null;
            }
            return archiveID;
        }
    }
}
