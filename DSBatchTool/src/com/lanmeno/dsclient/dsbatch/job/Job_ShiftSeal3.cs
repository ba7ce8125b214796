/*
 * Re-seals secured files in place by changing their encryption algorithm to 3, for a batch job
 * configured from an INI section. Paths are filtered by include and exclude regexes built in
 * loadJobFromIni. Files that are not secured, or whose payload is an app or exception control
 * object, are skipped. A file whose header does not already report algorithm 3 is converted with
 * ChangeAlgorithmEx, with its read-only bit lifted for the call. Each conversion is counted in
 * success, which doEndAction records with a Completed flag that checkEnd reads back. No decryption
 * key is checked here.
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
using MINOZA.Headers;

namespace DSBatchTool.com.lanmeno.dsclient.dsbatch.job
{
    public class Job_ShiftSeal3 : Job_Base
    {
        public string includePattern;
        public string excludePattern;
        public string endFile;

        public int success;

        /// <summary>
        /// Escapes the whole wildcard piece, then turns the escaped '*', '+' and '?' into ".*",
        /// ".+" and ".?"; "*.hwp|doc?" gives "^.*\.hwp$|^doc.?$". Empty pieces are dropped, and an
        /// empty setting gives "".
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
                    pattern = Regex.Escape(pattern);
                    pattern = pattern.Replace("\\*", ".*");
                    pattern = pattern.Replace("\\+", ".+");
                    pattern = pattern.Replace("\\?", ".?");

                    // Anchored, and matched against the full path in isMatchPath, so a pattern
                    // needs a leading '*' to match files in any folder.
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
                // The end file in the job's path is checked first, then the working batch copy
                // that doEndAction writes; Completed=1 under this job's section in either ends the
                // job.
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
            // Return codes: 3 when filtered out by pattern, 2 when skipped (not secured, control
            // payload, or already algorithm 3), 1 when an exception was logged, 0 after
            // conversion.
            if (!isMatchPath(fileData.Path)) return 3;

            if (!isSecuFile(fileData)) return 2;

            DTFileHeader dtHeader = FileFormat.GetHeaderEx(fileData.Path);

            if (dtHeader.Payload != null)
            {
                DT_PAYLOAD_TYPE payloadType = dtHeader.Payload.GetPayloadType();

                if (payloadType == DT_PAYLOAD_TYPE.OBJECT_APP_CONTROL ||
                   payloadType == DT_PAYLOAD_TYPE.OBJECT_EXCEPT_CONTROL ||
                    payloadType == DT_PAYLOAD_TYPE.OBJECT_EXCEPT_CONTROL_V2)
                {
                    return 2;
                }
            }

            try
            {
                // Files already at algorithm 3 fall through to return 2, so rerunning the job does
                // not convert or count them again.
                if (dtHeader.AlgorithmReserve != 3)
                {
                    // Uses the attributes carried in fileData; the XOR clears ReadOnly only
                    // because the bit is known to be set at this point.
                    bool isReadOnlyBitSet = ((fileData.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly);
                    if (isReadOnlyBitSet)
                    {
                        File.SetAttributes(fileData.Path, fileData.Attributes ^ FileAttributes.ReadOnly);
                    }

                    FileFormat.ChangeAlgorithmEx(0, 3, fileData.Path);

                    //  속성을 바꾸기 전 원상복구
                    if (isReadOnlyBitSet)
                    {
                        // Puts back the attributes from fileData, read-only bit included.
                        File.SetAttributes(fileData.Path, fileData.Attributes);
                    }

                    success++;

                    if (GUICtrl.getInstance().iniCtrl.trace)
                    {
                        Logger.getInstance().logMsg("[{0}] success. ({1})", jobName, fileData.Path);
                    }

                    return 0;
                }

                return 2;
            }
            catch (Exception ex)
            {
                // Any exception from the attribute changes or the conversion is logged, and the
                // method returns 1.
                Logger.getInstance().logException(ex);
            }

            return 1;
        }

        public override void doEndAction()
        {
            string endFilePath = Global.getWorkingBatchEndFile(this.endFile);
            BatchIniCtrl.getInstance().iniApi.writePrivateProfileString(this.jobName, "Completed", "1", endFilePath);
            // The success count is stored as ShiftSeal3-Success beside the Completed flag read by
            // checkEnd.
            BatchIniCtrl.getInstance().iniApi.writePrivateProfileString(this.jobName, "ShiftSeal3-Success", success.ToString(), endFilePath);
        }
    }
}
