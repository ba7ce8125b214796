/*
 * Parses one "="-separated environment definition: the name sits at index 1, followed by up to
 * four values. The definition resolves to a value, which is either the literal var1 or a registry
 * read. The registry read uses either the App Paths key or a chosen hive, key and value name.
 * Values that came from the registry get environment-variable expansion. If the result names an
 * existing file or folder, it is also converted to its long path form through kernel32. toString
 * rebuilds the definition from the name and the values.
 */
using System;
using System.IO;
using System.Text;
using Microsoft.Win32;

using System.Runtime.InteropServices;


namespace DSShared.com.lanmeno.dsclient.property.config
{
    
    public class EnvRow
    {
        /// <summary>
        /// When var1 equals one of these two markers, getEnvRowValue reads the registry instead of
        /// using var1 as the value.
        /// </summary>
        public static String Regedit_AppPaths = "Regedit_AppPaths";
        public static String Regedit = "Regedit";
        public static String RegAppPathsPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths";
        /// <summary>
        /// getEnvRowValue sets this only for registry-resolved values. The constructor reads it
        /// afterwards to decide on %VAR% expansion.
        /// </summary>
        public bool isExpendValue;
        public String name; // 变数名称
        public String var1; // 变数值
        public String var2; // 變數值2
        public String var3; // 變數值3
        public String var4; // 變數值4
        public String envRowValue;

        [DllImport("kernel32.dll")]
        private static extern uint GetLongPathName(String shortname, StringBuilder longnamebuff, uint buffersize);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GetShortPathName(
            [MarshalAs(UnmanagedType.LPTStr)]
             string path,                 //原始路徑
             [MarshalAs(UnmanagedType.LPTStr)]
             StringBuilder shortPath,      //轉換後的路徑
             int shortPathLength);

        public EnvRow() { }

        /// <summary>
        /// Index 0 is skipped. For example, "x=P=Regedit_AppPaths=app.exe=Path" gives name P, var1
        /// Regedit_AppPaths, var2 app.exe and var3 Path. Data with no "=" throws at arg[1].
        /// </summary>
        public EnvRow(String data)
        {
            isExpendValue = false;
            String key = "=";
            String[] arg = data.Split(key.ToCharArray());
            name = arg[1];
            if (arg.Length > 2)
                var1 = arg[2];
            if (arg.Length > 3)
                var2 = arg[3];
            if (arg.Length > 4)
                var3 = arg[4];
            if (arg.Length > 5)
                var4 = arg[5];


            // Must run before isExpendValue is read, because getEnvRowValue is what sets it.
            String value = getEnvRowValue();
            if (isExpendValue)
            {
                envRowValue = System.Environment.ExpandEnvironmentVariables(value);
            }
            else
            {
                envRowValue = value;
            }
        }

        /// <summary>
        /// 将短文件名转换长文件名.
        /// </summary>
        /// <param name="shortName">短文件名</param>
        /// <returns>转换后的长文件名</returns>
        public static string ToLongPathName(string shortName)
        {
            // Uses a fixed 1024-char buffer. When the call writes nothing into it, the input is
            // returned unchanged.
            StringBuilder longNameBuff = new StringBuilder(1024);
            uint bufferSize = (uint)longNameBuff.Capacity;

            GetLongPathName(shortName, longNameBuff, bufferSize);

            if (longNameBuff.Length == 0)
                return shortName;
            else
                return longNameBuff.ToString();
        }

        /// <summary>
        /// 将长文件名转换为短文件名
        /// </summary>
        /// <param name="longName"></param>
        /// <returns></returns>
        public static String ToShortPathName(string longName)
        {
            // Same fallback as ToLongPathName: an empty buffer returns longName as given.
            StringBuilder shortNameBuff = new StringBuilder(1024);
            int bufferSize = shortNameBuff.Capacity;

            GetShortPathName(longName, shortNameBuff, bufferSize);
            
            if (shortNameBuff.Length == 0)
                return longName;
            else
                return shortNameBuff.ToString();
        }

        public String getEnvRowValue()
        {
            String path = var1;
            if (var1 == Regedit_AppPaths)
            {
                // Reads value name var3 under HKEY_LOCAL_MACHINE App Paths\var2. Registry.GetValue
                // returns null when the key is absent.
                path = (String)Registry.GetValue(Registry.LocalMachine.ToString() + "\\" + RegAppPathsPath + "\\" + var2, var3, null);
            }
            else if (var1 == Regedit)
            {
                String root = "";
                // Turns the hive name in var2 into the root prefix. The value is then read from
                // key var3 and value name var4.
                if (var2 == "HKEY_CLASSES_ROOT") {root = Registry.ClassesRoot.ToString();} else
                if (var2 == "HKEY_CURRENT_USER") { root = Registry.CurrentUser.ToString(); } else
                if (var2 == "HKEY_LOCAL_MACHINE") { root = Registry.LocalMachine.ToString(); } else
                if (var2 == "HKEY_USERS") { root = Registry.Users.ToString(); }
                
                path = (String)Registry.GetValue(root + "\\" + var3, var4, null);
            }
            // An empty or missing registry result falls back to var1, which is the marker string
            // itself.
            if (path == null || path.Length == 0)
            {
                return var1;
            }
            // A plain literal leaves path equal to var1. It is returned without expansion or path
            // lookup.
            if (path.Equals(var1))
            {
                return path;
            }
            isExpendValue = true;
            // The non-short-circuit | runs both checks. Only paths that exist on disk are
            // converted to their long form.
            if (File.Exists(path) | Directory.Exists(path))
            {
                path = ToLongPathName(path);
            }
            
            return path;
        }

        /// <summary>
        /// The skipped index-0 field of the source line is not written back. The leading name is
        /// followed by each non-null value, each one prefixed with "=".
        /// </summary>
        public String toString()
        {
            return name + ((var1 != null) ? "=" + var1 : "") + ((var2 != null) ? "=" + var2 : "") + ((var3 != null) ? "=" + var3 : "") + ((var4 != null) ? "=" + var4 : "");
        }
    }
}
