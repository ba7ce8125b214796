/*
 * Offers console diagnostics for a process's monitoring configuration: it prints the expanded
 * include, exclude and temp path rules, and walks directory trees looking for files that carry an
 * encryption header. Every public entry point creates and initialises its own AppConfigExpandCtrl.
 * It then resolves which rule name to use, falling back to "_DEFAULT_RULE.EXE" when the process
 * has no rules of its own, and passes the controller to an overload that does the work. Files
 * found during a walk are checked by size, by path rule and by their first 32 bytes. Matching
 * files are decrypted in place with the current session's private key, with a result line logged
 * for each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.file;
using DSShared.com.lanmeno.dsclient.util;
using System.IO;
using DSShared.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.agent.session;
using System.Runtime.InteropServices;

namespace DSAgent.com.lanmeno.dsclient.debug
{
    /// <summary>
    /// Holds only static helpers; the single piece of shared state is the static header read buffer
    /// further down.
    /// </summary>
    public class DebugHelper_Process
    {

        /// <summary>
        /// Native byte comparison from the C runtime, used by ByteArrayCompare to compare two
        /// equal-length buffers in one call.
        /// </summary>
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int memcmp(
            byte[] b1,
            byte[] b2,
            long count);
        /// <summary>
        /// Prints the process's rule set using a freshly initialised controller; init() must run
        /// before any lookup on it.
        /// </summary>
        public static void dump_process_appconfig(string processName)
        {
            AppConfigExpandCtrl apCtrl = new AppConfigExpandCtrl();
            apCtrl.init();
            string s;
            // The left-aligned 20-character field keeps the header column lined up; the name is
            // upper-cased so it matches the "*\\NAME.EXE" keys used for rule lookups.
            s = String.Format("{0, -20}", "*\\" + processName.ToUpper());
            DebugConsole.debug(DebugConsole.debugColor, s);
            dump_process_appconfig(apCtrl, processName);
        }

        /// <summary>
        /// Resolves the rule name and then prints the three rule lists, each with a heading line
        /// and zero-based numbered entries.
        /// </summary>
        public static void dump_process_appconfig(AppConfigExpandCtrl apCtrl, string processName)
        {
            string s;
            string apName = processName.ToUpper();
            // A result of 0 means the upper-cased process has no rules of its own, so the shared
            // default entry is tried next.
            if (apCtrl.checkIsMonitorConfigApp("*\\" + apName) == 0)
            {
                // If the default entry is also missing, the original name is restored so the dump
                // below still runs and lists whatever that name yields.
                apName = "_DEFAULT_RULE.EXE";
                if (apCtrl.checkIsMonitorConfigApp("*\\" + apName) == 0)
                {
                    apName = processName.ToUpper();
                }
                else
                {
                    s = String.Format("{0, -20}", "Using *\\" + apName);
                    DebugConsole.debug(DebugConsole.debugColor, s);
                }
            }
            // The returned list is read by position: 0 holds include rows (+Config), 1 holds
            // exclude rows (-Config), 2 holds temp rows.
            List<List<PathRowExpand>> rLs = apCtrl.traceDump("*\\" + apName);
            List<PathRowExpand> configLs = rLs[0];
            List<PathRowExpand> excludeLs = rLs[1];
            List<PathRowExpand> tempLs = rLs[2];
            DebugConsole.debug(DebugConsole.debugColor, "+Config, count:" + configLs.Count);
            int i = 0;
            foreach (PathRowExpand r in configLs)
            {
                s = String.Format("    ({0}) {1}", i++, r.path);
                DebugConsole.debug(DebugConsole.debugColor, s);
            }
            DebugConsole.debug(DebugConsole.debugColor, "-Config, count:" + excludeLs.Count);
            i = 0;
            foreach (PathRowExpand r in excludeLs)
            {
                s = String.Format("    ({0}) {1}", i++, r.path);
                DebugConsole.debug(DebugConsole.debugColor, s);
            }
            DebugConsole.debug(DebugConsole.debugColor, "Temp, count:" + tempLs.Count);
            i = 0;
            foreach (PathRowExpand r in tempLs)
            {
                s = String.Format("    ({0}) {1}", i++, r.path);
                DebugConsole.debug(DebugConsole.debugColor, s);
            }
        }

        /// <summary>
        /// Same flow as the list-everything overload, but prints only the rule category named by
        /// type.
        /// </summary>
        public static void dump_process_appconfig(string processName, string type)
        {
            AppConfigExpandCtrl apCtrl = new AppConfigExpandCtrl();
            apCtrl.init();
            string s;
            s = String.Format("{0, -20}", "*\\" + processName.ToUpper());
            DebugConsole.debug(DebugConsole.debugColor, s);
            dump_process_appconfig(apCtrl, processName, type);
        }

        /// <summary>
        /// Uses the same name fallback as above, then asks the controller for just one category by
        /// its type label.
        /// </summary>
        public static void dump_process_appconfig(AppConfigExpandCtrl apCtrl, string processName, string type)
        {
            string s;
            string apName = processName.ToUpper();
            if (apCtrl.checkIsMonitorConfigApp("*\\" + apName) == 0)
            {
                apName = "_DEFAULT_RULE.EXE";
                if (apCtrl.checkIsMonitorConfigApp("*\\" + apName) == 0)
                {
                    apName = processName.ToUpper();
                }
                else
                {
                    s = String.Format("{0, -20}", "Using *\\" + apName);
                    DebugConsole.debug(DebugConsole.debugColor, s);
                }
            }
            // The type string is passed through unchanged and reused as the printed heading, so it
            // should be one of the labels the controller knows, such as "+Config".
            List<PathRowExpand> rLs = apCtrl.traceDump(type, "*\\" + apName);
            DebugConsole.debug(DebugConsole.debugColor, type + ", count:" + rLs.Count);
            int i = 0;
            foreach (PathRowExpand r in rLs)
            {
                s = String.Format("    ({0}) {1}", i++, r.path);
                DebugConsole.debug(DebugConsole.debugColor, s);
            }
        }

        /// <summary>
        /// Validates a single rule row, picked by category and position, against the files on disk.
        /// </summary>
        public static void dump_process_appconfig_validate(string processName, string type, int index, string rootPath)
        {
            AppConfigExpandCtrl apCtrl = new AppConfigExpandCtrl();
            apCtrl.init();
            string apName = processName.ToUpper();
            if (apCtrl.checkIsMonitorConfigApp("*\\" + apName) == 0)
            {
                apName = "_DEFAULT_RULE.EXE";
                if (apCtrl.checkIsMonitorConfigApp("*\\" + apName) == 0)
                {
                    apName = processName.ToUpper();
                }
                else
                {
                    string s = String.Format("{0, -20}", "Using *\\" + apName);
                    DebugConsole.debug(DebugConsole.debugColor, s);
                }
            }
            // The already resolved name, possibly "_DEFAULT_RULE.EXE", is forwarded, so the
            // overloads below look up rules under that name directly.
            dump_process_appconfig_validate(apCtrl, apName, type, index, rootPath);
        }

        /// <summary>
        /// Validates every include row for the resolved name, scanning files under rootPath, or
        /// under each row's own root when rootPath is null.
        /// </summary>
        public static void dump_process_appconfig_validate(string processName, string type, string rootPath)
        {
            AppConfigExpandCtrl apCtrl = new AppConfigExpandCtrl();
            apCtrl.init();
            string apName = processName.ToUpper();
            if (apCtrl.checkIsMonitorConfigApp("*\\" + apName) == 0)
            {
                apName = "_DEFAULT_RULE.EXE";
                if (apCtrl.checkIsMonitorConfigApp("*\\" + apName) == 0)
                {
                    apName = processName.ToUpper();
                }
                else
                {
                    string s = String.Format("{0, -20}", "Using *\\" + apName);
                    DebugConsole.debug(DebugConsole.debugColor, s);
                }
            }
            dump_process_appconfig_validate(apCtrl, apName, type, rootPath);
        }

        /// <summary>
        /// Looks up one row by category and index; when none exists it logs the requested
        /// coordinates and scans nothing.
        /// </summary>
        public static void dump_process_appconfig_validate(AppConfigExpandCtrl apCtrl, string processName, string type, int index, string rootPath)
        {
            PathRowExpand pathRowExpand = apCtrl.traceByIndex(type, "*\\" + processName.ToUpper(), index);
            if (pathRowExpand == null)
            {
                DebugConsole.debug(DebugConsole.debugColor, "can not find {0} type:{1} index:{2} PathRowExpand.", processName,type,index);
            }
            else
            {
                dump_process_appconfig_validate(apCtrl, processName, type, pathRowExpand, rootPath);
            }
        }

        /// <summary>
        /// Always iterates the "+Config" rows, whatever category was requested, running one full
        /// directory walk per row.
        /// </summary>
        public static void dump_process_appconfig_validate(AppConfigExpandCtrl apCtrl, string processName, string type, string rootPath)
        {
            List<PathRowExpand> pLs = apCtrl.traceDump("+Config", "*\\"+processName.ToUpper());
            foreach (PathRowExpand p in pLs)
            {
                dump_process_appconfig_validate(apCtrl, processName, type, p, rootPath);
            }
        }

        /// <summary>
        /// Walks every file under a root directory. It logs and decrypts those that match this
        /// include row, match no exclude row and carry the encryption header.
        /// </summary>
        public static void dump_process_appconfig_validate(AppConfigExpandCtrl apCtrl, string processName, string type, PathRowExpand pathRowExpand, string rootPath)
        {
            DebugConsole.debug(DebugConsole.debugColor, "Validate Pattern:{0}", pathRowExpand.path);
            // A caller-supplied rootPath takes priority; only when it is null is the root derived
            // from the pattern itself.
            string startRoot = rootPath;
            if(startRoot == null)
            {
                startRoot = pathRowExpand.path;
                // Cutting at the first wildcard and then at the last separator leaves the fixed
                // directory prefix. For example, "C:\Data\*\*.docx" becomes "C:\Data\", then
                // "C:\Data".
                int i = startRoot.IndexOf('*');
                if (i != -1)
                {
                    startRoot = startRoot.Substring(0, i);
                }
                i = startRoot.LastIndexOf('\\');
                if (i != -1)
                {
                    startRoot = startRoot.Substring(0, i);
                }
                // A pattern using forward slashes is trimmed the same way; for a pattern that has
                // no '/' this step leaves the string unchanged.
                i = startRoot.LastIndexOf('/');
                if (i != -1)
                {
                    startRoot = startRoot.Substring(0, i);
                }
            }
            // A pattern that begins with a wildcard, such as "*\\x", trims to an empty string, so
            // there is no directory to walk and the method returns early.
            if(startRoot == null || startRoot.Length == 0)
            {
                DebugConsole.debug(DebugConsole.debugColor, "can not find PathRowExpand's root-Path.({0}", pathRowExpand.path);
                return;
            }
            // Exclude rows are fetched once per walk and checked against every file in
            // matchPathRowExpand.
            List<PathRowExpand> excludeList = apCtrl.traceDump("-Config", "*\\" + processName.ToUpper());
            DateTime startTime = DateTime.Now;
            int count = 0;
            DebugConsole.debug(DebugConsole.debugColor, "Validate Start-Path:{0}", startRoot);
            foreach (var file in FastDirectoryEnumerator.EnumerateFiles(startRoot, "*", SearchOption.AllDirectories))
            {
                // The path test runs first, so the file is opened to read its header only when the
                // path already qualifies.
                if (matchPathRowExpand(pathRowExpand, excludeList, file) && isSecuFile2(file))
                {
                    DebugConsole.debug(DebugConsole.debugColor, "[發現密文] {0}", file.Path);
                    // Decryption overwrites the file at its own path, so a successful call
                    // replaces the encrypted file in place.
                    if (decryptFile(file))
                    {
                        DebugConsole.debug(ConsoleColor.DarkMagenta, "[解密完成] {0}", file.Path);
                    }
                    else
                    {
                        DebugConsole.debug(ConsoleColor.Red, "[解密失敗] {0}", file.Path);
                    }
                }
                count++;
                // Progress is logged when count reaches 999, 1999 and so on, because the test uses
                // count + 1.
                if ((count + 1) % 1000 == 0)
                {
                    DebugConsole.debug(DebugConsole.debugColor, "Validate Count:{0}", count);
                }
            }
            TimeSpan span = DateTime.Now - startTime;
            DebugConsole.debug(DebugConsole.debugColor, "Validate Total Count:{0}, cost:{1} ms", count, span.TotalMilliseconds);
        }

        /// <summary>
        /// Scans a whole tree, matching each file against all of the resolved name's rules through
        /// the controller rather than against a single row.
        /// </summary>
        public static void dump_process_appconfig_scan(string processName, string rootPath)
        {
            AppConfigExpandCtrl apCtrl = new AppConfigExpandCtrl();
            apCtrl.init();
            string apName = processName.ToUpper();
            if (apCtrl.checkIsMonitorConfigApp("*\\" + apName) == 0)
            {
                apName = "_DEFAULT_RULE.EXE";
                if (apCtrl.checkIsMonitorConfigApp("*\\" + apName) == 0)
                {
                    apName = processName.ToUpper();
                }
                else
                {
                    string s = String.Format("{0, -20}", "Using *\\" + apName);
                    DebugConsole.debug(DebugConsole.debugColor, s);
                }
            }
            dump_process_appconfig_scan(apCtrl, apName, rootPath);
        }

        public static void dump_process_appconfig_scan(AppConfigExpandCtrl apCtrl, string processName, string rootPath)
        {
            DebugConsole.debug(DebugConsole.debugColor, "Scan Start-Path:{0}", rootPath);

            DateTime startTime = DateTime.Now;
            int count = 0;
            foreach (var file in FastDirectoryEnumerator.EnumerateFiles(rootPath, "*", SearchOption.AllDirectories))
            {
                // Each file gets its own try block, so one failing file is logged and the
                // enumeration continues with the next.
                try
                {
                    string matchAppName = "";
                    string matchRow = "";
                    // On a match the two ref strings are filled with the app and rule row that
                    // matched, and they are printed on the following line.
                    if (isMatchSecuFile(file, apCtrl, processName, ref matchAppName, ref matchRow))
                    {
                        DebugConsole.debug(DebugConsole.debugColor, "[發現密文] {0}", file.Path);
                        DebugConsole.debug(DebugConsole.debugColor, "    [match-pattern] ({0}) ({1})",matchAppName, matchRow);
                        if (decryptFile(file))
                        {
                            DebugConsole.debug(ConsoleColor.DarkMagenta, "[解密完成] {0}", file.Path);
                        }
                        else
                        {
                            DebugConsole.debug(ConsoleColor.Red, "[解密失敗] {0}", file.Path);
                        }
                    }
                    count++;
                    if ((count + 1) % 1000 == 0)
                    {
                        DebugConsole.debug(DebugConsole.debugColor, "Scan Count:{0}", count);
                    }
                }
                catch(Exception ex)
                {
                    DebugConsole.writeException(ex);
                }
            }
            TimeSpan span = DateTime.Now - startTime;
            DebugConsole.debug(DebugConsole.debugColor, "Scan Total Count:{0}, cost:{1} ms", count, span.TotalMilliseconds);
        }

        /// <summary>
        /// A file qualifies only if the include pattern matches its path and no exclude pattern
        /// does; an empty exclude list excludes nothing.
        /// </summary>
        protected static bool matchPathRowExpand(PathRowExpand pathRowExpand, List<PathRowExpand> excludeList, FileData file)
        {
            if(!GUtilCtrl.getInstance().wildicmp(pathRowExpand.path, file.Path))
            {
                return false;
            }
            foreach(var e in excludeList)
            {
                if (GUtilCtrl.getInstance().wildicmp(e.path, file.Path))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Delegates header detection to the file-format library and turns any exception into a
        /// logged false.
        /// </summary>
        protected static bool isSecuFile(FileData file)
        {
            try
            {
                return MINOZA.FileFormat.Default.IsSecuFile(file.Path);
            }catch(Exception ex)
            {
                DebugConsole.debug(ConsoleColor.Red, "讀取檔案錯誤." + "(" + file.Path + ")");
                DebugConsole.writeException(ex);
                return false;
            }
        }

        /// <summary>
        /// The 32-byte header marker that the first bytes of an encrypted file are compared
        /// against.
        /// </summary>
        private static byte[] WJFS5_MAIN_FLAG = { 0x35, 0xF4, 0x48, 0xAF, 0xDE, 0x3E,
                0xE4, 0xB9, 0xDD, 0x9A, 0x89, 0xB0, 0xEC, 0x43, 0x3E, 0xCA,
                0xA1, 0x66, 0x04, 0x14, 0x83, 0x55, 0x99, 0x08, 0x00, 0x49,
                0x39, 0xC9, 0x4F, 0xAC, 0x52, 0x9A };

        /// <summary>
        /// The length check runs first, so memcmp is called only when both arrays have the same
        /// length.
        /// </summary>
        private static bool ByteArrayCompare(byte[] b1, byte[] b2)
        {
            return b1.Length == b2.Length && memcmp(b1, b2, b1.Length) == 0;
        }

        /// <summary>
        /// One static 32-byte buffer is reused by every header read; it holds the first bytes of
        /// whichever file was read last.
        /// </summary>
        private static byte[] readBuffer = new byte[32];
        protected static bool isSecuFile2(FileData file)
        {
            try
            {
                // Only files of a non-zero whole multiple of 4096 bytes can qualify: 8192 passes,
                // while 0 and 5000 fail before the file is opened.
                if (file.Size < 4096)
                {
                    return false;
                }
                if ((file.Size % 4096) != 0)
                {
                    return false;
                }
                // The reader is closed right after the single header read, before the comparison,
                // so the handle is released whichever way the comparison goes.
                WinFileReader _reader = new WinFileReader();
                if (_reader.Open(file.Path))
                {
                    _reader.Read(readBuffer, 0, readBuffer.Length);
                    _reader.Close();
                    if (ByteArrayCompare(WJFS5_MAIN_FLAG, readBuffer))
                    {
                        return true;
                    }
                }
                else
                {
                    DebugConsole.debug(ConsoleColor.Red, "開啟檔案錯誤." + "(" + file.Path + ")");
                }
                return false;
            }
            catch (Exception ex)
            {
                DebugConsole.debug(ConsoleColor.Red, "讀取檔案錯誤." + "(" + file.Path + ")");
                DebugConsole.writeException(ex);
                return false;
            }
        }

        /// <summary>
        /// Applies the cheapest tests first: size, then the rule match held in memory, and only
        /// then a disk read of the header. A file that passes all three is reported as an
        /// encrypted, rule-covered file.
        /// </summary>
        protected static bool isMatchSecuFile(FileData file, AppConfigExpandCtrl apCtrl, string processName, ref string matchAppName, ref string matchRow)
        {
            try
            {
                if (file.Size < 4096)
                {
                    return false;
                }
                if ((file.Size % 4096) != 0)
                {
                    return false;
                }
                // A result of 0 means no configured rule for this name covers the path, so the
                // file is skipped without being opened.
                if (apCtrl.testMatchConfigPath("*\\" + processName.ToUpper(), file.Path, ref matchAppName, ref matchRow) == 0){
                    return false;
                }
                WinFileReader _reader = new WinFileReader();
                if(_reader.Open(file.Path))
                {
                    _reader.Read(readBuffer, 0, readBuffer.Length);
                    _reader.Close();
                    if (ByteArrayCompare(WJFS5_MAIN_FLAG, readBuffer))
                    {
                        return true;
                    }
                }
                else
                {
                    DebugConsole.debug(ConsoleColor.Red, "開啟檔案錯誤." + "(" + file.Path + ")");
                }
                return false;
            }
            catch (Exception ex)
            {
                DebugConsole.debug(ConsoleColor.Red, "讀取檔案錯誤." + "(" + file.Path + ")");
                DebugConsole.writeException(ex);
                return false;
            }
        }


        /// <summary>
        /// Returns the library's success flag; any exception is logged and reported as false, so
        /// callers only see a success or failure value.
        /// </summary>
        protected static bool decryptFile(FileData file)
        {
            try
            {
                // The private key of the current session is read at call time, so a session must
                // already hold a key for decryption to work.
                return MINOZA.FileFormat.DecryptFileEx(SessionMgr.getInstance().privateKey, file.Path, file.Path);
            }catch(Exception ex)
            {
                DebugConsole.debug(ConsoleColor.Red, "解密檔案錯誤." + "(" + file.Path + ")");
                DebugConsole.writeException(ex);
                return false;
            }
        }

    }

    /// <summary>
    /// Adapts the IDebug interface to the static DebugConsole, forwarding each call unchanged.
    /// </summary>
    public class DebugImpl: IDebug
    {
        /// <summary>
        /// Always reports debug mode as on.
        /// </summary>
        public bool isDebug()
        {
            return true;
        } 

        public void debug(ConsoleColor c, string str)
        {
            DebugConsole.debug(c, str);
        }
        public void debug(string str)
        {
            DebugConsole.debug(str);
        }
        public void writeException(Exception ex)
        {
            DebugConsole.writeException(ex);
        }
    }
}
