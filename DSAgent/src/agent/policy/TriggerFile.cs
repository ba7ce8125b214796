/*
 * Tracks one file seen from a process, identified by pid and process name, and drives its
 * first-time encryption and its backups. doEncFile wraps encryptFile_UserMode with a retry
 * counter; it returns -1 while the caller should try again and 0 once encryption is done or given
 * up. doBackupFile asks checkIsNeedBackup, which also sets filename_wnjbak, then rotates older
 * versions and copies the file into the directory Global.getWnjbkDir returns. The copy can
 * optionally be mirrored into a drive-level tree.
 */
using System;
using System.Text;
using System.IO;
using DSAgent.com.lanmeno.dsclient.property;
using DSAgent.com.lanmeno.dsclient.debug;
using System.Runtime.InteropServices;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.session;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.property.config;

namespace DSAgent.com.lanmeno.dsclient.agent.policy
{
    public class TriggerFile
    {
   
        /// <summary>
        /// The number of failures tolerated before doEncFile reports 0 and stops the caller from
        /// retrying.
        /// </summary>
        const int TryCountLimit = 10;

        public string filename;
        public string longFilename;

        
		/// <summary>
		/// Backup path, assigned only by checkIsNeedBackup once the zip check passes. backupFile
		/// and backupFileVersion read it, so that check must run first.
		/// </summary>
		public String filename_wnjbak;
        /// <summary>
        /// Counts failed doEncFile attempts; the count is also printed in the encryption log lines.
        /// </summary>
        public int tryCount;
        public int pid;
        public string processName;

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern uint GetLongPathName(string ShortPath, StringBuilder sb, int buffer);

        [DllImport("kernel32.dll")]
        private static extern uint GetShortPathName(string longpath, StringBuilder sb, int buffer);

        [DllImport("shlwapi.dll")]
        private static extern bool PathIsNetworkPath(string pszPath);

   



        public TriggerFile(int id, string pn, string fn, string longFn)
        {
            this.pid = id;
            this.processName = pn;
            this.filename = fn;
            this.longFilename = longFn;
            
            

        }
        


        public int doEncFile(bool isBackup)
        {
            try
            {
                // A 0 from encryptFile_UserMode means no retry is wanted, which covers success, a
                // missing file and a warning-class failure.
                if (encryptFile_UserMode(filename, SessionMgr.getInstance().privateKey, isBackup) == 0)
                {

                    return 0;

                }
            }
            catch (Exception e)
            {

                DebugConsole.debug("[初始加密] [失敗] " + filename+". (tryCount:"+tryCount+")");
				Logger.getInstance().logException(e);
            }
            // Counting starts at 0, so failures 1 to 10 return -1, and the eleventh failure, with
            // tryCount at 11, returns 0 to end retries.
            tryCount++;

            if (tryCount > TryCountLimit)
            {
                return 0;
            } 
            else
            {
                return -1;
            }

        }



        /// <summary>
        /// Round-trips through the short name and back through GetLongPathName to get the long form
        /// of each path component as the file system stores it. Returns null on failure, so callers
        /// can keep their own path.
        /// </summary>
        protected static String GetWindowsPhysicalPath(string path)
        {
            try
            {
                StringBuilder builder = new StringBuilder(255);

                // names with long extension can cause the short name to be actually larger than
                // the long name.
                GetShortPathName(path, builder, builder.Capacity);

                path = builder.ToString();

                uint result = GetLongPathName(path, builder, builder.Capacity);
                // When the path fits, result counts characters without the terminator; a result
                // not smaller than the capacity is the size needed, including the terminator.
                if (result > 0 && result < builder.Capacity)
                {
                    //Successfully got the long path
                    // System.IO.Directory要求盤符必須是小寫，但GetLongPathName返回的盤符是大寫，所以先強制轉成小寫
                    builder[0] = char.ToLower(builder[0]);
                    return builder.ToString(0, (int)result);
                }

                if (result > 0)
                {
                    //builder isn't big enough to hold the file
                    builder = new StringBuilder((int)result); //Note the size returned includes space for the trailing NULL
                    // The second call fills a buffer of exactly the reported size and returns the
                    // length without the terminator.
                    result = GetLongPathName(path, builder, builder.Capacity);
                    // System.IO.Directory要求盤符必須是小寫，但GetLongPathName返回的盤符是大寫，所以先強制轉成小寫
                    builder[0] = char.ToLower(builder[0]);
                    return builder.ToString(0, (int)result);
                }
            }
            catch (Exception e)
            {
				Logger.getInstance().logException(e);
            }

            //Couldn't get the long path
            return null;
        }


		/// <summary>
		/// Returns 0 when the caller should stop, which covers success, a missing file or a warning
		/// per isWarning. Returns -1 for a failure worth retrying.
		/// </summary>
		public int encryptFile_UserMode(String FullName, String privatekey, bool isBackup)
        {

            if (!File.Exists(FullName))
            {
                DebugConsole.debug("[初始加密] [失敗] 檔案(" + FullName + ")不存在，無法執行加密動作。");
				Logger.getInstance().logMsg("初始加密失敗: 檔案(" + FullName + ")不存在，無法執行加密動作。");
                return 0;
            }
			
			
            try
            {



                // A path that cannot be resolved is encrypted as given.
                String phyPath = GetWindowsPhysicalPath(FullName);
                if(phyPath==null)
                {
                    phyPath = FullName;
                }

                // Source and destination are the same path, so the file is encrypted in place. A
                // false result is turned into an exception so that it goes through the catch's
                // warning test.
                if (AgentMgr.getInstance().getMINOZAInterface().encryptFileEx(privatekey, phyPath, phyPath, isBackup) == false)
                {
                    throw new Exception("加密檔案(" + FullName + ")錯誤，加密傳回值不是 true。");

                }

            }
            catch (Exception ex)
            {
                
                DebugConsole.debug("[初始加密] [失敗] " + FullName + ". (tryCount:" + tryCount + ")");
                Logger.getInstance().logException(ex);

                if (AgentMgr.getInstance().getMINOZAInterface().isWarning(ex))
                {
                    
                    return 0;
                }
                else
                {
                    return -1;
                }

            }
            DebugConsole.debug("[初始加密] [成功] " + FullName + ". (tryCount:" + tryCount + ")");

            // These steps run only after a successful encryption; the IO record carries the pid
            // and process name this object was created with.
            AgentMgr.getInstance().getMINOZAInterface().iconChangeNotify(FullName);
            // 在此記錄相關加密的 IO
            AgentMgr.getInstance().logIo(pid, processName, 266, FullName, "", System.DateTime.Now);

			// A failed backup trigger is only logged and does not change the 0 result.
			try
            { 
			if (BackupServerCtrl.getInstance().EnableBackupServer) {
				DSAgent.com.lanmeno.dsclient.agent.mode.AgentMgr.getInstance().deployCtrl.triggerBackupFile( FullName );
			}
            }catch(Exception e)
            {
				Logger.getInstance().logException(e);
            

            }
			
			
            return 0;
        }

        /// <summary>
        /// Returns -1 only when the copy fails or throws. A skip, or any exception while checking,
        /// returns 0.
        /// </summary>
        public int doBackupFile()
        {
            try
            {
                String skipReason = checkIsNeedBackup();
                if (skipReason == null)
                {

                    // An existing backup is shifted into the numbered versions before the new copy
                    // overwrites the base name.
                    if (File.Exists(filename_wnjbak))
                    {
                        backupFileVersion(ConfigListCtrl.getInstance().BackupVersionNumber);
                    }
                    try
                    {
                        int ret = backupFile();
                        if (ret == 0)
                        {
                            DSAgent.com.lanmeno.dsclient.debug.DebugConsole.debug("[備份檔案] [成功] " + filename + " to " + filename_wnjbak);
                        }
                        else
                        {
                            DSAgent.com.lanmeno.dsclient.debug.DebugConsole.debug("[備份檔案] [失敗] " + filename + " to " + filename_wnjbak + "( File.Copy ret:" + ret + ")");
                            return -1;
                        }

                    }
                    catch (Exception e)
                    {
                        DSAgent.com.lanmeno.dsclient.debug.DebugConsole.debug("[備份檔案] [失敗] " + filename + " to " + filename_wnjbak);
						Logger.getInstance().logException(e);
                        return -1;
                    }

                }
                else
                {
                    DSAgent.com.lanmeno.dsclient.debug.DebugConsole.debug("[備份檔案] [不備份] (" + skipReason + ") " + filename);
                }
            }
            catch (Exception e)
            {
                DSAgent.com.lanmeno.dsclient.debug.DebugConsole.debug("[備份檔案] [失敗] " + filename + " to " + filename_wnjbak);
				Logger.getInstance().logException(e);
            }

            return 0;

        }


        /// <summary>
        /// Reports false only when a .zip of the same name exists in the backup directory with
        /// exactly the file's last-write time. A missing zip, or one with a different date, means
        /// the file should be backed up.
        /// </summary>
        public bool checkIsNeedBackupByZip(DirectoryInfo wnjbkDir, FileInfo file)
        {
            FileInfo zipInfo = new FileInfo(wnjbkDir.FullName + @"\" + file.Name + ".zip");
            if (File.Exists(zipInfo.FullName) == false)
            {
                return true;
            }
            else
            {
                //教材模組會在 Runtime 時，先解壓縮 zip 檔
                if (zipInfo.LastWriteTime != file.LastWriteTime)
                {
                    return true;
                }

            }

            return false;
        }

        /**
         * 判斷是否需要備份，判斷結果：
         * - 須備份：回傳 Null
         * - 不須備份：回傳原因
         */
        public string checkIsNeedBackup()
        {

            // Checks run in order, and the first failing one supplies the reason: missing file,
            // empty file, no backup directory, matching zip, then an up-to-date backup.
            FileInfo fi = new FileInfo(filename);
            if (fi.Exists == false)
            {
                return "檔案不存在";
            }
            if (fi.Length == 0)
            {
                return "檔案 size = 0";
            }

            

            DirectoryInfo wnjbkDir = Global.getWnjbkDir(fi.Directory);
            if (wnjbkDir == null)
            {
                return "無法存取 .wnjbk 目錄";
            }

            // 如果已有 ZIP，那就是教材，那就不備份。
            if (checkIsNeedBackupByZip(wnjbkDir, fi) == false)
            {
                return "已有 zip 備分檔";
            }


            filename_wnjbak = wnjbkDir.FullName + @"\" + fi.Name + ".wnjbak";
            FileInfo fiWnjbak = new FileInfo(filename_wnjbak);
            if (fiWnjbak.Exists == false)
            {
                return null;
            }
            else
            {
                // Equal last-write times mean the backup is current. File.Copy keeps the source's
                // last-write time on Windows, so a fresh backup compares equal until the file
                // changes.
                if (fiWnjbak.LastWriteTime != fi.LastWriteTime)
                {
                    return null;
                }
                else
                {
                    return "已有備分檔了";
                }
            }


        }

        /// <summary>
        /// Shifts versions up by one, newest first: with backupNo 3 it moves .2 to .3, .1 to .2,
        /// then the base backup to .1, deleting each target before the move. This keeps at most
        /// backupNo numbered copies. Errors are swallowed, so a missing slot just skips that move
        /// and the loop goes on.
        /// </summary>
        public void backupFileVersion(int backupNo)
        {
            if (backupNo <= 0) return;

            for (int i = backupNo - 1; i >= 0; i--)
            {
                String iBakFilename;
                String jBakFilename;

                if (i != 0)
                {
                    iBakFilename = filename_wnjbak + "." + i;
                }
                else
                {
                    iBakFilename = filename_wnjbak;
                }

                jBakFilename = filename_wnjbak + "." + (i + 1);

                try
                {
                    File.Delete(jBakFilename);
                }
                catch (Exception)
                {

                }

                try
                {
                    File.Move(iBakFilename, jBakFilename);
                }
                catch (Exception)
                {

                }

            }

        }


        public int backupFile()
        {

            try
            {
                // Overwrites the base backup, which backupFileVersion has already moved away when
                // rotation applies.
                File.Copy(filename, filename_wnjbak, true);
            }
            catch (Exception e)
            {

                DebugConsole.writeException(e);
				Logger.getInstance().logException(e);
                return -1;
            }


            // Only reached after the main copy succeeds; the mirror's own failures are logged
            // inside it and do not change the result.
            if (ConfigListCtrl.getInstance().isBackupLocalFile())
            {
                backupLocalFile();
            }

            return 0;
        }

        protected void backupLocalFile()
        {


            try
            {

                // 判斷是否為網路路徑
                if (PathIsNetworkPath(filename))
                {
                    return;
                }

                if (!File.Exists(filename))
                {
                    return;
                }
                FileInfo fi = new FileInfo(filename);
                // The mirror keeps the folder layout below the drive root. For C:\a\b\x.doc,
                // tFilepath is a\b, and the copy goes to that path under the backup directory of
                // C:\, which is created if absent.
                string phyRoot = Path.GetPathRoot(filename);
                DirectoryInfo wnjbkDir = Global.getWnjbkDir(new DirectoryInfo(phyRoot));
                string tFilepath = fi.Directory.FullName.Substring(phyRoot.Length);
                string tFilename = Directory.CreateDirectory(wnjbkDir.FullName + "\\" + tFilepath).FullName + "\\" + fi.Name;

                if (checkNeedBackupLocalFile(fi, tFilename))
                {
                    try
                    {
                        File.Copy(filename, tFilename, true);
                        DebugConsole.debug("[備份本地檔案] [成功] " + filename + " to " + tFilename);
                    }
                    catch (Exception e)
                    {
                        DebugConsole.debug("[備份本地檔案] [失敗] " + filename + " to " + tFilename);
                        DebugConsole.writeException(e);
						Logger.getInstance().logException(e);
                    }
                }
            }
            catch (Exception e)
            {
                DebugConsole.debug("[備份本地檔案] [失敗] " + filename);
                DebugConsole.writeException(e);
				Logger.getInstance().logException(e);
            }


        }

        /// <summary>
        /// Any difference in existence, length or last-write time triggers a copy; equal size and
        /// time count as unchanged without comparing contents.
        /// </summary>
        protected bool checkNeedBackupLocalFile(FileInfo fi, String backupFilename)
        {
            if (!File.Exists(backupFilename))
            {
                return true;
            }

            FileInfo fiNew = new FileInfo(backupFilename);
            if (fi.Length != fiNew.Length)
            {
                return true;
            }

            if (fiNew.LastWriteTime != fi.LastWriteTime)
            {
                return true;
            }

            return false;


        }



    }


}
