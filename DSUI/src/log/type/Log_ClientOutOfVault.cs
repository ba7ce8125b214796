/*
 * Holds one out-of-vault log record: a logType, the vault filename, and the output filename.
 * buildLogStr writes logType|vaultFilename|outFilename|currentTime, then '?' and the client info.
 * parseLogStr requires all four fields back. The sendLogToPS overloads convert records to
 * LogInfoForOutOfVault and post them through LogOutOfVaultAPI, giving 0 after doPost and -1 if
 * anything throws.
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
    public class Log_ClientOutOfVault : Log
    {
        public Log_ClientOutOfVault()
        {
        }
        public int logType;
        public String vaultFilename;
        public String outFilename;

        #region implements LogInterface
        public override string buildLogStr()
        {
            // Example: logType 2, vault file v.dat, output file o.doc and time 900 give
            // "2|v.dat|o.doc|900?" plus the client info. Null file names become empty fields.
            return logType + "|" + vaultFilename + "|" + outFilename + "|" + currentTime + "?" + getClientInfoStr(clientInfo);
        }

        public override int parseLogStr(string logStr)
        {
            if ((logStr == null) || (logStr.Length == 0))
            {
                return -1;
            }
            try
            {
                // Every field is mandatory here. Fewer than four '|'-separated parts, or no '?',
                // makes an index throw, and the method returns -1.
                String[] str1 = logStr.Split("?".ToCharArray());
                String str11 = str1[0];
                String str12 = str1[1];

                String[] str = str11.Split("|".ToCharArray());
                logType = Convert.ToInt32(str[0]);
                vaultFilename = str[1];
                outFilename = str[2];
                // Time is the last field, so it is the one parsed after both file names have
                // already been replaced.
                currentTime = Convert.ToInt64(str[3]);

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
                LogInfoForOutOfVault[] logArray = new LogInfoForOutOfVault[1];
                // The constructor's argument order (names, then time) differs from the text order,
                // where time comes last after the names.
                logArray[0] = new LogInfoForOutOfVault(clientInfo, logType, vaultFilename,outFilename, currentTime);

                new LogOutOfVaultAPI(GUICtrl.getInstance().netCtrl.serverIP, GUICtrl.getInstance().netCtrl.serverPort, GUICtrl.getInstance().netCtrl.webPath, logArray).doPost();
                return 0;
            }
            catch (System.Exception ex)
            {
                Logger.getInstance().logException(ex);
                return -1;
            }
        }
        //list内为Log_ClientOutOfVault
        public override int sendLogToPS(System.Collections.IList list)
        {
            try
            {
                //构造发送数据
                LogInfoForOutOfVault[] logArray = new LogInfoForOutOfVault[list.Count];
                int i = 0;
                // Elements that are not Log_ClientOutOfVault throw on the cast, and the catch
                // returns -1 with nothing posted. An empty list posts an empty array.
                foreach (Log_ClientOutOfVault log in list)
                {
                    logArray[i] = new LogInfoForOutOfVault(log.clientInfo, log.logType, log.vaultFilename, log.outFilename, log.currentTime);
                    i++;
                }

                new LogOutOfVaultAPI(GUICtrl.getInstance().netCtrl.serverIP, GUICtrl.getInstance().netCtrl.serverPort, GUICtrl.getInstance().netCtrl.webPath, logArray).doPost();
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
