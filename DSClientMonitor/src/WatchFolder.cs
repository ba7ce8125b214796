/*
 * Holds one configured folder path and the file-name rules that decide whether a file in it should
 * be encrypted. LoadWatchFolders builds the list from the folder file. IsMatchRule turns the
 * wildcard filter into a regex and then rejects names that also match the built-in ~$ exclusion.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DSClientMonitor {
    class WatchFolder {
        public string Path;
        /// <summary>
        /// Wildcard exclusion. ConvertToRegString turns it into ^~\$.*$, which rejects names that
        /// start with ~$.
        /// </summary>
        string SystemExclude = @"~\$*";

        /// <summary>
        /// Returns null for null, empty or whitespace-only lines; a path that is kept is not
        /// trimmed.
        /// </summary>
        private static WatchFolder LoadWatchFolder(string path) {

            WatchFolder watchSetting = new WatchFolder();

            if (path != null && !path.Trim().Equals("")) {
                watchSetting.Path = path;
                
            } else {
                return null;
            }

          

            return watchSetting;
        }

        public static List<WatchFolder> LoadWatchFolders() {
            List<WatchFolder> watchList = new List<WatchFolder>();
            // Relative to the working directory set in OnStart, with one folder path per line. A
            // missing file throws, and StartEncService logs that.
            StreamReader sr = new StreamReader(".\\.config\\CliMonitorList.ini"); 
            string path = null;
            while ((path = sr.ReadLine()) != null) {
                WatchFolder wf = LoadWatchFolder(path);
                if (wf != null) {
                    watchList.Add(wf);
                }
            }
            sr.Close();

            return watchList;
        }

        /// <summary>
        /// Each '|' piece becomes one anchored alternative. '.' is escaped first, so the dots added
        /// for *, + and ? stay wildcards. For example, *.doc|*.pdf gives ^.*\.doc$|^.*\.pdf$.
        /// </summary>
        private string ConvertToRegString(string srcString) {
            string retVal = "";
            string[] rules = srcString.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            if (rules != null && rules.Length > 0) {
                for (int i = 0; i < rules.Length; i++) {
                    string rule = rules[i];
                    rule = rule.Replace(".", "\\.");
                    rule = rule.Replace("*", ".*");
                    rule = rule.Replace("+", ".+");
                    rule = rule.Replace("?", ".?");
                    retVal += "^" + rule + "$";
                    if (i != rules.Length - 1) {
                        retVal += "|";
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns true only when the name matches an include pattern and does not match the
        /// exclusion. Both regexes are rebuilt on every call, and the name is lowercased with
        /// matching set to ignore case.
        /// </summary>
        public bool IsMatchRule(string filename, string encFilter) {	
            if (encFilter == null || encFilter.Trim().Equals("")) {
                return false;
            }
            string theIncludeFiles = this.ConvertToRegString(encFilter);	
            bool isFindPattern = false;
            if (!theIncludeFiles.Equals("")) {
                Regex re = new Regex(theIncludeFiles, RegexOptions.IgnoreCase);
                isFindPattern = re.IsMatch(filename.ToLower());
            }
            if (isFindPattern) {
                string theExcludeFiles = this.SystemExclude;
                string ExRegex = this.ConvertToRegString(theExcludeFiles);
                if (!ExRegex.Equals("")) {
                    Regex re2 = new Regex(ExRegex, RegexOptions.IgnoreCase);
                    bool isExcludePattern = re2.IsMatch(filename.ToLower());
                    if (!isExcludePattern) {
                        return true;
                    }
                }
            }
            return false;
        }

    }
}
