/*
 * Loads a per-user app path config into three PathTableExpand tables, one each for Config,
 * ExcludeConfig and Temp, and answers whether a file belongs to an app's config or temp set.
 * getInstance builds one shared instance under a lock and loads it through init, which reads with
 * a DESFileCtrl. readIni walks the file line by line: a line starting with a type key becomes a
 * path row under the most recent app header, and any other non-blank line becomes a new header.
 * writeIni writes the headers back in file order, each followed by its Config, ExcludeConfig and
 * Temp rows. The check and trace methods look up the table for a type and pass the query to it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Microsoft.Win32;
using DSShared.com.lanmeno.dsclient.util;

namespace DSShared.com.lanmeno.dsclient.property.config
{
    /// <summary>
    /// native代码，需要自己读ini
    /// </summary>
    public class AppConfigExpandCtrl : ConfigCtrl
    {

        /// <summary>
        /// 实例
        /// </summary>
        public static AppConfigExpandCtrl getInstance()
        {
            // The check and the load both run inside the lock, so two first callers cannot each
            // build and load an instance.
            lock (AppConfigExpandListCtrl_GetInstance_Lock)
            {
                if (thisInstance == null)
                {
                    thisInstance = new AppConfigExpandCtrl();
                    // init's result is ignored, so a missing or unreadable file still leaves a
                    // cached instance with empty tables that later calls reuse.
                    thisInstance.init();
                }
            }
            return thisInstance;
        }

        /// <summary>
        /// Maps each type string ("+Config", "-Config", "Temp") to its table; checkIsPath matches
        /// these same keys as line prefixes.
        /// </summary>
        public Hashtable pathTable;

        /// <summary>
        /// App headers in the order they were read, duplicates included; writeIni follows this
        /// list, so it fixes the output order.
        /// </summary>
        public ArrayList appNameAry;

        /// <summary>
        /// 构造函数
        /// </summary>
        public AppConfigExpandCtrl()
        {
            // This instance reads the per-user settings file rather than the shared app config
            // path.
            this.iniFileName = GUtilCtrl.getInstance().getUserSettingPath(Global.AppConfig_Name);
            pathTable = new Hashtable();
            PathTableExpand cfgPathTable = new PathTableExpand(AppConfigExpandCtrl.PathType_Config);
            PathTableExpand tempPathTable = new PathTableExpand(AppConfigExpandCtrl.PathType_Temp);
            PathTableExpand excludeCfgPathTable = new PathTableExpand(AppConfigExpandCtrl.PathType_ExcludeConfig);
            // Hashtable.Add throws on a duplicate key, so the three type strings must stay
            // distinct.
            pathTable.Add(cfgPathTable.type, cfgPathTable);
            pathTable.Add(tempPathTable.type, tempPathTable);
            pathTable.Add(excludeCfgPathTable.type, excludeCfgPathTable);
            appNameAry = new ArrayList();
        }

        /// <summary>
        /// 初始化，一定要执行初始化
        /// </summary>
        public bool init()
        {
            // readIni stores the reader's fileType, which writeIni uses to write the file back in
            // the same form.
            DESFileCtrl fc = new DESFileCtrl();
            if (this.readIni(fc) == 0)
            {
                return true;
            }
            return false;
        }

        public void debugDump()
        {
            if (pathTable != null)
            {
                // The order of Hashtable enumeration is not defined, so the three tables may print
                // in any order, unlike debugDump(appName).
                foreach (DictionaryEntry rr in this.pathTable)
                {
                    ((PathTableExpand)rr.Value).debugDump();
                }
            }
        }

        public void debugDump(String appName)
        {
            (this.pathTable[AppConfigExpandCtrl.PathType_Config] as PathTableExpand).debugDump(appName);
            (this.pathTable[AppConfigExpandCtrl.PathType_ExcludeConfig] as PathTableExpand).debugDump(appName);
            (this.pathTable[AppConfigExpandCtrl.PathType_Temp] as PathTableExpand).debugDump(appName);
        }

        public void debugDump(String type,String appName)
        {
            // An unknown type gives a null lookup and prints nothing.
            PathTableExpand table = this.pathTable[type] as PathTableExpand;
            if (table != null)
            {
                table.debugDump(appName);
            }
        }

        /// <summary>
        /// 跟踪策略命中
        /// </summary>
        /// <param name="appName"></param>
        public  List<List<PathRowExpand>>  traceDump(String appName)
        {
            // The result always has three lists in the order Config, ExcludeConfig, Temp, each
            // possibly empty.
            List<List<PathRowExpand>> ll = new List<List<PathRowExpand>>();
            // These lookups have no null check, so this relies on the constructor having added all
            // three tables.
            PathTableExpand pp=this.pathTable[AppConfigExpandCtrl.PathType_Config] as PathTableExpand;
            List<PathRowExpand> list = new List<PathRowExpand>();
            ll.Add(list);
            pp.traceDump(list, appName);
            pp=this.pathTable[AppConfigExpandCtrl.PathType_ExcludeConfig] as PathTableExpand;
            list = new List<PathRowExpand>();
            ll.Add(list);
            pp.traceDump(list, appName);
            pp=this.pathTable[AppConfigExpandCtrl.PathType_Temp] as PathTableExpand;
            list = new List<PathRowExpand>();
            ll.Add(list);
            pp.traceDump(list, appName);
            return ll;
        }

        /// <summary>
        /// An unknown type returns an empty list rather than null.
        /// </summary>
        public List<PathRowExpand> traceDump(String type,String appName)
        {
            List<PathRowExpand> list = new List<PathRowExpand>();
            PathTableExpand pp = this.pathTable[type] as PathTableExpand;
            if (pp != null)
            {
                pp.traceDump(list, appName);
            }
            return list;
        }

        public PathRowExpand traceByIndex(String type,String appName,int index)
        {
            // Returns null for an unknown type; otherwise returns what the table's traceByIndex
            // gives for that app and index.
            PathTableExpand pp = this.pathTable[type] as PathTableExpand;
            if (pp != null)
            {
                return pp.traceByIndex(appName, index);
            }
            return null;
        }

        public void test()
        {
            DESFileCtrl fc = new DESFileCtrl();
            this.readIni(fc);
            debugDump();
        }

        public static String GlobalAppName = "/*--GLOBAL--*/";
        public static String EnvTagName = "Env=";
        public static String Regedit_AppPaths = "Regedit_AppPaths";
        public static String Regedit = "Regedit";
        public static String RegAppPathsPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths";

        /// <summary>
        /// 是否路径行
        /// </summary>
        /// <param name="outStr">原字符串</param>
        protected bool checkIsPath(String outStr)
        {
            // Same prefix test as AppConfigCtrl: a line starting with a type key is a path row,
            // anything else an app name.
            if (pathTable == null)
            {
                return false;
            }
            // No key is a prefix of another, so enumeration order does not change the result; for
            // example, "TempDir" starts with "Temp" and counts as a path row.
            foreach (DictionaryEntry rr in this.pathTable)
            {
                if (outStr.StartsWith((String)rr.Key))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 解析app.ini
        /// </summary>
        /// <returns>-1失败，0成功</returns>
        public int readIni(FileCtrl fc)
        {
            if (fc.initForRead(this.iniFileName) != 0)
            {
                return -1;
            }
            // Recorded before parsing so that writeIni keeps the format even if parsing later
            // stops early.
            this.fileType = fc.fileType;
            // The first raw line is consumed as the header and not compared with the version tag.
            String val = fc.readLineSource();
            // An empty file fails here and loads nothing.
            if (val == null)
            {
                fc.close();
                return -1;
            }
            // Stays null until the first header, so rows that come before it are stored under a
            // null name.
            String appName = null;
            val = fc.readLine();
            while (val != null)
            {
                // Trimming first means lines of only whitespace are skipped as blank.
                val = val.Trim();

                // Unlike AppConfigCtrl, comment lines and Env= lines are not skipped, so they are
                // taken as app names.
                if (val == "")
                {
                    val = fc.readLine();
                    continue;
                }

                if (!this.checkIsPath(val))
                {
                    AppNameTag appNameTag = new AppNameTag();
                    // Stored upper-cased, so "notepad.exe" and "NOTEPAD.EXE" give the same key,
                    // but each header line is still appended to appNameAry.
                    appNameTag.appName = val.ToUpper();
                    appNameAry.Add(appNameTag);

                    appName = appNameTag.appName;
                    // setPathRow with null only creates the app's entry, so writeIni still has a
                    // block for an app that has no rows.
                    PathTableExpand pathTable = (PathTableExpand)this.pathTable[AppConfigExpandCtrl.PathType_Config];
                    if (pathTable != null)
                    {
                        // Config and Temp get empty entries for every app header; ExcludeConfig
                        // does not.
                        pathTable.setPathRow(appName, null);
                    }
                    pathTable = (PathTableExpand)this.pathTable[AppConfigExpandCtrl.PathType_Temp];
                    if (pathTable != null)
                    {
                        pathTable.setPathRow(appName, null);
                    }
                }
                else
                {
                    // Rows before any app header go under a null app name.
                    PathRowExpand pathRow = new PathRowExpand(this, val);
                    // If the row's type is not one of the three keys the lookup is null and the
                    // row is dropped without error.
                    PathTableExpand pathTable = (PathTableExpand)this.pathTable[pathRow.type];
                    if (pathTable != null)
                    {
                        pathTable.setPathRow(appName, pathRow);
                    }
                }
                val = fc.readLine();
            }
            fc.close();
            return 0;
        }

        public int writeIni()
        {
            // Keeps the format the file was read in; plain text when never read.
            if (fileType == null || fileType == ConfigCtrl.Text_Data)
            {
                return this.writeIni(new FileCtrl());
            }
            else
            {
                return this.writeIni(new DESFileCtrl());
            }
        }

        public int writeIni(FileCtrl fc)
        {
            // Writes to the same path it read from, replacing the file; a failed open returns -1
            // and writes nothing.
            if (fc.initForWrite(this.iniFileName) != 0)
            {
                return -1;
            }
            // No Env rows are written, matching readIni which does not recognise them.
            fc.writeLineSource(AppConfigExpandCtrl.AppConfig_Version);
            fc.writeLine("");
            foreach (AppNameTag tag in appNameAry)
            {
                // Each header is followed by its rows and a blank line, so readIni attaches them
                // to the right app when it reads the file back.
                fc.writeLine(tag.appName);
                PathTableExpand pathTable = (PathTableExpand)this.pathTable[PathType_Config];
                if (pathTable != null)
                {
                    pathTable.writePathRow(tag.appName, fc);
                }

                pathTable = (PathTableExpand)this.pathTable[PathType_ExcludeConfig];
                if (pathTable != null)
                {
                    pathTable.writePathRow(tag.appName, fc);
                }

                pathTable = (PathTableExpand)this.pathTable[PathType_Temp];
                if (pathTable != null)
                {
                    pathTable.writePathRow(tag.appName, fc);
                }
                // If a header appears twice in appNameAry, its block is written twice with the
                // same rows each time.
                fc.writeLine("");
            }
            fc.close();
            return 0;
        }


        public static String WFOPEN_R = "r,ccs=UTF-8";
        public static String WFOPEN_W = "w,ccs=UTF-8";
        /// <summary>
        /// Written as the first line of the file; readIni reads that line as a header but does not
        /// compare it with this value.
        /// </summary>
        public static String AppConfig_Version = "Lanmeno_AppConfig_1.0";

        /// <summary>
        /// 进程单个配置结构
        /// </summary>
        public static String PathType_Config = "+Config";
        public static String PathType_ExcludeConfig = "-Config";
        public static String PathType_Temp = "Temp";


        /// <summary>
        /// A lock separate from AppConfigCtrl's, so building the two shared instances never waits
        /// on each other.
        /// </summary>
        public static object AppConfigExpandListCtrl_GetInstance_Lock = new object();
        public static AppConfigExpandCtrl thisInstance = null;

        /// <summary>
        /// apppath 不支持环境变量expend
        /// </summary>
        /// <param name="appName">进程名或者绝对路径（左=右直接匹配）支持*特殊值</param>
        /// <param name="filename">文件名</param>
        /// <returns>1匹配，小于0不匹配</returns>
        public int checkMatchTempPath(String appName, String filename)
        {
            // Returns the Temp table's result for the app and file directly, with no ExcludeConfig
            // step.
            return ((PathTableExpand)pathTable[PathType_Temp]).regExpCheckPath(appName, filename);
        }

        /// <summary>
        /// 是否同步配置文件
        /// </summary>
        /// <param name="appName">进程名或者绝对路径（左=右直接匹配）支持*特殊值</param>
        /// <param name="filename">文件名</param>
        /// <returns>1匹配，小于0不匹配</returns>
        public int checkMatchConfigPath(String appName, String filename)
        {
            // Exclusion takes priority over a Config match.
            if (((PathTableExpand)pathTable[PathType_Config]).regExpCheckPath(appName, filename) == 1)
            {
                // Any Config result other than 1, negative ones included, becomes 0, so callers
                // only ever see 0 or 1.
                if (((PathTableExpand)pathTable[PathType_ExcludeConfig]).regExpCheckPath(appName, filename) == 1)
                {
                    return 0;
                }
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// 跟踪命中
        /// </summary>
        /// <param name="appName"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public int testMatchConfigPath(String appName, String filename,ref String matchAppName,ref String matchRow)
        {
            // The ref outputs are filled by whichever check ran last, so on an exclusion hit they
            // may describe the ExcludeConfig row.
            if (((PathTableExpand)pathTable[PathType_Config]).testRegExpCheckPath(appName, filename,ref matchAppName,ref matchRow) == 1)
            {
                // Unlike checkMatchConfigPath, the Config check here also fills the ref outputs
                // with the row it matched.
                if (((PathTableExpand)pathTable[PathType_ExcludeConfig]).testRegExpCheckPath(appName, filename,ref matchAppName,ref matchRow) == 1)
                {
                    return 0;
                }
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// 是否监视此app
        /// </summary>
        /// <param name="appName">进程名或者绝对路径（左=右直接匹配）支持*特殊值</param>
        /// <returns>1匹配，小于0不匹配</returns>
        public int checkIsMonitorConfigApp(String appName)
        {
            // The same name is passed as both arguments of isMonitorApp.
            return ((PathTableExpand)pathTable[PathType_Config]).isMonitorApp(appName, appName);
        }
    }
}
