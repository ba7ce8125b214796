/*
 * Encrypts files in place for a batch job configured from an INI section, following the same
 * structure as the decrypt job in reverse. loadJobFromIni turns include and exclude wildcard lists
 * into anchored regexes and reads the end-file name. scanFile filters each path and skips files
 * that are already secured. It encrypts the rest with the configured key and write token into a
 * ".enc" sibling, then swaps that in for the original. success counts the swaps, and doEndAction
 * stores the count as EncryptSuccess next to a Completed flag that checkEnd reads.
 */
using System;
using System.IO;
using DSShared.com.lanmeno.dsclient.@file;
using DSBatchTool.com.lanmeno.dsclient.dsbatch.util;
using System.Text.RegularExpressions;
using DSShared.com.lanmeno.dsclient.util;
using MINOZA;
using MINOZA.EncTool;
using DSShared.com.lanmeno.dsclient.property.config;
using Logger = DSBatchTool.com.lanmeno.dsclient.dsbatch.util.Logger;

namespace DSBatchTool.com.lanmeno.dsclient.dsbatch.job
{
    public class Job_Encrypt : Job_Base
    {
        /// <summary>
        /// Both patterns hold regexes after loadJobFromIni; an empty value disables that test in
        /// isMatchPath.
        /// </summary>
        public string includePattern;
        public string excludePattern;
        public string endFile;

        /// <summary>
        /// Files encrypted and swapped in during this run, written by doEndAction.
        /// </summary>
        public int success;

        /// <summary>
        /// Turns a '|' separated wildcard list into one regex: each piece is escaped, then the
        /// escaped '*', '+' and '?' become ".*", ".+" and ".?", and the pieces are joined with '|'.
        /// Example: "*.xls|x+.txt" gives "^.*\.xls$|^x.+\.txt$".
        /// </summary>
        private string convertToRegString(string srcString)
        {
            string result = "";

            // Empty pieces are dropped; an empty setting gives "", which isMatchPath treats as no
            // filter.
            string[] buf = srcString.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

            if (buf != null && buf.Length > 0)
            {
                for (int i = 0; i < buf.Length; i++)
                {
                    string pattern = buf[i];
                    pattern = Regex.Escape(pattern);
                    pattern = pattern.Replace("\\*", ".*");
                    pattern = pattern.Replace("\\+", ".+");
                    pattern = pattern.Replace("\\?", ".?");

                    result += "^" + pattern + "$";

                    if (i != buf.Length - 1)
                    {
                        result += "|";
                    }
                }
            }

            return result;
        }

        public override void loadJobFromIni(string section, string filename)
        {
            base.loadJobFromIni(section, filename);

            includePattern = BatchIniCtrl.getInstance().iniApi.getPrivateProfileString(section, "IncludePattern", "", filename, 1024);
            includePattern = convertToRegString(includePattern);

            excludePattern = BatchIniCtrl.getInstance().iniApi.getPrivateProfileString(section, "ExcludePattern", "", filename, 1024);
            if (excludePattern != null && excludePattern.Length > 0)
            {
                excludePattern = convertToRegString(excludePattern);
            }

            endFile = BatchIniCtrl.getInstance().iniApi.getPrivateProfileString(section, "EndFile", "", filename, 1024);
        }

        public override bool checkEnd()
        {
            if (base.checkEnd()) return true;

            {
                // The end file is looked for first in the job's path, then in the working batch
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

        protected bool isMatchPath(string filename)
        {
            if (includePattern != null && includePattern.Length > 0)
            {
                // Matching is case-insensitive and covers the full path, since each alternative is
                // anchored with ^ and $.
                if (!Regex.Match(filename, includePattern, RegexOptions.IgnoreCase).Success) return false;
            }

            if (excludePattern != null && excludePattern.Length > 0)
            {
                if (Regex.Match(filename, excludePattern, RegexOptions.IgnoreCase).Success) return false;
            }

            return true;
        }

        public override int scanFile(FileData fileData)
        {
            // Return codes: 3 when filtered out by pattern, 2 when the file is already secured, 1
            // when there is no key or encryption fails, 0 after a successful swap.
            if (!isMatchPath(fileData.Path)) return 3;

            if (isSecuFile(fileData)) return 2;

            if (GUICtrl.getInstance().iniCtrl.cmd_privateKey == null || GUICtrl.getInstance().iniCtrl.cmd_privateKey.Length == 0)
            {
                //  계정 없음
                return 1;
            }

            // Snapshot of the original attributes, taken before the renames so CloneTo can reapply
            // them to the encrypted file.
            FileAttrsCloner fcl = new FileAttrsCloner(fileData.Path);
            // Removing a stale ".enc" keeps the existence check after EncryptFileEx tied to this
            // run.
            if (System.IO.File.Exists(fileData.Path + ".enc")) foreDelete(fileData.Path + ".enc");

            int WriteToken = Convert.ToInt32(GUICtrl.getInstance().iniCtrl.cmd_writeToken);
            if (FileFormat.EncryptFileEx(GUICtrl.getInstance().iniCtrl.cmd_privateKey, fileData.Path, fileData.Path + ".enc", WriteToken) &&
                System.IO.File.Exists(fileData.Path + ".enc"))
            {
                // Both the call result and the file's presence must hold. The original then goes
                // to ".src" because File.Move will not overwrite, the ".enc" takes its name, and
                // the backup is deleted only after the swap.
                System.IO.File.Move(fileData.Path, fileData.Path + ".src");
                System.IO.File.Move(fileData.Path + ".enc", fileData.Path);
                fcl.CloneTo(fileData.Path);
                // Normal attributes let File.Delete remove a read-only backup.
                System.IO.File.SetAttributes(fileData.Path + ".src", FileAttributes.Normal);
                System.IO.File.Delete(fileData.Path + ".src");

                success++;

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
            // Completed=1 here is what the second check in checkEnd looks for.
            BatchIniCtrl.getInstance().iniApi.writePrivateProfileString(this.jobName, "Completed", "1", endFilePath);
            BatchIniCtrl.getInstance().iniApi.writePrivateProfileString(this.jobName, "EncryptSuccess", success.ToString(), endFilePath);
        }
    }
}
