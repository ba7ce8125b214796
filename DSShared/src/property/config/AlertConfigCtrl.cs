/*
 * Loads alert rules from the alert config file into alertTable, a Hashtable that maps each rule
 * type to a List<AlertRuleItem>. getInstance creates the shared instance under a lock and reads
 * the file through a DESFileCtrl. readIni(FileCtrl) can also be called directly with another
 * reader. The first line must equal Global.AlertConfig_Version, and AlertRuleItem parses each
 * later line as three comma-separated integers.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using DSShared.com.lanmeno.dsclient.util;

namespace DSShared.com.lanmeno.dsclient.property.config
{
    /// <summary>
    /// allrt配置控制
    /// </summary>
    public class AlertConfigCtrl : ConfigCtrl
    {

        /// <summary>
        /// 集合
        /// </summary>
        public Hashtable alertTable;

        /// <summary>
        /// Set only when readIni reaches the end of the file; a failed open or version check leaves
        /// it false.
        /// </summary>
        private bool isLoadOK;

        /// <summary>
        /// 实例
        /// </summary>
        public static AlertConfigCtrl getInstance()
        {
            // The instance is stored before readIni runs and is kept even if the read fails, so
            // callers may get an empty alertTable.
            lock (AlertConfigCtrl_GetInstance_Lock)
            {
                if (thisInstance == null)
                {
                    thisInstance = new AlertConfigCtrl();
                    thisInstance.readIni();
                }
            }
            return thisInstance;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public AlertConfigCtrl()
        {
            this.iniFileName = Global.AlertConfig_Path;
            alertTable = new Hashtable();
            this.isLoadOK = false;
        }

        /// <summary>
        /// 读取ini文件
        /// </summary>
        public void readIni()
        {
            DESFileCtrl fc = new DESFileCtrl();
            this.readIni(fc);
        }

        /// <summary>
        /// 解析app.ini
        /// </summary>
        /// <returns>-1失败，0成功</returns>
        public int readIni(FileCtrl fileCtrl)
        {
            if (fileCtrl.initForRead(this.iniFileName) != 0)
            {
                return -1;
            }
            this.fileType = fileCtrl.fileType;
            // Replaced before the version check, so a file that opens but has a missing or wrong
            // version line leaves an empty table rather than the earlier rules.
            alertTable = new Hashtable();
            String val = fileCtrl.readLineSource();
            if (val == null)
            {
                fileCtrl.close();
                return -1;
            }
            if (val != Global.AlertConfig_Version)
            {
                fileCtrl.close();
                return -1;
            }
            val = fileCtrl.readLine();
            while (val != null)
            {
                // Lines of zero or one character, and lines starting with two backslashes or with
                // //, are skipped as blank lines or comments.
                if (val.Length == 0 || val.Length == 1 || val.StartsWith("\\\\") || val.StartsWith("//"))
                {
                    val = fileCtrl.readLine();
                    continue;
                }
                try
                {
                    AlertRuleItem rule = new AlertRuleItem(val);

                    // Rules of the same type collect in one list, in file order; the key is the
                    // boxed int type.
                    List<AlertRuleItem> s = (List<AlertRuleItem>)alertTable[rule.type];
                    if (s == null)
                    {
                        s = new List<AlertRuleItem>();
                        alertTable[rule.type] = s;
                    }
                    s.Add(rule);
                }
                catch (Exception e)
                {
                    // A line with fewer than three fields or a non-numeric field throws in
                    // AlertRuleItem; it is logged, and only that line is dropped.
                    Logger.getInstance().logException(e);
                }
                val = fileCtrl.readLine();
            }
            fileCtrl.close();
            this.isLoadOK = true;
            return 0;
        }

        public static object AlertConfigCtrl_GetInstance_Lock = new object();
        public static AlertConfigCtrl thisInstance = null;
    }

    /// <summary>
    /// 警告规则item
    /// </summary>
    public class AlertRuleItem
    {

        /// <summary>
        /// 规则类型
        /// </summary>
        public int type;

        /// <summary>
        /// 时间
        /// </summary>
        public int duration;

        /// <summary>
        /// 超时几次
        /// </summary>
        public int overTime;

        /// <summary>
        /// 从字串初始化
        /// </summary>
        /// <param name="str">格式化字符串</param>
        public AlertRuleItem(String str)
        {
            // Example: "3,60,2" gives type 3, duration 60, overTime 2; any fields after the third
            // are ignored.
            String[] ss = str.Split(",".ToCharArray());
            type = Convert.ToInt32(ss[0]);
            duration = Convert.ToInt32(ss[1]);
            overTime = Convert.ToInt32(ss[2]);
        }
    }

}
