/*
 * Holds one "type=path" config entry. The AppConfigCtrl constructor also stores long and short
 * expansions of the path, which expandEnvironmentStrings2 produces. PathRowExpand keeps only the
 * raw type and path. The ToString variants rebuild the entry with either the raw path or an
 * expanded one, and PathTable uses them when it writes rows out.
 */
using System;


namespace DSShared.com.lanmeno.dsclient.property.config
{
    public class PathRow
    {
        public String type;   // 類型(folder/file/regkey/e_regkey)
        public String path;   // 路徑
        public String longPath;
        public String shortPath;

        /**
         * 檔案 / 資料夾 / 登錄機碼 / 展開登錄機碼
         **/
        public PathRow(){}
        public PathRow(String t, String p)
        {
            type = t;
            path = p;
        }

        public PathRow(AppConfigCtrl apCtrl, String data)
        {
            String key = "=";
            // Only the first two pieces are kept. For example, "file=C:\a=b" gives path "C:\a".
            // Data without "=" throws at arg[1].
            String[] arg = data.Split(key.ToCharArray());
            type = arg[0];
            path = arg[1];
            if (path != null && path.Length != 0)
            {
                // The boolean flag chooses which expansion expandEnvironmentStrings2 returns. The
                // two results fill longPath and shortPath.
                longPath = apCtrl.expandEnvironmentStrings2(path, true);
                shortPath = apCtrl.expandEnvironmentStrings2(path, false);
            }
        }
#region toString()
        public override String ToString()
        {
            return type + "=" + path;
        }
        public String toExpendLongString()
        {
            return type + "=" + longPath;
        }
        public String toExpendShortString()
        {
            return type + "=" + shortPath;
        }
#endregion

    }


    
    public class PathRowExpand
    {
        /**
         * 檔案 / 資料夾 / 登錄機碼 / 展開登錄機碼
         **/
        public PathRowExpand() { }
        public PathRowExpand(AppConfigExpandCtrl apCtrl, String data)
        {
            String key = "=";
            // Same split as PathRow, with no expansion. Data without "=" throws.
            String[] arg = data.Split(key.ToCharArray());
            type = arg[0];
            path = arg[1];
        }

        public String type;   // 類型
        public String path;   // 路徑

#region toString()
        public override String ToString()
        {
            return type + "=" + path;
        }

        #endregion

    }
}
