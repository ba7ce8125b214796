/*
 * Loads case-insensitive regex patterns from the deny-URL config file and tests URLs against them.
 * readIni checks the raw version line, then compiles every remaining line that is not a comment.
 * isMatch reports the first pattern that hits, in file order. The list starts empty, so isMatch
 * finds nothing until readIni has loaded the file.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DSShared.com.lanmeno.dsclient.util;

namespace DSShared.com.lanmeno.dsclient.property.config
{
    /** 
     * 程式修改 第一行的註解、版本不能修改
     * 第二行為修改有無改變的判斷
     */
    public class DenyUrlCtrl : ConfigCtrl
    {
        /// <summary>
        /// Replaced by a new list on each readIni that opens the file, so reloading drops the old
        /// patterns.
        /// </summary>
        private List<DenyRegex> denyUrlRegex = new List<DenyRegex>();


        public DenyUrlCtrl()
        {
            iniFileName = Global.DenyUrl_Path;
        }

        public void readIni()
        {
            DESFileCtrl fileCtrl = new DESFileCtrl();
            readIni(fileCtrl);
        }

        public int readIni(FileCtrl fileCtrl)
        {
            // initForRead has already consumed the file-type header. It returns nonzero when the
            // file is missing.
            if (fileCtrl.initForRead(iniFileName) != 0) return -1;

            fileType = fileCtrl.fileType;
            denyUrlRegex = new List<DenyRegex>();
            String line = fileCtrl.readLineSource();    // 第二列為原始碼
            if (line == null) { fileCtrl.close(); return -1; }

            // The version line is read raw, without decryption. A mismatch returns -1 and leaves
            // the list empty, because it was just reset.
            if(line != Global.DenyUrl_Version) { fileCtrl.close(); return -1; }

            line = fileCtrl.readLine();
            while (line != null)
            {
                // Skips lines of length 0 or 1, and lines that start with two backslashes or with
                // "//".
                if (line.Length != 0 && line.Length != 1 && !line.StartsWith("\\\\") && !line.StartsWith("//"))
                {
                    try
                    {
                        DenyRegex row = new DenyRegex(line.Trim());
                        denyUrlRegex.Add(row);
                    }
                    catch (Exception e)
                    {
                        // A pattern that fails to compile is logged and skipped, and loading
                        // continues.
                        Logger.getInstance().logException(e);
                    }
                }
                line = fileCtrl.readLine();
            }
            fileCtrl.close();
            return 0;
        }

        public bool isMatch(String url, ref String matchRegex) {

            foreach (DenyRegex row in denyUrlRegex) {
                // When several patterns match, the first one in list order is reported.
                if (row.regex.IsMatch(url)) {
                    matchRegex = row.regexStr;
                    return true;
                }
            }
            // On no match, matchRegex is set to null and not left with an earlier value.
            matchRegex = null;
            return false;
        }
    }

    public class DenyRegex {
        public String regexStr;
        public Regex regex;

        public DenyRegex(String str) {
            regexStr = str;
            regex = new Regex(regexStr, RegexOptions.IgnoreCase);
        }
    }
}
