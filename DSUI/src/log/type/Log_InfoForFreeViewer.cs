/*
 * Holds one free-viewer log record: type, start and end times, openTimes, hostID, fileSignature,
 * filename, and an optional dstFilename. buildLogStr writes them '|'-separated in that order, then
 * currentTime, an optional dstFilename, '?' and the client info. Empty hostID and fileSignature
 * are written as "-". parseLogStr reverses this, and the sendLogToPS overloads copy the fields
 * into LogInfoForFreeViewer2 objects posted by LogFreeViewerAPI, with 0 after doPost and -1 on any
 * exception.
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
    public class Log_InfoForFreeViewer : Log
    {
        public Log_InfoForFreeViewer()
        {
        }
        public int type;
        public long startTime;
        public long endTime;

        /// <summary>
        /// Sent to the server as OpenTimesLmt.
        /// </summary>
        public int openTimes;
        /// <summary>
        /// Sent as HostIDsLmt. An empty value is written as "-" in the text line and mapped back to
        /// "" on parse.
        /// </summary>
        public string hostID;
        /// <summary>
        /// Uses the same "-" placeholder as hostID when empty.
        /// </summary>
        public string fileSignature;
        public String filename;
        public String dstFilename;

        #region implements LogInterface
        public override string buildLogStr()
        {
            // Example: type 1, start 10, end 20, openTimes 3, empty hostID, signature s1, file
            // f.pdf and time 900 give "1|10|20|3|-|s1|f.pdf|900". A null hostID fails the == ""
            // test, is concatenated as an empty field, and reads back as "".
            String logStr = type + "|" + startTime + "|" + endTime + "|" + openTimes + "|" + (hostID == "" ? "-" : hostID) + "|" + (fileSignature == "" ? "-" : fileSignature) + "|" + filename + "|" + currentTime;
            if (dstFilename != null)
                logStr += "|" + dstFilename;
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
                String[] str1 = logStr.Split("?".ToCharArray());
                String str11 = str1[0];
                String str12 = str1[1];

                // Eight fields are required, in the order written above. Fewer fields, or a
                // non-numeric type, time or count, throws and returns -1.
                String[] str = str11.Split("|".ToCharArray());
                this.type = Convert.ToInt32(str[0]);
                startTime = Convert.ToInt64(str[1]);
                endTime = Convert.ToInt64(str[2]);
                openTimes = Convert.ToInt32(str[3]);
                hostID = str[4];
                // A stored "-" always reads back as "", so a hostID that really was "-" does not
                // survive the round trip.
                if (hostID == "-")
                    hostID = "";
                fileSignature = str[5];
                if (fileSignature == "-")
                    fileSignature = "";
                filename = str[6];
                currentTime = Convert.ToInt64(str[7]);

                // A ninth field appears only when dstFilename was non-null. Without it,
                // dstFilename keeps its existing value.
                if (str.Length > 8)
                    dstFilename = str[8];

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
                LogInfoForFreeViewer2[] logArray = new LogInfoForFreeViewer2[1];
                // Fields map across with different names: openTimes to OpenTimesLmt, hostID to
                // HostIDsLmt, currentTime to Time, and clientInfo to CInfo.
                logArray[0] = new LogInfoForFreeViewer2();
                logArray[0].Type = this.type;
                logArray[0].StartTime = this.startTime;
                logArray[0].EndTime = this.endTime;
                logArray[0].OpenTimesLmt = this.openTimes;
                logArray[0].FileSignature = this.fileSignature;
                logArray[0].Filename = this.filename;
                logArray[0].CInfo = this.clientInfo;
                logArray[0].HostIDsLmt = this.hostID;
                logArray[0].Time = this.currentTime;
                logArray[0].dstFilename = dstFilename;

                new LogFreeViewerAPI(GUICtrl.getInstance().netCtrl.serverIP, GUICtrl.getInstance().netCtrl.serverPort, GUICtrl.getInstance().netCtrl.webPath, logArray).doPost();
                return 0;
            }
            catch (System.Exception ex)
            {
                Logger.getInstance().logException(ex);
                return -1;
            }
        }
        //list内为Log_InfoForFreeViewer
        public override int sendLogToPS(System.Collections.IList list)
        {
            try
            {
                //构造发送数据
                LogInfoForFreeViewer2[] logArray = new LogInfoForFreeViewer2[list.Count];
                int i = 0;
                // The cast to Log_InfoForFreeViewer throws for any other element type, so the
                // method returns -1 and posts nothing. An empty list posts an empty array.
                foreach (Log_InfoForFreeViewer log in list)
                {
                    logArray[i] = new LogInfoForFreeViewer2();
                    logArray[i].Type = log.type;
                    logArray[i].StartTime = log.startTime;
                    logArray[i].EndTime = log.endTime;
                    logArray[i].OpenTimesLmt = log.openTimes;
                    logArray[i].FileSignature = log.fileSignature;
                    logArray[i].Filename = log.filename;
                    logArray[i].CInfo = log.clientInfo;
                    logArray[i].HostIDsLmt = log.hostID;
                    logArray[i].Time = log.currentTime;
                    logArray[i].dstFilename = log.dstFilename;
                    i++;
                }

                new LogFreeViewerAPI(GUICtrl.getInstance().netCtrl.serverIP, GUICtrl.getInstance().netCtrl.serverPort, GUICtrl.getInstance().netCtrl.webPath, logArray).doPost();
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
