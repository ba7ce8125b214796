/*
 * Decrypts secured files that belong to an application's monitored configuration paths.
 * loadJobFromIni reads the upper-cased application name and the end-file name, then loads the
 * config rules into an AppConfigExpandCtrl. If the application has no rule of its own, it falls
 * back to the default rule. scanFile keeps only files whose size is a positive multiple of 4096
 * bytes, that match the application's config path and that are secured. It decrypts each into a
 * ".dec" sibling and swaps it in, counting it in decryptCount for doEndAction.
 */
using System;
using System.IO;
using DSShared.com.lanmeno.dsclient.@file;
using DSBatchTool.com.lanmeno.dsclient.dsbatch.util;
using DSShared.com.lanmeno.dsclient.util;
using MINOZA;
using MINOZA.EncTool;
using DSShared.com.lanmeno.dsclient.property.config;
using Logger = DSBatchTool.com.lanmeno.dsclient.dsbatch.util.Logger;

namespace DSBatchTool.com.lanmeno.dsclient.dsbatch.job
{
    public class Job_ScanAppConfig : Job_Base
    {
        /// <summary>
        /// Only assigned in loadJobFromIni, so scanFile must not run before it.
        /// </summary>
        AppConfigExpandCtrl apCtrl;

        public string appName;
        public string endFile;

        public int decryptCount;

        public override void loadJobFromIni(string section, string filename)
        {
            base.loadJobFromIni(section, filename);

            // Upper-cased so the rule key built from it is the same whatever case the INI uses.
            appName = BatchIniCtrl.getInstance().iniApi.getPrivateProfileString(section, "AppName", "", filename, 1024).ToUpper();

            endFile = BatchIniCtrl.getInstance().iniApi.getPrivateProfileString(section, "EndFile", "", filename, 1024);

            apCtrl = new AppConfigExpandCtrl();
            apCtrl.init();

            // If the application has no rule of its own (0) and a default rule exists (1), the
            // default rule's name is used for all later path matching.
            if (apCtrl.checkIsMonitorConfigApp("*\\" + appName) == 0 &&
                apCtrl.checkIsMonitorConfigApp("*\\_DEFAULT_RULE.EXE") == 1)
            {
                appName = "_DEFAULT_RULE.EXE";
            }
        }

        public override bool checkEnd()
        {
            if (base.checkEnd()) return true;

            {
                // Looks for the end file first in the job's path, then in the working batch
                // location that doEndAction writes; Completed=1 under this job's section in either
                // ends the job.
                string endFilePath = this.path + "\\" + this.endFile;

                if (System.IO.File.Exists(endFilePath))
                {
                    if (BatchIniCtrl.getInstance().iniApi.getPrivateProfileString(this.jobName, "Completed", "0", endFilePath, 1024) == "1")
                    {
                        return true;
                    }
                }
            }

            {
                string endFilePath = Global.getWorkingBatchEndFile(this.endFile);

                if (System.IO.File.Exists(endFilePath))
                {
                    if (BatchIniCtrl.getInstance().iniApi.getPrivateProfileString(this.jobName, "Completed", "0", endFilePath, 1024) == "1")
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public override bool countFile(FileData fileData)
        {
            return true;
        }

        public override int scanFile(FileData fileData)
        {
            // Size filter: 8192 passes both checks, 5000 fails the multiple test, and 0 or 2048
            // fail the minimum.
            if (fileData.Size < 4096) return 2;
            if ((fileData.Size % 4096) != 0) return 2;
            // The rule key is built the same way as in loadJobFromIni, "*\" plus the name, which
            // may be the default rule.
            if (apCtrl.checkMatchConfigPath("*\\" + appName, fileData.Path) == 0) return 2;
            if (!isSecuFile(fileData)) return 2;         
          
            if (GUICtrl.getInstance().iniCtrl.cmd_privateKey == null || GUICtrl.getInstance().iniCtrl.cmd_privateKey.Length == 0)
            {
                //  계정 없음
                return 1;
            }

            // Attributes are captured before the renames so CloneTo restores them on the decrypted
            // file; a stale ".dec" is removed so the later existence check reflects this run.
            FileAttrsCloner fcl = new FileAttrsCloner(fileData.Path);
            if (System.IO.File.Exists(fileData.Path + ".dec")) foreDelete(fileData.Path + ".dec");

            if (FileFormat.DecryptFileEx(GUICtrl.getInstance().iniCtrl.cmd_privateKey, fileData.Path, fileData.Path + ".dec") &&
                System.IO.File.Exists(fileData.Path + ".dec"))
            {
                // The original moves to ".src" first because File.Move does not overwrite; the
                // backup is made writable and deleted only after the decrypted file holds the
                // original name.
                System.IO.File.Move(fileData.Path, fileData.Path + ".src");
                System.IO.File.Move(fileData.Path + ".dec", fileData.Path);
                fcl.CloneTo(fileData.Path);
                System.IO.File.SetAttributes(fileData.Path + ".src", FileAttributes.Normal);
                System.IO.File.Delete(fileData.Path + ".src");

                decryptCount++;

                if (GUICtrl.getInstance().iniCtrl.trace)
                {
                    Logger.getInstance().logMsg("[{0}] success. ({1})", jobName, fileData.Path);
                }

                return 0;
            }

            return 1;
        }

        public override void doEndAction()
        {
            string endFilePath = Global.getWorkingBatchEndFile(this.endFile);
            BatchIniCtrl.getInstance().iniApi.writePrivateProfileString(this.jobName, "Completed", "1", endFilePath);
            // The count goes under its own key, ScanAppConfig_DecryptCount, beside the Completed
            // flag.
            BatchIniCtrl.getInstance().iniApi.writePrivateProfileString(this.jobName, "ScanAppConfig_DecryptCount", decryptCount.ToString(), endFilePath);
        }
    }
}
