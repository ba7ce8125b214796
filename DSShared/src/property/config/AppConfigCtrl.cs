/*
 * Holds the application config: environment rows in envAry, application names in appNameAry, and
 * three PathTables keyed by PathType_Config, PathType_ExcludeConfig and PathType_Temp. readIni
 * fills them line by line. Env= lines become EnvRow entries, and lines starting with a path-table
 * key become PathRow entries filed under the latest application name. Any other line starts a new,
 * uppercased application name. writeIni writes the same layout back with the same kind of reader
 * it was read with, while writeExpendIni writes only the path rows, through writePathRowExpend.
 * The check methods answer matching queries against the tables, and exclude rows override config
 * rows.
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
    /// 
    /// 支持环境变量的保存与输出
    /// </summary>
    public class AppConfigCtrl : ConfigCtrl
    {
        /// <summary>
        /// 实例
        /// </summary>
        public static AppConfigCtrl getInstance()
        {
            // Creates and reads the shared instance once; init's result is ignored, so a failed
            // read still yields an instance with empty tables.
            lock (AppConfigListCtrl_GetInstance_Lock)
            {
                if (thisInstance == null)
                {
                    thisInstance = new AppConfigCtrl();
                    thisInstance.init();
                }
            }
            return thisInstance;
        }

        public static String LikeStartPattern = "/*--";
        public static String LikeEndPattern = "--*/";
        public static String GlobalAppName = "/*--GLOBAL--*/";

        /// <summary>
        /// Replaces the shared instance with a freshly read one; callers still holding the previous
        /// instance keep its old data.
        /// </summary>
        public static AppConfigCtrl reloadInstance()
        {
            lock (AppConfigListCtrl_GetInstance_Lock)
            {
                thisInstance = new AppConfigCtrl();
                thisInstance.init();
                return thisInstance;
            }
        }

        /// <summary>
        /// True when the text is wrapped in LikeStartPattern and LikeEndPattern, as GlobalAppName
        /// is; null or empty input gives false.
        /// </summary>
        public static bool CheckIsLikePattern(String str)
        {
            if (str == null || str.Length == 0)
            {
                return false;
            }
            if (str.StartsWith(AppConfigCtrl.LikeStartPattern) && str.EndsWith(AppConfigCtrl.LikeEndPattern))
            {
                return true;
            }
            return false;
        }

        public static String GetLikePatternName(String str)
        {
            if (CheckIsLikePattern(str))
            {
                return str.Substring(AppConfigCtrl.LikeStartPattern.Length, str.Length - (AppConfigCtrl.LikeStartPattern.Length + AppConfigCtrl.LikeEndPattern.Length));
            }
            return null; ;
        }

        /// <summary>
        /// 是否环境变量行
        /// </summary>
        /// <param name="outStr">原字符串</param>
        protected bool checkIsEnv(String outStr)
        {
            // The prefix test is case-sensitive, so a line starting with "env=" is not treated as
            // an environment row.
            return outStr.StartsWith(AppConfigCtrl.EnvTagName);
        }

        /// <summary>
        /// 是否路径行
        /// </summary>
        /// <param name="outStr">原字符串</param>
        protected bool checkIsPath(String outStr)
        {
            if (pathTable == null)
            {
                return false;
            }
            // A line is a path row when it starts with any table key (+Config, -Config or Temp);
            // this is a case-sensitive prefix match.
            foreach (DictionaryEntry rr in this.pathTable)
            {
                if (outStr.StartsWith((String)rr.Key))
                {
                    return true;
                }
            }
            return false;
        }

        public Hashtable pathTable;

        public ArrayList appNameAry;
        public ArrayList envAry;
        /// <summary>
        /// 构造函数
        /// </summary>
        public AppConfigCtrl()
        {
            this.iniFileName = Global.AppConfig_Path;
            pathTable = new Hashtable();
            // Lookups elsewhere use the PathType_ constants as keys, so each table's type must be
            // the string it was built with.
            PathTable cfgPathTable = new PathTable(AppConfigCtrl.PathType_Config);
            PathTable tempPathTable = new PathTable(AppConfigCtrl.PathType_Temp);
            PathTable excludeCfgPathTable = new PathTable(AppConfigCtrl.PathType_ExcludeConfig);
            pathTable.Add(cfgPathTable.type, cfgPathTable);
            pathTable.Add(tempPathTable.type, tempPathTable);
            pathTable.Add(excludeCfgPathTable.type, excludeCfgPathTable);
            envAry = new ArrayList();
            appNameAry = new ArrayList();
        }

        /// <summary>
        /// Stores the rows of one path type for a process, or removes them when the list is null or
        /// empty. The key is "*\" plus the uppercased exe name, so "notepad.exe" becomes
        /// "*\NOTEPAD.EXE". type must be a pathTable key, or pt is null. The name is not added to
        /// appNameAry, which is the list writeIni iterates.
        /// </summary>
        public void setAppConfig(String type,String procNameExe,ArrayList list)
        {
            String appName = ("*\\" + procNameExe).ToUpper();
            PathTable pt = this.pathTable[type] as PathTable;
            if (list == null || list.Count == 0)
            {
                pt.hashTable.Remove(appName);
            }
            else
            {
                pt.hashTable[appName] = list;
            }
        }

        public static String EnvTagName = "Env=";

        /// <summary>
        /// 环境变量进行替换
        /// </summary>
        /// <param name="inputStr">输入字符串</param>
        /// <param name="toLong">是不是短文件名转长文件名</param>
        /// <returns>替换后的定义</returns>
        public String expandEnvironmentStrings(String inputStr,bool toLong)
        {
            try
            {
                // System variables are expanded first; EnvRow values are consulted only when a %
                // still remains afterwards.
                String output = GUtilCtrl.expandEnvironmentStrings(inputStr);
                if (output.IndexOf('%') != -1)
                {
                    foreach (EnvRow env in envAry)
                    {
                        // Each expandable EnvRow replaces its %name% with its value, converted to
                        // a long or short path. The match is case-sensitive, and rows are applied
                        // in envAry order.
                        if (env.isExpendValue)
                        {
                            String s = "%" + env.name + "%";
                            if (output.IndexOf(s) != -1)
                            {
                                String vv = env.getEnvRowValue();
                                if (toLong)
                                {
                                    vv = EnvRow.ToLongPathName(vv);
                                }
                                else
                                {
                                    vv = EnvRow.ToShortPathName(vv);
                                }
                                output = output.Replace(s, vv);
                            }
                        }
                    }

                }
                return output;
            }
            catch (Exception e)
            {
                // Any exception returns the input unchanged.
                return inputStr;
            }
        }



        /// <summary>
        /// 替换目标（能应对系统环境变量的变更）
        /// </summary>
        public String expandEnvironmentStrings2(String inputStr, bool toLong)
        {
            try
            {
                String output = inputStr;
                List<String> replacedKeys = new List<String>();
                // Scans %...% pairs from left to right. After a replacement the scan restarts at
                // the first %, since the inserted value may contain new pairs. An unresolved pair
                // is stepped over by searching from after its closing %: in "a%X%b%Y%" with X
                // unknown, the next key tried is "%Y%".
                int pos = output.IndexOf('%');
                while (pos != -1)
                {
                    int end = output.IndexOf('%', pos + 1);
                    if (end == -1)
                    {
                        //当前目标不存在
                        break;
                    }
                    String key = output.Substring(pos, end - pos + 1);
                    String valus = GUtilCtrl.expandEnvironmentStrings(key);
                    // Here the EnvRow lookup is case-insensitive and uses envRowValue directly; a
                    // system variable of the same name wins over the EnvRow.
                    if (valus == key)
                    {
                        //说明没成功
                        foreach (EnvRow env in envAry)
                        {
                            if (env.isExpendValue)
                            {
                                if (("%" + env.name + "%").ToLower() == key.ToLower())
                                {
                                    valus = env.envRowValue;
                                    break;
                                }
                            }
                        }
                    }

                    // replacedKeys stops a key from being expanded twice, so a value that contains
                    // its own %name% cannot loop forever; a repeated key falls to the else branch
                    // and is stepped over.
                    if (valus != key && !replacedKeys.Contains(key))
                    {
                        replacedKeys.Add(key);
                        if (toLong)
                        {
                            valus = EnvRow.ToLongPathName(valus);
                        }
                        else
                        {
                            valus = EnvRow.ToShortPathName(valus);
                        }
                        output = output.Replace(key, valus);
                        pos = output.IndexOf('%');
                    }
                    else
                    {
                        pos=output.IndexOf('%',end + 1);
                    }
                }
                return output;
            }
            catch (Exception e)
            {
                return inputStr;
            }
        }


        protected int readEnvInIni(String outStr)
        {
            // The whole line, including the Env= prefix, is handed to EnvRow.
            EnvRow row = new EnvRow(outStr);
            envAry.Add(row); 
            return 0;
        }

        /// <summary>
        /// 初始化，一定要执行初始化
        /// </summary>
        public bool init()
        {
            // Returns true only when readIni returns 0.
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
                foreach (DictionaryEntry rr in this.pathTable)
                {
                    ((PathTable)rr.Value).debugDump();
                }
            }
        }

        public void debugDump(String appName)
        {
            (this.pathTable[AppConfigCtrl.PathType_Config] as PathTable).debugDump(appName);
            (this.pathTable[AppConfigCtrl.PathType_ExcludeConfig] as PathTable).debugDump(appName);
            (this.pathTable[AppConfigCtrl.PathType_Temp] as PathTable).debugDump(appName);
        }

        /// <summary>
        /// Reads the file again into this same instance and dumps it; readIni appends to envAry and
        /// appNameAry rather than clearing them.
        /// </summary>
        public void test()
        {
            DESFileCtrl fc = new DESFileCtrl();
            this.readIni(fc);
            debugDump();
        }

        public static String Regedit_AppPaths = "Regedit_AppPaths";
        public static String Regedit = "Regedit";
        public static String RegAppPathsPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths";

       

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
            this.fileType = fc.fileType;
            // Only the presence of the first line is checked; unlike the alert config, its text
            // isn't compared with AppConfig_Version.
            String val = fc.readLineSource();
            if (val == null)
            {
                fc.close();
                return -1;
            }
            // Tracks the latest application-name line; path rows that appear before any such line
            // are filed with a null name.
            String appName = null;
            val = fc.readLine();
            while (val != null)
            {
                // Trimming makes whitespace-only lines count as blank and lets indented path rows
                // still match their type prefix.
                val = val.Trim();

                if (val == "" || val.StartsWith("\\\\") || val.StartsWith("//"))
                {
                    val = fc.readLine();
                    continue;
                }
                if (this.checkIsEnv(val))
                {
                    readEnvInIni(val);
                }
                else if (!this.checkIsPath(val))
                {
                    // The Config and Temp tables get a null row for the new name, but the
                    // ExcludeConfig table does not. A name that appears again is added to
                    // appNameAry a second time.
                    AppNameTag appNameTag = new AppNameTag();
                    appNameTag.appName = val.ToUpper();
                    appNameAry.Add(appNameTag);

                    appName = appNameTag.appName;
                    PathTable pathTable = (PathTable)this.pathTable[AppConfigCtrl.PathType_Config];
                    if (pathTable != null)
                    {
                        pathTable.setPathRow(appName, null);
                    }
                    pathTable = (PathTable)this.pathTable[AppConfigCtrl.PathType_Temp];
                    if (pathTable != null)
                    {
                        pathTable.setPathRow(appName, null);
                    }
                }
                else
                {
                    // PathRow parses the line and its type selects the table; a type with no table
                    // leaves the row unstored.
                    PathRow pathRow = new PathRow(this, val);
                    PathTable pathTable = (PathTable)this.pathTable[pathRow.type];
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

        /// <summary>
        /// fileType, taken from the reader in readIni, picks the writer: FileCtrl for null or
        /// Text_Data and DESFileCtrl otherwise, so the file is written back in the form it was
        /// read.
        /// </summary>
        public int writeIni()
        {
            if (fileType == null || fileType == ConfigCtrl.Text_Data)
            {
                return this.writeIni(new FileCtrl());
            }
            else
            {
                return this.writeIni(new DESFileCtrl());
            }
        }

        public int writeIni(String filename)
        {
            if (fileType == null || fileType == ConfigCtrl.Text_Data)
            {
                return this.writeIni(new FileCtrl(),filename);
            }
            else
            {
                return this.writeIni(new DESFileCtrl(), filename);
            }
        }


        protected int writeEnvsToIni(FileCtrl fc)
        {
            foreach(EnvRow row in envAry)
            {
                // Each env line is written as Env= plus the row text, the same form readIni hands
                // back to EnvRow.
                fc.writeLine(EnvTagName + row.toString());
            }
            return 0;
        }

        public int writeIni(FileCtrl fc)
        {
            return writeIni(fc, this.iniFileName);
        }
       

        /// <summary>
        /// Layout: the version line, a blank line, the env lines and another blank line. Then, for
        /// each name in appNameAry, comes its name line, its Config, ExcludeConfig and Temp rows,
        /// and a blank line. Only names held in appNameAry are passed to writePathRow.
        /// </summary>
        public int writeIni(FileCtrl fc,String filename)
        {
            if (fc.initForWrite(filename) != 0)
            {
                return -1;
            }
            fc.writeLineSource(AppConfigCtrl.AppConfig_Version);
            fc.writeLine("");
            writeEnvsToIni(fc);
            fc.writeLine("");
            foreach (AppNameTag tag in appNameAry)
            {
                fc.writeLine(tag.appName);
                PathTable pathTable = (PathTable)this.pathTable[PathType_Config];
                if (pathTable != null)
                {
                    pathTable.writePathRow(tag.appName, fc);
                }

                pathTable = (PathTable)this.pathTable[PathType_ExcludeConfig];
                if (pathTable != null)
                {
                    pathTable.writePathRow(tag.appName, fc);
                }

                pathTable = (PathTable)this.pathTable[PathType_Temp];
                if (pathTable != null)
                {
                    pathTable.writePathRow(tag.appName, fc);
                }
                fc.writeLine("");
            }
            fc.close();
            return 0;
        }

        /// <summary>
        /// 写配置文件,只写工具相关
        /// 扩展环境变量输出 
        /// </summary>
        public void writeExpendIni(String filename)
        {
            // Always writes plain text through FileCtrl, and the result code is dropped.
            this.writeExpendIni(new FileCtrl(),filename);
        }

        /// <summary>
        /// 写配置文件
        /// </summary>
        /// <returns>输出>=0 扩展后输出</returns>
        public int writeExpendIni(FileCtrl fc,String filename)
        {
            // Same layout as writeIni but with no env lines, and rows go through
            // writePathRowExpend.
            if (fc.initForWrite(filename) != 0)
            {
                return -1;
            }
            fc.writeLineSource(AppConfigCtrl.AppConfig_Version);
            fc.writeLine("");
            foreach (AppNameTag tag in appNameAry)
            {
                fc.writeLine(tag.appName);
                PathTable pathTable = (PathTable)this.pathTable[PathType_Config];
                if (pathTable != null)
                {
                    pathTable.writePathRowExpend(tag.appName, fc);
                }

                pathTable = (PathTable)this.pathTable[PathType_ExcludeConfig];
                if (pathTable != null)
                {
                    pathTable.writePathRowExpend(tag.appName, fc);
                }

                pathTable = (PathTable)this.pathTable[PathType_Temp];
                if (pathTable != null)
                {
                    pathTable.writePathRowExpend(tag.appName, fc);
                }
                fc.writeLine("");
            }
            fc.close();
            return 0;
        }

        public static String WFOPEN_R = "r,ccs=UTF-8";
        public static String WFOPEN_W = "w,ccs=UTF-8";
        public static String AppConfig_Version = "Lanmeno_AppConfig_1.0";

        /// <summary>
        /// 进程单个配置结构
        /// </summary>
        public static String PathType_Config = "+Config";
        public static String PathType_ExcludeConfig = "-Config";
        public static String PathType_Temp = "Temp";


        public static object AppConfigListCtrl_GetInstance_Lock = new object();
        public static AppConfigCtrl thisInstance = null;

        /// <summary>
        /// apppath 不支持环境变量expend
        /// </summary>
        /// <param name="appName">进程名或者绝对路径（左=右直接匹配）支持*特殊值</param>
        /// <param name="filename">文件名</param>
        /// <returns>1匹配，小于0不匹配</returns>
        public int checkMatchTempPath(String appName, String filename)
        {
            // Returns whatever the Temp table's regExpCheckPath gives.
            return ((PathTable)pathTable[PathType_Temp]).regExpCheckPath(appName, filename);
        }

        /// <summary>
        /// 是否同步配置文件
        /// </summary>
        /// <param name="appName">进程名或者绝对路径（左=右直接匹配）支持*特殊值</param>
        /// <param name="filename">文件名</param>
        /// <returns>1匹配，小于0不匹配</returns>
        public int checkMatchConfigPath(String appName, String filename)
        {
            // Returns 1 only when the Config table matches (returns 1) and the ExcludeConfig table
            // does not; every other case returns 0. For example, a file matched by both +Config
            // and -Config gives 0.
            if (((PathTable)pathTable[PathType_Config]).regExpCheckPath(appName, filename) == 1)
            {
                if (((PathTable)pathTable[PathType_ExcludeConfig]).regExpCheckPath(appName, filename) == 1)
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
            return ((PathTable)pathTable[PathType_Config]).isMonitorApp(appName,appName);
        }
    }

    /// <summary>
    /// 应用程序名称
    /// 
    /// * 在最前为通配符
    /// </summary>
    public class AppNameTag : IComparable
    {

        /// <summary>
        /// 应用程序名
        /// </summary>
        public String appName;

        public AppNameTag()
        {

        }

        public AppNameTag(String name)
        {
            this.appName = name;
        }

        /// <summary>
        /// Orders tags by appName with string.CompareTo, which is culture-sensitive.
        /// </summary>
        public int CompareTo(object obj)
        {
            return appName.CompareTo((obj as AppNameTag).appName);
        }

        /// <summary>
        /// Equality and hashing both go through ToString, that is appName, so tags with the same
        /// name are equal. The comparison is case-sensitive, and readIni stores names uppercased.
        /// </summary>
        public override bool Equals(object obj)
        {
            AppNameTag ap = obj as AppNameTag;

            if (ap == null)
            {
                return false;
            }
            if (ap.ToString().Equals(this.ToString()))
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override String ToString()
        {
            return appName;
        }
    }
}
