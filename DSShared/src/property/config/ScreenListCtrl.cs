/*
 * Parses screen-check rules of the form "process=mainClass=child...=text" and looks them up by
 * process name and window details. ScreenListCtrl.readIni checks the version header, builds a
 * ScreenCheckProcess for each line that contains '=', and sorts it into one of three places.
 * HIDDENFILTER rules go to hiddenFilterList, WNJFRAME and WNJFRAME2 rules go to cysatoFrameList,
 * and all others go to screenTable under the upper-case process name. Lookups use isMatch: a
 * pattern in double quotes must equal the text exactly, and any other pattern is a
 * case-insensitive regex.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DSShared.com.lanmeno.dsclient.util;

namespace DSShared.com.lanmeno.dsclient.property.config
{
    public class ScreenCheckProcess
    {
        public const String HiddenFilterTag = "HIDDENFILTER";
        public const String CysatoFrameTag = "WNJFRAME";
        public const String CysatoFrame2Tag = "WNJFRAME2";

        public String patternStr = "";
        public String processName = "";
        public String mainClass = "";
        public String childClass = "";
        public String windowText = "";

        public List<String> childClassList = new List<String>();

        public ScreenCheckProcess(String str)
        {
            patternStr = str;
            // The capture group keeps each "=" as its own token. "app.exe=Main=Child=Title" splits
            // into app.exe, =, Main, =, Child, =, Title, so real fields sit at even indexes.
            Regex sPattern = new Regex("(=)");
            String[] tokens = sPattern.Split(str);

            if (tokens.Length >= 1)
            {
                processName = tokens[0].ToUpper();
            }

            if (tokens.Length >= 3)
            {
                mainClass = tokens[2];
            }

            // Visits tokens from index 4 to the end; parseChildClass uses the 1-based position i.
            // In the example above, "Child" becomes a child class and "Title" becomes the window
            // text.
            for (int i = 5; i <= tokens.Length; i++)
            {
                parseChildClass(tokens, i);
            }

            if (childClassList.Count != 0)
            {
                childClass = childClassList[0];
            }
        }

        /// <summary>
        /// A field followed by "=" is a child class. Only the final field has nothing after it, so
        /// it becomes the window text. For "a=b=c", "c" is the window text; for "a=b=c=", "c" is a
        /// child class and the window text is empty.
        /// </summary>
        protected void parseChildClass(String[] tokens, int count)
        {

            if (tokens.Length >= count)
            {
                if (tokens[count - 1] == "=")
                {
                    return;
                }

                if ((tokens.Length >= count + 1) && (tokens[count] == "="))
                {
                    childClassList.Add(tokens[count - 1]);
                }
                else
                {
                    windowText = tokens[count - 1];
                }
            }

        }

        public override String ToString()
        {
            String childList = "";
            foreach (String classTxt in childClassList)
            {
                if (childList.Length != 0)
                {
                    childList += ",";
                }
                childList += classTxt;
            }
            return "ProcessName[" + processName + "], Main(" + mainClass + "), Child(" + childClass + "), ChildList(" + childList + "), Text(" + windowText + ")";
        }
    }

    public class ScreenListCtrl : ConfigCtrl
    {
        public static Object ScreenListCtrl_GetInstance_Lock = new Object();
        public static ScreenListCtrl thisInstance = null;
        public static ScreenListCtrl getInstance()
        {
            lock (ScreenListCtrl_GetInstance_Lock)
            {
                if (thisInstance == null)
                {
                    thisInstance = new ScreenListCtrl();
                    thisInstance.readIni();
                }
                return thisInstance;
            }
        }

        public List<ScreenCheckProcess> hiddenFilterList;
        public List<ScreenCheckProcess> cysatoFrameList;
        /// <summary>
        /// Maps an upper-case process name to an ArrayList of its ScreenCheckProcess rules. Tag
        /// rules are never stored here.
        /// </summary>
        public Hashtable screenTable;

        /// <summary>
        /// Set to true only when a read runs through to the end of the file; hasSupportProcess
        /// depends on it.
        /// </summary>
        private bool isLoadOK = false;

        public ScreenListCtrl()
        {
            iniFileName = Global.ScreenList_Path;
            screenTable = new Hashtable();
            hiddenFilterList = new List<ScreenCheckProcess>();
            cysatoFrameList = new List<ScreenCheckProcess>();
            isLoadOK = false;
        }

        public void readIni()
        {
            DESFileCtrl fileCtrl = new DESFileCtrl();
            readIni(fileCtrl);
        }

        public int readIni(FileCtrl fileCtrl)
        {
            if (fileCtrl.initForRead(iniFileName) != 0)
            {
                return -1;
            }
            this.fileType = fileCtrl.fileType;

            // Only screenTable is recreated on each read. hiddenFilterList and cysatoFrameList
            // keep their earlier entries and are appended to.
            screenTable = new Hashtable();

            String readLine = fileCtrl.readLineSource();
            if (readLine == null)
            {
                fileCtrl.close();
                return -1;
            }
            if (readLine != Global.ScreenList_Version)
            {
                fileCtrl.close();
                return -1;
            }

            readLine = fileCtrl.readLine();
            while (readLine != null)
            {
                // Besides the usual skipped lines, a line must contain '=' to be parsed, so a bare
                // process name is ignored.
                if ((readLine.Length != 1) && (!readLine.StartsWith("\\\\")) && (!readLine.StartsWith("//")) && (readLine.IndexOf('=') != -1))
                {
                    ScreenCheckProcess checkProcess = new ScreenCheckProcess(readLine);
                    if (checkProcess.processName == ScreenCheckProcess.HiddenFilterTag)
                    {
                        hiddenFilterList.Add(checkProcess);
                    }
                    else if ((checkProcess.processName == ScreenCheckProcess.CysatoFrameTag) || (checkProcess.processName == ScreenCheckProcess.CysatoFrame2Tag))
                    {
                        cysatoFrameList.Add(checkProcess);
                    }
                    else
                    {
                        ArrayList list = screenTable[checkProcess.processName] as ArrayList;
                        if (list == null)
                        {
                            list = new ArrayList();
                            screenTable.Add(checkProcess.processName, list);
                        }
                        list.Add(checkProcess);
                    }
                   
                }
                readLine = fileCtrl.readLine();
            }

            fileCtrl.close();
            isLoadOK = true;
            return 0;
        }

        /// <summary>
        /// Returns false before a successful read and when the file held only tag rules or no rules
        /// at all.
        /// </summary>
        public bool hasSupportProcess()
        {
            if ((!isLoadOK) || (screenTable == null) || (screenTable.Count == 0)) {
                  return false;
             }
            return true;
        }

        /// <summary>
        /// Keys are upper case, so the caller's name is upper-cased before the lookup. Tag names
        /// such as HIDDENFILTER are not stored as keys.
        /// </summary>
        public bool isSupportProcess(String processName)
        {
            if (screenTable[processName.ToUpper()] != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A quoted pattern such as "\"Edit\"" matches only the exact text Edit, with case
        /// counting. Unquoted patterns match anywhere in the string and ignore case, so "Edit" also
        /// matches "RichEdit20W".
        /// </summary>
        protected bool isMatch(String str, String pattern)
        {
            if (pattern.StartsWith("\"") && pattern.EndsWith("\""))
            {
                String check = pattern.Substring(1, pattern.Length - 2);
                return str == check;
            }
            else
            {
                Match resultM = Regex.Match(str, pattern, RegexOptions.IgnoreCase);
                return resultM.Success;
            }
        }


        /// <summary>
        /// Returns a new list holding the process's rules whose mainClass pattern matches the given
        /// class; it is empty when nothing matches or the process is unknown.
        /// </summary>
        public ArrayList lookupCheckProcess(String processName, String mainClass)
        {
            ArrayList resultList = new ArrayList();
            ArrayList list = screenTable[processName.ToUpper()] as ArrayList;
            if (list != null)
            {
                foreach (ScreenCheckProcess check in list)
                {
                    if (isMatch(mainClass, check.mainClass))
                    {
                        resultList.Add(check);
                    }
                }
            }
            return resultList;
        }

        public ArrayList lookupCheckProcess(String processName)
        {
            ArrayList resultList = new ArrayList();
            ArrayList list = screenTable[processName.ToUpper()] as ArrayList;
            if (list != null)
            {
                foreach (ScreenCheckProcess check in list)
                {
                    resultList.Add(check);
                }
            }
            return resultList;
        }

        /// <summary>
        /// For frame rules the field after the tag, parsed into mainClass, holds the process name.
        /// It is compared with the caller's name ignoring case.
        /// </summary>
        public bool isSupportCysatoFrame(String processName)
        {
            String check = processName.ToUpper();
            foreach(ScreenCheckProcess cysatoFrame in cysatoFrameList)
            {
                if (cysatoFrame.mainClass.ToUpper() == check) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first frame rule for this process whose child-class pattern matches
        /// className. An empty childClass is an empty regex, which matches any class.
        /// </summary>
        public ScreenCheckProcess isCysatoFrame(String processName, String className, String windowText)
        {
            String check = processName.ToUpper();
            foreach (ScreenCheckProcess cysatoFrame in cysatoFrameList)
            {
                if ((cysatoFrame.mainClass.ToUpper() == check) && (isMatch(className, cysatoFrame.childClass)))
                {
                    // A rule without window text matches any window. A rule with text needs a
                    // non-empty windowText from the caller that matches its pattern.
                    if ((cysatoFrame.windowText == null) || (cysatoFrame.windowText.Length == 0))
                    {
                        return cysatoFrame;
                    }

                    if ((windowText != null) && (windowText.Length != 0) && (isMatch(windowText, cysatoFrame.windowText)))
                    {
                        return cysatoFrame;
                    }
                }
            }
            return null;
        }
    }
}
