using System;
using System.IO;
using DSShared.com.lanmeno.dsclient.@file;
using DSBatchTool.com.lanmeno.dsclient.dsbatch.util;
using MINOZA;

namespace DSBatchTool.com.lanmeno.dsclient.dsbatch.job
{
    /// <summary>
    /// One job of the settings file: a section naming the job type and the file or folder it
    /// works on. The scan hands each file under the path to countFile, then to scanFile, and
    /// calls doEndAction once every file is done; a job whose checkEnd answers true is skipped.
    /// </summary>
    public abstract class Job_Base
    {
        /// <summary>
        /// The section of the job in the settings file; it also names the job's section in the
        /// end marker file.
        /// </summary>
        public string jobName;
        public string jobType;
        public string path;

        public virtual void loadJobFromIni(string section, string filename)
        {
            jobName = section;
            jobType = BatchIniCtrl.getInstance().iniApi.getPrivateProfileString(section, "JobType", "", filename, 1024);
            path = BatchIniCtrl.getInstance().iniApi.getPrivateProfileString(section, "Path", "", filename, 1024);
        }

        /// <summary>
        /// True when the job was already done; the jobs answer from their end marker files.
        /// </summary>
        public virtual bool checkEnd()
        {
            return false;
        }

        public virtual void doEndAction()
        {
        }

        /// <summary>
        /// True when the file counts toward the job's total.
        /// </summary>
        public abstract bool countFile(FileData fileData);

        /// <summary>
        /// 0 done, 1 failed, 2 skipped, 3 filtered out.
        /// </summary>
        public abstract int scanFile(FileData fileData);

        protected bool isSecuFile(FileData fileData)
        {
            try
            {
                return FileFormat.IsSecuFileEx(fileData.Path);
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
                return false;
            }
        }

        /// <summary>
        /// Deletes the file even when it is read-only.
        /// </summary>
        protected void foreDelete(string filename)
        {
            File.SetAttributes(filename, FileAttributes.Normal);
            File.Delete(filename);
        }
    }
}
