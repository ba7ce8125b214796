/*
 * Loads a versioned list of "process=extension" lines into a lookup table keyed by lower-case
 * process name, then answers which extension string applies to a given process. A config file is
 * read through a FileCtrl: the header line must equal Global.PolicyExt_Version, and every later
 * usable line becomes a PolicyExt entry. One shared instance comes from getInstance, while
 * createInstance builds an independent instance for another file path. Lookups normalise the
 * caller's name the same way keys were stored, so matching ignores case.
 */
using System;
using System.Collections;
using DSShared.com.lanmeno.dsclient.util;

namespace DSShared.com.lanmeno.dsclient.property.config
{
    public class PolicyExtCtrl : ConfigCtrl
    {
        public static Object PolicyExtCtrl_GetInstance_Lock = new Object();
        public static PolicyExtCtrl thisInstance = null;
        /// <summary>
        /// Builds and loads the shared instance under the lock on the first call only; later calls
        /// return that same object without rereading, even if the first load returned -1.
        /// </summary>
        public static PolicyExtCtrl getInstance()
        {
            lock (PolicyExtCtrl_GetInstance_Lock)
            {
                if (thisInstance == null)
                {
                    thisInstance = new PolicyExtCtrl();
                    thisInstance.readIni();
                }
                return thisInstance;
            }
        }

        /// <summary>
        /// Returns a new, uncached instance read from the given path; the shared instance from
        /// getInstance is not touched.
        /// </summary>
        public static PolicyExtCtrl createInstance(String configFilename)
        {
            PolicyExtCtrl extCtrl = new PolicyExtCtrl();
            extCtrl.iniFileName = configFilename;
            extCtrl.readIni();
            return extCtrl;
        }

        private Hashtable extTable = new Hashtable();

        public PolicyExtCtrl()
        {
            iniFileName = Global.PolicyExt_Path;
        }

        public void readIni()
        {
            DESFileCtrl fileCtrl = new DESFileCtrl();
            readIni(fileCtrl);
        }

        /// <summary>
        /// Returns -1 if the file cannot be opened, is empty, or its first line differs from the
        /// version string. The table is cleared only after those checks pass, so a failed reload
        /// keeps the earlier entries.
        /// </summary>
        public int readIni(FileCtrl fileCtrl)
        {
            if (fileCtrl.initForRead(iniFileName) != 0)
            {
                return -1;
            }
            this.fileType = fileCtrl.fileType;

            String readLine = fileCtrl.readLineSource();
            if (readLine == null)
            {
                fileCtrl.close();
                return -1;
            }
            if (readLine != Global.PolicyExt_Version)
            {
                fileCtrl.close();
                return -1;
            }
            extTable.Clear();

            readLine = fileCtrl.readLine();
            while (readLine != null)
            {
                try
                {
                    // Skips one-character lines and lines starting with two backslashes or "//"; a
                    // bad line is logged by the catch below and the loop moves on.
                    if ((readLine.Length != 1) && (!readLine.StartsWith("\\\\")) && (!readLine.StartsWith("//")))
                    {
                        PolicyExt policyExt = new PolicyExt(readLine);
                        // A repeated process name replaces the earlier entry, so the last line in
                        // the file wins.
                        if (extTable.ContainsKey(policyExt.process))
                        {
                            extTable[policyExt.process] = policyExt;
                        }
                        else
                        {
                            extTable.Add(policyExt.process, policyExt);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.getInstance().logException(ex);
                }

                readLine = fileCtrl.readLine();
            }

            fileCtrl.close();
            return 0;
        }

        /// <summary>
        /// Example: "*\\Notepad.EXE" is lower-cased, then loses its leading "*\\", giving the key
        /// "notepad.exe". Returns null when no entry exists.
        /// </summary>
        public String getPolicyExt(String process)
        {
            String key = process.ToLower();
            if (key.StartsWith("*\\"))
            {
                key = key.Substring(2);
            }
            if (extTable.ContainsKey(key))
            {
                PolicyExt policyExt = extTable[key] as PolicyExt;
                return policyExt.ext;
            }
            return null;
        }
    }

    public class PolicyExt
    {
        public String process = "";
        public String ext = "";

        public PolicyExt(String str)
        {
            // Needs exactly one '='. For "App.exe=.txt", process is "app.exe" and ext is ".txt";
            // "a=b=c" or a line with no '=' leaves both fields empty.
            String[] processArray = str.Split("=".ToCharArray());
            if (processArray.Length == 2)
            {
                process = processArray[0].ToLower();
                ext = processArray[1];
            }
        }
    }
}
