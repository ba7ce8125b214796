/*
 * Decrypts in place only those secured files whose header payload is an app-control or
 * exception-control object, the opposite selection of the plain decrypt job. Paths are first
 * filtered by include and exclude regexes built in loadJobFromIni. Files that are not secured, or
 * that carry another payload type or no payload at all, are skipped. A matching file is decrypted
 * to a ".dec" sibling and swapped in under the original name. Each swap is counted in success,
 * which doEndAction writes with a Completed flag that checkEnd reads back.
 */
using System;
using System.IO;
using DSShared.com.lanmeno.dsclient.@file;
using DSBatchTool.com.lanmeno.dsclient.dsbatch.util;
using System.Text.RegularExpressions;
using DSShared.com.lanmeno.dsclient.util;
using MINOZA;
using MINOZA.Headers;
using DSShared.com.lanmeno.dsclient.property.config;
using Logger = DSBatchTool.com.lanmeno.dsclient.dsbatch.util.Logger;

namespace DSBatchTool.com.lanmeno.dsclient.dsbatch.job
{
    public class Job_FixFreeViewerFile : Job_Base
    {
        public string includePattern;
        public string excludePattern;
        public string endFile;

        public int success;

        /// <summary>
        /// Builds the regex by plain text replacement rather than Regex.Escape: only '.' is
        /// escaped, so "*.log" becomes "^.*\.log$", and any other regex characters in a pattern
        /// keep their regex meaning.
        /// </summary>
        private string convertToRegString(string srcString)
        {
            string result = "";

            string[] buf = srcString.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

            if (buf != null && buf.Length > 0)
            {
                for (int i = 0; i < buf.Length; i++)
                {
                    string pattern = buf[i];
                    pattern = pattern.Replace(".", "\\.");
                    // Order matters: dots are escaped before '*', '+' and '?' add their own dots,
                    // otherwise the added dots would become "\." too.
                    pattern = pattern.Replace("*", ".*");
                    pattern = pattern.Replace("+", ".+");
                    // '?' becomes ".?", matching zero or one character.
                    pattern = pattern.Replace("?", ".?");

                    // Anchored at both ends and matched against the full path, so a pattern needs
                    // a leading '*' to match names in any folder.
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
                // First looks for the end file in the job's path, then in the working batch
                // location written by doEndAction; Completed=1 under this job's section in either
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
            // Every file is counted; selection happens in scanFile.
            return true;
        }

        protected bool isMatchPath(string filename)
        {
            if (includePattern != null && includePattern.Length > 0)
            {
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
            // Return codes: 3 when filtered out by pattern, 2 when the file is not a secured
            // control-payload file, 1 when there is no key or decryption fails, 0 after the swap.
            if (!isMatchPath(fileData.Path)) return 3;

            if (!isSecuFile(fileData)) return 2;

            DTFileHeader dtHeader = FileFormat.GetHeaderEx(fileData.Path);

            if (dtHeader.Payload != null)
            {
                DT_PAYLOAD_TYPE payloadType = dtHeader.Payload.GetPayloadType();
                // Unlike the plain decrypt job, only these three control payload types continue;
                // every other type is skipped.
                if (payloadType != DT_PAYLOAD_TYPE.OBJECT_APP_CONTROL &&
                    payloadType != DT_PAYLOAD_TYPE.OBJECT_EXCEPT_CONTROL && 
                    payloadType != DT_PAYLOAD_TYPE.OBJECT_EXCEPT_CONTROL_V2)
                {

                    return 2;
                }
            }
            else
            {
                // A header without a payload cannot be one of the control types, so the file is
                // skipped.
                return 2;
            }

            if (GUICtrl.getInstance().iniCtrl.cmd_privateKey == null || GUICtrl.getInstance().iniCtrl.cmd_privateKey.Length == 0)
            {
                //  계정 없음
                return 1;
            }

            // Success requires both the call result and the output file. The original is moved to
            // ".src" first since File.Move does not overwrite, then the decrypted file takes its
            // name.
            if (MINOZA.FileFormat.DecryptFileEx(GUICtrl.getInstance().iniCtrl.cmd_privateKey, fileData.Path, fileData.Path + ".dec") &&
                System.IO.File.Exists(fileData.Path + ".dec"))
            {
                System.IO.File.Move(fileData.Path, fileData.Path + ".src");
                System.IO.File.Move(fileData.Path + ".dec", fileData.Path);
                // No attribute snapshot is reapplied here; the backup's attributes are reset to
                // Normal so File.Delete can remove it even if read-only.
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
            BatchIniCtrl.getInstance().iniApi.writePrivateProfileString(this.jobName, "Completed", "1", endFilePath);
            // Uses the same DecryptSuccess key as the plain decrypt job, but under this job's own
            // section.
            BatchIniCtrl.getInstance().iniApi.writePrivateProfileString(this.jobName, "DecryptSuccess", success.ToString(), endFilePath);
        }
    }
}
