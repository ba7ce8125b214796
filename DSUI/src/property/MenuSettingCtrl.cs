/*
 * Reads menu visibility flags from a text file of name=value lines and answers whether a named
 * menu item should be shown. The constructor loads the working config file, and loadSetting can be
 * called again to replace the table. isVisible treats any name that is not listed as visible.
 */
using System;
using System.Collections;
using System.IO;
using DSShared.com.lanmeno.dsclient.util;

namespace DSUI.com.lanmeno.dsclient.ui.property
{
    public class MenuSettingCtrl
    {        
        Hashtable menuVisibleTable;

        public MenuSettingCtrl()
        {            
            menuVisibleTable = new Hashtable();
            
            loadSetting(Global.getWorkingConfigDirFile(Global.DSMenuIniFile));
        }
           
        public void loadSetting(string filename)
        {
            // Cleared first, so a reload replaces the table rather than merging into it, and a
            // missing file leaves every menu visible.
            menuVisibleTable.Clear();
            
            if (!File.Exists(filename)) return;

            try
            {
                FileStream fin = File.OpenRead(filename);
                try
                {
                    StreamReader reader = new StreamReader(fin);
                    try
                    {                        
                        string line;
                        line = reader.ReadLine();
                        while (line != null)
                        {
                            readVisible(line);
                            line = reader.ReadLine();
                        }
                    }
                    finally
                    {
                        reader.Close();
                    }
                }
                finally
                {
                    fin.Close();
                }
            }
            catch (Exception ex)
            {
                // A read failure is logged, and lines parsed before it stay in the table.
                Logger.getInstance().logException(ex);
            }

        }

        
        protected void readVisible(string line)
        {
            try
            {
                // Lines starting with two backslash characters are comments and are skipped.
                if (line.StartsWith("\\\\"))
                {
                    return ;
                }
                
                if (line.Length == 0)
                {
                    return ;
                }

                if (line.IndexOf('=') == -1)
                {
                    return;
                }

                string[] tokens = line.Split(new char[] { '=' });
                // A line with more than one '=', such as "a=b=c", splits into three tokens and is
                // ignored.
                if (tokens.Length != 2)
                {
                    return ;
                }

                // Convert.ToBoolean accepts true or false in any letter case. A value like "1"
                // throws, is logged by the catch below, and only that line is lost. A repeated
                // name keeps its last value.
                menuVisibleTable[tokens[0]] = Convert.ToBoolean(tokens[1]);

            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }

        }

        public bool isVisible(string menuName)
        {
            // Hashtable string keys compare case-sensitively here, so names must match the file
            // exactly.
            if (!menuVisibleTable.ContainsKey(menuName))
            {
                return true;
            }

            return (bool)menuVisibleTable[menuName];
        }

    }
}
