/*
 * Wraps an optional inner shell progress sink, forwarding each callback to it and then applying
 * vault and mass-operation rules of its own. PreMoveItem and PreCopyItem throw an access-denied
 * COMException when an item would leave a vault path. PreCopyItem and PreDeleteItem also throw
 * when the broker reports that the mass-operation limit is reached, and each denial leaves its
 * localized text in CancelMsg. PostMoveItem and PostCopyItem decrypt secured files that arrive in
 * a vault path from outside, replacing them in place. Renames, moves and copies are logged to
 * FileLog when they succeed, and deletes are logged before they happen.
 */
using System;
using File = System.IO.File;
using LorviTo.OverlayIcon;
using LorviTo.ContextMenu;
using System.Runtime.InteropServices;
using MINOZA;
using System.IO;
namespace LorviTo.FileOP
{
    /// <summary>
    /// StartOperations and FinishOperations have no try block; every other callback catches and
    /// logs its own exceptions. Only the denials raised in PreMoveItem, PreCopyItem and
    /// PreDeleteItem are rethrown, so the shell sees E_ACCESS_DENIED, while a failure in logging or
    /// decryption does not abort the operation.
    /// </summary>
    class ObleviaFileOperationProgressSink
        : IFileOperationProgressSink
    {
        /// <summary>
        /// HRESULT carried by the COMException that denies a move, copy or delete; unchecked is
        /// needed because the literal is larger than int.MaxValue.
        /// </summary>
        const int E_ACCESS_DENIED = unchecked((int)0x80070005);
        const int FILE_ATTRIBUTE_DIRECTORY = 0x00000010;
        /// <summary>
        /// Mask passed to GetAttributes in IsDirectory; since only this bit is requested, the
        /// returned value holds at most this bit.
        /// </summary>
        const uint SFGAO_FOLDER = 0x20000000;

        /// <summary>
        /// Optional inner sink set through SetRealSink; while it is null, each callback only does
        /// this class's own work.
        /// </summary>
        IFileOperationProgressSink mRealSink;
        /// <summary>
        /// Localized reason for the most recent denial, stored just before the COMException is
        /// thrown; no callback here clears it.
        /// </summary>
        string mCancelMsg = null;

        /// <summary>
        /// Treats zero and each listed success code as success, tracing the name of every non-zero
        /// one. Any other value logs a warning with the operation name and item path and returns
        /// false, and the caller then skips its FileLog entry. For example, 0x00270008 returns
        /// true, while 0x80070005 is logged and returns false.
        /// </summary>
        private bool is_hresult_ok(uint hr, string op, IShellItem item)
        {
            if (hr == 0)
            {
                return true;
            }
            if (hr == 0x00270001)
            {
                DebugMgr.Trace("HRESULT=YES");
                return true;
            }
            if (hr == 0x00270003)
            {
                DebugMgr.Trace("HRESULT=NOT_HANDLED");
                return true;
            }
            if (hr == 0x00270004)
            {
                DebugMgr.Trace("HRESULT=USER_RETRY");
                return true;
            }
            if (hr == 0x00270005)
            {
                DebugMgr.Trace("HRESULT=USER_IGNORED");
                return true;
            }
            if (hr == 0x00270006)
            {
                DebugMgr.Trace("HRESULT=MERGE");
                return true;
            }
            if (hr == 0x00270008)
            {
                DebugMgr.Trace("HRESULT=DONT_PROCESS_CHILDREN");
                return true;
            }
            if (hr == 0x0027000A)
            {
                DebugMgr.Trace("HRESULT=ALREADY_DONE");
                return true;
            }
            if (hr == 0x0027000B)
            {
                DebugMgr.Trace("HRESULT=PENDING");
                return true;
            }
            if (hr == 0x0027000C)
            {
                DebugMgr.Trace("HRESULT=KEEP_BOTH");
                return true;
            }
            if (hr == 0x0027000D)
            {
                DebugMgr.Trace("HRESULT=CLOSE_PROGRAM");
                return true;
            }
            DebugMgr.Warning("HRESULT=0x{0:X8}, OP={1}, filename={2}", hr, op, GetFileName(item));
            return false;
        }


        /// <summary>
        /// GetDisplayName hands back COM task memory, so the buffer is freed right after it is
        /// copied into a managed string.
        /// </summary>
        public static string GetFileName(IShellItem item)
        {
            IntPtr ptr = IntPtr.Zero;
            item.GetDisplayName(SIGDN.FILESYSPATH, out ptr);
            string name = Marshal.PtrToStringAuto(ptr);
            Marshal.FreeCoTaskMem(ptr);
            return name;
        }

        /// <summary>
        /// Only the folder bit is requested, so the comparison is true exactly when the item
        /// reports that bit.
        /// </summary>
        public static bool IsDirectory(IShellItem item)
        {
            uint sfgao = 0;
            item.GetAttributes(SFGAO_FOLDER, out sfgao);
            return (sfgao == SFGAO_FOLDER);
        }

        /// <summary>
        /// Replaces the last path segment of fullname with name and keeps the trailing backslash.
        /// For example, C:\v\a.doc with de_a.doc gives C:\v\de_a.doc, and a path without a
        /// backslash yields name alone.
        /// </summary>
        private string GetSiblingPath(string fullname, string name)
        {
            int lastidx = fullname.LastIndexOf("\\");
            if (lastidx == -1)
            {
                return name;
            }
            else
            {
                return fullname.Substring(0, lastidx + 1) + name;
            }
        }

        /// <summary>
        /// Callbacks reach the inner sink only after this has been set.
        /// </summary>
        public void SetRealSink(IFileOperationProgressSink realSink)
        {
            mRealSink = realSink;
        }

        /// <summary>
        /// Unlike most callbacks here, this one and FinishOperations have no try block, so an
        /// exception from the inner sink reaches the caller.
        /// </summary>
        public void StartOperations()
        {
            DebugMgr.Info("StartOperations()");
            if (mRealSink != null)
            {
                mRealSink.StartOperations();
            }
        }

        /// <summary>
        /// Holds null until a denial sets it.
        /// </summary>
        public string CancelMsg
        {
            get { return mCancelMsg; }
            set { mCancelMsg = value; }
        }

        public void FinishOperations(uint hrResult)
        {
            if (mRealSink != null)
            {
                mRealSink.FinishOperations(hrResult);
            }
        }

        public void PreRenameItem(uint dwFlags, IShellItem psiItem, string pszNewName)
        {
            try
            {
                if (mRealSink != null)
                {
                    mRealSink.PreRenameItem(dwFlags, psiItem, pszNewName);
                }

            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
            }
        }

        public void PostRenameItem(uint dwFlags,
            IShellItem psiItem,
            string pszNewName,
            uint hrRename,
            IShellItem psiNewlyCreated)
        {
            try
            {
                if (mRealSink != null)
                {
                    mRealSink.PostRenameItem(dwFlags, psiItem, pszNewName, hrRename,
                            psiNewlyCreated);
                }
                // The rename is logged only when hrRename counts as success; psiNewlyCreated
                // supplies the new path.
                if (this.is_hresult_ok(hrRename, "PostRenameItem", psiItem))
                {
                    FileLog.OnRenamePath(GetFileName(psiItem), GetFileName(psiNewlyCreated));
                }
            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
            }
        }

        #region 移動

        /// <summary>
        /// Denies a move whose source is in a vault path and whose destination folder is not. Every
        /// other combination passes, and PostMoveItem handles a move into a vault from outside.
        /// </summary>
        public void PreMoveItem(uint dwFlags,
            IShellItem psiItem,
            IShellItem psiDestinationFolder,
            string pszNewName)
        {
            // Marks that the exception came from the vault check, so the catch rethrows it while
            // swallowing any other error, such as one from the inner sink or a path lookup.
            bool denied = false;
            try
            {
                if (mRealSink != null)
                {
                    mRealSink.PreMoveItem(dwFlags, psiItem, psiDestinationFolder, pszNewName);
                }

                string dstpath = GetFileName(psiDestinationFolder);
                string srcpath = GetFileName(psiItem);
                if (Vault.IsVaultPath(srcpath) && !Vault.IsVaultPath(dstpath))
                {

                    DebugMgr.Trace("PreMoveItem::{0} to {1} IsVaultPath 路徑，不處理",
                        srcpath, dstpath);
                    // The message is stored before throwing, so CancelMsg already holds it when
                    // the shell receives the failure.
                    mCancelMsg = Constants.MSG_VAULT_PROTECTION[DSRuntime.LocaleId];
                    DebugMgr.Warning(this.ToString());
                    denied = true;
                    // COM interop returns E_ACCESS_DENIED, the HRESULT of this exception, to the
                    // shell as the result of this callback.
                    throw new COMException("Vault protection", E_ACCESS_DENIED);
                }

            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
                if (denied)
                {
                    throw;
                }
            }

        }

        public void PostMoveItem(uint dwFlags, IShellItem psiItem, IShellItem psiDestinationFolder,
            string pszNewName, uint hrMove, IShellItem psiNewlyCreated)
        {
            try
            {
                if (mRealSink != null)
                {
                    mRealSink.PostMoveItem(dwFlags, psiItem, psiDestinationFolder,
                        pszNewName, hrMove, psiNewlyCreated);
                }

                if (this.is_hresult_ok(hrMove, "PostMoveItem", psiItem))
                {
                    FileLog.OnRenamePath(GetFileName(psiItem), GetFileName(psiNewlyCreated));

                }


                // Here dstpath is the destination folder, not the moved file; the file's path is
                // built below from the folder and the source's file name.
                string dstpath = GetFileName(psiDestinationFolder);
                string srcpath = GetFileName(psiItem);

                DebugMgr.Trace("PostMoveItem {0} to {1}", srcpath, dstpath);
                if (!Vault.IsVaultPath(srcpath) && Vault.IsVaultPath(dstpath))
                {


                    string orgdstpath = dstpath;
                    string filename = Path.GetFileName(srcpath);
                    dstpath = dstpath + "\\" + filename;
                    DebugMgr.Trace("{0} to {1} ,To VaultPath 路徑", srcpath, dstpath);
                    if (FileFormat.IsSecuFileEx(dstpath))
                    {
                        // For example, moving C:\src\a.doc into D:\vault gives dstpath
                        // D:\vault\a.doc and the temporary decrypted file D:\vault\de_a.doc.
                        string tempname = "de_" + Path.GetFileName(srcpath);
                        orgdstpath = orgdstpath + "\\" + tempname;
                        DebugMgr.Trace("dst{0} to temp{1} ", dstpath, orgdstpath);
                         // DecryptFileEx writes the decrypted content to the temporary path. When
                         // it returns false or that file is missing, the method returns and the
                         // moved file stays as it is.
                         bool necessary = FileFormat.DecryptFileEx(DSRuntime.PrivateKey, dstpath, orgdstpath,
                              DSRuntime.AllowConvertDefaultPrivateKey);
                        DebugMgr.Trace("dst{0} to temp{1} ", dstpath, orgdstpath);
                        DebugMgr.Trace(@"DecryptFileEx necessary:{0}", necessary);
                        if (!necessary || !File.Exists(orgdstpath))
                        {
                            return;
                        }
                        // Attributes and timestamps of the moved file are captured before it is
                        // deleted, so the decrypted replacement can take them over.
                        System.IO.FileInfo finfo = new System.IO.FileInfo(dstpath);

                        System.IO.FileAttributes attribute = finfo.Attributes;
                        DateTime creationTime = finfo.CreationTime;
                        DateTime lastAccessTime = finfo.LastAccessTime;
                        DateTime lastWriteTime = finfo.LastWriteTime;
                        // File.Delete throws on a read-only file, so the flag is cleared first;
                        // the saved attribute value restores it on the replacement.
                        if ((attribute & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                        {
                            FileAttributes mustattiiutesss = attribute & ~FileAttributes.ReadOnly;
                            finfo.Attributes = mustattiiutesss;
                            DebugMgr.Trace("Remove ReadOnly:{0}", dstpath);
                        }
                        File.Delete(dstpath);
                        DebugMgr.Trace("Delete file:{0} ", dstpath);
                        // Waits 100 ms after the delete before the decrypted file is moved onto
                        // the freed name.
                        System.Threading.Thread.Sleep(100);
                        File.Move(orgdstpath, dstpath);
                        System.IO.FileInfo finfo2 = new System.IO.FileInfo(dstpath);
                        finfo2.CreationTime = creationTime;
                        finfo2.LastAccessTime = lastAccessTime;
                        finfo2.LastWriteTime = lastWriteTime;
                        finfo2.Attributes = attribute;

                        // This check only traces whether the replaced file still reads as secured;
                        // its outcome changes nothing.
                        if (FileFormat.IsSecuFileEx(dstpath))
                        {
                            DebugMgr.Trace("IsSecuFileEx:{0}", dstpath);
                        }
                        else
                        {
                            DebugMgr.Trace("NotSecuFileEx:{0}", dstpath);
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
            }
        }
        #endregion

        #region 複製
        /// <summary>
        /// Applies the same vault-exit denial as PreMoveItem. It then checks copies that do not
        /// involve a .wnjbk folder against the broker's mass-copy limit, and a refused check denies
        /// the copy with a localized message.
        /// </summary>
        public void PreCopyItem(uint dwFlags, IShellItem psiItem, IShellItem psiDestinationFolder,
            string pszNewName)
        {
            bool denied = false;
            try
            {
                if (mRealSink != null)
                {
                    mRealSink.PreCopyItem(dwFlags, psiItem, psiDestinationFolder, pszNewName);
                }

                string dstpath = GetFileName(psiDestinationFolder);
                string srcpath = GetFileName(psiItem);
                if (Vault.IsVaultPath(srcpath) && !Vault.IsVaultPath(dstpath))
                {

                    DebugMgr.Trace("PreCopyItem::{0} to {1}IsVaultPath 路徑，不處理",
                        srcpath, dstpath);

                    mCancelMsg = Constants.MSG_VAULT_PROTECTION[DSRuntime.LocaleId];
                    DebugMgr.Warning(this.ToString());
                    denied = true;
                    throw new COMException("Vault protection", E_ACCESS_DENIED);
                }
                // Sources inside a .wnjbk folder, and destinations that are one, skip the
                // mass-copy check; the vault check above has already run for them.
                if (srcpath.Contains(@"\.wnjbk\") || dstpath.EndsWith(@"\.wnjbk"))
                {
                    return;//這是系統檔案，不檢查。
                }
                string ret_errmsg = null;
                // The broker can return both a verdict and a message; the message is logged
                // whether or not the copy is allowed.
                bool check_mass_result = D_InterfaceBroker.DS_CanMassCopyFiles(ref ret_errmsg);
                if (ret_errmsg != null)
                {
                    FileLog.SystemLog(SystemLogLevel.WARNING, ret_errmsg);
                }

                if (!check_mass_result)
                {
                    mCancelMsg = ObleviaFileOperationProgressSinkLang.AlertMassCopyFiles;
                    DebugMgr.Warning(this.ToString());
                    denied = true;
                    throw new COMException(ObleviaFileOperationProgressSinkLang.ComCopyAlert, E_ACCESS_DENIED);
                }


            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
                if (denied)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Decrypts secured copies that arrive in a vault from outside, in the same way as
        /// PostMoveItem. It then logs a successful copy as a directory or file entry and queues an
        /// icon refresh for copies to non-fixed drives.
        /// </summary>
        public void PostCopyItem(uint dwFlags, IShellItem psiItem, IShellItem psiDestinationFolder,
            string pszNewName, uint hrCopy, IShellItem psiNewlyCreated)
        {
            try
            {
                if (mRealSink != null)
                {
                    mRealSink.PostCopyItem(dwFlags, psiItem, psiDestinationFolder, pszNewName,
                        hrCopy, psiNewlyCreated);
                }
                // A copy that produced no item has nothing to decrypt or log, so the method stops
                // after forwarding.
                if (psiNewlyCreated == null)
                {
                    DebugMgr.Info("[PostCopyItem] (psiNewlyCreated == null)");
                    return;
                }
                string srcpath = GetFileName(psiItem);
                // Unlike PostMoveItem, this uses the newly created item's path, which already
                // ends in the copy's name.
                string dstpath = GetFileName(psiNewlyCreated);

                if (!Vault.IsVaultPath(srcpath) && Vault.IsVaultPath(dstpath))
                {
                    string orgdstpath = dstpath;
                    DebugMgr.Trace("{0} to {1} ,To VaultPath 路徑", srcpath, dstpath);
                    if (FileFormat.IsSecuFileEx(dstpath))
                    {
                        string tempname = "de_" + Path.GetFileName(srcpath);
                        // GetSiblingPath is needed because dstpath is already the full file path;
                        // for example, D:\vault\a.doc with source a.doc gives D:\vault\de_a.doc.
                        orgdstpath = GetSiblingPath(orgdstpath, tempname);
                        DebugMgr.Trace("dst{0} to temp{1} ", dstpath, orgdstpath);
                       bool necessary = FileFormat.DecryptFileEx(DSRuntime.PrivateKey, dstpath, orgdstpath,
                              DSRuntime.AllowConvertDefaultPrivateKey);
                        DebugMgr.Trace("dst{0} to temp{1} ", dstpath, orgdstpath);
                        DebugMgr.Trace(@"DecryptFileEx necessary:{0}", necessary);
                        // The encrypted copy is replaced only by a decrypted file that was written.
                        if (necessary && File.Exists(orgdstpath))
                        {
                            System.IO.FileInfo finfo = new System.IO.FileInfo(dstpath);

                            System.IO.FileAttributes attribute = finfo.Attributes;
                            DateTime creationTime = finfo.CreationTime;
                            DateTime lastAccessTime = finfo.LastAccessTime;
                            DateTime lastWriteTime = finfo.LastWriteTime;
                            if ((attribute & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                            {
                                FileAttributes mustattiiutesss = attribute & ~FileAttributes.ReadOnly;
                                finfo.Attributes = mustattiiutesss;
                                DebugMgr.Trace("Remove ReadOnly:{0}", dstpath);
                            }
                            File.Delete(dstpath);
                            DebugMgr.Trace("Delete file:{0} ", dstpath);
                            System.Threading.Thread.Sleep(100);
                            File.Move(orgdstpath, dstpath);
                            System.IO.FileInfo finfo2 = new System.IO.FileInfo(dstpath);
                            finfo2.CreationTime = creationTime;
                            finfo2.LastAccessTime = lastAccessTime;
                            finfo2.LastWriteTime = lastWriteTime;
                            finfo2.Attributes = attribute;

                            DebugMgr.Trace("Move file:{0} to {1} ", orgdstpath, dstpath);
                            IconUpdater.ShellNotify(dstpath, true);
                            if (FileFormat.IsSecuFileEx(dstpath))
                            {
                                DebugMgr.Trace("IsSecuFileEx:{0}", dstpath);
                            }
                            else
                            {
                                DebugMgr.Trace("NotSecuFileEx:{0}", dstpath);
                            }
                        }

                    }
                }
                // dstpath is the newly created item's path, so the ".wnjbk" suffix test sees the
                // copy's own name.
                if (srcpath.Contains(@"\.wnjbk\") || dstpath.EndsWith(@"\.wnjbk"))
                {
                    return;//這是系統檔案，不檢查。
                }

          

                // The copy is logged only when hrCopy counts as success; the .wnjbk return above
                // has already skipped logging for those paths.
                if (this.is_hresult_ok(hrCopy, "PostCopyItem", psiItem))
                {
                    if (IsDirectory(psiItem))
                    {
                        DebugMgr.Info("[複製目錄]src={0}, dst={1}", srcpath, dstpath);
                        FileLog.LogDir(FileLogOpCode.CopyAction,
                            srcpath,
                            dstpath
                        );

                    }
                    else
                    {
                        DebugMgr.Info("[複製檔案]src={0}, dst={1}", srcpath, dstpath);
                        FileLog.Log(FileLogOpCode.CopyAction,
                            srcpath,
                            dstpath
                        );


                        // FileChangeListener watches every fixed drive, so only copies to other
                        // drives are queued for an icon refresh here.
                        if (!DSRuntime.IsFixedDisk(dstpath))
                        {
                            DebugMgr.Trace("非本地磁碟機，沒有FileSystemWatcher協助，故需要從這裡觸發一下Refresh Icon.");
                            FileChangeListener.GetInstance().RefreshIconQueue(dstpath);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
            }
        }
        #endregion

        #region 刪除
        /// <summary>
        /// Walks the tree under dir and writes a delete entry for every subdirectory and file
        /// beneath it, but not for dir itself; a folder ending in .wnjbk is skipped together with
        /// its contents. While check_mass_result is true, each entry also consults the broker's
        /// mass-delete limit. Once it turns false no further checks are made, but entries are still
        /// logged, and the false value reaches the caller through the ref parameter.
        /// </summary>
        private void DeleteDir(string dir, ref bool check_mass_result)
        {
            if (dir.EndsWith(@"\.wnjbk"))
            {
                return;//這是系統檔案，不檢查。
            }

            System.IO.DirectoryInfo folder = new System.IO.DirectoryInfo(dir);
            string ErrMsg = null;
            // Each subdirectory is logged before the walk recurses into it, and a folder's files
            // are logged after all of its subdirectories.
            foreach (System.IO.DirectoryInfo subfolder in folder.GetDirectories())
            {
                if (check_mass_result)
                {
                    check_mass_result = D_InterfaceBroker.DS_CanMassDeleteFiles(ref ErrMsg);
                    if (ErrMsg != null)
                    {
                        FileLog.SystemLog(SystemLogLevel.ALERT, ErrMsg);
                    }
                }
                DebugMgr.Info("[刪除目錄]src={0}", subfolder.FullName);
                FileLog.LogDir(FileLogOpCode.DeleteEvent,
                  subfolder.FullName,
                 null
                  );
                DeleteDir(subfolder.FullName, ref check_mass_result);
            }

            foreach (System.IO.FileInfo filename in folder.GetFiles())
            {
                if (check_mass_result)
                {
                    check_mass_result = D_InterfaceBroker.DS_CanMassDeleteFiles(ref ErrMsg);
                    if (ErrMsg != null)
                    {
                        FileLog.SystemLog(SystemLogLevel.ALERT, ErrMsg);
                    }
                }
                DebugMgr.Info("[刪除檔案]src={0}", filename.FullName);
                FileLog.Log(FileLogOpCode.DeleteEvent,
                    filename.FullName,
                    null
                    );
            }

        }
        /// <summary>
        /// Asks the broker whether another delete is allowed, denies the delete with
        /// E_ACCESS_DENIED on refusal, and otherwise logs it before it happens. Paths inside or
        /// ending in .wnjbk are neither checked nor logged.
        /// </summary>
        public void PreDeleteItem(uint dwFlags, IShellItem psiItem)
        {

            bool denied = false;
            try
            {
                if (mRealSink != null)
                {
                    mRealSink.PreDeleteItem(dwFlags, psiItem);
                }
                string fullname = GetFileName(psiItem);
                if (fullname.Contains(@"\.wnjbk\") || fullname.EndsWith(@"\.wnjbk"))
                {
                    return;//這是系統檔案，不檢查。
                }
                string ErrMsg = null;
                bool check_mass_result = D_InterfaceBroker.DS_CanMassDeleteFiles(ref ErrMsg);
                if (ErrMsg != null)
                {
                    FileLog.SystemLog(SystemLogLevel.ALERT, ErrMsg);
                    // When the broker returns a message, it is logged and a log sync is triggered
                    // as well.
                    D_InterfaceBroker.DS_TriggerSyncLog();
                }
                if (!check_mass_result)
                {
                    mCancelMsg = ObleviaFileOperationProgressSinkLang.AlertMassDeleteFiles;
                    DebugMgr.Warning("已達刪除檔案上限。\n請稍後再試，或洽系統管理員。");
                    denied = true;
                    throw new COMException(ObleviaFileOperationProgressSinkLang.ComDeleteAlert, E_ACCESS_DENIED);
                }
                if (IsDirectory(psiItem))
                {
                    DebugMgr.Info("[刪除目錄]src={0}", fullname);
                    FileLog.LogDir(FileLogOpCode.DeleteEvent,
                          fullname,
                         null
                          );

                    // Only when dwFlags has bit 0x80 set are the folder's contents walked and
                    // logged one by one; otherwise only the folder entry is written.
                    if ((dwFlags & 0x00000080) != 0)
                    {

                        // The walk uses its own flag, so a limit reached inside the tree only
                        // stops further broker checks during the walk and never denies this
                        // delete.
                        bool check_mass_result_folder = true;
                        DeleteDir(fullname, ref check_mass_result_folder);

                    }
                }
                else
                {

                    DebugMgr.Info("[刪除檔案]src={0}", fullname);
                    FileLog.Log(FileLogOpCode.DeleteEvent, fullname, null);
                }
            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
                if (denied)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Only forwards to the inner sink; the deletion was already logged in PreDeleteItem.
        /// </summary>
        public void PostDeleteItem(uint dwFlags, IShellItem psiItem,
            uint hrDelete, IShellItem psiNewlyCreated)
        {
            try
            {
                if (mRealSink != null)
                {
                    mRealSink.PostDeleteItem(dwFlags, psiItem, hrDelete, psiNewlyCreated);
                }

            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
            }
        }

        #endregion

        #region 新增檔案
        /// <summary>
        /// New-item callbacks only forward to the inner sink; new items are neither checked nor
        /// logged.
        /// </summary>
        public void PreNewItem(uint dwFlags, IShellItem psiDestinationFolder, string pszNewName)
        {
            try
            {
                if (mRealSink != null)
                {
                    mRealSink.PreNewItem(dwFlags, psiDestinationFolder, pszNewName);
                }
            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
            }
        }

        public void PostNewItem(uint dwFlags, IShellItem psiDestinationFolder, string pszNewName, string pszTemplateName, uint dwFileAttributes, uint hrNew, IShellItem psiNewItem)
        {
            try
            {
                if (mRealSink != null)
                {
                    mRealSink.PostNewItem(dwFlags,
                        psiDestinationFolder, pszNewName,
                        pszTemplateName, dwFileAttributes,
                        hrNew, psiNewItem);
                }
            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
            }
        }
        #endregion
        /// <summary>
        /// This and the timer callbacks below only forward to the inner sink and swallow its
        /// exceptions.
        /// </summary>
        public void UpdateProgress(uint iWorkTotal, uint iWorkSoFar)
        {
            try
            {
                if (mRealSink != null)
                {
                    mRealSink.UpdateProgress(iWorkTotal, iWorkSoFar);
                }
            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
            }
        }

        public void ResetTimer()
        {
            try
            {
                if (mRealSink != null)
                {
                    mRealSink.ResetTimer();
                }
            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
            }
        }

        public void PauseTimer()
        {
            try
            {
                if (mRealSink != null)
                {
                    mRealSink.PauseTimer();
                }
            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
            }
        }

        public void ResumeTimer()
        {
            try
            {
                if (mRealSink != null)
                {
                    mRealSink.ResumeTimer();
                }
            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
            }
        }


    }

    /// <summary>
    /// Localized denial strings; every array is indexed by DSRuntime.LocaleId, so their order must
    /// follow that id's numbering and the id must lie from 0 to 4.
    /// </summary>
    class ObleviaFileOperationProgressSinkLang
    {
        /// <summary>
        /// Texts stored in CancelMsg when a copy or delete is denied.
        /// </summary>
        private static string[] mAlertMassCopyFiles = {
                           "Maximum number of copied files has been reached.\nPlease try again later or contact your system administrator.",
                          "已達複製檔案上限。\n請稍後再試，或洽系統管理員。",
                          "已达复制档案上限。\n请稍后再试，或洽系统管理员。",
                          "ファイルのコピーの制限に達しました。\n後で再試行するか、システム管理者に連絡してください。",
                          "شما به حد کپی کردن پرونده ها رسیده اید.\nلطفا بعداً دوباره امتحان کنید یا با مدیر سیستم خود تماس بگیرید."
                      };
        private static string[] mAlertMassDeleteFiles = {
                           "Maximum number of deleted files has been reached.\nPlease try again later or contact your system administrator.",
                          "已達刪除檔案上限。\n請稍後再試，或洽系統管理員。",
                          "已达删除档案上限。\n请稍后再试，或洽系统管理员。",
                          "削除されたファイルの最大数に達しました。\n後で再試行するか、システム管理者に連絡してください。",
                          "به حداکثر تعداد پرونده های حذف شده رسیده است.\nلطفا بعداً دوباره امتحان کنید یا با مدیر سیستم خود تماس بگیرید."
                      };

        public static string AlertMassCopyFiles
        {
            get { return mAlertMassCopyFiles[DSRuntime.LocaleId]; }
        }

        public static string AlertMassDeleteFiles
        {
            get { return mAlertMassDeleteFiles[DSRuntime.LocaleId]; }
        }
        /// <summary>
        /// Messages for the COMException thrown with each denial.
        /// </summary>
        private static string[] mComCopyAlert = { 
                          "Copy Alert",
                          "大量複製警示",
                          "大量复制警示",
                          "アラートを一括コピーする",
                          "هشدارها را به صورت عمده کپی کنید"
                      }; 
        private static string[] mComDeleteAlert = { 
                          "Delete Alert",
                          "大量刪除警示",
                          "大量删除警示",
                          "アラートを一括で削除する",
                          "هشدارها را به صورت عمده حذف کنید"
                      };
        public static string ComCopyAlert
        {
            get { return mComCopyAlert[DSRuntime.LocaleId]; }
        }
        public static string ComDeleteAlert
        {
            get { return mComDeleteAlert[DSRuntime.LocaleId]; }
        }
    }

}
