/*
 * Holds one encrypt-file log record: a logType, a filename, and an optional dstFileName. The text
 * layout is logType|filename|currentTime, with |dstFileName appended only when it is set, followed
 * by '?' and the client info. parseLogStr reverses this. The sendLogToPS overloads map records to
 * LogInfoForEncryptFile and post them with LogEncryptFilesAPI, returning 0 after doPost and -1
 * when anything throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.net;
using ClientStub_CSharp.com.lanmeno.clientstub.log;
using ClientStub_CSharp.com.lanmeno.clientstub.log.data;

namespace DSUI.com.lanmeno.dsclient.ui.log.type
{
    public class Log_ClientEncryptFiles : Log
    {
        public Log_ClientEncryptFiles()
        {
        }
        public int logType;
        public String filename;
        /// <summary>
        /// Optional. A null value is left out of the text line entirely, not written as an empty
        /// field.
        /// </summary>
        public String dstFileName;

        #region implements LogInterface
        public override string buildLogStr()
        {
            // Example: logType 4, filename c.xls and time 900 give "4|c.xls|900", or
            // "4|c.xls|900|d.xls" when dstFileName is d.xls.
            String logStr = logType + "|" + filename + "|" + currentTime;
            if (dstFileName != null)
                logStr += "|" + dstFileName;
            return logStr + "?" + getClientInfoStr(clientInfo);
        }

        public override int parseLogStr(string logStr)
        {
            if ((logStr == null) || (logStr.Length == 0))
            {
                return -1;
            }
            try
            {
                // If there is no '?', indexing str1[1] throws, and the catch logs the raw line and
                // returns -1.
                String[] str1 = logStr.Split("?".ToCharArray());
                String str11 = str1[0];
                String str12 = str1[1];

                String[] str = str11.Split("|".ToCharArray());
                logType = Convert.ToInt32(str[0]);
                filename = str[1];
                currentTime = Convert.ToInt64(str[2]);

                // A fourth field is present only if dstFileName was non-null when written.
                // Otherwise the field keeps its prior value, null for a fresh record.
                if (str .Length>3)
                {
                    dstFileName = str[3];
                }

                // The result is taken from parseClientInfoStr, so a bad client-info part can fail
                // the parse even when the fields above succeeded.
                return parseClientInfoStr(str12);

            }
            catch (Exception ex)
            {
                Logger.getInstance().logMsg("LogMgr.parseLogStr error.(logStr:[" + logStr + "])");
                Logger.getInstance().logException(ex);
                return -1;
            }
        }

        public override int sendLogToPS()
        {
            try
            {
                LogInfoForEncryptFile[] logArray = new LogInfoForEncryptFile[1];
                logArray[0] = new LogInfoForEncryptFile(clientInfo, logType, filename,currentTime,dstFileName);

                new LogEncryptFilesAPI(GUICtrl.getInstance().netCtrl.serverIP, GUICtrl.getInstance().netCtrl.serverPort, GUICtrl.getInstance().netCtrl.webPath, logArray).doPost();
                return 0;
            }
            catch (System.Exception ex)
            {
                Logger.getInstance().logException(ex);
                return -1;
            }
        }
        //list内为Log_ClientEncryptFiles
        public override int sendLogToPS(System.Collections.IList list)
        {
            try
            {
                //构造发送数据
                LogInfoForEncryptFile[] logArray = new LogInfoForEncryptFile[list.Count];
                int i = 0;
                // The cast to Log_ClientEncryptFiles throws for any other element type, which
                // aborts the whole batch with -1 before doPost.
                foreach (Log_ClientEncryptFiles log in list)
                {
                    logArray[i] = new LogInfoForEncryptFile(log.clientInfo, log.logType, log.filename, log.currentTime,log.dstFileName);
                    i++;
                }

                new LogEncryptFilesAPI(GUICtrl.getInstance().netCtrl.serverIP, GUICtrl.getInstance().netCtrl.serverPort, GUICtrl.getInstance().netCtrl.webPath, logArray).doPost();
                return 0;
            }
            catch (System.Exception ex)
            {
                Logger.getInstance().logException(ex);
                return -1;
            }
        }
        #endregion
    }//end of class.
}
