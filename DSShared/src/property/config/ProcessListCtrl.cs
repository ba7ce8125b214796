/*
 * Keeps named lists of process entries read from lines of the form "Tag=name" and answers
 * membership questions against them. readIni groups ProcessNameClass entries by tag into a
 * Hashtable of ArrayLists. writeIni writes them back grouped by sorted tag, choosing plain or DES
 * file handling from the type recorded at read time. Most is... checks compare names exactly,
 * ignoring case; the product-name and console checks treat stored names as case-insensitive
 * regular expressions. One shared instance comes from getInstance, and reloadInstance swaps in a
 * freshly read one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DSShared.com.lanmeno.dsclient.util;

namespace DSShared.com.lanmeno.dsclient.property.config
{
    public class ProcessListCtrl : ConfigCtrl
    {
        /// <summary>
        /// Tag strings match the text left of '=' on each line of the process list file.
        /// </summary>
        public const String ProcessListTag_NotLoadCysatoHookList = "NotLoadCysatoHookList";
        public const String ProcessListTag_MustLoadCysatoHookList = "MustLoadCysatoHookList";
        public const String ProcessListTag_KillProcessNameList = "KillProcessNameList";
        public const String ProcessListTag_KillProcessNameList_ProductName = "KillProcessNameList_ProductName";
        public const String ProcessListTag_NoCleanClipboardList = "NoCleanClipboardList";
        public const String ProcessListTag_RestrictionList = "RestrictionList";
        public const String ProcessListTag_DynamicLoadCysatoHookList = "DynamicLoadCysatoHookList";
        public const String ProcessListTag_ConsoleProcessList = "ConsoleProcessList";
        public const String ProcessListTag_NotLoadDSHookList = "NotLoadDSHookList";
        public const String ProcessListTag_DisableMenuCheckList = "DisableMenuCheckList";
        public const String ProcessListTag_DisableOpenProcessList = "DisableOpenProcessList";
        public const String ProcessListTag_CreateProcessSuspendList = "CreateProcessSuspendList";
        public const String ProcessListTag_WindowLessList = "WindowLessList";
        public const String ProcessListTag_CompilerProcessList = "CompilerProcessList";
        public const String ProcessListTag_FreeViewerSupportApList = "FreeViewerSupportApList";
        public const String ProcessListTag_DisableCysatoFrameList = "DisableCysatoFrameList";
        public const String ProcessListTag_FakeDnsList = "FakeDnsList";
        public const String ProcessListTag_JustSWProcessList = "JustSWProcessList";

        public static Object ProcessListCtrl_GetInstance_Lock = new Object();
        public static ProcessListCtrl thisInstance = null;
        /// <summary>
        /// Builds and loads the shared instance once under the lock; later calls return it without
        /// rereading.
        /// </summary>
        public static ProcessListCtrl getInstance()
        {
            lock (ProcessListCtrl_GetInstance_Lock)
            {
                if (thisInstance == null)
                {
                    thisInstance = new ProcessListCtrl();
                    thisInstance.readIni();
                }
                return thisInstance;
            }
        }

        /// <summary>
        /// Replaces the shared instance with a newly read one. Callers still holding the old
        /// reference keep the old data.
        /// </summary>
        public static ProcessListCtrl reloadInstance()
        {
            lock (ProcessListCtrl_GetInstance_Lock)
            {
                thisInstance = new ProcessListCtrl();
                thisInstance.readIni();
                return thisInstance;
            }
        }

        /// <summary>
        /// Maps each tag string to an ArrayList of ProcessNameClass entries, in file order within
        /// each tag.
        /// </summary>
        public Hashtable processListTable = new Hashtable();

        public ProcessListCtrl()
        {
            iniFileName = Global.ProcessList_Path;
        }

        public void readIni()
        {
            DESFileCtrl fileCtrl = new DESFileCtrl();
            readIni(fileCtrl);
        }

        /// <summary>
        /// An unknown tag gets an empty list that is also stored in the table. The is... queries
        /// therefore add keys, and a later writeIni writes a blank separator line for each such
        /// tag.
        /// </summary>
        public ArrayList getArrayListByTag(String tag)
        {
            if (processListTable.ContainsKey(tag))
            {
                return processListTable[tag] as ArrayList;
            }
            ArrayList list = new ArrayList();
            processListTable[tag] = list;
            return list;
        }

        /// <summary>
        /// Returns -1 when the file cannot be opened, is empty, or has the wrong version line. The
        /// table is replaced before the header check, so a failed header leaves this instance
        /// empty.
        /// </summary>
        public int readIni(FileCtrl fileCtrl)
        {
            if (fileCtrl.initForRead(iniFileName) != 0)
            {
                return -1;
            }
            this.fileType = fileCtrl.fileType;

            processListTable = new Hashtable();

            String readLine = fileCtrl.readLineSource();
            if (readLine == null)
            {
                fileCtrl.close();
                return -1;
            }
            if (readLine != Global.ProcessList_Version)
            {
                fileCtrl.close();
                return -1;
            }

            readLine = fileCtrl.readLine();
            while (readLine != null)
            {
                // Skips one-character lines and lines beginning with two backslashes or "//".
                if ((readLine.Length != 1) && (!readLine.StartsWith("\\\\")) && (!readLine.StartsWith("//")))
                {
                    ProcessNameClass pNameClass = new ProcessNameClass(readLine);
                    // Lines without '=' produce an empty type and are dropped here; this includes
                    // empty lines.
                    if ((pNameClass.type != null) && (pNameClass.type.Length != 0))
                    {
                        getArrayListByTag(pNameClass.type).Add(pNameClass);
                    }
                }
                readLine = fileCtrl.readLine();
            }

            fileCtrl.close();
            return 0;
        }

        /// <summary>
        /// Writes in the same format that was read. A null file type, such as before any successful
        /// read, or the text type uses a plain FileCtrl; any other type uses DESFileCtrl.
        /// </summary>
        public int writeIni()
        {
            if ((this.fileType == null) || (this.fileType == ConfigCtrl.Text_Data))
            {
                return this.writeIni(new FileCtrl());
            }
            return this.writeIni(new DESFileCtrl());
        }

        public int writeIni(String filename)
        {
            if ((this.fileType == null) || (this.fileType == ConfigCtrl.Text_Data))
            {
                return this.writeIni(new FileCtrl(), filename);
            }
            return this.writeIni(new DESFileCtrl(), filename);
        }

        public int writeIni(FileCtrl fileCtrl)
        {
            return writeIni(fileCtrl, iniFileName);
        }

        /// <summary>
        /// Output is the version line, a blank line, then each tag's entries with a blank line
        /// after each group. The finally block closes the file even if a write throws.
        /// </summary>
        public int writeIni(FileCtrl fileCtrl, String filename)
        {
            if (fileCtrl.initForWrite(filename) != 0)
            {
                return -1;
            }

            try
            {
                fileCtrl.writeLineSource(Global.ProcessList_Version);
                fileCtrl.writeLine("");

                ArrayList keyList = new ArrayList();
                foreach (String key in processListTable.Keys)
                {
                    keyList.Add(key);
                }
                // Sorts the tag names so the output order does not depend on Hashtable ordering.
                keyList.Sort();

                foreach (String key in keyList)
                {
                    ArrayList list = (processListTable[key] as ArrayList);
                    foreach (ProcessNameClass pio in list)
                    {
                        fileCtrl.writeLine(pio.ToString());
                    }
                    fileCtrl.writeLine("");
                }
            }
            finally
            {
                fileCtrl.close();
            }

            return 0;
        }

        /// <summary>
        /// Collects matches first and removes them afterwards, because removing from an ArrayList
        /// while a foreach enumerates it throws. The caller must pass a name that is already lower
        /// case.
        /// </summary>
        protected void reomveAllByProcessNameExe(ArrayList list, String procNameExe_low)
        {
            ArrayList removeLogList = new ArrayList();
            foreach (ProcessNameClass processName in list)
            {
                if (processName.name.ToLower() == procNameExe_low)
                {
                    removeLogList.Add(processName);
                }
            }
            foreach (ProcessNameClass processName in removeLogList)
            {
                list.Remove(processName);
            }
        }

        /// <summary>
        /// Removes the name from every tag's list. Only the lists change, not the Hashtable keys,
        /// so enumerating Keys here stays valid.
        /// </summary>
        public void reomveAllByProcessNameExe(String procNameExe)
        {
            String procLow = procNameExe.ToLower();
            foreach ( String key in processListTable.Keys) {
                ArrayList list = (processListTable[key] as ArrayList);
                reomveAllByProcessNameExe(list, procLow);
            }
        }

        /// <summary>
        /// Leaves at most one entry per name in this tag. Any existing entry with the same name,
        /// ignoring case, is removed before the new one is appended, and a missing tag gets a new
        /// list.
        /// </summary>
        public void setProcessList(String tag, String processNameExe)
        {
            ArrayList list = (processListTable[tag] as ArrayList);
            if (list == null)
            {
                list = new ArrayList();
                processListTable[tag] = list;
            }
            else
            {
                reomveAllByProcessNameExe(list,processNameExe.ToLower());
            }
            list.Add(new ProcessNameClass(tag, processNameExe));
        }

        /// <summary>
        /// Exact name match ignoring case; for example, "EXCEL.EXE" matches a stored "excel.exe".
        /// </summary>
        public bool isInKillProcessNameList(String processName)
        {
            String check = processName.ToLower();
            foreach (ProcessNameClass process in getArrayListByTag(ProcessListCtrl.ProcessListTag_KillProcessNameList))
            {
                if (process.name.ToLower() == check)
                {
                    return true;
                }
            }
            return false;
        }

        public bool isWindowLessList(String processName)
        {
            String check = processName.ToLower();
            foreach (ProcessNameClass process in getArrayListByTag(ProcessListCtrl.ProcessListTag_WindowLessList))
            {
                if (process.name.ToLower() == check)
                {
                    return true;
                }
            }
            return false;
        }

        public bool isFreeViewerSupportApList(String processName)
        {
            String check = processName.ToLower();
            foreach (ProcessNameClass process in getArrayListByTag(ProcessListCtrl.ProcessListTag_FreeViewerSupportApList))
            {
                if (process.name.ToLower() == check)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each stored name is used as an unanchored, case-insensitive regex pattern. For example,
        /// the pattern "viewer" matches the product name "My Viewer Pro".
        /// </summary>
        public bool isInKillProcessNameList_ProductName(String productName)
        {
            foreach (ProcessNameClass process in getArrayListByTag(ProcessListCtrl.ProcessListTag_KillProcessNameList_ProductName))
            {
                Match resultM = Regex.Match(productName, process.name, RegexOptions.IgnoreCase);
                if (resultM.Success)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same regex matching as the product-name check, applied to the process name with the
        /// ConsoleProcessList entries.
        /// </summary>
        public bool isConsoleProcessList(String processName)
        {
            foreach (ProcessNameClass process in getArrayListByTag(ProcessListCtrl.ProcessListTag_ConsoleProcessList))
            {
                Match resultM = Regex.Match(processName, process.name, RegexOptions.IgnoreCase);
                if (resultM.Success)
                {
                    return true;
                }
            }
            return false;
        }

        public bool isCreateProcessSuspendList(string processName)
        {
            String check = processName.ToLower();
            foreach (ProcessNameClass process in getArrayListByTag(ProcessListCtrl.ProcessListTag_CreateProcessSuspendList))
            {
                if (process.name.ToLower() == check)
                {
                    return true;
                }
            }
            return false;
        }

        public bool isDisableCysatoFrameList(string processName)
        {
            String check = processName.ToLower();
            foreach (ProcessNameClass process in getArrayListByTag(ProcessListCtrl.ProcessListTag_DisableCysatoFrameList))
            {
                if (process.name.ToLower() == check)
                {
                    return true;
                }
            }
            return false;
        }

        public bool isFakeDnsList(string processName)
        {
            String check = processName.ToLower();
            foreach (ProcessNameClass process in getArrayListByTag(ProcessListCtrl.ProcessListTag_FakeDnsList))
            {
                if (process.name.ToLower() == check)
                {
                    return true;
                }
            }
            return false;
        }

        public bool isJustSWProcessList(string processName)
        {
            String check = processName.ToLower();
            foreach (ProcessNameClass process in getArrayListByTag(ProcessListCtrl.ProcessListTag_JustSWProcessList))
            {
                if (process.name.ToLower() == check)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the names exactly as stored, in file order, as a new list the caller may change
        /// freely.
        /// </summary>
        public List<String> listJustSWProcessList()
        {
            List<String> list = new List<String>();
            foreach (ProcessNameClass process in getArrayListByTag(ProcessListCtrl.ProcessListTag_JustSWProcessList))
            {
                list.Add(process.name);
            }
            return list;
        }
    }

    /// <summary>
    /// One "type=name" entry. Equality compares the whole "type=name" text ignoring case.
    /// </summary>
    public class ProcessNameClass:  IEquatable<ProcessNameClass>
    {
        public String type = "";
        public String name = "";

        public ProcessNameClass(String t, String n)
        {
            type = t;
            name = n;
        }

        /// <summary>
        /// Splits at the first '=' only, so the name may itself contain '='. For example,
        /// "RestrictionList=a=b.exe" gives type "RestrictionList" and name "a=b.exe". Without '='
        /// both fields stay empty.
        /// </summary>
        public ProcessNameClass(String str)
        {
            int index = str.IndexOf('=');
            if (index == -1)
            {
                return;
            }
            type = str.Substring(0, index);
            name = str.Substring(index + 1);
        }

        override public String ToString()
        {
            return type + "=" + name;
        }

        /// <summary>
        /// A null argument throws inside the try when ToString is called on it, and is reported as
        /// not equal.
        /// </summary>
        public bool Equals(ProcessNameClass other)
        {
            try
            {
                return this.ToString().ToLower().Equals(other.ToString().ToLower());
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Requires the exact runtime type ProcessNameClass, so instances of a derived type never
        /// compare equal here.
        /// </summary>
        override public bool Equals(Object o)
        {
            if (o == null)
            {
                return false;
            }

            if (o.GetType() != typeof(ProcessNameClass))
            {
                return false;
            }

            ProcessNameClass o2 = (ProcessNameClass)o;
            return this.ToString().ToLower().Equals(o2.ToString().ToLower());
        }
    }

}
