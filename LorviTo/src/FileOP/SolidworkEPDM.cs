/*
 * Decides how copies involving SolidWorks PDM vault folders, read from the registry, are handled,
 * and encrypts files that leave those folders. CypherCopy classifies a copy by whether its source
 * and destination lie under a vault folder. Vault-to-vault and outside copies are handed back as
 * raw copies, encrypted files copied into a vault are decrypted instead of copied, and files
 * copied out are encrypted by a background thread from EncryptByThread. OnFilesChanged encrypts
 * plain files that change inside a vault. The shared dictionary _service_queue keeps two threads
 * from encrypting one target at once, and polling loops over WaitList and EncryptedJobs wait until
 * a file looks fully written before acting on it.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Runtime.InteropServices;
using Microsoft.Win32;
using MINOZA;
using DSAPI;
using System.Threading;
using System.Diagnostics;

using System.IO;
using DSShared;
using System.Linq;

namespace LorviTo.FileOP
{
    class SolidworkEPDM
    {


        // copy title, zh_tw, zh_cn, us_en
        static string[] copy_titles = { "複製檔案", "复制文件", "Copy File" };
        /// <summary>
        /// Holds "major.minor" of the running OS, filled the first time CopyNotify gets past its
        /// path checks. Until then it is null, and EncryptByThread skips its "6.1" copy-dialog
        /// wait.
        /// </summary>
        static string os_version = null;

        
        private const string PDM_DATABASES = "SOFTWARE\\SolidWorks\\Applications\\PDMWorks Enterprise\\Databases";






        /// <summary>
        /// Cache of every database's ShellRoot folder. Once it is set, even to an empty array after
        /// an error, the registry is never read again.
        /// </summary>
        static string[] mSolidworkFolders = null;
        public static string[] SolidworkFolders
        {
            get
            {
                if (mSolidworkFolders == null)
                {
                    try
                    {
                        // A missing Databases key makes OpenSubKey return null, and the
                        // NullReferenceException lands in the catch, leaving an empty folder list.
                        RegistryKey key = Registry.LocalMachine.OpenSubKey(PDM_DATABASES, false);
                        string[] databases = key.GetSubKeyNames();
                        key.Close();

                        mSolidworkFolders = new string[databases.Length];

                        for (int i = 0; i < mSolidworkFolders.Length; i++)
                        {
                            RegistryKey dbKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\SolidWorks\\Applications\\PDMWorks Enterprise\\Databases\\" + databases[i], false);
                            mSolidworkFolders[i] = (string)dbKey.GetValue("ShellRoot");
                            dbKey.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        DebugMgr.Error(ex);
                        mSolidworkFolders = new string[] { };
                    }
                }

                return mSolidworkFolders;
            }
        }

        public static bool IsEnableIntegrated()
        {
           
            // Integration counts as enabled only when at least one PDM database is registered on
            // this machine.
            if (SolidworkFolders.Length == 0)
                return false;


            return true;
        }


        public static bool IsEnableSocketProxy()
        {
          
            // Enabled when the explorer properties contain any ProtectedIPs value at all; its
            // content is not checked.
            if (DSRuntime.ReadExplorerProps("ProtectedIPs") == null)
                return false;

            return true;
        }


        public static bool IsSolidworkPath(string path)
        {
            foreach (string sf in SolidworkFolders)
            {
                // Both sides are lowered, so the match is a case-insensitive prefix test, and
                // callers that upper-case the path get the same answer. For example, a folder
                // C:\Vault matches c:\vault\part.sldprt.
                if (path.ToLower().IndexOf(sf.ToLower()) == 0)
                    return true;
            }

            return false;
        }

        public static void OnFilesChanged(string[] files)
        {
            foreach (string fullpath in files)
            {
                // The filters run from cheapest to costliest. Temporary and .wnjbak backup files
                // are skipped first, then paths outside the vault, files already gone, and files
                // already encrypted. Only plain files left in a vault are encrypted, with -1
                // passed as the size.
                string ext = Path.GetExtension(fullpath).ToLower();

                if (ext == ".tmp")
                    continue;

                if (ext == ".wnjbak")
                    continue;

                if (!IsSolidworkPath(fullpath))
                    continue;

                if (!DSCoreAPI.FileExists(fullpath))
                    continue;

                if (DSCoreAPI.IsSecuFile(fullpath))
                    continue;


                DebugMgr.Info("[OnFilesChanged]EPDM EncryptFile()... " + fullpath);
                DSCoreAPI.EncryptFile(fullpath, -1);
            }
        }

        #region WIN7 複製 EncryptFile 解決方案

        #region 新建檔案，移動過來，來源檔為solidsolidworks 明文檔


        /// <summary>
        /// Plain flag reached through DisableCopyNotify; nothing in these methods reads it.
        /// </summary>
        private static bool mDisableCopyNotify = false;
        public static bool DisableCopyNotify
        {
            get { return mDisableCopyNotify; }
            set { mDisableCopyNotify = value; }
        }
        /// <summary>
        /// Entry of WaitList: a file expected to reach FileSize bytes, and how many polling passes
        /// it has waited.
        /// </summary>
        class WaitReadyFile
        {
            public string Filename;
            public long FileSize;
            public int CheckCount;

            public bool IsReady()
            {
                if (!DSCoreAPI.FileExists(Filename))
                    return false;

                FileInfo info = new FileInfo(Filename);
                // A file counts as ready once it exists and is at least the expected size. Growing
                // past FileSize still counts as ready.
                if (info.Length < FileSize)
                {
                    DebugMgr.Trace("Wait filesize ready.. {0}, {1}", info.Length, FileSize);
                    return false;
                }

                return true;
            }

            public bool IsCheckTimeout()
            {
                // The loop sleeps about 100 ms per pass, so 6000 passes means an entry is dropped
                // after roughly ten minutes of waiting.
                if (CheckCount >= 6000)
                    return true;

                return false;
            }
        }

        private static List<WaitReadyFile> WaitList = new List<WaitReadyFile>();
        private static Thread WaitEncryptThread = null;
        private static bool IsExistInWaitList(string filename)
        {
            foreach (WaitReadyFile wf in WaitList)
            {
                if (wf.Filename == filename)
                    return true;
            }

            return false;
        }

        private static void WaitEncryptThreadRun()
        {
            while (true)
            {
                System.Threading.Thread.Sleep(100);
                if (WaitList.Count == 0)
                {
                    continue;
                }

                // The loop works on a copy of the list, so entries can be removed from WaitList
                // while the copy is walked.
                WaitReadyFile[] files = WaitList.ToArray();
                for (int i = 0; i < files.Length; i++)
                {
                    files[i].CheckCount++;
                }

                for (int i = 0; i < files.Length; i++)
                {
                    if (files[i].IsCheckTimeout())
                    {
                        DebugMgr.Warning("[WaitEncryptThreadRun]timeout.. ");
                        WaitList.Remove(files[i]);
                        continue;
                    }

                    if (files[i].IsReady())
                    {
                        if (DSCoreAPI.IsSecuFile(files[i].Filename))
                        {
                            DebugMgr.Info("[WaitEncryptThreadRun]IsSecuFile, Skip... " + files[i].Filename);
                        }
                        else
                        {
                            //檔案已完整copy的狀況，接下來要加密
                            DebugMgr.Info("[WaitEncryptThreadRun]WaitList EncryptFile()... " + files[i].Filename);
                            // The expected size is passed to EncryptFile here, unlike the -1 used
                            // elsewhere in this class.
                            DSCoreAPI.EncryptFile(files[i].Filename, files[i].FileSize);
                        }

                        WaitList.Remove(files[i]);

                        continue;
                    }
                }

            }


        }
        #endregion
        #endregion


        public static int CypherCopy(string src, string dst)
        {
            DebugMgr.Trace("[CypherCopy()]src={0}, dst={1}", src, dst);

            //如果src和dst都是solidworkpath，放行raw copy
            if (IsSolidworkPath(src.ToUpper()) && IsSolidworkPath(dst.ToUpper()))
            {
                DebugMgr.Warning("[CypherCopy()] both src and dst are SolidworkPath, RAW copy ...");
                return ExitCode.RequestRawCopy;
            }

            //客戶端explorer檔案，copy進保密櫃(sw path)的狀況
            if (IsSolidworkPath(dst.ToUpper()))
            {
                //copy to solidworks path
                if (src.Contains("\\.wnjbk"))
                {
                    //目標資料夾內的.wnjbk暫存檔處理，需要放行
                    DebugMgr.Warning("Skip .wnjbk ...");
                    return ExitCode.ForceOK;
                }

                if (MINOZA.FileFormat.IsSecuFileEx(src))
                {
                    // Any existing target is moved aside before decrypting, so DecryptFileEx always
                    // writes a new file. It is put back if decryption fails.
                    string backup = null;
                    // The old target is saved as dst.wnjbak and removed before decryption. If
                    // decryption fails, the backup is copied back over dst, so dst ends as it was.
                    // For example, report.sldprt is kept as report.sldprt.wnjbak until the outcome
                    // is known.
                    if (File.Exists(dst))
                    {
                        DebugMgr.Warning("[CypherCopy()]dst exist. DELETE!!!");
                        backup = dst + ".wnjbak";
                        File.Copy(dst, backup, true);
                        File.Delete(dst);

                    }


                    if (MINOZA.FileFormat.DecryptFileEx(
                            SecurityLevelModifier.PrivateKey, src, dst, DSRuntime.AllowConvertDefaultPrivateKey) == true)
                    {
                        //成功，解密到保密櫃(solidworks path)
                        DebugMgr.Warning("[CypherCopy()]DecryptFileEx OK");
                        if (backup != null)
                            File.Delete(backup);

                        return ExitCode.ForceOK;
                    }
                    else
                    {
                        DebugMgr.Warning("[CypherCopy()]DecryptFileEx FAIL");
                        if (backup != null)
                        {
                            File.Copy(backup, dst, true);
                            File.Delete(backup);
                        }

                        return ExitCode.Fail;
                    }

                }
                else
                {
                    //放行raw copy
                    DebugMgr.Warning("[CypherCopy()]SolidworkPath, but source not encrypted file.");
                    return ExitCode.RequestRawCopy;
                }
            }
            else if (IsSolidworkPath(src.ToUpper()))
            {
                //copy from solidworks path(保密櫃) to explorer 客戶端
                if (!File.Exists(dst))
                {
                    DebugMgr.Warning("[CypherCopy()]dst exist. EXIST !!!");
                    return ExitCode.Fail;
                }

                EncryptByThread(dst);

                //放行
                return ExitCode.ForceOK;
            }
            else
            {
                //放行raw copy
                //非solidworksPath，不理會、繼續copy動作
                DebugMgr.Warning("[CypherCopy()]src/dst are not SolidworkPath, RAW copy ...");
                // Neither path is in a vault, so the caller is asked to do an ordinary copy.
                return ExitCode.RequestRawCopy;
            }
        }




        /// <summary>
        /// Jobs keyed by target path; the first read of EncryptedJobs creates the dictionary and
        /// starts ThreadRun.
        /// </summary>
        private static Dictionary<string, EncryptJob> mEncryptedJobs = null;
        /// <summary>
        /// Used as a set of target paths currently being encrypted, where key and value are the
        /// same path. It is locked on every access.
        /// </summary>
        private static Dictionary<string, string> _service_queue = new Dictionary<string, string>();
        private static Dictionary<string, EncryptJob> EncryptedJobs
        {
            get
            {
                if (mEncryptedJobs == null)
                {
                    mEncryptedJobs = new Dictionary<string, EncryptJob>();

                    // ThreadRun reads EncryptedJobs itself, which works because the dictionary
                    // already exists by then, so no second thread is started.
                    Thread thread = new Thread(ThreadRun);
                    thread.Start();
                }
                return mEncryptedJobs;
            }
        }




        class EncryptJob
        {
            public string Source;
            public string Target;

            /// <summary>
            /// Target length seen on the last ThreadRun pass. It starts at 0, so the first pass
            /// over a non-empty file always waits another round.
            /// </summary>
            public long LastTargetSize;

            public EncryptJob(string src, string dst)
            {
                this.Source = src;
                this.Target = dst;
                this.LastTargetSize = 0;
            }
        }
  
        
        private static bool check_file_lock(string target)
        {

            try
            {
                // Opening with read/write access while allowing others to share fails if another
                // process holds the file without sharing. That failure is what the catch looks
                // for.
                using (FileStream takeOver = new FileStream(target, FileMode.Open, FileAccess.ReadWrite, FileShare.Read | FileShare.Write | FileShare.Delete))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // The low 16 bits of the HRESULT hold the Win32 error. 32 is a sharing violation
                // and 33 a lock violation, and only these two mean the file is in use. Any other
                // error, for example a missing file, is reported as not locked.
                int errorCode = Marshal.GetHRForException(ex) & ((1 << 16) - 1);
                if (errorCode == 32 || errorCode == 33)
                {
                    DebugMgr.Error(ex.Message);
                    return true; // This is a sharing violation
                }
                else return false;// This is another exception
            }
        }

        #region 源头拒止复制多个文件
        [DllImport("user32.dll")]
        static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int count);

        private static string GetActiveWindowTitle()
        {
            const int nChars = 256;
            StringBuilder Buff = new StringBuilder(nChars);
            IntPtr handle = GetForegroundWindow();

            // GetWindowText returns 0 for no title or failure, and then the method gives null,
            // which matches none of copy_titles.
            if (GetWindowText(handle, Buff, nChars) > 0)
            {
                return Buff.ToString();
            }
            return null;
        }

        private static bool is_copy_title()
        {

            string current_title = GetActiveWindowTitle();
            for (int i = 0; i < copy_titles.Length; i++)
            {
                // An exact match against one of the localized titles of the shell's copy progress
                // dialog.
                if (current_title == copy_titles[i])
                {
                    return true;
                }

            }
            return false;
        }

        private static void EncryptByThread(string target)
        {
            ThreadStart thread_proc = new ThreadStart(delegate()
            {
                bool added = false;
                try
                {

                    DebugMgr.Info("add queue " + target);
                    lock (_service_queue)
                    {
                        // Dictionary.Add throws if the same target is already queued. The
                        // exception is caught below with added still false, so the finally block
                        // leaves the other thread's entry in place.
                        _service_queue.Add(target, target);
                        added = true;
                    }

                    // On "6.1" (Windows 7) the thread waits while the foreground window is the
                    // copy dialog, polling every 100 ms, so the copy can finish first.
                    if (os_version == "6.1")
                    {
                        Thread.Sleep(100);
                        DebugMgr.Info("***** waiting for Copy Dialog close !!");
                        while (is_copy_title())
                        {
                            Thread.Sleep(100);
                        }
                        DebugMgr.Info("***** Copy Dialog closed !!");
                    }
                    Thread.Sleep(300);

                    // delete or rename
                    if (!File.Exists(target))
                    {
                        DebugMgr.Info("檔案不存在，可能是delete or rename來的事件，不處理 -- " + target);
                        return;
                    }
                    int count = 0;
                    // 看档案有没有开启readandwrite
                    while (check_file_lock(target))
                    {
                        Thread.Sleep(50);
                        count++;
                        if (count >= 1000)
                        {
                            DebugMgr.Error("(count >= 1000)");
                            return;
                        }
                    }

                    if (false == DSCoreAPI.IsSecuFile(target))
                    {
                        // The hidden .wnjbk folder is created next to the target, and CypherCopy
                        // lets copies from such folders pass.
                        string tempdir = Path.GetDirectoryName(target) + @"\.wnjbk\";
                        DirectoryInfo di = Directory.CreateDirectory(tempdir);
                        di.Attributes |= FileAttributes.Hidden | FileAttributes.System;
                        string tmpfn = (tempdir + Path.GetFileName(target) + ".tmp");

                        DebugMgr.Info("加密檔案... " + tmpfn);
                        DSCoreAPI.EncryptFile(target, -1);
                    }
                    else
                    {
                        DebugMgr.Info("明文檔案不處理.");
                    }

                }
                catch (Exception ex)
                {
                    DebugMgr.Error(ex);
                }
                finally
                {
                    // Only a thread that really added the target removes it, so a later copy of
                    // the same file can be queued again.
                    if (added)
                    {
                        DebugMgr.Info("remove queue " + target);
                        lock (_service_queue)
                            _service_queue.Remove(target);
                    }
                }
            });
            Thread run_thread = new Thread(thread_proc);
            run_thread.Start();
        }

        public static void CopyNotify(string src, string dst)
        {
            try
            {
                
                // Both paths must be non-empty before the path tests, which call ToUpper on them.
                if (src == null || src.Length == 0)
                {
                    DebugMgr.Warning("[CopyNotify()]src={0}, dst={1}, src cannot be empty", src, dst);
                    return;
                }

                if (dst == null || dst.Length == 0)
                {
                    DebugMgr.Warning("[CopyNotify()]src={0}, dst={1}, dst cannot be empty", src, dst);
                    return;
                }



                // Only copies from a vault folder to a folder outside every vault go past these
                // two checks.
                if (IsSolidworkPath(dst.ToUpper()))
                {
                    DebugMgr.Warning("target is solidwork path. return!!!");
                    return;
                }


                if (!IsSolidworkPath(src.ToUpper()))
                {
                    DebugMgr.Warning("source is NOT solidwork path. return!!!");
                    return;
                }

                // dst is a folder, so the copied file's path is built from it. For example, src
                // X:\Vault\a.dwg with dst D:\Work gives D:\Work\a.dwg.
                string target = Path.Combine(dst, Path.GetFileName(src));

                bool queued;
                // A target still in _service_queue is being encrypted by an EncryptByThread
                // thread, so this call leaves.
                lock (_service_queue)
                    queued = _service_queue.ContainsKey(target);
                if (queued)
                {
                    DebugMgr.Info("正在加密處理中... 離開，避免同時多次加密");
                    return;
                }


                // check os version
                if (os_version == null)
                {
                    os_version = string.Format("{0}.{1}", System.Environment.OSVersion.Version.Major, System.Environment.OSVersion.Version.Minor);
                    DebugMgr.Warning("OS version = {0}", os_version);
                }

                if (os_version == "6.1")
                {

                    // On "6.1" a target that does not exist yet ends the call here.
                    if (!File.Exists(target))
                    {
                        
                        return;
                    }
                }

            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
            }

        }
        #endregion

        private static bool EncryptFile(EncryptJob encrypt_job)
        {
            try
            {
                // Returns true without other work, so ThreadRun removes each job that reaches this
                // step.
                return true;
            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
                return false;
            }
            


        }

        public static void ThreadRun()
        {

            string[] keys = new string[] { };
            while (true)
            {
                Thread.Sleep(50);
                if (EncryptedJobs.Count == 0)
                {
                    continue;
                }

                // The keys are copied first, so the Remove calls below do not change the
                // collection being walked.
                keys = new string[EncryptedJobs.Count];
                EncryptedJobs.Keys.CopyTo(keys, 0);

                foreach (string key in keys)
                {
                    try
                    {

                        // A job whose target does not exist yet is kept and checked again on the
                        // next pass.
                        if (!File.Exists(key))
                        {
                            continue;
                        }


                        DebugMgr.Trace("[ThreadRun()] File.Exist() ... " + key);
                        EncryptJob job = EncryptedJobs[key];
                        FileInfo target_info = new FileInfo(key);

                        // Encryption waits until the size stops growing between two 50 ms passes.
                        // For example, 0 then 4096 updates LastTargetSize and waits, and 4096
                        // again moves on.
                        if (target_info.Length > job.LastTargetSize)
                        {
                            DebugMgr.Trace("[ThreadRun()] job.LastTargetSize({0}) < target_info.Length({1}) ... ", job.LastTargetSize, target_info.Length);
                            //  - 判斷寫入的檔案有沒有結束， 判斷改變size和上次的size，有差異表示有改寫過
                            //  - 還沒寫完，更新size
                            job.LastTargetSize = target_info.Length;
                            continue;//等待edit結束
                        }

                        DebugMgr.Trace("[ThreadRun()] before EncryptFile()");

                        // A target that is already encrypted needs nothing more, so its job is
                        // removed.
                        if (MINOZA.FileFormat.IsSecuFileEx(job.Target))
                        {
                            DebugMgr.Info("target is secu-file. remove job.");
                            EncryptedJobs.Remove(job.Target);
                            continue;
                        }

                        if (EncryptFile(job))
                        {
                            DebugMgr.Trace("[ThreadRun()] EncryptFile() OK. remove job.");
                            EncryptedJobs.Remove(job.Target);
                            continue;
                        }

                    }
                    catch (Exception ex)
                    {
                        DebugMgr.Error(ex);
                    }
                }
            }
        }
    }
}
