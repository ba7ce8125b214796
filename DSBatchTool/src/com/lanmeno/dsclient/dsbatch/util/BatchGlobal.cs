/*
 * Singleton that fixes the working directory at first use and builds file paths under it.
 */
using System;

namespace DSBatchTool.com.lanmeno.dsclient.dsbatch.util
{
    public class BatchGlobal
    {
        public static BatchGlobal thisInstance;

        public String currentDirectory;

        public static BatchGlobal getInstance()
        {
            if (thisInstance == null)
                thisInstance = new BatchGlobal();
            return thisInstance;
        }

        public BatchGlobal()
        {
            currentDirectory = System.Environment.CurrentDirectory;
        }

        /// <summary>
        /// Null or empty gives the directory with a trailing backslash; "jobs.ini" gives
        /// &lt;dir&gt;\jobs.ini.
        /// </summary>
        public String getFile(String filename)
        {
            if (filename == null || filename.Length == 0)
                return currentDirectory + "\\";
            return currentDirectory + "\\" + filename;
        }
    }
}
