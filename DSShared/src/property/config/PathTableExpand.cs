/*
 * Groups PathRowExpand rows by application name. The checks follow the same reference rules as
 * PathTable, but with only the raw path and no long or short forms. The trace methods flatten the
 * global group and then the app's group in depth-first file order. A row that names another group
 * is replaced in place by that group's rows. traceDump collects every flattened row. traceByIndex
 * returns one row by its position, so both methods see the same order.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using DSShared.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.util;

namespace DSShared.com.lanmeno.dsclient.property.config
{
    public class PathTableExpand
    {
        public String type;
        /// <summary>
        /// Maps an app name to an ArrayList of PathRowExpand.
        /// </summary>
        public Hashtable hashTable;
        public PathTableExpand(String t)
        {
            type = t;
            hashTable = new Hashtable();
        }


#region dump
        public void debugDump()
        {
            IDictionaryEnumerator enumerator = hashTable.GetEnumerator();
            while(enumerator.MoveNext()) {
                ArrayList pathList = (ArrayList)enumerator.Value;

                Debug.getInstance().debug("[{0}]{1}({2})", enumerator.Key, type, pathList.Count);
                int i = 0;
                foreach (PathRowExpand row in pathList) {
                    Debug.getInstance().debug("    ({0}){1}={2}", i, row.type, row.path);
                    i++;
                }
            }
        }

        public void debugDump(String appName)
        {



            // An app with no group of its own prints a count of 0, and no global rows are shown.
            if (isMonitorApp(appName, appName) == 0)
            {
                Debug.getInstance().debug("[{0}]{1}({2})", appName, type, 0);
                return;
            }
            Debug.getInstance().debug("[{0}]{1}", appName, type);

            debugDump_Ap(AppConfigCtrl.GlobalAppName, AppConfigCtrl.GlobalAppName);
            debugDump_Ap(appName, appName);
        }

        public void debugDump_Ap(String iniAppName, String appName)
        {
            ArrayList pathList = (ArrayList)hashTable[iniAppName];
            if (pathList == null)
            {
                return;
            }
            foreach (PathRowExpand row in pathList)
            {
                // A referenced group is printed inline in place of the row that names it.
                if (hashTable.ContainsKey(row.path))
                {
                    debugDump_Ap(row.path, appName);
                }
                else
                {
                    Debug.getInstance().debug("    {0}={1}", row.type, row.path);
                }
            }
        }

        ////////////////////////

        public void traceDump(List<PathRowExpand> trace, String appName)
        {
            // Adds nothing when the app has no group, even if the global group has rows.
            if (isMonitorApp(appName, appName) == 0)
            {
                return;
            }

            // Rows are appended to trace, which is not cleared first.
            traceDump_Ap(trace, AppConfigCtrl.GlobalAppName, AppConfigCtrl.GlobalAppName);
            traceDump_Ap(trace, appName, appName);
        }

        public void traceDump_Ap(List<PathRowExpand> trace, String iniAppName, String appName)
        {
            ArrayList pathList = (ArrayList)hashTable[iniAppName];
            if (pathList == null)
            {
                return;
            }
            foreach (PathRowExpand row in pathList)
            {
                if (hashTable.ContainsKey(row.path))
                {
                    traceDump_Ap(trace, row.path, appName);
                }
                else
                {
                    trace.Add(row);
                }
            }
        }

        /// <summary>
        /// For example, global rows G1 and G2 with app row A1 give index 0 = G1, index 2 = A1, and
        /// index 3 = null.
        /// </summary>
        public PathRowExpand traceByIndex(String appName, int index) {
            if (isMonitorApp(appName, appName) == 0)
            {
                return null;
            }
            // One counter is passed by ref through both calls, so the app's indexes continue after
            // the global ones.
            int currentIndex = 0;
            PathRowExpand output = traceByIndex_Ap(AppConfigCtrl.GlobalAppName, AppConfigCtrl.GlobalAppName, index, ref currentIndex);
            if (output != null) return output;

            return traceByIndex_Ap(appName, appName, index, ref currentIndex);
        }

        public PathRowExpand traceByIndex_Ap(String iniAppName, String appName, int index, ref int currentIndex)
        {
            ArrayList pathList = (ArrayList)hashTable[iniAppName];
            if (pathList == null)
            {
                return null;
            }
            foreach (PathRowExpand row in pathList)
            {
                if (hashTable.ContainsKey(row.path))
                {
                    // Leaf rows of a referenced group use up indexes in place. The reference row
                    // itself uses none.
                    PathRowExpand found = traceByIndex_Ap(row.path, appName, index, ref currentIndex);
                    if (found != null) return found;
                }
                else
                {
                    // Only leaf rows are compared and counted.
                    if (index == currentIndex) return row;
                    currentIndex++;
                }
            }
            return null;
        }


#endregion

#region update
        public void setPathRow(String appName, PathRowExpand row)
        {
            ArrayList pathList = (ArrayList)hashTable[appName];
            
            if(pathList == null) {
                pathList = new ArrayList();
                hashTable.Add(appName, pathList);
            }
            // As in PathTable, a null row still creates an empty group for appName.
            if(row != null) pathList.Add(row);
        }

#endregion

#region write
        public void writePathRow(String appName, FileCtrl fileCtrl)
        {
            ArrayList pathList = (ArrayList)hashTable[appName];
            if (pathList != null)
            {
                foreach (PathRowExpand nRow in pathList)
                {
                    // Rows are written in raw form. No expanded form exists for PathRowExpand.
                    fileCtrl.writeLine(nRow.ToString());
                }
            }
        }
#endregion

#region check
        public int regExpCheckPath(String appName, String filename)
        {
            // The global group is checked first, and a hit there ends the search.
            int ret = regExpCheckPath(AppConfigCtrl.GlobalAppName, appName, filename);
            if (ret != 0) return ret;
            ret = regExpCheckPath(appName, appName, filename);
            return ret;
        }
        public int regExpCheckPath(String iniAppName, String appName, String filename)
        {
            if (hashTable.ContainsKey(iniAppName))
            {
                foreach (PathRowExpand row in hashTable[iniAppName] as ArrayList)
                {
                    // A referenced group is searched in place of the row, and a nonzero result
                    // ends the loop.
                    if (hashTable.ContainsKey(row.path))
                    {
                        int ret = regExpCheckPath(row.path, appName, filename);
                        if (ret != 0)
                            return ret;
                    }
                    else if (GUtilCtrl.getInstance().wildicmp(row.path, filename))
                    {
                        return 1;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Same search order as regExpCheckPath, but it also reports where the match was found.
        /// </summary>
        public int testRegExpCheckPath(String appName, String filename, ref String matchAppName, ref String matchRow)
        {
            int ret = testRegExpCheckPath(AppConfigCtrl.GlobalAppName, appName, filename, ref matchAppName, ref matchRow);
            if (ret != 0) return ret;
            ret = testRegExpCheckPath(appName, appName, filename, ref matchAppName, ref matchRow);
            return ret;
        }

        public int testRegExpCheckPath(String iniAppName, String appName, String filename, ref String matchAppName, ref String matchRow)
        {
            if (hashTable.ContainsKey(iniAppName))
            {
                foreach (PathRowExpand row in hashTable[iniAppName] as ArrayList)
                {
                    if (hashTable.ContainsKey(row.path))
                    {
                        int ret = testRegExpCheckPath(row.path, appName, filename, ref matchAppName, ref matchRow);
                        if (ret != 0)
                            return ret;
                    }
                    else if (GUtilCtrl.getInstance().wildicmp(row.path, filename))
                    {
                        // Records the group that directly holds the matching row, which can be a
                        // referenced group. Both ref values are left unchanged when nothing
                        // matches.
                        matchAppName = iniAppName;
                        matchRow = row.path;
                        return 1;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// appName is not used, and an empty group still returns 1.
        /// </summary>
        public int isMonitorApp(String iniAppName, String appName)
        {
            if (hashTable.ContainsKey(iniAppName))
                return 1;
            return 0;
        }
#endregion

    }
}
