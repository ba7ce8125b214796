/*
 * Decrypts secured files in place for a batch job whose settings come from an INI section.
 * loadJobFromIni turns the include and exclude wildcard lists into regexes and reads the end-file
 * name. scanFile then filters each path and skips files that are not secured or whose header
 * payload is an app or exception control object. It decrypts each remaining file into a sibling
 * ".dec" file and swaps that in for the original. success counts the swaps, and doEndAction
 * records the count with a Completed flag in the working end file, which checkEnd reads back.
 */
using System;
using System.IO;
using DSShared.com.lanmeno.dsclient.@file;
using DSBatchTool.com.lanmeno.dsclient.dsbatch.util;
using System.Text.RegularExpressions;
using DSShared.com.lanmeno.dsclient.util;
using MINOZA;
using MINOZA.Headers;
using MINOZA.EncTool;
using DSShared.com.lanmeno.dsclient.property.config;
using Logger = DSBatchTool.com.lanmeno.dsclient.dsbatch.util.Logger;

namespace DSBatchTool.com.lanmeno.dsclient.dsbatch.job
{
    public class Job_Decrypt : Job_Base
    {
        /// <summary>
        /// Holds a regex after loadJobFromIni, not the raw wildcard list; an empty value means
        /// every path passes the include test.
        /// </summary>
        public string includePattern;
        public string excludePattern;
        public string endFile;

        /// <summary>
        /// Number of files decrypted and swapped in during this run; doEndAction writes it as
        /// DecryptSuccess.
        /// </summary>
        public int success;

        /// <summary>
        /// Turns a '|' separated wildcard list into one regex, e.g. "*.doc|a?.txt" becomes
        /// "^.*\.doc$|^a.?\.txt$". Regex characters are escaped first so the dots added for '*' are
        /// not escaped again.
        /// </summary>
        private string convertToRegString(string srcString)
        {
            string result = "";

            // Empty pieces are dropped, so "*.doc||" yields one alternative, and an empty setting
            // returns "", which isMatchPath treats as no filter.
            string[] buf = srcString.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

            if (buf != null && buf.Length > 0)
            {
                for (int i = 0; i < buf.Length; i++)
                {
                    string pattern = buf[i];
                    pattern = Regex.Escape(pattern);
                    pattern = pattern.Replace("\\*", ".*");
                    pattern = pattern.Replace("\\+", ".+");
                    // '?' becomes ".?", which matches zero or one character rather than exactly
                    // one.
                    pattern = pattern.Replace("\\?", ".?");

                    // Each alternative is anchored at both ends and is matched against the full
                    // path, so a pattern must cover the whole path: "*.doc" matches "C:\a\b.doc"
                    // but "b.doc" alone does not.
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
                // First check: an end file of that name in the job's path, with Completed=1 under
                // this job's section, ends the job.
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
                // Second check: the working batch end file, the same one doEndAction writes, so
                // once doEndAction has set Completed=1 there the job reports ended.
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

        /// <summary>
        /// Every file is counted; the filtering is done in scanFile.
        /// </summary>
        public override bool countFile(FileData fileData)
        {
            return true;
        }

        protected bool isMatchPath(string filename)
        {
            if (includePattern != null && includePattern.Length > 0)
            {
                // A path is kept only if it matches the include regex and does not match the
                // exclude regex, both case-insensitive.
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
            // Return codes: 3 when the path is filtered out, 2 when the file is skipped as not
            // applicable, 1 when there is no key or decryption fails, 0 after a successful swap.
            if (!isMatchPath(fileData.Path)) return 3;

            if (!isSecuFile(fileData)) return 2;

            DTFileHeader dtHeader = FileFormat.GetHeaderEx(fileData.Path);

            if (dtHeader.Payload != null)
            {
                DT_PAYLOAD_TYPE payloadType = dtHeader.Payload.GetPayloadType();

                // Files whose payload is one of these control types are left encrypted; a header
                // with no payload goes on to decryption.
                if (payloadType == DT_PAYLOAD_TYPE.OBJECT_APP_CONTROL ||
                   payloadType == DT_PAYLOAD_TYPE.OBJECT_EXCEPT_CONTROL || 
                    payloadType == DT_PAYLOAD_TYPE.OBJECT_EXCEPT_CONTROL_V2)
                {
                    return 2;
                }
            }

            if (GUICtrl.getInstance().iniCtrl.cmd_privateKey == null || GUICtrl.getInstance().iniCtrl.cmd_privateKey.Length == 0)
            {
                //  계정 없음
                return 1;
            }

            // Captures the original file's attributes before it is renamed, so CloneTo can put
            // them on the decrypted file.
            FileAttrsCloner fcl = new FileAttrsCloner(fileData.Path);
            // A leftover ".dec" is removed so the existence check after DecryptFileEx reflects
            // this run's output.
            if (System.IO.File.Exists(fileData.Path + ".dec")) foreDelete(fileData.Path + ".dec");

            if (FileFormat.DecryptFileEx(GUICtrl.getInstance().iniCtrl.cmd_privateKey, fileData.Path, fileData.Path + ".dec") &&
                System.IO.File.Exists(fileData.Path + ".dec"))
            {
                // The original is moved aside first because File.Move does not overwrite an
                // existing destination; the ".src" copy stays until the decrypted file holds the
                // original name.
                System.IO.File.Move(fileData.Path, fileData.Path + ".src");
                System.IO.File.Move(fileData.Path + ".dec", fileData.Path);
                fcl.CloneTo(fileData.Path);
                // Clearing attributes lets File.Delete remove the backup even when the original
                // was read-only.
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
            // Sets the Completed flag that checkEnd reads from this same file on a later check.
            BatchIniCtrl.getInstance().iniApi.writePrivateProfileString(this.jobName, "Completed", "1", endFilePath);
            BatchIniCtrl.getInstance().iniApi.writePrivateProfileString(this.jobName, "DecryptSuccess", success.ToString(), endFilePath);
        }
    }
}
