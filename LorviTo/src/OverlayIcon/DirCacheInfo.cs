/*
 * Caches the protection status of each file in a directory, both in memory and in a text file
 * under DSRuntime.DSHome\.secu-list. Building a DirCacheInfo reads that file, or rebuilds it from
 * the directory listing when the file is missing or invalid, and then syncs it with the files on
 * disk. Each file's status comes from DSCoreAPI.GetPayloadType and is stored as 0, 1 or the error
 * value 255. Lookups read the dictionary and add missing files on demand. The ForceReload and
 * RefreshIcons methods push changes to the shell through IconUpdater.
 */
using System;
using System.Collections.Generic;
using LorviTo.Tools;
using LorviTo.ContextMenu;
using System.IO;
using System.Runtime.InteropServices;

namespace LorviTo.OverlayIcon {
    class FileCacheInfo {
        /// <summary>
        /// The value 255 marks a failed status read. SecuType re-queries the file while the value
        /// stays 255, so a transient error is retried on the next read.
        /// </summary>
        private int mSecuType;

        public DateTime LastModifiedTime;
        public long FileSize;
        private FileInfo mFileInfo;

        public string FileName {
            get { return mFileInfo.Name; }
        }

        public string FullName {
            get { return mFileInfo.FullName; }
        }

        public int SecuType {
            get {
                if (mSecuType == 255) {
                    mSecuType = GetSecuTypeFromFile(mFileInfo);
                }
                return mSecuType;
            }
        }

        /// <summary>
        /// Parses one line of the aux file: the file name, status, last-write ticks and size,
        /// separated by tabs, which is the reverse of ToString. Any other field count throws, and a
        /// non-numeric field throws from Convert.
        /// </summary>
        public FileCacheInfo(DirectoryInfo dir, string line) {
            string[] fields = line.Split('\t');
            if (fields.Length != 4) {
                throw new Exception();
            }
            mFileInfo = new FileInfo(dir.FullName + "\\" + fields[0]);
            mSecuType = Convert.ToInt32(fields[1]);
            // The time is stored as raw ticks, so it round-trips exactly, and the comparison with
            // LastWriteTime in SyncAuxFile stays exact.
            LastModifiedTime = new DateTime(Convert.ToInt64(fields[2]));
            FileSize = Convert.ToInt64(fields[3]);
        }
        public FileCacheInfo(FileInfo info) {
            mFileInfo = info;
            mSecuType = GetSecuTypeFromFile(mFileInfo);
            LastModifiedTime = info.LastWriteTime;
            FileSize = info.Length;
        }

        /// <summary>
        /// 重新讀取檔案的保密狀態
        /// </summary>
        /// <returns>是否與已存在的不同</returns>
        public bool ReloadSecuType() {
            int old_secu_type = mSecuType;
            // A new FileInfo is created because an existing FileInfo caches the file's attributes
            // after first use; reusing it could return stale times and sizes.
            mFileInfo = new FileInfo(mFileInfo.FullName);
            mSecuType = GetSecuTypeFromFile(mFileInfo);
            LastModifiedTime = mFileInfo.LastWriteTime;
            FileSize = mFileInfo.Length;
            return (mSecuType == old_secu_type) ? false : true;
        }

        public static int GetSecuTypeFromFile(string path) {
            FileInfo info = new FileInfo(path);
            return GetSecuTypeFromFile(info);
        }

        /// <summary>
        /// Returns 0 for skipped extensions and payload type -1, 255 on error, and 1 otherwise.
        /// </summary>
        public static int GetSecuTypeFromFile(FileInfo info) {
            if (PathInfo.IsSkipExt(info)) {
                return 0;
            }
            try {
                int payload_type = DSCoreAPI.GetPayloadType(info.FullName);
                // GetPayloadType values below -1 are treated as error codes, and the code is
                // logged as a positive number. For example, -3 logs error=3 and returns 255, -1
                // returns 0, and 0 or any higher value returns 1.
                if (payload_type < -1) {
                    DebugMgr.Warning("[GetSecuTypeFromFile]{0}, error={1}", info.FullName, -payload_type);
                    return 255;
                }
                return (payload_type == -1) ? 0 : 1;
            } catch (Exception e) {
                DebugMgr.Error(e);
                return 255;
            }
        }

        public override string ToString() {
            return string.Format("{0}\t{1}\t{2}\t{3}", FileName, SecuType, LastModifiedTime.Ticks, FileSize);
        }
    }

    /// <summary>
    /// Keys are lower-cased file names. Add therefore throws ArgumentException when two names
    /// differ only by case, and lookups match only when callers pass the lower-cased name.
    /// </summary>
    class FileCacheList : Dictionary<string, FileCacheInfo> {
        public void Add(FileCacheInfo fci) {
            Add(fci.FileName.ToLower(), fci);
        }
        public int GetSecuType(string filename) {
            return this[filename].SecuType;
        }
    }

    class DirCacheInfo {
        #region
        /// <summary>
        /// First line of every aux file. A file with any other first line is treated as invalid and
        /// is rebuilt from the directory listing.
        /// </summary>
        const String AUX_HEADER = "### SECU_ICON_AUX_001 ###";
        #endregion

        // for shell integration
        static string mSecuListDir;

        bool mIsNetworkDir; // 是否為網芳
        string mDirName;
        DirectoryInfo mDirInfo;
        DateTime mSyncTimeStamp;
        FileCacheList mCacheInfo;

        public static string SecuListDir {
            get {
                if (mSecuListDir == null) {
                    mSecuListDir = DSRuntime.DSHome + "\\.secu-list";
                    if (!Directory.Exists(mSecuListDir)) {
                        Directory.CreateDirectory(mSecuListDir);
                    }
                }
                return mSecuListDir;
            }
        }

        public bool IsNetworkDir {
            get { return mIsNetworkDir; }
        }

        public bool IsCacheIcons {
            get {
                if (IsNetworkDir && !DSRuntime.CacheNetworkIcon) {
                    return false;
                }
                return true;
            }
        }

        public string DirName {
            get { return mDirName; }
        }

        public DirectoryInfo DirInfo {
            get { return mDirInfo; }
        }

        /// <summary>
        /// A null or non-existent name leaves DirName as an empty string, and mDirInfo and
        /// mCacheInfo stay null. The same happens for a network folder when network caching is off,
        /// except that mDirInfo and an empty mCacheInfo are set.
        /// </summary>
        public DirCacheInfo(string name, bool is_network_dir) {
            mIsNetworkDir = is_network_dir;

            if (name == null) {
                mDirName = "";
                return;
            }
            if (!Directory.Exists(name)) {
                mDirName = "";
                return;
            }
            mDirName = name;

            // If volume root directory, add trailing backslash.
            //   ex. "Z:" ==> "Z:\"
            if (StringUtil.CompareWildcard("?:", name, true)) {
                mDirName += "\\";
                DebugMgr.Info("根目錄，加上最後的反斜線 {0}", mDirName);
            }
            mDirInfo = new DirectoryInfo(mDirName);
            mCacheInfo = new FileCacheList();

            if (!IsCacheIcons) {
                DebugMgr.Info("[載入快取資訊]網芳路徑，且CacheNetworkIcon為否. 不快取資料夾 {0}", mDirName);
                return;
            }
            // start load
            DebugMgr.Info("[載入圖示快取資訊] " + DirName);
            string aux_name = GenerateAuxFilename(DirName);
            // When the aux file cannot be used, the cache is rebuilt from every file in the
            // directory and written out in full. Otherwise the loaded cache is synced with the
            // disk, and the file is rewritten only when an entry was added or refreshed.
            if (!LoadCachesFromAuxFile(aux_name)) {
                DebugMgr.Info("[載入快取資訊]載入失敗，重新建立快取資訊 -- {0}", aux_name);
                LoadCachesFromFileList(aux_name);
                UpdateAuxFile(aux_name);
            } else {
                bool isChanged = SyncAuxFile(aux_name);
                if (isChanged) {
                    UpdateAuxFile(aux_name);
                }
            }
            mSyncTimeStamp = System.DateTime.Now;
        }

        /// <summary>
        /// Flattens the directory path into one file name under SecuListDir by turning backslashes
        /// and colons into underscores. For example, C:\Data\Docs becomes C__Data_Docs, and a root
        /// Z:\ becomes Z__.
        /// </summary>
        string GenerateAuxFilename(string dir_name) {
            string name = dir_name.Replace('\\', '_');
            name = name.Replace(':', '_');
            return SecuListDir + "\\" + name;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        bool LoadCachesFromAuxFile(string aux_name) {
            if (!DSCoreAPI.FileExists(aux_name)) {
                return false;
            }
            string[] lines = File.ReadAllLines(aux_name);
            if (lines.Length == 0) { // 打開到一半JVM當掉，這時檔案是空的
                File.Delete(aux_name);
                return false;
            }
            // A header mismatch returns before the cache is cleared, so the caller's rebuild
            // starts from the state the constructor left.
            if (lines[0] != AUX_HEADER) {
                return false;
            }
            // clear
            mCacheInfo.Clear();
            for (int i = 1; i < lines.Length; ++i) {
                FileCacheInfo info = new FileCacheInfo(DirInfo, lines[i]);
                if (info == null) {
                    return false;
                }
                mCacheInfo.Add(info);
            }
            return true;
        }

        public void ClearFileCache(string fullname) {
            // The aux name comes from the given file's parent folder, not from this instance's
            // DirName, so it can clear another folder's cache.
            string aux_name = GenerateAuxFilename(Path.GetDirectoryName(fullname));
            File.Delete(aux_name);
        }

        /// <summary>
        /// 從檔案逐一載入
        /// </summary>
        /// <param name="aux_name"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        void LoadCachesFromFileList(string aux_name) {
            // clear
            mCacheInfo.Clear();
            // Only files are listed, not subfolders, so subdirectories never get a cache entry.
            FileInfo[] infos = DirInfo.GetFiles();

            foreach (FileInfo info in infos) {
                FileCacheInfo fci = new FileCacheInfo(info);
                mCacheInfo.Add(fci);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        void UpdateAuxFile(string aux_name) {
            DebugMgr.Info("[UpdateAuxFile]{0}", aux_name);
            List<string> lines = new List<string>();
            lines.Add(AUX_HEADER);
            foreach (FileCacheInfo fci in mCacheInfo.Values) {
                lines.Add(fci.ToString());
            }
            // Overwrites the whole aux file with the header plus one line per cached file.
            File.WriteAllLines(aux_name, lines.ToArray());
        }

        /// <summary>
        /// 同步快取資訊 (.secu-list) 與實際檔案
        /// </summary>
        /// <param name="aux_name"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        bool SyncAuxFile(string aux_name) {
            bool isChanged = false;     // 檢查是否真正有改變?
            FileCacheList newList = new FileCacheList();

            DebugMgr.Info("[SyncAuxFile]開始同步目錄 \"{0}\"", DirName);
            mDirInfo = new DirectoryInfo(DirName);
            DateTime bt = System.DateTime.Now;
            // The new list holds only files present on disk now, so deleted files drop out of
            // memory. A deletion alone does not set isChanged, so the aux file keeps the old line
            // until some other change causes a rewrite. For example, cache {a, b} and disk {a, c}
            // give {a, c} and true, while disk {a} alone gives {a} and false.
            FileInfo[] infos = mDirInfo.GetFiles();
            foreach (FileInfo info in infos) {
                string fileName = info.Name.ToLower();
                if (mCacheInfo.ContainsKey(fileName)) {
                    FileCacheInfo fci = mCacheInfo[fileName];
                    // An entry is rebuilt, and its status re-read, when the file was written after
                    // the cached time or its size differs. Otherwise the cached status is reused
                    // without calling GetPayloadType.
                    if (info.LastWriteTime > fci.LastModifiedTime || info.Length != fci.FileSize) {
                        DebugMgr.Trace("[SyncAuxFile]快取資料過期 - {0}", info.FullName);
                        fci = new FileCacheInfo(info);
                        isChanged = true;
                    }
                    newList.Add(fci);
                } else {
                    DebugMgr.Trace("[SyncAuxFile]找不到快取資料 - {0}, mCacheInfo Length={1}", info.FullName, mCacheInfo.Count);
                    FileCacheInfo fci = new FileCacheInfo(info);
                    newList.Add(fci);
                    isChanged = true;
                }
            }
            DebugMgr.Info("[SyncAuxFile]結束同步目錄{0}, 耗時{1}", DirName, (System.DateTime.Now - bt));
            mCacheInfo = newList;
            return isChanged;
        }

        public void SyncAndUpdate() {
            string aux = GenerateAuxFilename(DirName);
            bool value = SyncAuxFile(aux);
            if (value) {
                UpdateAuxFile(aux);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public int GetSecuType(string filename) {
            try {
                // On a cache miss, the status is read from disk and the entry is added in memory
                // only; the aux file is not rewritten until a later update.
                return mCacheInfo.GetSecuType(filename);
            } catch (KeyNotFoundException) {
                // 找不到這個檔案: 檢查每一個mCacheInfo有否存在? 重新建立
                DebugMgr.Trace("快取圖示裡找不到對應資料，重新建立.. {0}", filename);
                FileInfo info = new FileInfo(DirName + "\\" + filename);
                FileCacheInfo fchi = new FileCacheInfo(info);
                mCacheInfo.Add(fchi);
                return fchi.SecuType;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void ForceReload() {
            if (!IsCacheIcons) {
                DebugMgr.Info("[ForceReload]網芳路徑，且不快取.. 離開.  {0}", DirName);
                return;
            }
            if (DirName == "") { return; }
            DebugMgr.Info("[強制更新圖示]" + DirName);
            try {
                string aux_name = GenerateAuxFilename(DirName);
                // Deleting the aux file first means a failure during the rebuild leaves no stale
                // file behind; the next load then rebuilds from scratch.
                File.Delete(aux_name);
                LoadCachesFromFileList(aux_name);
                UpdateAuxFile(aux_name);
                IconUpdater.ShellNotify();
                mSyncTimeStamp = System.DateTime.Now;
            } catch (Exception e) {
                DebugMgr.Error(e);
            }
        }

        /// <summary>
        /// 強制更新圖示
        /// 實際檔案存在，但快取裡不存在對應資料
        /// </summary>
        /// <param name="filename"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void ForceReload(string filename) {
            // Unlike GetSecuType, this path does not add a missing file. A missing key throws
            // KeyNotFoundException and is logged as an error.
            string path = System.IO.Path.Combine(DirName, filename);
            DebugMgr.Info("[強制更新圖示]{0}", path);
            try {
                FileCacheInfo fci = mCacheInfo[filename];
                // The aux file is rewritten only when the status changed, but the shell is
                // notified for this file in every case.
                if (fci.ReloadSecuType()) {
                    UpdateAuxFile(GenerateAuxFilename(DirName));
                }
                IconUpdater.ShellNotify(path, false);
            } catch (Exception) {
                DebugMgr.Error("[更新圖示失敗]{0}\\{1}", DirName, filename);
            }
        }

        /// <summary>
        /// Asks the shell to refresh each cached file's icon. The aux file is not read and nothing
        /// is re-synced first.
        /// </summary>
        public void RefreshIcons() {
            foreach (FileCacheInfo fci in mCacheInfo.Values) {
                IconUpdater.ShellNotify(fci.FullName, false);
            }
        }
    }
}
