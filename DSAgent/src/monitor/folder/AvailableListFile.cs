/*
 * Loads the monitored paths from AvailableList.ini under the user setting path, one path per line.
 * readFromFile clears the list, retries opening the file for reading, and then adds each non-empty
 * line in file order. A false return means the file existed but could not be opened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.monitor.folder
{
    public class AvailableListFile
    {
        public List<string> availableList;
        public string filename;
        /// <summary>
        /// Used only as a timed wait between open attempts; setting it would end a wait early.
        /// </summary>
        public ManualResetEvent sleepEvent = new ManualResetEvent(false);

        bool isWork = true;

        public AvailableListFile()
        {
            filename = GUtilCtrl.getInstance().getUserSettingPath("AvailableList.ini");
            availableList = new List<string>();
        }
        public bool readFromFile()
        {
            availableList.Clear();
            if (!File.Exists(filename))
            {
                // A missing file counts as success with an empty list, which FolderContainer turns
                // into no monitored folders.
                return true;
            }
            FileStream fr = null;
            int tryCount = 0;
            while (isWork)
            {
                try
                {
                    fr = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
                }
                catch (Exception)
                {
                    fr = null;
                }
                if (fr != null)
                {
                    break;
                }
                tryCount++;
                // Gives up after 51 failed opens, with a 100 ms wait after each of the first 50
                // (about 5 seconds). It then returns false with the list left empty.
                if (tryCount > 50)
                {
                    break;
                }
                if (isWork)
                {
                    sleepEvent.WaitOne(100);
                }
            }
            if(fr == null){
                return false;
            }
            StreamReader sr = new StreamReader(fr);
            try
            {
                String line;
                line = sr.ReadLine();
                while (line != null)
                {
                    // Lines are kept as read, without trimming, so surrounding spaces become part
                    // of the path.
                    if (line.Length>0)
                    {
                        availableList.Add(line);
                    }
                    line = sr.ReadLine();
                }
            }
            finally
            {
                sr.Close();
                fr.Close();
            }
            return true;
        }
    }
}
