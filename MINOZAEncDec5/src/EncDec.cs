/*
 * Provides static helpers that classify protected files, encrypt and decrypt them, and rewrite
 * their role lists, usage limits and watermarks through the MINOZA FileFormat API. The IsSecuFile,
 * IsWMEqual and CanFreeViewerFile methods only read headers and compare them with the caller's
 * requested settings. The mutating methods follow one order: capture the file's attributes and
 * times, read the header or payload, build a replacement, write it back, and then either restore
 * the captured times or stamp LastWriteTime with now. EncryptFile and DecryptFile swap the result
 * into place through two sibling temp files and use a step counter to decide how to roll back on
 * failure. The class keeps no state between calls, so each call stands on its own apart from the
 * files on disk.
 */
using System;
using MINOZA.Headers;
using MINOZA;
using System.IO;
using System.Globalization;
using System.Runtime.InteropServices;

namespace MINOZAEncDec5
{
    /// <summary>
    /// All members are static. Callers pass a path on every call and get back either a
    /// classification code or a changed file on disk.
    /// </summary>
    public class EncDec
    {
        /// <summary>
        /// Result codes of the IsSecuFile overloads. NONE means no known format was detected,
        /// OLDFMT means a format other than FileFormat.Default, DEFAULT means the default format
        /// and, in the comparing overloads, that everything matched, and DIFFTOKENACL means the
        /// stored header differs from what the caller asked for.
        /// </summary>
        public const int SECUFILE_NONE = 0;
        public const int SECUFILE_DEFAULT = 1;
        public const int SECUFILE_OLDFMT = 2;
        public const int SECUFILE_DIFFTOKENACL = 3;

        //Action
        public const int ACTION_COPY_PASTE = (0x00000100);
        /// <summary>
        /// Each action constant, together with the copy-paste flag above it, occupies its own bit,
        /// so several can be combined with OR. For example, COPY_PASTE | PRINT is 0x300, and a flag
        /// is tested with (value &amp; ACTION_X) != 0.
        /// </summary>
        public const int ACTION_PRINT = (0x00000200);
        public const int ACTION_SNAPSHOT = (0x00000400);
        public const int ACTION_COPY_PASTE_ALL = (0x00000800);
        public const int ACTION_DISPLAY_SCREEN_WATERMARK = (0x00001000);
        public const int ACTION_SAVEAS = (0x00002000);
        public const int ACTION_UM_SAVE = (0x00004000);

        /// <summary>
        /// HRESULT values that FileIsLocked compares against the code the runtime assigns to an
        /// IOException. They are declared uint so the hex literals with the high bit set need no
        /// unchecked cast.
        /// </summary>
        private const uint HRFileLocked = 0x80070020;
        private const uint HRPortionOfFileLocked = 0x80070021;


        //Static method------------------
        public static bool TryOpen(string path)
        {
            // Probes whether the file can be opened for read and write. It returns true when the
            // open succeeds and false only when the IOException maps to one of the two lock
            // HRESULTs. Any other IOException, such as a missing file, is rethrown, and exceptions
            // that are not IOException are not caught.
            Stream stream = null;
            try
            {
                // FileShare.ReadWrite lets the probe coexist with other handles that allow
                // sharing. A failure therefore comes from a handle that denies sharing, not merely
                // from the file being open elsewhere.
                stream = File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
                if (stream != null)
                {
                    // The handle is closed at once, so a true result is only a snapshot and holds
                    // nothing open for the caller.
                    stream.Close();
                }
                return true;
            }
            catch (IOException exception)
            {
                if (!FileIsLocked(exception))
                {
                    // A bare throw keeps the original stack trace of errors that are not lock
                    // errors.
                    throw;
                } 
                
                stream = null;
                return false;
            }
        }

        /// <summary>
        /// GetHRForException yields the exception's HRESULT as a signed int. The cast to uint lets
        /// it compare directly with the unsigned constants, which as ints would be negative.
        /// </summary>
        private static bool FileIsLocked(IOException ioException)
        {
            var errorCode = (uint)Marshal.GetHRForException(ioException);

            return errorCode == HRFileLocked || errorCode == HRPortionOfFileLocked;
        }

        /// <summary>
        /// Classifies by format alone and never reads the header. A null format gives NONE, any
        /// format object other than FileFormat.Default gives OLDFMT, and otherwise the result is
        /// DEFAULT.
        /// </summary>
        public static int IsSecuFile(string filename)
        {
            FileFormat format = FileFormat.GetFileFormatEx(filename);
            if (format == null)
                return SECUFILE_NONE;

            // This is a reference comparison against the shared Default instance that
            // GetFileFormatEx returns for the current format.
            if (format != FileFormat.Default)
                return SECUFILE_OLDFMT;

            return SECUFILE_DEFAULT;
        }

        /// <summary>
        /// Checks whether a default-format file already carries the requested token and role set.
        /// Only a header with payload type NONE can match. tokenid "" skips the token check, and
        /// roletokenid "" skips the role check.
        /// </summary>
        public static int IsSecuFile(string filename, string tokenid, string roletokenid)
        {
            FileFormat format = FileFormat.GetFileFormatEx(filename);
            if (format == null)
                return SECUFILE_NONE;

            if (format != FileFormat.Default)
                return SECUFILE_OLDFMT;

            DTFileHeader header = format.GetHeader(filename);
            // The header is only read here. Nothing in this overload writes to the file.
            DT_PAYLOAD_TYPE payloadType = header.PayloadType;

            // Any other payload type, including the DS56 limitation payload that AddEncFileLmt
            // writes, counts as different settings.
            if (payloadType == DT_PAYLOAD_TYPE.DT_PAYLOAD_NONE)
            {
                // Tokens are compared as decimal text. For example, a stored TokenId of 42 becomes
                // "42", so a request of "42" matches but "042" does not.
                if (tokenid != "" && tokenid != (header.TokenId + ""))
                    return SECUFILE_DIFFTOKENACL;

                if (roletokenid == "")
                    return SECUFILE_DEFAULT;

                // Splitting on '|' drops empty pieces, so "3||7|" gives ["3","7"], while a string
                // made only of separators gives an empty array and falls to the else branch below.
                String[] roleArray = roletokenid.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                if (roleArray != null && roleArray.Length > 0)
                {
                    // Slot 0 of the ACE array is the entry that SetEncRoles preserves, and roles
                    // start at slot 1. The expected length is therefore the role count plus one.
                    // For example, "3|7" requires exactly three ACEs.
                    if (header.ACEs == null || roleArray.Length + 1 != header.ACEs.Length)
                        return SECUFILE_DIFFTOKENACL;

                     // Every stored role from slot 1 on must appear among the requested ids.
                     // Together with the length check, this makes the two sets equal when the
                     // request has no duplicates. With "3|3" against stored roles 3 and 7, the
                     // lengths agree but 7 is not found, so the result is DIFFTOKENACL.
                     for (int i = 1; i < header.ACEs.Length; i++)
                    {
                        bool isFind = false;
                        foreach (String roleid in roleArray)
                        {
                            if (roleid ==  (header.ACEs[i].RoleID + ""))
                            {
                                isFind = true;
                                break;
                            }
                        }

                        if (!isFind)
                            return SECUFILE_DIFFTOKENACL;
                    }
                }
                else
                {
                    // A request with only separators is treated as asking for no roles, so any
                    // stored role beyond slot 0 is a mismatch.
                    if(header.ACEs != null && header.ACEs.Length > 1)
                        return SECUFILE_DIFFTOKENACL;
                }
            }
            else
            {
                return SECUFILE_DIFFTOKENACL;
            }
            
            return SECUFILE_DEFAULT;
        }

        /// <summary>
        /// Compares a file carrying the DS56 limitation payload with a full set of requested
        /// limits: token, roles, date range, open count, acl, MAC address and open password. Files
        /// whose payload type is anything else, including NONE, return DIFFTOKENACL. The first
        /// check that differs decides the result.
        /// </summary>
        public static int IsSecuFile(string filename, string tokenid, string roletokenid, string startDate, string endDate, int openTimes, int acl, string macAddr, string openPassword)
        {
            FileFormat format = FileFormat.GetFileFormatEx(filename);
            if (format == null)
                return SECUFILE_NONE;

            if (format != FileFormat.Default)
                return SECUFILE_OLDFMT;

            DTFileHeader header = format.GetHeader(filename);
            DT_PAYLOAD_TYPE payloadType = header.PayloadType;            

            if (payloadType == DT_PAYLOAD_TYPE.DT_PAYLOAD_CUSTOM_DS56)
            {
                // The payload is taken from the header object already read, not by a second read
                // of the file.
                DS55Header payload = (DS55HeaderW)header.Payload;

                if (tokenid != "" && tokenid != (header.TokenId + ""))
                    return SECUFILE_DIFFTOKENACL;

                DS_ACE[] aceList = payload.ACLEntries;
                // With an empty role request the stored list is set aside. "" also splits to an
                // empty array, so the else branch sees a null list and roles are not compared at
                // all.
                if (roletokenid == "")
                    aceList = null;
                // roletokenid must not be null, because Split is called on it unconditionally
                // here, unlike the overload above.
                String[] roleArray = roletokenid.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                if (roleArray != null && roleArray.Length > 0)
                {
                    // The same slot-0 rule applies: the payload's ACL must hold one entry more
                    // than the number of requested roles.
                    if (aceList == null || roleArray.Length + 1 != aceList.Length)
                        return SECUFILE_DIFFTOKENACL;

                    for (int i = 1; i < aceList.Length; i++)
                    {
                        bool isFind = false;
                        foreach (String roleid in roleArray)
                        {
                            if (roleid == (aceList[i].RoleID + ""))
                            {
                                isFind = true;
                                break;
                            }
                        }

                        if (!isFind)
                            return SECUFILE_DIFFTOKENACL;
                    }
                }
                else
                {
                    if(aceList != null && aceList.Length > 1)
                        return SECUFILE_DIFFTOKENACL;
                }

                //check other params
                
                if(!startDate.Equals(string.Format("{0:yyyyMMdd}", payload.StartTime)))
                    return SECUFILE_DIFFTOKENACL;

                // startDate was compared just above, and endDate is compared here, both against
                // the payload times formatted as eight-digit year, month and day. Only the
                // calendar date counts, so any time of day stored in the payload is ignored.
                // Neither argument may be null, because Equals is called on it.
                if(!endDate.Equals(string.Format("{0:yyyyMMdd}", payload.EndTime)))
                    return SECUFILE_DIFFTOKENACL;

                // Open count and acl must match exactly. There is no range or wildcard value for
                // either.
                if(openTimes != payload.MaxOpenTimes)
                    return SECUFILE_DIFFTOKENACL;

                if(acl != payload.ACL)
                    return SECUFILE_DIFFTOKENACL;

                // The MAC address and password are compared only when the request is non-empty. An
                // empty or null request accepts whatever is stored, matching AddEncFileLmt, which
                // only writes these fields when they are non-empty.
                if (macAddr != null && !macAddr.Equals("") && !macAddr.Equals(payload.MacAddress))
                    return SECUFILE_DIFFTOKENACL;

                if (openPassword != null && !openPassword.Equals("") && !openPassword.Equals(payload.OpenPasswd))
                    return SECUFILE_DIFFTOKENACL;

            }
            else
            {
                return SECUFILE_DIFFTOKENACL;
            }

            return SECUFILE_DEFAULT;
        }

        /// <summary>
        /// Answers whether a protected file carries no effective watermark. The result is true when
        /// the header is missing or its text is empty, and false for files that are not protected
        /// or whose watermark has text.
        /// </summary>
        public static bool IsWMEqual(string filename)
        {
            if (FileFormat.IsSecuFileEx(filename))
            {
                // The watermark is read through the WJFS5 format object for any file that
                // IsSecuFileEx accepts.
                WaterMarkHeader wm = FileFormat.WJFS5.GetWatermark(filename);
                if (wm != null && !wm.Text.Equals(""))
                    return false;
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compares every watermark field with the requested values and returns false at the first
        /// difference, when the watermark header is missing, or when the file is not protected.
        /// </summary>
        public static bool IsWMEqual(string filename, String fontName, int fontSize, int fontColor, int halign, int valign, int opacity, int angle, String wmText)
        {
            if (FileFormat.IsSecuFileEx(filename))
            {
                WaterMarkHeader wm = FileFormat.WJFS5.GetWatermark(filename);
                if (wm != null)
                {
                    if (!fontName.Equals(wm.FontName))
                        return false;

                    if (fontSize != wm.FontSize)
                        return false;

                    // fontColor is packed as 0xRRGGBB. For example, 0x336699 splits into R 51, G
                    // 102 and B 153, and any bits above the low 24 are dropped. AddWM splits
                    // colors the same way, so a value written by AddWM compares equal here.
                    int colorR = (fontColor >> 16) & 0x000000FF;
                    int colorG = (fontColor >> 8) & 0x000000FF;
                    int colorB = (fontColor) & 0x000000FF;
                    if (colorR != wm.ColorR)
                        return false;

                    if (colorG != wm.ColorG)
                        return false;

                    if (colorB != wm.ColorB)
                        return false;

                    if (halign != wm.HAlign)
                        return false;

                    if (valign != wm.VAlign)
                        return false;

                    if (opacity != wm.Opacity)
                        return false;

                    if (angle != wm.Angle)
                        return false;

                    // The text comparison is an exact, case-sensitive match, and wmText must not
                    // be null.
                    if (!wmText.Equals(wm.Text))
                        return false;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            return true; 
        }

        /// <summary>
        /// Reports whether FreeViewerFile may convert the file. Files that WJFS5 does not recognize
        /// return true, and recognized files return true only when the payload type is NONE or
        /// DS56. This is the same test under which FreeViewerFile throws.
        /// </summary>
        public static bool CanFreeViewerFile(string filename)
        {
            if (FileFormat.WJFS5.IsSecuFile(filename))
            {
                DTFileHeader header = FileFormat.WJFS5.GetHeader(filename);
                DT_PAYLOAD_TYPE payloadType = header.PayloadType;

                if (payloadType == DT_PAYLOAD_TYPE.DT_PAYLOAD_NONE || payloadType == DT_PAYLOAD_TYPE.DT_PAYLOAD_CUSTOM_DS56)
                    return true;
                else
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Brings a file to the default encrypted format and optionally sets its token. A plain
        /// file is encrypted in place with DSEncryptor, a file in another encrypted format is
        /// converted through temp files, and a default-format file skips both steps. The token is
        /// written afterward.
        /// </summary>
        public static void EncryptFile(string filename, string privateKey, string tokenId, bool isKeepModifyTime)
        {
            // The attributes and times are captured before any write, so the isKeepModifyTime
            // branch can restore the original values at the end.
            FileInfo fileInfo = new FileInfo(filename);
            FileAttributes attributes = fileInfo.Attributes;
            DateTime creationTime = fileInfo.CreationTime;
            DateTime lastAccessTime = fileInfo.LastAccessTime;
            DateTime lastWriteTime = fileInfo.LastWriteTime;

            FileFormat format = FileFormat.GetFileFormatEx(filename);
            // A null format means no protected format was detected. After encrypting in place,
            // format is set to Default so the conversion block below is skipped.
            if (format == null)
            {
                format = FileFormat.Default;
                DSEncryptor encryptor = new DSEncryptor(filename, privateKey);
                // No backup archive is made and no progress display is shown. Encrypt returning
                // false becomes an exception, and the file's state after that depends on
                // DSEncryptor.
                encryptor.BackupZip = false;
                encryptor.ShowProgress = false;
                if (!encryptor.Encrypt())
                {
                    throw new Exception("Encrypt file fail!");
                }
            }

            // The file is already encrypted but in another format, so it is rewritten into the
            // default format under the same name.
            if (format != FileFormat.Default)
            {
                int step = 0;
                // Leftover temp files from an earlier run are deleted first, because File.Move
                // throws if its destination already exists.
                String tmpfilename = filename + ".wnjtmp";
                String tmpfilename2 = filename + ".wnjtmp2";
                if (File.Exists(tmpfilename))
                    File.Delete(tmpfilename);

                if (File.Exists(tmpfilename2))
                    File.Delete(tmpfilename2);

                try
                {
                    // The conversion writes only into the temp file, so the original stays intact
                    // until the moves below.
                    FileFormat.ConvertToDefaultFormat(privateKey, filename, tmpfilename);
                    step = 1;

                    // The original is parked under the second temp name, which frees its path for
                    // the converted file. The step counter records how far the swap has got for
                    // the rollback.
                    File.Move(filename, tmpfilename2);
                    step = 2;

                    File.Move(tmpfilename, filename);
                    step = 3;
                    step = 4;

                    if (File.Exists(tmpfilename))
                        File.Delete(tmpfilename);

                    if (File.Exists(tmpfilename2))
                        File.Delete(tmpfilename2);
                }
                catch (Exception ex)
                {
                    try
                    {
                        // At step 2 the original path is empty and the original sits in the second
                        // temp file, so the rollback moves the converted temp file into the
                        // original path and deletes the parked original. At other steps the
                        // original path is still occupied, and both temp files are simply deleted.
                        if (step == 2)
                        {
                            if (File.Exists(tmpfilename))
                                File.Move(tmpfilename, filename);

                            if (File.Exists(tmpfilename2))
                                File.Delete(tmpfilename2);
                        }
                        else
                        {
                            if (File.Exists(tmpfilename))
                                File.Delete(tmpfilename);
                            if (File.Exists(tmpfilename2))
                                File.Delete(tmpfilename2);
                        }
                    }
                    catch (Exception e)
                    {
                        // If the rollback itself fails, this generic exception replaces the
                        // original error.
                        throw new Exception("Convert encrypted file rollback fail!");                     
                    }

                    // After a successful rollback, the original exception is thrown again, so the
                    // caller still sees the failure.
                    throw ex;
                }

                format = FileFormat.Default;
            }

            // The header is read after any conversion, so it comes from the default-format file.
            DTFileHeader header = format.GetHeader(filename);
            // A null tokenId leaves the token untouched, "" stores 0, and any other value goes
            // through int.Parse. int.Parse throws for non-numeric or out-of-range text, and by
            // then the file is already encrypted.
            if (tokenId != null)
            {
                if (tokenId.Equals(""))
                {
                    header.TokenId = 0;
                }
                else
                {
                    header.TokenId = int.Parse(tokenId);
                }

                format.SetHeader(filename, header);
            }

            // Reapplies the values captured at the start, so encryption leaves the file's dates
            // and attributes as they were.
            if (isKeepModifyTime)
            {
                fileInfo = new FileInfo(filename);
                fileInfo.Attributes = attributes;
                fileInfo.CreationTime = creationTime;
                fileInfo.LastAccessTime = lastAccessTime;
                fileInfo.LastWriteTime = lastWriteTime;
            }
            else
            {
                fileInfo = new FileInfo(filename);
                // Otherwise only the last write time is bumped to now. The creation and access
                // times are left as the rewrite left them.
                fileInfo.LastWriteTime = System.DateTime.Now;
            }
        }

        /// <summary>
        /// Same flow as the overload above, except that keepToken protects an existing positive
        /// token. For example, with keepToken true, a stored TokenId of 15 and tokenId "20", the
        /// token stays 15. A stored 0 would become 20.
        /// </summary>
        public static void EncryptFile(string filename, string privateKey, string tokenId, bool keepToken, bool isKeepModifyTime)
        {
            FileInfo fileInfo = new FileInfo(filename);
            FileAttributes attributes = fileInfo.Attributes;
            DateTime creationTime = fileInfo.CreationTime;
            DateTime lastAccessTime = fileInfo.LastAccessTime;
            DateTime lastWriteTime = fileInfo.LastWriteTime;

            FileFormat format = FileFormat.GetFileFormatEx(filename);
            if (format == null)
            {
                format = FileFormat.Default;
                DSEncryptor encryptor = new DSEncryptor(filename, privateKey);
                encryptor.BackupZip = false;
                encryptor.ShowProgress = false;
                if (!encryptor.Encrypt())
                {
                    throw new Exception("Encrypt file fail!");
                }
            }

            if (format != FileFormat.Default)
            {
                int step = 0;
                String tmpfilename = filename + ".wnjtmp";
                String tmpfilename2 = filename + ".wnjtmp2";
                if (File.Exists(tmpfilename))
                    File.Delete(tmpfilename);

                if (File.Exists(tmpfilename2))
                    File.Delete(tmpfilename2);

                try
                {
                    FileFormat.ConvertToDefaultFormat(privateKey, filename, tmpfilename);
                    step = 1;

                    File.Move(filename, tmpfilename2);
                    step = 2;

                    File.Move(tmpfilename, filename);
                    step = 3;
                    step = 4;

                    if (File.Exists(tmpfilename))
                        File.Delete(tmpfilename);

                    if (File.Exists(tmpfilename2))
                        File.Delete(tmpfilename2);
                }
                catch (Exception ex)
                {
                    try
                    {
                        if (step == 2)
                        {
                            if (File.Exists(tmpfilename))
                                File.Move(tmpfilename, filename);

                            if (File.Exists(tmpfilename2))
                                File.Delete(tmpfilename2);
                        }
                        else
                        {
                            if (File.Exists(tmpfilename))
                                File.Delete(tmpfilename);
                            if (File.Exists(tmpfilename2))
                                File.Delete(tmpfilename2);
                        }
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Convert encrypted file rollback fail!");
                    }

                    throw ex;
                }

                format = FileFormat.Default;
            }

            DTFileHeader header = format.GetHeader(filename);
            if (tokenId != null)
            {
                // The token is written only when the caller allows an overwrite or the stored
                // token is not positive. The header is saved only in that case.
                if (!keepToken || header.TokenId <= 0)
                {
                    if (tokenId.Equals(""))
                    {
                        header.TokenId = 0;
                    }
                    else
                    {
                        header.TokenId = int.Parse(tokenId);
                    }

                    format.SetHeader(filename, header);
                }
            }

            if (isKeepModifyTime)
            {
                fileInfo = new FileInfo(filename);
                fileInfo.Attributes = attributes;
                fileInfo.CreationTime = creationTime;
                fileInfo.LastAccessTime = lastAccessTime;
                fileInfo.LastWriteTime = lastWriteTime;
            }
            else
            {
                fileInfo = new FileInfo(filename);
                fileInfo.LastWriteTime = System.DateTime.Now;
            }
        }

        /// <summary>
        /// Decrypts into a temp file and then swaps it under the original name, using the same
        /// two-temp-file scheme and rollback as EncryptFile.
        /// </summary>
        public static void DecryptFile(string filename, string privateKey, bool isKeepModifyTime)
        {
            int step = 0;
            String tmpfilename = filename + ".wnjtmp";
            String tmpfilename2 = filename + ".wnjtmp2";
            if (File.Exists(tmpfilename))
                File.Delete(tmpfilename);

            if (File.Exists(tmpfilename2))
                File.Delete(tmpfilename2);

            try
            {
                // Any exception from the decryption itself reaches the catch block at step 0,
                // which deletes the temp files and leaves the original unchanged.
                FileFormat.DecryptFileEx(privateKey, filename, tmpfilename);

                // The timestamps are set on the temp file before the swap, so they travel with it
                // when it is renamed to the original path.
                if (isKeepModifyTime)
                {
                    FileInfo fileInfo = new FileInfo(filename);
                    FileInfo tempFileInfo = new FileInfo(tmpfilename);
                    tempFileInfo.Attributes = fileInfo.Attributes;
                    tempFileInfo.CreationTime = fileInfo.CreationTime;
                    tempFileInfo.LastAccessTime = fileInfo.LastAccessTime;
                    tempFileInfo.LastWriteTime = fileInfo.LastWriteTime;
                }
                else
                {
                    FileInfo fileInfo = new FileInfo(tmpfilename);
                    fileInfo.LastWriteTime = DateTime.Now;
                }

                step = 1;

                File.Move(filename, tmpfilename2);
                step = 2;

                File.Move(tmpfilename, filename);
                step = 3;
                step = 4;

                if (File.Exists(tmpfilename))
                    File.Delete(tmpfilename);

                if (File.Exists(tmpfilename2))
                    File.Delete(tmpfilename2);
            }
            catch (Exception ex)
            {
                try
                {
                    // The same rollback rule as in EncryptFile applies. At step 2 the decrypted
                    // copy is moved into the empty original path and the parked encrypted file is
                    // deleted. Otherwise only the temp files are removed.
                    if (step == 2)
                    {
                        if(File.Exists(tmpfilename))
                            File.Move(tmpfilename, filename);

                        if(File.Exists(tmpfilename2))
                            File.Delete(tmpfilename2);
                    }
                    else
                    {
                        if(File.Exists(tmpfilename))
                            File.Delete(tmpfilename);
                        if(File.Exists(tmpfilename2))
                            File.Delete(tmpfilename2);
                    }
                }
                catch (Exception e)
                {
                    throw new Exception("Decrypt rollback fail!");
                }

                throw ex;
            }
        }

        /// <summary>
        /// Re-protects a file in free-viewer form. It first decrypts the file with the caller's
        /// key, then encrypts it again with a key string fixed in this method, and attaches a
        /// DS55HeaderR payload.
        /// </summary>
        public static void FreeViewerFile(string filename, string privateKey, bool isKeepModifyTime)
        {
            FileInfo fileInfo = new FileInfo(filename);
            FileAttributes attributes = fileInfo.Attributes;
            DateTime creationTime = fileInfo.CreationTime;
            DateTime lastAccessTime = fileInfo.LastAccessTime;
            DateTime lastWriteTime = fileInfo.LastWriteTime;

            // This is set only for a WJFS5 file whose payload type is NONE or DS56. Any other
            // recognized payload type throws instead, matching CanFreeViewerFile.
            bool isWNJFSFormat = false;
            if (FileFormat.WJFS5.IsSecuFile(filename))
            {
                DTFileHeader header = FileFormat.WJFS5.GetHeader(filename);
                DT_PAYLOAD_TYPE PayloadType = header.PayloadType;

                if (PayloadType == DT_PAYLOAD_TYPE.DT_PAYLOAD_NONE || PayloadType == DT_PAYLOAD_TYPE.DT_PAYLOAD_CUSTOM_DS56)
                {
                    isWNJFSFormat = true;
                }
                else
                {
                    throw new Exception("File is freeviewer type, can't be converted again!");
                }
            }

            if (isWNJFSFormat)
            {
                // Errors from DecryptFile are ignored here. The IsSecuFileEx check that follows
                // decides the outcome, because a file that is still protected means decryption did
                // not take place.
                try
                {
                    DecryptFile(filename, privateKey, isKeepModifyTime);
                }
                catch (Exception ex)
                {

                }
            }

            // This also rejects protected files that the WJFS5 check above did not recognize,
            // since those skip decryption and are still protected at this point.
            if(FileFormat.IsSecuFileEx(filename))
                throw new Exception("Private key is not match, so can't convert to FreeViewer file!");

            // A null tokenId leaves the token as EncryptFile finds it. EncryptFile applies its own
            // time handling, and the block below then applies the values captured before
            // decryption.
            EncryptFile(filename, "12345678901234567890123456789012", null, isKeepModifyTime);
            DS55Header header2 = new DS55HeaderR();
            // The payload object is written as constructed. No limits are set on it here, and
            // AddFVFileLmt writes the same payload type with limits.
            FileFormat.WJFS5.SetCustomPayload(filename, header2);

            // The times captured at the top predate both DecryptFile and EncryptFile, so the
            // result looks untouched when isKeepModifyTime is true.
            if (isKeepModifyTime)
            {
                fileInfo = new FileInfo(filename);
                fileInfo.Attributes = attributes;
                fileInfo.CreationTime = creationTime;
                fileInfo.LastAccessTime = lastAccessTime;
                fileInfo.LastWriteTime = lastWriteTime;
            }
            else
            {
                fileInfo = new FileInfo(filename);
                fileInfo.LastWriteTime = System.DateTime.Now;
            }
        }

        /// <summary>
        /// Rewrites the role ACEs in the header of a default-format file. Slot 0 is always kept and
        /// the requested roles follow it. format.GetHeader runs before the Default check, so the
        /// file must already be in a recognized format for the exception message below to be
        /// reached.
        /// </summary>
        public static void SetEncRoles(string filename, string roleTokenId, bool isKeepModifyTime)
        {
            FileInfo fileInfo = new FileInfo(filename);
            FileAttributes attributes = fileInfo.Attributes;
            DateTime creationTime = fileInfo.CreationTime;
            DateTime lastAccessTime = fileInfo.LastAccessTime;
            DateTime lastWriteTime = fileInfo.LastWriteTime;

            FileFormat format = FileFormat.GetFileFormatEx(filename);
            DTFileHeader header = format.GetHeader(filename);
            DT_PAYLOAD_TYPE type = header.PayloadType;

            if (format == FileFormat.Default)
            {
                if (roleTokenId != null)
                {
                    // An empty role string trims the list to slot 0 alone. For example, ACEs
                    // [a,3,7] become [a], and a header with no ACEs gets an empty array.
                    if (roleTokenId.Equals(""))
                    {
                        if (header.ACEs != null && header.ACEs.Length > 0)
                        {
                            DS_ACE ace = header.ACEs[0];
                            header.ACEs = new DS_ACE[1];
                            header.ACEs[0] = ace;
                        }
                        else
                        {
                            header.ACEs = new DS_ACE[0];
                        }
                    }
                    else
                    {
                        // For example, "3|7" with existing ACEs [a,9] gives [a,3,7]. With no
                        // existing ACEs, slot 0 is a new DS_ACE with RoleID -1. A non-numeric
                        // piece makes int.Parse throw before SetHeader, so the file is left
                        // unchanged.
                        String[] roleArray = roleTokenId.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        if (roleArray != null)
                        {
                            DS_ACE ace = new DS_ACE();
                            ace.RoleID = -1;
                            if (header.ACEs != null && header.ACEs.Length > 0)
                            {
                                ace = header.ACEs[0];
                            }

                            header.ACEs = new DS_ACE[roleArray.Length + 1];
                            header.ACEs[0] = ace;
                            for (int i = 0; i < roleArray.Length; i++)
                            {
                                header.ACEs[i + 1] = new DS_ACE();
                                header.ACEs[i + 1].RoleID = int.Parse(roleArray[i]);
                            }
                        }
                    }

                    // Setting the payload type to NONE is what makes the token and role overload
                    // of IsSecuFile compare these ACEs.
                    header.PayloadType = DT_PAYLOAD_TYPE.DT_PAYLOAD_NONE;
                    format.SetHeader(filename, header);
                }
                else
                {
                    // With a null role string, a DS56 file has its payload's ACL copied into the
                    // header and its payload type reset to NONE. Other files are not written, but
                    // their times are still handled below.
                    if (type == DT_PAYLOAD_TYPE.DT_PAYLOAD_CUSTOM_DS56)
                    {
                        DS55Header payload = (DS55Header)FileFormat.WJFS5.GetCustomPayload(filename);
                        header.ACEs = payload.ACLEntries;
                        header.PayloadType = DT_PAYLOAD_TYPE.DT_PAYLOAD_NONE;
                        format.SetHeader(filename, header);
                    }
                }
            }
            else
            {
                throw new Exception("File is not encrypted format!");
            }

            if (isKeepModifyTime)
            {
                fileInfo = new FileInfo(filename);
                fileInfo.Attributes = attributes;
                fileInfo.CreationTime = creationTime;
                fileInfo.LastAccessTime = lastAccessTime;
                fileInfo.LastWriteTime = lastWriteTime;
            }
            else
            {
                fileInfo = new FileInfo(filename);
                fileInfo.LastWriteTime = System.DateTime.Now;
            }
        }

        /// <summary>
        /// Same as the overload above, except that keepRoleToken protects an existing role list.
        /// The list is rewritten only when overwriting is allowed or the header has no ACEs.
        /// </summary>
        public static void SetEncRoles(string filename, string roleTokenId, bool keepRoleToken, bool isKeepModifyTime)
        {
            FileInfo fileInfo = new FileInfo(filename);
            FileAttributes attributes = fileInfo.Attributes;
            DateTime creationTime = fileInfo.CreationTime;
            DateTime lastAccessTime = fileInfo.LastAccessTime;
            DateTime lastWriteTime = fileInfo.LastWriteTime;

            FileFormat format = FileFormat.GetFileFormatEx(filename);
            DTFileHeader header = format.GetHeader(filename);
            DT_PAYLOAD_TYPE type = header.PayloadType;

            if (format == FileFormat.Default)
            {
                // For example, with keepRoleToken true and existing ACEs [a,3], the request is
                // ignored and the else branch runs. A NONE file is then not written at all, and a
                // DS56 file has its payload ACL moved back into the header.
                if (roleTokenId != null && (!keepRoleToken || (header.ACEs == null || header.ACEs.Length == 0)))
                {
                    if (roleTokenId.Equals(""))
                    {
                        if (header.ACEs != null && header.ACEs.Length > 0)
                        {
                            DS_ACE ace = header.ACEs[0];
                            header.ACEs = new DS_ACE[1];
                            header.ACEs[0] = ace;
                        }
                        else
                        {
                            header.ACEs = new DS_ACE[0];
                        }
                    }
                    else
                    {
                        String[] roleArray = roleTokenId.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        if (roleArray != null)
                        {
                            DS_ACE ace = new DS_ACE();
                            ace.RoleID = -1;
                            if (header.ACEs != null && header.ACEs.Length > 0)
                            {
                                ace = header.ACEs[0];
                            }

                            header.ACEs = new DS_ACE[roleArray.Length + 1];
                            header.ACEs[0] = ace;
                            for (int i = 0; i < roleArray.Length; i++)
                            {
                                header.ACEs[i + 1] = new DS_ACE();
                                header.ACEs[i + 1].RoleID = int.Parse(roleArray[i]);
                            }
                        }
                    }

                    header.PayloadType = DT_PAYLOAD_TYPE.DT_PAYLOAD_NONE;
                    format.SetHeader(filename, header);
                }
                else
                {
                    if (type == DT_PAYLOAD_TYPE.DT_PAYLOAD_CUSTOM_DS56)
                    {
                        DS55Header payload = (DS55Header)FileFormat.WJFS5.GetCustomPayload(filename);
                        header.ACEs = payload.ACLEntries;
                        header.PayloadType = DT_PAYLOAD_TYPE.DT_PAYLOAD_NONE;
                        format.SetHeader(filename, header);
                    }
                }
            }
            else
            {
                throw new Exception("File is not encrypted format!");
            }

            if (isKeepModifyTime)
            {
                fileInfo = new FileInfo(filename);
                fileInfo.Attributes = attributes;
                fileInfo.CreationTime = creationTime;
                fileInfo.LastAccessTime = lastAccessTime;
                fileInfo.LastWriteTime = lastWriteTime;
            }
            else
            {
                fileInfo = new FileInfo(filename);
                fileInfo.LastWriteTime = System.DateTime.Now;
            }
        }

        /// <summary>
        /// Replaces the file's custom payload with a new DS55HeaderW that carries a role list, a
        /// date range, an open limit, an acl, and an optional MAC address and password. The
        /// starting ACL comes from the header for a NONE file or from the existing payload for a
        /// DS56 file. For any other payload type it stays null.
        /// </summary>
        public static void AddEncFileLmt(string filename, string roleTokenId, string startDate, string endDate, int openTimes, int acl, string macAddr, string openPassword, bool isKeepModifyTime)
        {
            if (FileFormat.IsSecuFileEx(filename))
            {
                FileInfo fileInfo = new FileInfo(filename);
                FileAttributes attributes = fileInfo.Attributes;
                DateTime creationTime = fileInfo.CreationTime;
                DateTime lastAccessTime = fileInfo.LastAccessTime;
                DateTime lastWriteTime = fileInfo.LastWriteTime;

                DS_ACE[] aceList = null;

                FileFormat format = FileFormat.GetFileFormatEx(filename);
                DTFileHeader header = format.GetHeader(filename);
                DT_PAYLOAD_TYPE type = header.PayloadType;
                if (type == DT_PAYLOAD_TYPE.DT_PAYLOAD_NONE)
                {
                    aceList = header.ACEs;
                }
                else if (type == DT_PAYLOAD_TYPE.DT_PAYLOAD_CUSTOM_DS56)
                {
                    DS55Header payload = (DS55Header)FileFormat.WJFS5.GetCustomPayload(filename);
                    aceList = payload.ACLEntries;
                }

                DS55Header header2 = new DS55HeaderW();
                // Roles follow the same slot-0 rules as SetEncRoles, but the list goes into the
                // new payload and the header's ACEs are not changed.
                if (roleTokenId != null)
                {
                    if (roleTokenId.Equals(""))
                    {
                        if (aceList != null && aceList.Length > 0)
                        {
                            DS_ACE ace = aceList[0];
                            DS_ACE[] list = new DS_ACE[1];
                            list[0] = ace;
                            header2.ACLEntries = list;
                        }
                        else
                        {
                            header2.ACLEntries = new DS_ACE[0];
                        }

                    }
                    else
                    {
                        String[] roleArray = roleTokenId.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        if (roleArray != null)
                        {
                            DS_ACE ace = new DS_ACE();
                            ace.RoleID = -1;
                            if (aceList != null && aceList.Length > 0)
                            {
                                ace = aceList[0];
                            }

                            DS_ACE[] list = new DS_ACE[roleArray.Length + 1];
                            list[0] = ace;
                            for (int i = 0; i < roleArray.Length; i++)
                            {
                                list[i + 1] = new DS_ACE();
                                list[i + 1].RoleID = int.Parse(roleArray[i]);
                            }

                            header2.ACLEntries = list;
                        }
                    }
                }
                else
                {
                    // A null role string carries the existing ACL over unchanged. When there is
                    // none, the new payload's ACLEntries keeps whatever DS55HeaderW starts with.
                    if (aceList != null)
                    {
                        header2.ACLEntries = aceList;
                    }
                }

                // Dates must be exactly eight digits in year, month and day order, or ParseExact
                // throws FormatException. Because this runs before SetCustomPayload, a bad date
                // leaves the file unchanged.
                header2.StartTime = DateTime.ParseExact(startDate, "yyyyMMdd", CultureInfo.InvariantCulture);
                header2.EndTime = DateTime.ParseExact(endDate, "yyyyMMdd", CultureInfo.InvariantCulture);
                header2.MaxOpenTimes = openTimes;
                header2.ACL = acl;
                // An empty MAC address or password leaves that field at the new header's default.
                // The comparing IsSecuFile overload skips an empty request for these fields in the
                // same way.
                if (macAddr != null && !macAddr.Equals(""))
                    header2.MacAddress = macAddr;

                if (openPassword != null && !openPassword.Equals(""))
                    header2.OpenPasswd = openPassword;

                // The whole payload is replaced, so limits from an earlier call that are not
                // supplied again are not carried over.
                FileFormat.WJFS5.SetCustomPayload(filename, header2);

                if (isKeepModifyTime)
                {
                    fileInfo = new FileInfo(filename);
                    fileInfo.Attributes = attributes;
                    fileInfo.CreationTime = creationTime;
                    fileInfo.LastAccessTime = lastAccessTime;
                    fileInfo.LastWriteTime = lastWriteTime;
                }
                else
                {
                    fileInfo = new FileInfo(filename);
                    fileInfo.LastWriteTime = System.DateTime.Now;
                }
            }
            else
            {
                throw new Exception("This is not encrypted file, so can't add file limitation header!");
            }
        }

        /// <summary>
        /// Same as the overload above, except that keepRoleToken keeps the existing ACL whenever it
        /// has entries.
        /// </summary>
        public static void AddEncFileLmt(string filename, String roleTokenId, bool keepRoleToken, string startDate, string endDate, int openTimes, int acl, string macAddr, string openPassword, bool isKeepModifyTime)
        {
            if (FileFormat.IsSecuFileEx(filename))
            {
                FileInfo fileInfo = new FileInfo(filename);
                FileAttributes attributes = fileInfo.Attributes;
                DateTime creationTime = fileInfo.CreationTime;
                DateTime lastAccessTime = fileInfo.LastAccessTime;
                DateTime lastWriteTime = fileInfo.LastWriteTime;

                DS_ACE[] aceList = null;

                FileFormat format = FileFormat.GetFileFormatEx(filename);
                DTFileHeader header = format.GetHeader(filename);
                DT_PAYLOAD_TYPE type = header.PayloadType;
                if (type == DT_PAYLOAD_TYPE.DT_PAYLOAD_NONE)
                {
                    aceList = header.ACEs;
                }
                else if (type == DT_PAYLOAD_TYPE.DT_PAYLOAD_CUSTOM_DS56)
                {
                    DS55Header payload = (DS55Header)FileFormat.WJFS5.GetCustomPayload(filename);
                    aceList = payload.ACLEntries;
                }

                DS55Header header2 = new DS55HeaderW();
                // For example, with keepRoleToken true and an existing ACL [a,3], the request
                // "5|6" is ignored and [a,3] is copied into the new payload. With an empty or
                // missing ACL, the requested roles are applied.
                if (roleTokenId != null && (!keepRoleToken || aceList == null || aceList.Length == 0))
                {
                    if (roleTokenId.Equals(""))
                    {
                        if (aceList != null && aceList.Length > 0)
                        {
                            DS_ACE ace = aceList[0];
                            DS_ACE[] list = new DS_ACE[1];
                            list[0] = ace;
                            header2.ACLEntries = list;
                        }
                        else
                        {
                            header2.ACLEntries = new DS_ACE[0];
                        }

                    }
                    else
                    {
                        String[] roleArray = roleTokenId.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        if (roleArray != null)
                        {
                            DS_ACE ace = new DS_ACE();
                            ace.RoleID = -1;
                            if (aceList != null && aceList.Length > 0)
                            {
                                ace = aceList[0];
                            }

                            DS_ACE[] list = new DS_ACE[roleArray.Length + 1];
                            list[0] = ace;
                            for (int i = 0; i < roleArray.Length; i++)
                            {
                                list[i + 1] = new DS_ACE();
                                list[i + 1].RoleID = int.Parse(roleArray[i]);
                            }
                            header2.ACLEntries = list;
                        }
                    }
                }
                else
                {
                    if (aceList != null)
                    {
                        header2.ACLEntries = aceList;
                    }
                }               

                header2.StartTime = DateTime.ParseExact(startDate, "yyyyMMdd", CultureInfo.InvariantCulture);
                header2.EndTime = DateTime.ParseExact(endDate, "yyyyMMdd", CultureInfo.InvariantCulture);
                header2.MaxOpenTimes = openTimes;
                header2.ACL = acl;
                if (macAddr != null && !macAddr.Equals(""))
                    header2.MacAddress = macAddr;

                if (openPassword != null && !openPassword.Equals(""))
                    header2.OpenPasswd = openPassword;

                FileFormat.WJFS5.SetCustomPayload(filename, header2);

                if (isKeepModifyTime)
                {
                    fileInfo = new FileInfo(filename);
                    fileInfo.Attributes = attributes;
                    fileInfo.CreationTime = creationTime;
                    fileInfo.LastAccessTime = lastAccessTime;
                    fileInfo.LastWriteTime = lastWriteTime;
                }
                else
                {
                    fileInfo = new FileInfo(filename);
                    fileInfo.LastWriteTime = System.DateTime.Now;
                }
            }
            else
            {
                throw new Exception("This is not encrypted file, so can't add file limitation header!");
            }
        }

        /// <summary>
        /// Passing null roles keeps the file's current ACL and replaces only the limits.
        /// </summary>
        public static void AddEncFileLmt(string filename, string startDate, string endDate, int openTimes, int acl, string macAddr, string openPassword, bool isKeepModifyTime)
        {
            AddEncFileLmt(filename, null, startDate, endDate, openTimes, acl, macAddr, openPassword, isKeepModifyTime);
        }

        /// <summary>
        /// Writes a DS55HeaderR limitation payload for free-viewer files. It carries the same date,
        /// count, acl, MAC address and password fields but no role list. The date format rules and
        /// the write order are the same as in AddEncFileLmt.
        /// </summary>
        public static void AddFVFileLmt(string filename, string startDate, string endDate, int openTimes, int acl, string macAddr, string openPassword, bool isKeepModifyTime)
        {
            if (FileFormat.IsSecuFileEx(filename))
            {
                FileInfo fileInfo = new FileInfo(filename);
                FileAttributes attributes = fileInfo.Attributes;
                DateTime creationTime = fileInfo.CreationTime;
                DateTime lastAccessTime = fileInfo.LastAccessTime;
                DateTime lastWriteTime = fileInfo.LastWriteTime;

                DS55Header header2 = new DS55HeaderR();

                header2.StartTime = DateTime.ParseExact(startDate, "yyyyMMdd", CultureInfo.InvariantCulture);
                header2.EndTime = DateTime.ParseExact(endDate, "yyyyMMdd", CultureInfo.InvariantCulture);
                header2.MaxOpenTimes = openTimes;
                header2.ACL = acl;
                if (macAddr != null && !macAddr.Equals(""))
                    header2.MacAddress = macAddr;

                if (openPassword != null && !openPassword.Equals(""))
                    header2.OpenPasswd = openPassword;

                FileFormat.WJFS5.SetCustomPayload(filename, header2);

                if (isKeepModifyTime)
                {
                    fileInfo = new FileInfo(filename);
                    fileInfo.Attributes = attributes;
                    fileInfo.CreationTime = creationTime;
                    fileInfo.LastAccessTime = lastAccessTime;
                    fileInfo.LastWriteTime = lastWriteTime;
                }
                else
                {
                    fileInfo = new FileInfo(filename);
                    fileInfo.LastWriteTime = System.DateTime.Now;
                }
            }
            else
            {
                throw new Exception("This is not encrypted file, so can't add file limitation header!");
            }
        }

        /// <summary>
        /// Writes a complete watermark header to a protected file and replaces any earlier one. The
        /// color is split exactly as IsWMEqual splits it, so the two methods agree on the same
        /// fontColor.
        /// </summary>
        public static void AddWM(string filename, String fontName, int fontSize, int fontColor, int halign, int valign, int opacity, int angle, String wmText, bool isKeepModifyTime)
        {
            if (FileFormat.IsSecuFileEx(filename))
            {
                FileInfo fileInfo = new FileInfo(filename);
                FileAttributes attributes = fileInfo.Attributes;
                DateTime creationTime = fileInfo.CreationTime;
                DateTime lastAccessTime = fileInfo.LastAccessTime;
                DateTime lastWriteTime = fileInfo.LastWriteTime;

                WaterMarkHeader header1 = new WaterMarkHeader();
                header1.FontName = fontName;
                header1.FontSize = fontSize;
                header1.Text = wmText;
                // For example, fontColor 0xFF8000 stores R 255, G 128 and B 0. The top byte of
                // fontColor is discarded.
                header1.ColorR = (fontColor >> 16) & 0x000000FF;
                header1.ColorG = (fontColor >> 8) & 0x000000FF;
                header1.ColorB = (fontColor)&0x000000FF; 
                header1.HAlign = halign;
                header1.VAlign = valign;
                header1.Angle = angle;
                header1.Opacity = opacity;

                FileFormat.WJFS5.SetWatermark(filename, header1);

                if (isKeepModifyTime)
                {
                    fileInfo = new FileInfo(filename);
                    fileInfo.Attributes = attributes;
                    fileInfo.CreationTime = creationTime;
                    fileInfo.LastAccessTime = lastAccessTime;
                    fileInfo.LastWriteTime = lastWriteTime;
                }
                else
                {
                    fileInfo = new FileInfo(filename);
                    fileInfo.LastWriteTime = System.DateTime.Now;
                }
            }
            else
            {
                throw new Exception("This is not encrypted file, so can't add file watermark header!");
            }
        }

        /// <summary>
        /// Overwrites the watermark with a new header whose only explicitly set field is an empty
        /// font name. Every other field keeps the WaterMarkHeader default.
        /// </summary>
        public static void ResetWM(string filename, bool isKeepModifyTime)
        {
            if (FileFormat.IsSecuFileEx(filename))
            {
                FileInfo fileInfo = new FileInfo(filename);
                FileAttributes attributes = fileInfo.Attributes;
                DateTime creationTime = fileInfo.CreationTime;
                DateTime lastAccessTime = fileInfo.LastAccessTime;
                DateTime lastWriteTime = fileInfo.LastWriteTime;

                WaterMarkHeader header1 = new WaterMarkHeader();
                header1.FontName = "";

                FileFormat.WJFS5.SetWatermark(filename, header1);

                if (isKeepModifyTime)
                {
                    fileInfo = new FileInfo(filename);
                    fileInfo.Attributes = attributes;
                    fileInfo.CreationTime = creationTime;
                    fileInfo.LastAccessTime = lastAccessTime;
                    fileInfo.LastWriteTime = lastWriteTime;
                }
                else
                {
                    fileInfo = new FileInfo(filename);
                    fileInfo.LastWriteTime = System.DateTime.Now;
                }
            }
            else
            {
                // Non-protected files are rejected before anything is read or written, in the same
                // way as AddWM.
                throw new Exception("This is not encrypted file, so can't add file watermark header!");
            }
        }
    }
}
