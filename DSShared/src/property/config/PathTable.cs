/*
 * Groups PathRow lists by application name in a Hashtable. Rows are added with setPathRow, written
 * back in raw or expanded form, and matched against a filename with wildcards. A row whose path is
 * itself a key of the table refers to that group, and the checks recurse into it. The group under
 * AppConfigCtrl.GlobalAppName is always checked before the app's own group.
 */
using System;
using System.Collections;
using DSShared.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.util;

namespace DSShared.com.lanmeno.dsclient.property.config
{
    public class PathTable
    {
        public String type;
        /// <summary>
        /// Maps an app name to an ArrayList of PathRow.
        /// </summary>
        public Hashtable hashTable;
        public PathTable(String t) {
            type = t;
            hashTable = new Hashtable();
        }

#region dump
        public void debugDump()
        {
            IDictionaryEnumerator enumerator = hashTable.GetEnumerator();
            while (enumerator.MoveNext())
            {
                ArrayList pathList = (ArrayList)enumerator.Value;

                Debug.getInstance().debug("[{0}]{1}({2})", enumerator.Key, type, pathList.Count);
                int i = 0;
                foreach (PathRow row in pathList)
                {
                    Debug.getInstance().debug("    ({0}){1}={2}", i, row.type, row.path);
                    Debug.getInstance().debug("      {0}", row.longPath);
                    Debug.getInstance().debug("      {0}", row.shortPath);
                    
                    i++;
                }
                
            }
        }

        public void debugDump(String appName)
        {
            // An app with no group prints a count of 0 and stops there.
            ArrayList pathList = (ArrayList)hashTable[appName];
            if (pathList == null)
            {
                Debug.getInstance().debug("[{0}]{1}({2})", appName, type, 0);
                return;
            }
            int i = 0;
            foreach (PathRow row in pathList)
            {
                Debug.getInstance().debug("    ({0}){1}={2}", i, row.type, row.path);
                Debug.getInstance().debug("      {0}", row.longPath);
                Debug.getInstance().debug("      {0}", row.shortPath);
                i++;
            }
        }
#endregion

#region update
        /// <summary>
        /// The list is created even when row is null, so passing null registers an app with no
        /// rows. isMonitorApp then returns 1 for that app.
        /// </summary>
        public void setPathRow(String appName, PathRow row)
        {
            ArrayList pathList = (ArrayList)hashTable[appName];

            if (pathList == null)
            {
                pathList = new ArrayList();
                hashTable.Add(appName, pathList);
            }
            if (row != null) pathList.Add(row);
        }

#endregion

#region write
        public void writePathRow(String appName, FileCtrl fileCtrl)
        {
            ArrayList pathList = (ArrayList)hashTable[appName];
            if (pathList != null)
            {
                foreach (PathRow nRow in pathList)
                {
                    fileCtrl.writeLine(nRow.ToString());
                }
            }
        }

        /// <summary>
        /// The long form is always written. The short form is written only when it differs, so a
        /// path without a distinct short name gives a single line.
        /// </summary>
        public void writePathRowExpend(String appName, FileCtrl fileCtrl)
        {
            ArrayList pathList = (ArrayList)hashTable[appName];
            if (pathList != null)
            {
                foreach (PathRow nRow in pathList)
                {

                    String outLong = nRow.toExpendLongString();
                    String outShort = nRow.toExpendShortString();

                    fileCtrl.writeLine(outLong);

                    if (!outLong.Equals(outShort))
                    {
                        fileCtrl.writeLine(outShort);
                    }
                }
            }
        }
#endregion

#region check
        public int regExpCheckPath(String appName, String filename)
        {
            // A hit in the global group returns at once, and the app's group is not checked.
            int ret = regExpCheckPath(AppConfigCtrl.GlobalAppName, appName, filename);
            if (ret != 0) return ret;
            ret = regExpCheckPath(appName, appName, filename);
            return ret;
        }
        /// <summary>
        /// appName is only passed along to the recursive call. Lookup and matching use iniAppName
        /// and filename.
        /// </summary>
        public int regExpCheckPath(String iniAppName, String appName, String filename)
        {
            if (hashTable.ContainsKey(iniAppName))
            {
                foreach (PathRow row in hashTable[iniAppName] as ArrayList)
                {
                    // A row naming another group is replaced by that group's rows and is not
                    // itself matched. A nonzero result from the group ends the search.
                    if (hashTable.ContainsKey(row.path))
                    {
                        int ret = regExpCheckPath(row.path, appName, filename);
                        if (ret != 0)
                            return ret;
                    }
                    else
                    {
                        // Both the long and the short expansion are tried, and 1 is returned on
                        // the first match.
                        if (GUtilCtrl.getInstance().wildicmp(row.longPath, filename)) return 1;
                        if (GUtilCtrl.getInstance().wildicmp(row.shortPath, filename)) return 1;
                    }
                    
                }
            }
            return 0;
        }

        /// <summary>
        /// appName is not used. A group that exists but is empty still counts.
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
