/*
 * Carries one file change through the monitor. Make_FileChangeEvent fills in the change itself.
 * FolderAction then reads fileName, increments tryCount, moves checkTime to the next retry time
 * and sets resultCode, and the same object is passed back to the monitor manager to update or
 * remove.
 */
using System;

namespace DSAgent.com.lanmeno.dsclient.monitor.notifier.event_instance
{
    public partial class FileChangeEvent
    {
        /// <summary>
        /// Every event starts in FileChangeState_Init.
        /// </summary>
        public int checkState = FileChangeState_Init;
        public string rootPath;
        public string fileName;
        public DateTime changeTime;
        public long fileSize;
        public int eventType;
        public string fileName2;
        public DateTime checkTime;
        public int tryCount;
        public DateTime doTime;
        public int folderActionType;
        public int resultType;
        public int resultCode;

        /// <summary>
        /// Fields it does not set keep their defaults: tryCount and resultCode are 0 rather than
        /// ResultCode_Unknown, and doTime is DateTime.MinValue.
        /// </summary>
        static public FileChangeEvent Make_FileChangeEvent(String rootPath, String fileName, DateTime changeTime, long fileSize, int eventType, String fileName2, DateTime checkTime)
        {
            FileChangeEvent ret = new FileChangeEvent();
            ret.rootPath = rootPath;
            ret.fileName = fileName;
            ret.changeTime = changeTime;
            ret.fileSize = fileSize;
            ret.eventType = eventType;
            ret.fileName2 = fileName2;
            ret.checkTime = checkTime;
            return ret;
        }

    }
}
