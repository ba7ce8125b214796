/*
 * Holds one client-customize log record and converts it two ways. buildLogStr and parseLogStr turn
 * it into a one-line text and back: category|type|filename|description|currentTime, then a '?',
 * then the client info from getClientInfoStr. The two sendLogToPS overloads turn one record or a
 * list into LogInfoForCustomize entries and post them with LogCustomizeAPI. Each returns 0 once
 * doPost returns and -1 if anything throws.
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
    public class Log_ClientCustomize : Log
    {
        public Log_ClientCustomize()
        {
        }
        //自定义日志
        public int category;
        public int type;
        public String filename = "";
        public String description = "";

        #region implements LogInterface
        public override string buildLogStr()
        {
            // Example: category 2, type 5, filename a.doc, description x and time 900 give
            // "2|5|a.doc|x|900?" followed by the client info. A null filename or description is
            // written as an empty field. A value containing '|' or '?' would shift the fields that
            // parseLogStr reads back.
            return category+"|"+type+"|"+filename+"|"+description+"|"+currentTime+"?"+getClientInfoStr(clientInfo);
        }

        public override int parseLogStr(string logStr)
        {
            // Null or empty input returns -1 before any field is changed.
            if ((logStr == null) || (logStr.Length == 0))
            {
                return -1;
            }
            try
            {
                // A line without '?' leaves str1 with a single element, so reading str1[1] throws
                // and the catch returns -1.
                String[] str1 = logStr.Split("?".ToCharArray());
                String str11 = str1[0];
                String str12 = str1[1];

                String[] str = str11.Split("|".ToCharArray());
                // Fields are assigned one by one, so a bad number in a later field throws after
                // the earlier fields have already been overwritten.
                category = Convert.ToInt32(str[0]);
                this.type = Convert.ToInt32(str[1]);
                filename = str[2];
                description = str[3];
                currentTime = Convert.ToInt64(str[4]);

                // Once the five fields parse, the method's result is whatever parseClientInfoStr
                // returns for the text after the '?'.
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
                LogInfoForCustomize[] logArray = new LogInfoForCustomize[1];
                // The single record goes in a one-element array because LogCustomizeAPI takes an
                // array, the same shape the list overload builds.
                logArray[0] = new LogInfoForCustomize(clientInfo, category, type, filename,currentTime, description);

                new LogCustomizeAPI(GUICtrl.getInstance().netCtrl.serverIP, GUICtrl.getInstance().netCtrl.serverPort, GUICtrl.getInstance().netCtrl.webPath, logArray).doPost();
                return 0;
            }
            catch (System.Exception ex)
            {
                Logger.getInstance().logException(ex);
                return -1;
            }
        }
        //list内为Log_ClientCustomize日志列表
        public override int sendLogToPS(System.Collections.IList list)
        {
            try
            {
                //构造发送数据
                LogInfoForCustomize[] logArray = new LogInfoForCustomize[list.Count];
                int i = 0;
                // Each element is cast to Log_ClientCustomize. Any other type throws, the catch
                // returns -1, and nothing is posted. An empty list still posts a zero-length
                // array.
                foreach (Log_ClientCustomize log in list)
                {
                    logArray[i] = new LogInfoForCustomize(log.clientInfo, log.category,log.type,log.filename,log.currentTime,log.description);
                    i++;
                }

                new LogCustomizeAPI(GUICtrl.getInstance().netCtrl.serverIP, GUICtrl.getInstance().netCtrl.serverPort, GUICtrl.getInstance().netCtrl.webPath, logArray).doPost();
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
