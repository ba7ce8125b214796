/*
 * Holds one set-file-role-token log record: a filename, new and old role and ACL id arrays, and an
 * optional dstFilename. buildLogStr flattens each array to a ';'-joined list inside a
 * '|'-separated line, and parseLogStr turns the lists back into int arrays. Both sendLogToPS
 * overloads map records to LogInfoForSetFileRoleToken3 and post them with LogSetFileRoleTokenAPI,
 * returning 0 after doPost and -1 on any exception.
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
    public class Log_ClientSetFileRoleToken : Log
    {
        public Log_ClientSetFileRoleToken()
        {
        }
        public int logType;
        public String filename;
        /// <summary>
        /// The four arrays may be null. In the text form they appear as empty fields.
        /// </summary>
        public int[] roles;
        public int[] acls;
        public int[] old_roles;
        public int[] old_acls;
        /// <summary>
        /// Optional. When it is null, the text line stops after old_acls.
        /// </summary>
        public String dstFilename;

        //int[] ary to string;
        protected String intArytoString(int[] ary, String split)
        {
            // Null and empty arrays both become "". Because parseStrToIntAry maps "" back to null,
            // an empty array returns from a round trip as null.
            if (ary == null || ary.Length == 0) return "";
            String str = "";
            foreach (int i in ary)
            {
                // The separator goes before every value except the first, which works because each
                // appended int is at least one character long. For example, {3,5,9} with ";" gives
                // "3;5;9".
                if (str.Length != 0)
                    str += split;
                str += i;
            }
            return str;
        }

        #region implements LogInterface
        public override string buildLogStr()
        {
            // Example: type 1, file f.doc, time 900, roles {3,5}, acls {7}, no old values and no
            // destination give "1|f.doc|900|3;5|7||" followed by '?' and the client info.
            String logStr = logType + "|" + filename + "|" + currentTime + "|";
            logStr += intArytoString(roles, ";") + "|";
            logStr += intArytoString(acls, ";") + "|";
            logStr += intArytoString(old_roles, ";") + "|";
            logStr += intArytoString(old_acls, ";");
            if (dstFilename != null)
                logStr += "|" + dstFilename;
            return logStr + "?" + getClientInfoStr(clientInfo);
        }

        //String --> int[]
        protected int[] parseStrToIntAry(String str, String split)
        {
            // Returns null, not a zero-length array, for empty input.
            if (str == null || str.Length == 0) return null;
            // Each piece goes through Convert.ToInt32, so "3;5;9" gives {3,5,9}. An empty piece,
            // as in "3;;9", throws FormatException, which parseLogStr catches.
            String[] str_ary = str.Split(split.ToCharArray());
            int[] roles = new int[str_ary.Length];
            int idx = 0;
            foreach (String e0 in str_ary)
                roles[idx++] = Convert.ToInt32(e0);
            return roles;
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

                // Positions are fixed: 0 type, 1 filename, 2 time, 3 to 6 the four lists, and 7
                // the optional destination. Fewer than seven fields throws on indexing and yields
                // -1.
                String[] str = str11.Split("|".ToCharArray());
                logType = Convert.ToInt32(str[0]);
                filename = str[1];
                currentTime = Convert.ToInt64(str[2]);
                String str_roles = str[3];
                String str_acls = str[4];
                String str_old_roles = str[5];
                String str_old_acls = str[6];
                roles = parseStrToIntAry(str_roles, ";");
                acls = parseStrToIntAry(str_acls, ";");
                old_roles = parseStrToIntAry(str_old_roles, ";");
                old_acls = parseStrToIntAry(str_old_acls, ";");

                // An eighth field exists only when dstFilename was non-null at build time.
                // Otherwise the field keeps its current value.
                if (str.Length > 7)
                {
                    dstFilename = str[7];
                }

                // The arrays are already replaced by this point, so a client-info failure still
                // leaves them changed.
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
                LogInfoForSetFileRoleToken3[] logArray = new LogInfoForSetFileRoleToken3[1];
                // Null arrays are passed as they are, so an empty list from the text form reaches
                // the server as null.
                logArray[0] = new LogInfoForSetFileRoleToken3(clientInfo, logType,
                                    filename,
                                    roles, acls, old_roles, old_acls, currentTime,dstFilename);

                new LogSetFileRoleTokenAPI(GUICtrl.getInstance().netCtrl.serverIP, GUICtrl.getInstance().netCtrl.serverPort, GUICtrl.getInstance().netCtrl.webPath, logArray).doPost();
                return 0;
            }
            catch (System.Exception ex)
            {
                Logger.getInstance().logException(ex);
                return -1;
            }
        }
        //list内为Log_ClientSetFileRoleToken
        public override int sendLogToPS(System.Collections.IList list)
        {
            try
            {
                //构造发送数据
                LogInfoForSetFileRoleToken3[] logArray = new LogInfoForSetFileRoleToken3[list.Count];
                int i = 0;
                // A non-Log_ClientSetFileRoleToken element throws on the cast, making the whole
                // batch return -1 without posting. An empty list posts an empty array.
                foreach (Log_ClientSetFileRoleToken log in list)
                {
                    logArray[i] = new LogInfoForSetFileRoleToken3(log.clientInfo, log.logType,
                                                                    log.filename, log.roles,
                                                                    log.acls, log.old_roles, log.old_acls,
                                                                    log.currentTime,log.dstFilename);
                    i++;
                }

                new LogSetFileRoleTokenAPI(GUICtrl.getInstance().netCtrl.serverIP, GUICtrl.getInstance().netCtrl.serverPort, GUICtrl.getInstance().netCtrl.webPath, logArray).doPost();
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
