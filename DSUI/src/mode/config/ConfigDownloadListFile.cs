/*
 * Reads a download list line by line into ConfigItem objects, then applies them in file order;
 * ConfigCtrl calls readFile and then doConfigItem on the same instance.
 */
using DSUI.com.lanmeno.dsclient.ui.net;
using System;
using System.Collections.Generic;
using System.IO;

namespace DSUI.com.lanmeno.dsclient.ui.mode.config
{

    public class ConfigDownloadListFile
    {
        public List<ConfigItem> list = new List<ConfigItem>();

        public FileStream fileStream;
        public StreamReader reader;
        public ConfigCtrl configCtrl;



        public ConfigDownloadListFile(ConfigCtrl ctrl)
        {
            this.configCtrl = ctrl;
        }

        /// <summary>
        /// Replaces any previous list. Empty lines are skipped, and a line whose parseFileString
        /// result is not 0 is logged and dropped, so only parsed items are kept. Reader and stream
        /// are closed even when parsing throws.
        /// </summary>
        public void readFile(string filename)
        {
            this.list = new List<ConfigItem>();

            this.fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
            this.reader = new StreamReader(this.fileStream);

            try
            {
                String line = this.reader.ReadLine();
                while (line != null)
                {
                    if(line != null && line.Length > 0)
                    {
                        ConfigItem item = new ConfigItem(this);
                        if (item.parseFileString(line) == 0)
                        {
                            this.list.Add(item);
                        }
                        else
                        {
                            DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg(
                                "無法解釋 ConfigItem(" + line + ").");
                        }
                    }
                    
                    line = this.reader.ReadLine();
                }
            }
            finally
            {
                this.reader.Close();
                this.fileStream.Close();
            }
        }

        /// <summary>
        /// Runs items in file order; an exception from one stops the rest and reaches the caller.
        /// </summary>
        public void doConfigItem()
        {
            foreach(ConfigItem item in this.list)
            {
                item.doConfigItem();
            }
        }


    }

}
