/*
 * Encrypts a changed file in place as the concrete folder action. doActionFunc builds a DSFile and
 * skips files that FileFormat already reports as secured. Otherwise it encrypts with the session's
 * private key and write token through DSFileHelper, optionally copies the result to a backup
 * directory and logs an IO record. The DSFile is released through finally, which closes the lock
 * and cleans up any .jlock it built.
 */
using System;
using DSAgent.com.lanmeno.dsclient.monitor.notifier.event_instance;
using DSAgent.com.lanmeno.dsclient.monitor.ds;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.threadpool;
using DSShared.com.lanmeno.dsclient.property.config;
using System.IO;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.monitor.folder.action
{
    public class FolderAction_Encrypt : FolderAction
    {
        public FolderAction_Encrypt(ThreadPoolCtrl p, Folder f, FileChangeEvent r)
            : base(p, f, r)
        {
        }

        public FolderAction_Encrypt(Folder f)
            : base(f)
        {
        }
        public override String getActionName()
        {
            return "Encrypt";
        }

        /// <summary>
        /// Copies the file into the directory from Global.getWnjbkDir as name.wnjbak, overwriting
        /// any earlier copy. It gives the copy the creation, access and write times of the .jlock,
        /// which tryLock built before encryption. Any failure is logged and ignored.
        /// </summary>
        public void backupWnjbakFile(String filename, String lock_filename)
        {
            try
            {
                FileInfo fi = new FileInfo(filename);
                if (!fi.Exists)
                {
                    return;
                }
                DirectoryInfo cysatoDir = Global.getWnjbkDir(fi);
                if (cysatoDir == null)
                {
                    return;
                }
                String destFilename = cysatoDir.FullName + "\\" + fi.Name + ".wnjbak";
                File.Copy(filename, destFilename, true);
                if (File.Exists(lock_filename))
                {
                    File.SetCreationTime(destFilename, File.GetCreationTime(lock_filename));
                    File.SetLastAccessTime(destFilename, File.GetLastAccessTime(lock_filename));
                    File.SetLastWriteTime(destFilename, File.GetLastWriteTime(lock_filename));
                }
            }
            catch (Exception ex)
            {
                DebugConsole.writeException(ex);
                Logger.getInstance().logException(ex);
            }
        }

        protected override int doActionFunc(String f_filename)
        {
            DSFile dsFile = new DSFile(f_filename);
            dsFile.initFile();
            try
            {
                // isSecuFile was set by initFile. An already-secured file returns Ignore, which
                // run treats as success, so its event is removed.
                if (dsFile.isSecuFile)
                {
                    log(2, "[忽略] [{0}] ({1}) 已經是密文.", getActionName(), f_filename);
                    return FolderAction_ErrorCode_Ignore;
                }
                // Without user tokens, the write token stays 0.
                int tokenID = 0;
                if (AgentMgr.getInstance().sessionMgr.userTokens != null)
                {
                    tokenID = AgentMgr.getInstance().sessionMgr.userTokens.WriteToken;
                }
                // A nonzero code is either a lock failure or an encryption failure, and
                // encryptDSFile has already logged it and set record.resultCode.
                int retCode = DSFileHelper.encryptDSFile(this, dsFile, AgentMgr.getInstance().sessionMgr.privateKey, tokenID);
                if (retCode != FolderAction_ErrorCode_Success)
                {
                    return retCode;
                }
                //backup file
                if (ConfigListCtrl.getInstance().isBackupFile())
                {
                    // Runs after encryption, so the backup is a copy of the encrypted file. The
                    // .jlock still exists at this point because releaseFile runs only in finally.
                    backupWnjbakFile(f_filename, dsFile.dsLockFile.getLockFilename());
                }
                log(1, "[完成] [{0}] ({1})", getActionName(), f_filename);
                AgentMgr.getInstance().logIo(Global.getCurrentProcessPID(), Global.getCurrentProcessName(),
                    266, f_filename, "", DateTime.Now);
                return FolderAction_ErrorCode_Success;
            }
            finally
            {
                // Runs on every exit after initFile, including the Ignore and failure returns and
                // exceptions.
                dsFile.releaseFile();
                dsFile = null;
            }
        }
    }
}
