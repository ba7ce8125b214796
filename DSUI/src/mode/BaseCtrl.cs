/*
 * Runs user-mode file operations: encrypting, decrypting, authorizing, producing free-view files
 * and taking files out of a vault, with the cryptographic work delegated to the MINOZA interface
 * obtained from GUICtrl. Most operations follow the same sequence. They resolve the destination
 * through IData and create its directory, snapshot the source's attributes with FileAttrsCloner,
 * and write the result to a fresh temporary path. They then move any existing destination aside to
 * a unique ".src" name, move the result into place, restore the attributes, delete the moved-aside
 * file, optionally notify the shell icon, and fire an event. Failures are wrapped in
 * DSUIException, passed to data.exceptionHandler, the logger and agent_WriteException, and
 * reported as -1. Success calls data.exceptionHandler(null) and returns 0.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSLib.com.lanmeno.dslib.form.common;
using DSLib.com.lanmeno.dslib.form.common.data;
using MINOZA.EncTool;

namespace DSUI.com.lanmeno.dsclient.ui.mode
{
    /// <summary>
    /// Holds no fields, so every method works only from its arguments and the GUICtrl,
    /// ConfigListCtrl and Logger singletons.
    /// </summary>
    public class BaseCtrl
    {
        /// <summary>
        /// Clears only the read-only bit so that a following File.Delete is not refused. Any error
        /// is logged and swallowed, and the caller's delete then decides what happens.
        /// </summary>
        protected void disableReadOnlyAttribute(string filename)
        {
            try
            {
                FileAttributes attrs;

                attrs = File.GetAttributes(filename);

                // Bitwise test, so other attribute bits such as Hidden or Archive do not affect
                // the check.
                if ((attrs & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    // Masks out only ReadOnly, so every other attribute the file had is written
                    // back unchanged.
                    File.SetAttributes(filename, attrs & ~FileAttributes.ReadOnly);
                }
            }
            catch (Exception e)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
            }
        }

        /// <summary>
        /// Returns the first name in the sequence "x.src", "x.src.0", "x.src.1", ... that does not
        /// exist. For example, if "a.doc.src" and "a.doc.src.0" exist, it returns "a.doc.src.1".
        /// Callers move the current destination to this name before replacing it.
        /// </summary>
        public string getBackupSrcFilename(string filename)
        {
            try
            {
                string src_filename = filename + ".src";
                // Counts suffix attempts; the post-increment means the first numbered candidate is
                // ".src.0".
                int cnt = 0;
                while (File.Exists(src_filename))
                {
                    src_filename = filename + ".src." + (cnt++);
                    // cnt reaches 10001 right after ".src.10000" is built, before that name is
                    // tested, so only ".src.0" through ".src.9999" are probed. After that the
                    // plain ".src" name is returned even though it exists, so a caller's File.Move
                    // onto it fails and takes its "file may be in use" error path.
                    if (cnt > 10000)
                    {
                        src_filename = filename + ".src";
                        break;
                    }
                }

                return src_filename;
            }
            catch (Exception)
            {
                // Any exception while probing falls back to the plain ".src" name rather than
                // propagating.
                return filename + ".src";
            }
        }

        /// <summary>
        /// Path.GetTempFileName creates a zero-byte file to reserve a unique name. Deleting it
        /// leaves just the path, so a later Move or Copy to it does not collide with an existing
        /// file.
        /// </summary>
        public string getTempFilename()
        {
            String Temp = System.IO.Path.GetTempFileName();
            File.Delete(Temp);
            return Temp;

        }

        /// <summary>
        /// Asks Global for working temp names until one does not exist yet. File.Move and a
        /// non-overwriting File.Copy both need an absent target. There is no retry limit.
        /// </summary>
        public string getConfigTempFilename()
        {
            string temp_filename = DSShared.com.lanmeno.dsclient.util.Global.getWorkingTempFilename();
            while (File.Exists(temp_filename))
            {
                temp_filename = DSShared.com.lanmeno.dsclient.util.Global.getWorkingTempFilename();
            }

            return temp_filename;
        }

        /// <summary>
        /// Copies the file into the directory chosen by Global.getWnjbkDir, appending ".wnjbak" to
        /// its name. It then copies creation, access and write times so the copy carries the
        /// original's timestamps. Nothing happens if the file is missing or no backup directory is
        /// returned, and other errors are only logged.
        /// </summary>
        public void backupWnjbakFile(string filename)
        {
            try
            {
                FileInfo info = new FileInfo(filename);
                if (!info.Exists)
                {
                    return;
                }
                DirectoryInfo bkdir = DSShared.com.lanmeno.dsclient.util.Global.getWnjbkDir(info);
                if (bkdir == null)
                {
                    return;
                }

                // Joined with a literal backslash. For example, "report.doc" in backup dir "D:\bk"
                // becomes "D:\bk\report.doc.wnjbak".
                string dest_filename = bkdir.FullName + "\\" + info.Name + ".wnjbak";

                // Overwrite is enabled, so each file name keeps only its latest backup.
                File.Copy(filename, dest_filename, true);
                // Timestamps are set after the copy, because File.Copy gives the new file fresh
                // creation and access times.
                File.SetCreationTime(dest_filename, File.GetCreationTime(filename));
                File.SetLastAccessTime(dest_filename, File.GetLastAccessTime(filename));
                File.SetLastWriteTime(dest_filename, File.GetLastWriteTime(filename));
            }
            catch (Exception e)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
            }
        }

        /// <summary>
        /// Produces the MD5 of a secure file's decrypted content. It decrypts to a sibling path,
        /// hashes that with DSClib_GetFileMD5, and removes the plaintext in a finally block.
        /// Exceptions from decryption or hashing propagate to the caller, and a null hash is turned
        /// into an exception, so a returned value is never null.
        /// </summary>
        public string caclueEncFileMD5(string filename, string privateKey)
        {
            // The plaintext goes next to the source as "<name>.md5". Any file already there is
            // deleted first so decryptFileEx writes to an empty target.
            string temp_filename = filename + ".md5";
            if (File.Exists(temp_filename))
            {
                File.Delete(temp_filename);
            }

            string md5 = null;

            try
            {
                // The private key is passed straight through to decryptFileEx.
                GUICtrl.getInstance().getMINOZAInterface().decryptFileEx(privateKey, filename, temp_filename);
                md5 = DSShared.com.lanmeno.dsclient.util.DSClibInterface.getInstance().DSClib_GetFileMD5(temp_filename);
            }
            finally
            {
                // Runs whether or not decryption or hashing threw, so the plaintext copy is not
                // left on disk.
                if (File.Exists(temp_filename))
                {
                    File.Delete(temp_filename);
                }
            }

            // A null from DSClib_GetFileMD5 becomes an exception here, so callers only need to
            // handle exceptions.
            if (md5 == null)
            {
                throw new Exception("無法計算該檔案的 md5.(" + filename + ")");
            }

            return md5;
        }

        /// <summary>
        /// Gives a file the role list through authorizeFileEx, in place or at a separate
        /// destination. A plaintext source is first encrypted by encryptFile_UserMode, which leaves
        /// the encrypted file at the same destination path. A secure source is copied there
        /// instead. Only for an already-secure file is the MD5 of its decrypted content computed
        /// and passed along with isAvailableFile set to true.
        /// </summary>
        public int authorizeFile_UserMode(IData data, FileInfo fileInfo, bool isSourceDecrypt, string dst, string privatekey, int[] role)
        {
            string dst_filename = "";
            // When isSourceDecrypt is true the source path is the destination, so no directory is
            // created and the file is authorized where it is.
            if (isSourceDecrypt)
            {
                dst_filename = fileInfo.FullName;
            }
            else
            {
                // This call is outside the try, so an exception from getDestFileInfo reaches the
                // caller instead of going through exceptionHandler.
                dst_filename = data.getDestFileInfo(dst).FullName;

                string strDstDir = "";

                //  產生目的目錄
                try 
                {
                    strDstDir = data.getDestDirInfo(dst).FullName;
                    // Creates the destination directory only when IData yields a path that is
                    // missing; an existing directory is left untouched.
                    if (strDstDir != null && !Directory.Exists(strDstDir))
                    {
                        Directory.CreateDirectory(strDstDir);
                    }
                }
                catch (Exception e)
                {
                    DSUIException cex = new DSUIException("建立輸出目錄(" + strDstDir + ")時, 發生錯誤.", e);
                    data.exceptionHandler(cex);
                    DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(cex);
                    GUICtrl.getInstance().agent_WriteException(cex);
                    // -1 is the error code shared by all these operations; the error has already
                    // been reported to exceptionHandler, the log and the agent.
                    return -1;


                }
            }


            FileAttrsCloner attrsCloner = null;

            try
            {
                // Attribute preservation for authorization depends on the keepAuthorizeFileAttr
                // setting. The snapshot is taken before anything touches the source, which matters
                // in place because the source is overwritten. If construction fails, attrsCloner
                // stays null and the attribute restore below is skipped.
                if (DSShared.com.lanmeno.dsclient.property.config.ConfigListCtrl.getInstance().keepAuthorizeFileAttr())
                {
                    attrsCloner = new FileAttrsCloner(fileInfo.FullName);
                }
            }
            catch (Exception e)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
            }

            // isAvailableFile is true for an already-secure source and false for one just
            // encrypted here. It selects whether an MD5 is computed and is passed to
            // authorizeFileEx.
            bool isAvailableFile = true;
            string md5 = null;

            try
            {
                //  先看看是否密控檔案
                if (!GUICtrl.getInstance().getMINOZAInterface().isSecuFileEx(fileInfo.FullName))
                {
                    //  將它加密
                    isAvailableFile = false;
                    // Uses the same dst and isSourceDecrypt, so encryption writes to the same
                    // dst_filename that authorization then works on. A non-zero result has already
                    // been reported and is returned unchanged. On success that method has already
                    // called exceptionHandler(null), done its own WNJBAK backup and fired its
                    // encrypt event.
                    int ret = encryptFile_UserMode(data, fileInfo, isSourceDecrypt, dst, privatekey);
                    if (ret != 0)
                    {
                        return ret;
                    }
                }
                else
                {
                    if (!isSourceDecrypt)
                    {
                        // Overwrites any existing destination; in place no copy is needed because
                        // source and destination are the same path.
                        File.Copy(fileInfo.FullName, dst_filename, true);
                    }
                }

                try
                {
                    if (isAvailableFile)
                    {
                        // Hashes the decrypted content of the copy at dst_filename rather than the
                        // source. For a freshly encrypted file md5 stays null.
                        md5 = caclueEncFileMD5(dst_filename, privatekey);
                    }

                    //  最後將檔案授權
                    if (!GUICtrl.getInstance().getMINOZAInterface().authorizeFileEx(privatekey, dst_filename, dst_filename, role, isAvailableFile, md5))
                    {
                        // This DSUIException is caught just below and reported as it is, unlike
                        // other exceptions, which get wrapped.
                        throw new DSUIException("授權檔案(" + fileInfo.FullName + ")至(" + dst_filename + ")發生錯誤，authorizeFileEX() 傳回值不是 true。");
                    }
                }
                catch (Exception e)
                {
                    if (e is DSUIException)
                    {
                        data.exceptionHandler(e);
                        DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
                        GUICtrl.getInstance().agent_WriteException(e);
                    }
                    else
                    {
                        DSUIException cex = new DSUIException("授權檔案(" + fileInfo.FullName + ")至(" + dst_filename + ")發生錯誤.", e);
                        data.exceptionHandler(cex);
                        DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(cex);
                        GUICtrl.getInstance().agent_WriteException(cex);
                    }

                    // After an authorization failure, a copied or freshly encrypted file can
                    // remain at dst_filename, since nothing here removes it.
                    return -1;
                }

                try
                {
                    if (attrsCloner != null)
                    {
                        // Attributes are restored after authorizeFileEx has rewritten the file. A
                        // failure is only logged and does not change the result.
                        attrsCloner.CloneTo(dst_filename);
                    }
                }
                catch (Exception e)
                {
                    DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
                }



                //  WNJBAK
                if (DSShared.com.lanmeno.dsclient.property.config.ConfigListCtrl.getInstance().isBackupFile())
                {
                    // Backs up the authorized file under the WNJBAK setting; backupWnjbakFile logs
                    // its own errors.
                    backupWnjbakFile(dst_filename);
                }

            }
            catch (Exception e)
            {
                // Catches failures of isSecuFileEx, the copy and anything else in the outer block,
                // and wraps them with the source and destination paths.
                DSUIException ex = new DSUIException("授權檔案(" + fileInfo.FullName + ")至(" + dst_filename + ")發生錯誤.", e);
                data.exceptionHandler(ex);
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
                GUICtrl.getInstance().agent_WriteException(ex);
                return -1;
            }

            //  event_after_AuthorizeFile() 通知
            try
            {
                // The event runs only after a successful authorization. An exception from a
                // handler is logged but does not turn the result into an error.
                GUICtrl.getInstance().eventCtrl.event_after_AuthorizeFile(dst_filename);
            }
            catch (Exception e)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
                GUICtrl.getInstance().agent_WriteException(e);
            }

            // A null argument tells the IData that the operation finished without error.
            data.exceptionHandler(null);

            return 0;
        }
        /// <summary>
        /// Same flow as the role-only overload, except that the acl list is also handed to
        /// authorizeFileEx, which selects its acl-taking overload.
        /// </summary>
        public int authorizeFile_UserMode(IData data, FileInfo fileInfo, bool isSourceDecrypt, string dst, string privatekey, int[] role, int[] acl)
        {
            string dst_filename = "";
            if (isSourceDecrypt)
            {
                dst_filename = fileInfo.FullName;
            }
            else
            {
                // Outside the try, like in the other overloads, so an exception from
                // getDestFileInfo propagates to the caller.
                dst_filename = data.getDestFileInfo(dst).FullName;

                string strDstDir = "";

                //  產生目的目錄
                try
                {
                    strDstDir = data.getDestDirInfo(dst).FullName;
                    if (strDstDir != null && !Directory.Exists(strDstDir))
                    {
                        Directory.CreateDirectory(strDstDir);
                    }
                }
                catch (Exception e)
                {
                    DSUIException cex = new DSUIException("建立輸出目錄(" + strDstDir + ")時, 發生錯誤.", e);
                    data.exceptionHandler(cex);
                    DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(cex);
                    GUICtrl.getInstance().agent_WriteException(cex);
                    return -1;


                }
            }


            FileAttrsCloner attrsCloner = null;

            try
            {
                // Attributes are captured only when keepAuthorizeFileAttr is on, before any write
                // to the source.
                if (DSShared.com.lanmeno.dsclient.property.config.ConfigListCtrl.getInstance().keepAuthorizeFileAttr())
                {
                    attrsCloner = new FileAttrsCloner(fileInfo.FullName);
                }
            }
            catch (Exception e)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
            }

            bool isAvailableFile = true;
            string md5 = null;

            try
            {
                //  先看看是否密控檔案
                if (!GUICtrl.getInstance().getMINOZAInterface().isSecuFileEx(fileInfo.FullName))
                {
                    //  將它加密
                    isAvailableFile = false;
                    // A plaintext source is encrypted into dst_filename first, and its result code
                    // is returned as is when it is not 0.
                    int ret = encryptFile_UserMode(data, fileInfo, isSourceDecrypt, dst, privatekey);
                    if (ret != 0)
                    {
                        return ret;
                    }
                }
                else
                {
                    if (!isSourceDecrypt)
                    {
                        // An already-secure source is copied over any existing destination unless
                        // it is authorized in place.
                        File.Copy(fileInfo.FullName, dst_filename, true);
                    }
                }

                try
                {
                    if (isAvailableFile)
                    {
                        // Computed only for files that were already secure, from their decrypted
                        // content at the destination.
                        md5 = caclueEncFileMD5(dst_filename, privatekey);
                    }

                    //  最後將檔案授權
                    if (!GUICtrl.getInstance().getMINOZAInterface().authorizeFileEx(privatekey, dst_filename, dst_filename, role, acl, isAvailableFile, md5))
                    {
                        throw new DSUIException("授權檔案(" + fileInfo.FullName + ")至(" + dst_filename + ")發生錯誤，authorizeFileEx() 傳回值不是 true。");
                    }
                }
                catch (Exception e)
                {
                    if (e is DSUIException)
                    {
                        data.exceptionHandler(e);
                        DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
                        GUICtrl.getInstance().agent_WriteException(e);
                    }
                    else
                    {
                        DSUIException cex = new DSUIException("授權檔案(" + fileInfo.FullName + ")至(" + dst_filename + ")發生錯誤.", e);
                        data.exceptionHandler(cex);
                        DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(cex);
                        GUICtrl.getInstance().agent_WriteException(cex);
                    }

                    // Returns after reporting; no rollback of the encrypted or copied destination
                    // is done.
                    return -1;
                }

                try
                {
                    if (attrsCloner != null)
                    {
                        attrsCloner.CloneTo(dst_filename);
                    }
                }
                catch (Exception e)
                {
                    DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
                }




                //  WNJBAK
                if (DSShared.com.lanmeno.dsclient.property.config.ConfigListCtrl.getInstance().isBackupFile())
                {
                    // Backup is taken from the destination after authorization and attribute
                    // restore.
                    backupWnjbakFile(dst_filename);
                }

            }
            catch (Exception e)
            {
                DSUIException ex = new DSUIException("授權檔案(" + fileInfo.FullName + ")至(" + dst_filename + ")發生錯誤.", e);
                data.exceptionHandler(ex);
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
                GUICtrl.getInstance().agent_WriteException(ex);
                return -1;
            }

            //  event_after_AuthorizeFile() 通知
            try
            {
                // Handler exceptions are logged only; the method still returns 0.
                GUICtrl.getInstance().eventCtrl.event_after_AuthorizeFile(dst_filename);
            }
            catch (Exception e)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
                GUICtrl.getInstance().agent_WriteException(e);
            }

            data.exceptionHandler(null);

            return 0;
        }

        /// <summary>
        /// Also reports the role and acl lists the source carried before authorization. They are
        /// filled only when the source was already secure; after encrypting a plaintext source, or
        /// on an early failure, both stay null.
        /// </summary>
        public int authorizeFile_UserMode(IData data, FileInfo fileInfo, bool isSourceDecrypt, string dst, string privatekey, int[] role, int[] acl, out int[] old_role, out int[] old_acl)
        {
            // out parameters must be assigned before any return, including the early -1 paths
            // below.
            old_role = null;
            old_acl = null;
            string dst_filename = "";
            if (isSourceDecrypt)
            {
                dst_filename = fileInfo.FullName;
            }
            else
            {
                // As in the other overloads, this call is not guarded, so an exception here is not
                // passed to exceptionHandler.
                dst_filename = data.getDestFileInfo(dst).FullName;

                string strDstDir = "";

                //  產生目的目錄
                try
                {
                    strDstDir = data.getDestDirInfo(dst).FullName;
                    if (strDstDir != null && !Directory.Exists(strDstDir))
                    {
                        Directory.CreateDirectory(strDstDir);
                    }
                }
                catch (Exception e)
                {
                    DSUIException cex = new DSUIException("建立輸出目錄(" + strDstDir + ")時, 發生錯誤.", e);
                    data.exceptionHandler(cex);
                    DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(cex);
                    GUICtrl.getInstance().agent_WriteException(cex);
                    return -1;


                }
            }


            FileAttrsCloner attrsCloner = null;

            try
            {
                if (DSShared.com.lanmeno.dsclient.property.config.ConfigListCtrl.getInstance().keepAuthorizeFileAttr())
                {
                    // Captured only under the keepAuthorizeFileAttr setting.
                    attrsCloner = new FileAttrsCloner(fileInfo.FullName);
                }
            }
            catch (Exception e)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
            }

            bool isAvailableFile = true;
            string md5 = null;

            try
            {
                //  先看看是否密控檔案
                if (!GUICtrl.getInstance().getMINOZAInterface().isSecuFileEx(fileInfo.FullName))
                {
                    //  將它加密
                    isAvailableFile = false;
                    // A plaintext source has no earlier permissions, so old_role and old_acl
                    // remain null on this path.
                    int ret = encryptFile_UserMode(data, fileInfo, isSourceDecrypt, dst, privatekey);
                    if (ret != 0)
                    {
                        return ret;
                    }
                }
                else
                {
                    //  本來權限
                    old_role = GUICtrl.getInstance().getMINOZAInterface().getFileRoleList(fileInfo.FullName);
                    // Both lists are read from the source before it is copied or authorized. In
                    // place, the source and destination are one file, so reading after
                    // authorizeFileEx would return the new permissions instead.
                    old_acl = GUICtrl.getInstance().getMINOZAInterface().getFileAclList(fileInfo.FullName);


                    if (!isSourceDecrypt)
                    {
                        // Copied only for a separate destination, overwriting any file already
                        // there.
                        File.Copy(fileInfo.FullName, dst_filename, true);
                    }
                }

                try
                {
                    if (isAvailableFile)
                    {
                        // MD5 of the decrypted copy, needed only because the file was already
                        // secure.
                        md5 = caclueEncFileMD5(dst_filename, privatekey);
                    }

                    //  最後將檔案授權
                    if (!GUICtrl.getInstance().getMINOZAInterface().authorizeFileEx(privatekey, dst_filename, dst_filename, role, acl, isAvailableFile, md5))
                    {
                        throw new DSUIException("授權檔案(" + fileInfo.FullName + ")至(" + dst_filename + ")發生錯誤，authorizeFileEx() 傳回值不是 true。");
                    }
                }
                catch (Exception e)
                {
                    if (e is DSUIException)
                    {
                        data.exceptionHandler(e);
                        DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
                        GUICtrl.getInstance().agent_WriteException(e);
                    }
                    else
                    {
                        DSUIException cex = new DSUIException("授權檔案(" + fileInfo.FullName + ")至(" + dst_filename + ")發生錯誤.", e);
                        data.exceptionHandler(cex);
                        DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(cex);
                        GUICtrl.getInstance().agent_WriteException(cex);
                    }

                    // old_role and old_acl keep whatever was read before the failure.
                    return -1;
                }

                try
                {
                    if (attrsCloner != null)
                    {
                        // Restore failures are logged and ignored.
                        attrsCloner.CloneTo(dst_filename);
                    }
                }
                catch (Exception e)
                {
                    DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
                }




                //  WNJBAK
                if (DSShared.com.lanmeno.dsclient.property.config.ConfigListCtrl.getInstance().isBackupFile())
                {
                    // Optional WNJBAK copy of the authorized result.
                    backupWnjbakFile(dst_filename);
                }

            }
            catch (Exception e)
            {
                DSUIException ex = new DSUIException("授權檔案(" + fileInfo.FullName + ")至(" + dst_filename + ")發生錯誤.", e);
                data.exceptionHandler(ex);
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
                GUICtrl.getInstance().agent_WriteException(ex);
                return -1;
            }

            //  event_after_AuthorizeFile() 通知
            try
            {
                // A handler exception is logged and does not change the return value.
                GUICtrl.getInstance().eventCtrl.event_after_AuthorizeFile(dst_filename);
            }
            catch (Exception e)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
                GUICtrl.getInstance().agent_WriteException(e);
            }

            // Clears the error state on the IData after success.
            data.exceptionHandler(null);

            return 0;
        }

        /// <summary>
        /// Encrypts a plaintext file into dst_filename. The encrypted output goes to a temp path
        /// first, so the existing destination is replaced only after encryption succeeds. A source
        /// that is already secure is rejected. Attributes are captured unconditionally and restored
        /// onto the result.
        /// </summary>
        public int encryptFile_UserMode(IData data, FileInfo fileInfo, bool isSourceDecrypt, string dst, string privatekey)
        {
            string dst_filename = "";
            // In place, the plaintext source is the file that gets moved aside and replaced by its
            // encrypted form.
            if (isSourceDecrypt)
            {
                dst_filename = fileInfo.FullName;
            }
            else
            {
                // Not inside a try, so an exception from getDestFileInfo escapes to the caller.
                dst_filename = data.getDestFileInfo(dst).FullName;

                string strDstDir = "";

                //  產生目的目錄
                try
                {
                    strDstDir = data.getDestDirInfo(dst).FullName;
                    // A missing destination directory is created before anything is written.
                    if (strDstDir != null && !Directory.Exists(strDstDir))
                    {
                        Directory.CreateDirectory(strDstDir);
                    }
                }
                catch (Exception e)
                {
                    DSUIException cex = new DSUIException("建立輸出目錄(" + strDstDir + ")時, 發生錯誤.", e);
                    data.exceptionHandler(cex);
                    DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(cex);
                    GUICtrl.getInstance().agent_WriteException(cex);
                    return -1;


                }
            }


            //  產生暫存目的檔名
            string temp_filename = getConfigTempFilename();

            // Unlike authorization, attributes are always captured here. Failure to capture only
            // skips the restore.
            FileAttrsCloner attrsCloner = null;

            try
            {
                attrsCloner = new FileAttrsCloner(fileInfo.FullName);
            }
            catch (Exception e)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
            }

            //  加密檔案至 temp_filename
            try
            {
                // Encryption proceeds only for files the MINOZA interface does not report as
                // secure, so a file is not encrypted twice.
                if (!GUICtrl.getInstance().getMINOZAInterface().isSecuFileEx(fileInfo.FullName))
                {
                    // The MD5 of the plaintext is computed from the source and handed to
                    // encryptFileEx with the output path.
                    string md5 = DSShared.com.lanmeno.dsclient.util.DSClibInterface.getInstance().DSClib_GetFileMD5(fileInfo.FullName);

                    if (!GUICtrl.getInstance().getMINOZAInterface().encryptFileEx(privatekey, fileInfo.FullName, temp_filename, md5))
                    {
                        throw new DSUIException("加密檔案(" + fileInfo.FullName + ")至(" + temp_filename + ")錯誤，encryptFileEx() 傳回值不是 true。");
                    }
                }
                else
                {
                    // An already-secure source is an error for this operation; the catch below
                    // reports this message unchanged.
                    throw new DSUIException("檔案(" + fileInfo.FullName + ")並不是明文，無法執行加密動作。");
                }
            }
            catch (Exception e)
            {
                if (e is DSUIException)
                {
                    data.exceptionHandler(e);
                    DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
                    GUICtrl.getInstance().agent_WriteException(e);
                }
                else
                {
                    DSUIException cex = new DSUIException("加密檔案(" + fileInfo.FullName + ")至(" + temp_filename + ")發生錯誤.", e);
                    data.exceptionHandler(cex);
                    DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(cex);
                    GUICtrl.getInstance().agent_WriteException(cex);
                }

                // On failure the destination is untouched, because nothing has been moved yet.
                return -1;
            }

            //  備份本來檔案
            string src_filename = getBackupSrcFilename(dst_filename);

            // Moves the current destination aside rather than deleting it. If the next move fails,
            // the earlier file is still present under the ".src" name.
            try
            {
                if (File.Exists(dst_filename))
                {
                    File.Move(dst_filename, src_filename);
                }
            }
            catch (Exception e)
            {
                DSUIException ex = new DSUIException(@"無法加密檔案, 該檔案可能正被使用中. " + Environment.NewLine + "[移動檔案(" + dst_filename + ")至(" + src_filename + ")發生錯誤]", e);
                data.exceptionHandler(ex);
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
                GUICtrl.getInstance().agent_WriteException(ex);
                // The message says the file may be in use, the common reason a move of an open
                // file is refused.
                return -1;
            }

            //  搬移 temp_filename 至目的檔名
            try
            {
                // File.Move needs the target to be absent, which the preceding move ensures. If
                // this fails, the earlier content stays at src_filename and is not moved back.
                File.Move(temp_filename, dst_filename);
            }
            catch (Exception e)
            {
                DSUIException cex = new DSUIException("加密檔案-移動檔案(" + temp_filename + ")至(" + dst_filename + ")發生錯誤.", e);
                data.exceptionHandler(cex);
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(cex);
                GUICtrl.getInstance().agent_WriteException(cex);
                return -1;
            }

            try
            {
                if (attrsCloner != null)
                {
                    // Puts the source's attributes back on the new encrypted file; failures are
                    // logged only.
                    attrsCloner.CloneTo(dst_filename);
                }
            }
            catch (Exception ex)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
            }

            //  刪除本來檔案
            try
            {
                // The moved-aside file is deleted only after the new file is in place. Its
                // read-only bit is cleared first so File.Delete is not refused. Errors are
                // swallowed, so a leftover ".src" file may remain.
                if (File.Exists(src_filename))
                {
                    disableReadOnlyAttribute(src_filename);
                    File.Delete(src_filename);
                }
            }
            catch (Exception) { }



            //  WNJBAK
            if (DSShared.com.lanmeno.dsclient.property.config.ConfigListCtrl.getInstance().isBackupFile())
            {
                // WNJBAK backup of the newly encrypted destination, under the same setting used by
                // authorization.
                backupWnjbakFile(dst_filename);
            }


            //  Icon change call-back
            if (DSShared.com.lanmeno.dsclient.property.config.ConfigListCtrl.getInstance().enableIconChangeNotify())
            {
                // Not wrapped in a try, so an exception from iconChangeNotify reaches the caller
                // after the file has already been replaced.
                GUICtrl.getInstance().getMINOZAInterface().iconChangeNotify(dst_filename);
            }

            //  event_after_EncryptFile() 通知
            try
            {
                // The event fires after the file is in place; handler errors are logged and do not
                // affect the result.
                GUICtrl.getInstance().eventCtrl.event_after_EncryptFile(dst_filename);
            }
            catch (Exception e)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
                GUICtrl.getInstance().agent_WriteException(e);
            }


            // Signals success to the IData before returning 0.
            data.exceptionHandler(null);

            return 0;

        }

        /// <summary>
        /// Produces a plaintext copy at the destination. Secure files are decrypted with
        /// decryptFileEx, and other files are copied as they are, both through a temp path. It then
        /// follows the same move-aside, move-in, restore and delete sequence as encryption. It has
        /// no WNJBAK step.
        /// </summary>
        public int decryptFile_UserMode(IData data, FileInfo fileInfo, bool isSourceDecrypt, string dst, string privatekey)
        {
            string dst_filename = "";
            // In place, the decrypted output replaces the source unless the " - Dec" rename below
            // changes the destination name.
            if (isSourceDecrypt)
            {
                dst_filename = fileInfo.FullName;
            }
            else
            {
                // Computed outside the try, so errors from getDestFileInfo are not reported
                // through exceptionHandler.
                dst_filename = data.getDestFileInfo(dst).FullName;

                string strDstDir = "";

                //  產生目的目錄
                try
                {
                    strDstDir = data.getDestDirInfo(dst).FullName;
                    if (strDstDir != null && !Directory.Exists(strDstDir))
                    {
                        Directory.CreateDirectory(strDstDir);
                    }
                }
                catch (Exception e)
                {
                    DSUIException cex = new DSUIException("建立輸出目錄(" + strDstDir + ")時, 發生錯誤.", e);
                    data.exceptionHandler(cex);
                    DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(cex);
                    GUICtrl.getInstance().agent_WriteException(cex);
                    return -1;
                }
            }


            //  解密前是否需要加入 " - Dec" 後綴
            if (DSUI.com.lanmeno.dsclient.ui.property.DSSettingCtrl.getInstance().isProtectDecSource())
            {
                // With isProtectDecSource on, the output name gets " - Dec" before its extension.
                // For example, "C:\a\report.docx" becomes "C:\a\report - Dec.docx". In place, the
                // encrypted source is therefore left where it is and the plaintext is written
                // beside it.
                string file = Path.GetFileName(dst_filename);
                string file_without = Path.GetFileNameWithoutExtension(dst_filename);
                string file_ext = Path.GetExtension(dst_filename);

                // String.Replace substitutes every occurrence of the separator-plus-file-name in
                // the full path, not only the final segment.
                dst_filename = dst_filename.Replace(Path.DirectorySeparatorChar + file, Path.DirectorySeparatorChar + file_without + " - Dec" + file_ext);
            }


            //  產生暫存目的檔名
            string temp_filename = getConfigTempFilename();

            FileAttrsCloner attrsCloner = null;

            try
            {
                // Attributes are captured before decryption and applied to the plaintext result.
                attrsCloner = new FileAttrsCloner(fileInfo.FullName);
            }
            catch (Exception e)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
            }

            //  解密檔案至 temp_filename
            try
            {
                // Only files reported as secure are decrypted; plain files pass through unchanged,
                // so this operation does not fail on plaintext input.
                if (GUICtrl.getInstance().getMINOZAInterface().isSecuFileEx(fileInfo.FullName))
                {
                    GUICtrl.getInstance().getMINOZAInterface().decryptFileEx(privatekey, fileInfo.FullName, temp_filename);
                }
                else
                {
                    // The copy does not overwrite, which works because getConfigTempFilename
                    // returned a path that did not exist.
                    File.Copy(fileInfo.FullName, temp_filename);
                }
            }
            catch (Exception e)
            {
                DSUIException ex = new DSUIException("解密檔案(" + fileInfo.FullName + ")至(" + temp_filename + ")發生錯誤.", e);
                data.exceptionHandler(ex);
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
                GUICtrl.getInstance().agent_WriteException(ex);
                return -1;
            }

            //  備份本來檔案
            string src_filename = getBackupSrcFilename(dst_filename);

            try
            {
                if (File.Exists(dst_filename))
                {
                    // The existing destination, which is the encrypted source when decrypting in
                    // place without renaming, is moved aside before the plaintext takes its name.
                    File.Move(dst_filename, src_filename);
                }
            }
            catch (Exception e)
            {
                DSUIException ex = new DSUIException(@"無法解密檔案, 該檔案可能正被使用中. " + Environment.NewLine + "[移動檔案(" + dst_filename + ")至(" + src_filename + ")發生錯誤]", e);
                data.exceptionHandler(ex);
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
                GUICtrl.getInstance().agent_WriteException(ex);
                return -1;
            }

            //  搬移 temp_filename 至目的檔名
            try
            {
                // If this move fails, the earlier file remains under its ".src" name.
                File.Move(temp_filename, dst_filename);
            }
            catch (Exception e)
            {
                DSUIException ex = new DSUIException("解密檔案-移動檔案(" + temp_filename + ")至(" + dst_filename + ")發生錯誤.", e);
                data.exceptionHandler(ex);
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
                GUICtrl.getInstance().agent_WriteException(ex);
                return -1;
            }

            try
            {
                if (attrsCloner != null)
                {
                    // Restores the captured attributes onto the plaintext file; errors are only
                    // logged.
                    attrsCloner.CloneTo(dst_filename);
                }
            }
            catch (Exception ex)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
            }

            //  刪除本來檔案
            try
            {
                // Deletes the moved-aside original once the replacement is in place, after
                // clearing its read-only bit. Any failure is ignored.
                if (File.Exists(src_filename))
                {
                    disableReadOnlyAttribute(src_filename);
                    File.Delete(src_filename);
                }
            }
            catch (Exception) { }

            //  Icon change call-back
            if (DSShared.com.lanmeno.dsclient.property.config.ConfigListCtrl.getInstance().enableIconChangeNotify())
            {
                // Outside any try, so an exception here propagates after the decrypted file is
                // already in place.
                GUICtrl.getInstance().getMINOZAInterface().iconChangeNotify(dst_filename);
            }

            //  event_after_DecryptFile() 通知
            try
            {
                // Handler exceptions are logged only.
                GUICtrl.getInstance().eventCtrl.event_after_DecryptFile(dst_filename);
            }
            catch (Exception e)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
                GUICtrl.getInstance().agent_WriteException(e);
            }

            // Clears the error state on the IData to signal success.
            data.exceptionHandler(null);

            return 0;
        }

        /// <summary>
        /// Builds a free-view file with makeFreeViewFile, writing straight to the destination
        /// without a temp file or ".src" backup. The one-letter parameters are passed through
        /// unchanged: s and e become start and end dates, t the auxiliary integer, m the function
        /// string and p the auxiliary string.
        /// </summary>
        public int exchangeFile(IData data, FileInfo fileInfo, long s, long e, int t, string m, string p, SecuIDFile secuID, string dst, string privateKey, int acl, string wmTemplate)
        {
            string src = fileInfo.FullName;

            //  在 where 底下產生一個新的資料夾
            string dst_where = (secuID == null) ?
                dst : dst + Path.GetFileNameWithoutExtension(secuID.fileInfo.Name) + "\\";
            DirectoryInfo diNewDir = new DirectoryInfo(dst_where);
            // DirectoryInfo.Create is a no-op for an existing directory. This call is outside the
            // try, so its exceptions reach the caller.
            diNewDir.Create();

            //  新的檔案名稱
            string dst_filename = dst_where + fileInfo.Name;

            //  OUTPUT INFORMATION
            data.dstFilename = dst_filename;

            //  #########################################
            //  # 準備轉流通
            //  #########################################
            string pPrivateKey = privateKey;
            // A missing SecuIDFile passes a null SecuID to makeFreeViewFile.
            string pSecuID = (secuID == null) ? null : secuID.getSecuID();
            string pFunc = m;
            string pAuxStr = p;
            int pAuxInt = t;
            // Both dates come from GUtilCtrl.convertCToDateTime applied to the long values s and
            // e.
            DateTime sdate = DSShared.com.lanmeno.dsclient.util.GUtilCtrl.getInstance().convertCToDateTime(s);
            DateTime edate = DSShared.com.lanmeno.dsclient.util.GUtilCtrl.getInstance().convertCToDateTime(e);


            // Everything from the path check to the event is covered by this try, so any failure
            // ends in the catch below.
            try
            {

                //  若是內外銜接, 則當目標和來源相同則不能轉收發文!
                if (fileInfo.FullName.ToUpper() == dst_filename.ToUpper())
                {
                    // The comparison is case-insensitive through ToUpper, matching Windows paths.
                    // Writing over the source is refused because the existing destination is
                    // deleted before generation.
                    throw new DSUIException("目的檔路徑和來源檔相同, 無法執行轉換.( target:" + dst_filename + ")");
                }

                //  如果存在則先刪除 
                if (File.Exists(dst_filename))
                {
                    // An existing destination is deleted outright, with no ".src" backup, before
                    // generation.
                    File.Delete(dst_filename);
                }

                //  產生流通檔
                GUICtrl.getInstance().getMINOZAInterface().makeFreeViewFile(src, dst_filename, pPrivateKey, pSecuID, pFunc, pAuxStr, pAuxInt, sdate, edate, acl, wmTemplate);

                //  Icon change call-back
                if (DSShared.com.lanmeno.dsclient.property.config.ConfigListCtrl.getInstance().enableIconChangeNotify())
                {
                    // Icon notification happens inside the try here, so its failures are reported
                    // and return -1.
                    GUICtrl.getInstance().getMINOZAInterface().iconChangeNotify(dst_filename);
                }

                //  event_after_ExchangeFile() 通知
                try
                {
                    // A handler failure is caught locally and does not make the conversion fail.
                    GUICtrl.getInstance().eventCtrl.event_after_ExchangeFile(dst_filename);
                }
                catch (Exception ex)
                {
                    DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
                    GUICtrl.getInstance().agent_WriteException(ex);
                }

            }
            catch (Exception ex)
            {
                if (ex is DSUIException)
                {
                    data.exceptionHandler(ex);
                    DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
                    GUICtrl.getInstance().agent_WriteException(ex);
                }
                else
                {
                    DSUIException cex = new DSUIException("轉流通檔案(" + fileInfo.FullName + ")至(" + dst_filename + ")發生錯誤.", ex);
                    data.exceptionHandler(cex);
                    DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(cex);
                    GUICtrl.getInstance().agent_WriteException(cex);
                }

                // data.dstFilename was set before the try, so it holds the intended path even when
                // -1 is returned.
                return -1;
            }

            // Unlike the other operations, success does not call exceptionHandler(null).
            return 0;
        }


        /// <summary>
        /// Forwards to outofVaultDecrypt_UserMode with the same arguments and returns its result.
        /// </summary>
        public int outofVault_UserMode(IData data, FileInfo fileInfo, string dst, string privatekey, ref string dst_filename)
        {
            return outofVaultDecrypt_UserMode(data, fileInfo, dst, privatekey, ref dst_filename);
        }
        /// <summary>
        /// Takes a file out of the vault by copying the source bytes unchanged to the destination.
        /// It uses the usual move-aside and restore sequence, with no temp file. dst_filename is a
        /// ref so the caller learns the output path.
        /// </summary>
        public int outofVaultDecrypt_UserMode(IData data, FileInfo fileInfo, string dst, string privatekey, ref string dst_filename)
        {
            //  提供取出的檔案名稱參考
            dst_filename = "";

            // Assigned before any failure point, so the caller sees the intended path even on
            // error. An exception from getDestFileInfo itself propagates.
            dst_filename = data.getDestFileInfo(dst).FullName;

            //  建立輸出目錄
            string strDstDir = "";
            try
            {
                strDstDir = data.getDestDirInfo(dst).FullName;
                // The destination directory is created only when it is missing.
                if (strDstDir != null && !Directory.Exists(strDstDir))
                {
                    Directory.CreateDirectory(strDstDir);
                }
            }
            catch (Exception ex)
            {
                DSUIException cex = new DSUIException("建立輸出目錄(" + strDstDir + ")時, 發生錯誤.", ex);
                data.exceptionHandler(cex);
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(cex);
                GUICtrl.getInstance().agent_WriteException(cex);
                return -1;
            }




            FileAttrsCloner attrsCloner = null;

            try
            {
                // Attributes are captured unconditionally and later applied to the copy.
                attrsCloner = new FileAttrsCloner(fileInfo.FullName);
            }
            catch (Exception ex)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
            }

            //  備份本來檔案
            //  獲取一個不重覆的 src 檔案名稱
            string src_filename = getBackupSrcFilename(dst_filename);

            //  搬移 dst_filename 至 src_filename
            try
            {
                // An existing file at the destination is moved aside so the non-overwriting copy
                // below can succeed.
                if (File.Exists(dst_filename))
                {
                    File.Move(dst_filename, src_filename);
                }
            }
            catch (Exception ex)
            {
                DSUIException cex = new DSUIException(@"無法取出檔案, 該檔案可能正被使用中. " + Environment.NewLine + "[移動檔案(" + dst_filename + ")至(" + src_filename + ")發生錯誤]", ex);
                data.exceptionHandler(cex);
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(cex);
                GUICtrl.getInstance().agent_WriteException(cex);
                return -1;
            }

            //  複製原始檔至 dst_filename
            try
            {
                // If the copy fails, the earlier destination stays under its ".src" name.
                File.Copy(fileInfo.FullName, dst_filename);
            }
            catch (Exception ex)
            {
                DSUIException cex = new DSUIException("取出檔案-複製檔案(" + fileInfo.FullName + ")至(" + dst_filename + ")發生錯誤.", ex);
                data.exceptionHandler(cex);
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(cex);
                GUICtrl.getInstance().agent_WriteException(cex);
                return -1;
            }


            try
            {
                if (attrsCloner != null)
                {
                    // Attribute restore failures are only logged.
                    attrsCloner.CloneTo(dst_filename);
                }
            }
            catch (Exception e)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
            }

            //  刪除本來檔案
            try
            {
                // The moved-aside file is removed after clearing read-only; errors are ignored.
                if (File.Exists(src_filename))
                {
                    disableReadOnlyAttribute(src_filename);
                    File.Delete(src_filename);
                }
            }
            catch (Exception) { }




            //  Icon change call-back
            if (DSShared.com.lanmeno.dsclient.property.config.ConfigListCtrl.getInstance().enableIconChangeNotify())
            {
                // Outside a try, so an exception here reaches the caller after the copy has been
                // made.
                GUICtrl.getInstance().getMINOZAInterface().iconChangeNotify(dst_filename);
            }

            //  event_after_OutofVaultDecrypt() 通知
            try
            {
                // Handler exceptions are logged and do not change the result.
                GUICtrl.getInstance().eventCtrl.event_after_OutofVaultDecrypt(dst_filename);
            }
            catch (Exception e)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
                GUICtrl.getInstance().agent_WriteException(e);
            }

            // Signals success to the IData.
            data.exceptionHandler(null);

            return 0;
        }

        /// <summary>
        /// Takes a plaintext file out of the vault in encrypted form. It encrypts to a temp path
        /// with the source's MD5, then replaces the destination through the move-aside sequence. It
        /// follows encryptFile_UserMode except that it always uses the resolved destination, uses
        /// take-out messages, and has no WNJBAK step. A source that is already secure is rejected.
        /// </summary>
        public int outofVaultEncrypt_UserMode(IData data, FileInfo fileInfo, string dst, string privatekey, ref string dst_filename)
        {
            //  提供取出的檔案名稱參考
            dst_filename = "";

            // Set before any failure, so the ref argument holds the intended path even when -1 is
            // returned.
            dst_filename = data.getDestFileInfo(dst).FullName;

            //  建立輸出目錄
            string strDstDir = "";
            try
            {
                strDstDir = data.getDestDirInfo(dst).FullName;
                // A missing output directory is created first; failure returns -1 before any temp
                // file exists.
                if (strDstDir != null && !Directory.Exists(strDstDir))
                {
                    Directory.CreateDirectory(strDstDir);
                }
            }
            catch (Exception ex)
            {
                DSUIException cex = new DSUIException("建立輸出目錄(" + strDstDir + ")時, 發生錯誤.", ex);
                data.exceptionHandler(cex);
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(cex);
                GUICtrl.getInstance().agent_WriteException(cex);
                return -1;
            }


            //  產生暫存目的檔名
            string temp_filename = getConfigTempFilename();

            FileAttrsCloner attrsCloner = null;

            try
            {
                // Attribute snapshot taken from the plaintext source and applied to the encrypted
                // output.
                attrsCloner = new FileAttrsCloner(fileInfo.FullName);
            }
            catch (Exception ex)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
            }

            //  加密檔案至 temp_filename
            try
            {
                // Only plaintext sources are accepted; the MD5 of the plaintext goes to
                // encryptFileEx.
                if (!GUICtrl.getInstance().getMINOZAInterface().isSecuFileEx(fileInfo.FullName))
                {
                    string md5 = DSShared.com.lanmeno.dsclient.util.DSClibInterface.getInstance().DSClib_GetFileMD5(fileInfo.FullName);

                    if (!GUICtrl.getInstance().getMINOZAInterface().encryptFileEx(privatekey, fileInfo.FullName, temp_filename, md5))
                    {
                        throw new DSUIException("加密檔案(" + fileInfo.FullName + ")至(" + temp_filename + ")錯誤，encryptFileEx() 傳回值不是 true。");
                    }
                }
                else
                {
                    // Already-secure input is reported with this message unchanged by the catch
                    // below.
                    throw new DSUIException("檔案(" + fileInfo.FullName + ")並不是明文，無法執行取出動作。");
                }
            }
            catch (Exception e)
            {
                if (e is DSUIException)
                {
                    data.exceptionHandler(e);
                    DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
                    GUICtrl.getInstance().agent_WriteException(e);
                }
                else
                {
                    DSUIException cex = new DSUIException("取出檔案(" + fileInfo.FullName + ")至(" + temp_filename + ")發生錯誤.", e);
                    data.exceptionHandler(cex);
                    DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(cex);
                    GUICtrl.getInstance().agent_WriteException(cex);
                }

                return -1;
            }

            //  備份本來檔案
            //  獲取一個不重覆的 src 檔案名稱
            string src_filename = getBackupSrcFilename(dst_filename);

            //  搬移 dst_filename 至 src_filename
            try
            {
                // The current destination is moved aside so the temp file can take its name.
                if (File.Exists(dst_filename))
                {
                    File.Move(dst_filename, src_filename);
                }
            }
            catch (Exception e)
            {
                DSUIException ex = new DSUIException(@"無法取出檔案, 該檔案可能正被使用中. " + Environment.NewLine + "[移動檔案(" + dst_filename + ")至(" + src_filename + ")發生錯誤]", e);
                data.exceptionHandler(ex);
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
                GUICtrl.getInstance().agent_WriteException(ex);
                return -1;
            }

            //  搬移 temp_filename 至目的檔名
            try
            {
                // Requires the destination name to be free, which the previous step ensures.
                File.Move(temp_filename, dst_filename);
            }
            catch (Exception e)
            {
                DSUIException cex = new DSUIException("取出檔案-移動檔案(" + temp_filename + ")至(" + dst_filename + ")發生錯誤.", e);
                data.exceptionHandler(cex);
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(cex);
                GUICtrl.getInstance().agent_WriteException(cex);
                return -1;
            }

            try
            {
                if (attrsCloner != null)
                {
                    // Restores the source's attributes on the encrypted result; failures are
                    // logged only.
                    attrsCloner.CloneTo(dst_filename);
                }
            }
            catch (Exception ex)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
            }

            //  刪除本來檔案
            try
            {
                // Read-only is cleared before deletion; any failure leaves the ".src" file and is
                // ignored.
                if (File.Exists(src_filename))
                {
                    disableReadOnlyAttribute(src_filename);
                    File.Delete(src_filename);
                }
            }
            catch (Exception) { }


            //  Icon change call-back
            if (DSShared.com.lanmeno.dsclient.property.config.ConfigListCtrl.getInstance().enableIconChangeNotify())
            {
                // An exception from iconChangeNotify is not caught here.
                GUICtrl.getInstance().getMINOZAInterface().iconChangeNotify(dst_filename);
            }

            //  event_after_OutofVaultEncrypt() 通知
            try
            {
                // Handler exceptions are logged without affecting the return value.
                GUICtrl.getInstance().eventCtrl.event_after_OutofVaultEncrypt(dst_filename);
            }
            catch (Exception e)
            {
                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(e);
                GUICtrl.getInstance().agent_WriteException(e);
            }

            // Signals success to the IData before returning 0.
            data.exceptionHandler(null);

            return 0;
        }
    }
}
