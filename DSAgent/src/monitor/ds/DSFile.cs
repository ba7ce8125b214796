/*
 * Wraps one file path for a single action. initFile builds the file's DSLockFile and records
 * whether FileFormat reports the file as secured. tryLock and releaseFile both go through that
 * lock object, so initFile must run before either of them, and releaseFile leaves dsLockFile null
 * until initFile runs again.
 */
using System;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSShared.com.lanmeno.dsclient.util;
using DSAgent.com.lanmeno.dsclient.debug;
using MINOZA;
using DSAgent.com.lanmeno.dsclient.monitor.folder.action;
using MINOZA.EncTool;

namespace DSAgent.com.lanmeno.dsclient.monitor.ds
{
    public class DSFile
    {
        public Boolean isSecuFile = false;
        public String f_filename;
        public String fileMD5 = null;
        public DSLockFile dsLockFile;

        public DSFile(String filename)
        {
            this.f_filename = filename;
        }

        public void initFile()
        {
            this.dsLockFile = new DSLockFile(this.f_filename);
            this.isSecuFile = DSFileHelper.isSecuFile(f_filename);
        }
        public void releaseFile()
        {
            this.dsLockFile.release();
            this.dsLockFile = null;
        }

        public int tryLock()
        {
           return dsLockFile.tryLock();
        }

    }
}
