using System;
using System.Collections.Generic;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using ClientStub_CSharp.com.lanmeno.clientstub.log.data;
using DSShared.com.lanmeno.dsclient.util;
using DSAgent.com.lanmeno.dsclient.debug;
using ClientStub_CSharp.com.lanmeno.clientstub.log;

namespace DSAgent.com.lanmeno.dsclient.agent.log
{
    public class Log_IO : Log
    {
        /// <summary>
        /// Flag added to a base IO type for a plaintext event; getLogTypeStr treats any value above
        /// 0x100 as plaintext and subtracts it, e.g. 0x100 + 4 reads as plaintext Write.
        /// </summary>
        public const int LOG_IO_TYPE_PLAINTEXT = 0x100;
        /// <summary>
        /// Flag added to a base IO type for a directory event, e.g. Copy 9 + 0x80 = 137 is CopyDir.
        /// </summary>
        public const int LOG_IO_TYPE_DIR = 0x80;

        /////////////////////////////////////////////////////////
        //  IO Type
        // 0: undefine
        // 1: Create
        // 2: Close
        // 3: Read
        // 4: Write
        // 5: Rename
        // 6: Open
        // 7: Print
        // 8: Delete
        // 9: Copy
        // 10: Encrypt
        /////////////////////////////////////////////////////////
        public const int LOG_IO_TYPE_CREATE = 1;
        public const int LOG_IO_TYPE_CLOSE = 2;
        public const int LOG_IO_TYPE_READ = 3;
        public const int LOG_IO_TYPE_WRITE = 4;
        public const int LOG_IO_TYPE_RENAME = 5;
        public const int LOG_IO_TYPE_OPEN = 6;
        public const int LOG_IO_TYPE_PRINT = 7;
        public const int LOG_IO_TYPE_DELETE = 8;
        public const int LOG_IO_TYPE_COPY = 9;
        public const int LOG_IO_TYPE_ENCRYPT = 10;
        public const int LOG_IO_TYPE_UI_Decrypt = 11;
        public const int LOG_IO_TYPE_UI_DecryptTo = 12;
        public const int LOG_IO_TYPE_UI_Encrypt = 13;
        public const int LOG_IO_TYPE_UI_EncryptTo = 14;
        public const int LOG_IO_TYPE_UI_SetFileRoleToken = 15;
        public const int LOG_IO_TYPE_UI_SetFileRoleTokenTo = 16;
        public const int LOG_IO_TYPE_UI_FreeViewer = 17;
        public const int LOG_IO_TYPE_UI_FreeViewerTo = 18;
        public const int LOG_IO_TYPE_UI_OutOfVault_Source = 19;
        public const int LOG_IO_TYPE_UI_OutOfValut_Encrypt = 20;
        /// <summary>
        /// Alert codes sit far above the plaintext and directory ranges, so getLogTypeStr checks
        /// them first, before the plaintext subtraction would turn them into Unknown.
        /// </summary>
        public const int LOG_IO_TYPE_ALERT_COPY = 0x10001;
        public const int LOG_IO_TYPE_ALERT_DELETE = 0x10002;
        /// <summary>
        /// Directory variants are sums, not bitwise ORs; the switch cases below compare against
        /// these exact totals.
        /// </summary>
        public const int LOG_IO_TYPE_COPY_DIR = LOG_IO_TYPE_COPY + LOG_IO_TYPE_DIR;
        public const int LOG_IO_TYPE_DELETE_DIR = LOG_IO_TYPE_DELETE + LOG_IO_TYPE_DIR;
        public const int LOG_IO_TYPE_RENAME_DIR = LOG_IO_TYPE_RENAME + LOG_IO_TYPE_DIR;

        public int pid;
        public string processName;
        public int logType;
        public string filename;
        public string filename2;

        /// <summary>
        /// Returns a readable name for the debug console. UI_* and OutOfVault codes fall through to
        /// Unknown(n), and n is always the raw logType including any plaintext flag.
        /// </summary>
        public string getLogTypeStr()
        {
            int type = logType;
            string prefix = "";

            if(type == LOG_IO_TYPE_ALERT_COPY)
            {
                return prefix + "CopyAlert";
            }
            if(type == LOG_IO_TYPE_ALERT_DELETE)
            {
                return prefix + "DeleteAlert";
            }

            // Strictly greater than, so a logType of exactly 0x100 keeps its value and falls into
            // Unknown with no prefix.
            if(logType > LOG_IO_TYPE_PLAINTEXT)
            {
                prefix = "明文/";
                type = logType - LOG_IO_TYPE_PLAINTEXT;
            }

            switch(type)
            {
                case LOG_IO_TYPE_CREATE:
                    return prefix + "Create";
                case LOG_IO_TYPE_CLOSE:
                    return prefix + "Close";
                case LOG_IO_TYPE_READ:
                    return prefix + "Read";
                case LOG_IO_TYPE_WRITE:
                    return prefix + "Write";
                case LOG_IO_TYPE_RENAME:
                    return prefix + "Rename";
                case LOG_IO_TYPE_OPEN:
                    return prefix + "Open";
                case LOG_IO_TYPE_PRINT:
                    return prefix + "Print";
                case LOG_IO_TYPE_DELETE:
                    return prefix + "Delete";
                case LOG_IO_TYPE_COPY:
                    return prefix + "Copy";
                case LOG_IO_TYPE_ENCRYPT:
                    return prefix + "Encrypt";
                case LOG_IO_TYPE_COPY_DIR:
                    return prefix + "CopyDir";
                case LOG_IO_TYPE_DELETE_DIR:
                    return prefix + "DeleteDir";
                case LOG_IO_TYPE_RENAME_DIR:
                    return prefix + "RenameDir";
                default:
                    return prefix + "Unknown(" + logType + ")";
            }
        }

        /////////////////////////////////////////////////////////////////////////////////////////////////
        // Protocol :
        // <PID>|<Process Name>|<IO Type>|<Time>|<Filename>|<Filename2>><Client IP>|<Client MAC>|<Client HostID>|
        //	<Client HostName>|<Client windows LoginName>
        /////////////////////////////////////////////////////////////////////////////////////////////////
        public override string buildLogStr()
        {
            // Field order must match parseLogStr, because parsing is positional. A '|' or '>'
            // inside processName or a filename shifts every field after it, and parsing then reads
            // the wrong values or fails.
            return pid + SplitFlag1_Str + processName + SplitFlag1_Str
                + logType + SplitFlag1_Str
                + currentTime + SplitFlag1_Str
                + filename + SplitFlag1_Str
                + filename2 + SplitFlag2_Str
                + getClientInfoStr(clientInfo);
        }

        /// <summary>
        /// Inverse of buildLogStr. Returns -1 on null, empty or malformed input. Otherwise it
        /// returns the result of parsing the client section, so a good IO part can still give -1.
        /// </summary>
        public override int parseLogStr(string logStr)
        {
            if (logStr == null || logStr.Length == 0)
            {
                return -1;
            }

            try
            {
                // '>' splits the IO fields from the client info. A missing '>' makes strs[1]
                // throw, and the catch turns that into -1.
                string[] strs = logStr.Split(SplitFlag2);
                string logData = strs[0];
                string clientData = strs[1];

                string[] data = logData.Split(SplitFlag1);
                pid = Convert.ToInt32(data[0]);
                processName = data[1];
                logType = Convert.ToInt32(data[2]);
                // Time is parsed as Int64 to match the long currentTime written by buildLogStr.
                currentTime = Convert.ToInt64(data[3]);
                filename = data[4];
                filename2 = data[5];

                return parseClientInfoStr(clientData);
            }
            catch (Exception e)
            {
                if (LogMgr.getInstance().logDebug)
                {
                    DebugConsole.debug(DebugConsole.logColor
                       , "[Error] [Log_IO]  parse error.(" + logStr + ")");
                }

                Logger.getInstance().logMsg("LogMgr.parseLogStr error.(Log_IO:[" + logStr + "])");
                Logger.getInstance().logException(e);

                return -1;
            }
        }

        /// <summary>
        /// Text sent as the filename. Rename and copy events, with or without the plaintext or
        /// directory flag, combine both paths into one string because the server record has a
        /// single filename field.
        /// </summary>
        public virtual string getSendToPSFilename()
        {
            switch (logType)
            {
                case LOG_IO_TYPE_RENAME:
                case LOG_IO_TYPE_RENAME_DIR:
                case LOG_IO_TYPE_PLAINTEXT + LOG_IO_TYPE_RENAME:
                case LOG_IO_TYPE_PLAINTEXT + LOG_IO_TYPE_RENAME_DIR:
                    return filename + " rename " + filename2;
                case LOG_IO_TYPE_COPY:
                case LOG_IO_TYPE_COPY_DIR:
                case LOG_IO_TYPE_PLAINTEXT + LOG_IO_TYPE_COPY:
                case LOG_IO_TYPE_PLAINTEXT + LOG_IO_TYPE_COPY_DIR:
                    return filename + " copy to " + filename2;
                default:
                    return filename;
            }
        }

        /// <summary>
        /// Sends this one entry only if the IO filter accepts it. A filtered-out entry returns 0,
        /// the same as a successful send.
        /// </summary>
        public override int sendLogToPS(LogCtrl logCtrl)
        {
            try
            {
                // logCtrl must be an IO_LogCtrl; any other type makes the cast null, the call
                // throws, and the method returns -1.
                if (!(logCtrl as IO_LogCtrl).isLog(this))
                {
                    return 0;
                }

                LogInfoForClientIO2[] logInfoArray = new LogInfoForClientIO2[1];
                logInfoArray[0] = new LogInfoForClientIO2(clientInfo, logType, getSendToPSFilename(), currentTime, processName);

                if (LogMgr.getInstance().logDebug)
                {
                    DebugConsole.debug(DebugConsole.logColor
                            , "[Log] [" + getLogTypeStr() + "] [" + processName + "/" + pid + "] - (" + filename + ")");
                }

                LogClientIOAPI api = new LogClientIOAPI(AgentMgr.getInstance().logMgr.serverIP,
                    AgentMgr.getInstance().logMgr.serverPort, AgentMgr.getInstance().logMgr.webPath,
                    logInfoArray);

                api.doPost();

                return 0;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                return -1;
            }
        }

        /// <summary>
        /// Batch form. Every element of checkList must be a Log_IO, or the foreach cast throws and
        /// the whole batch returns -1 with nothing posted.
        /// </summary>
        public override int sendLogToPS(LogCtrl logCtrl, System.Collections.IList checkList)
        {
            try
            {
                List<Log_IO> sendList = new List<Log_IO>();
                foreach (Log_IO logio in checkList)
                {
                    if ((logCtrl as IO_LogCtrl).isLog(logio))
                    {
                        sendList.Add(logio);
                    }
                }

                // An empty result after filtering skips the post and counts as success.
                if (sendList.Count == 0)
                {
                    // 沒有任何的LOG需要送出
                    return 0;
                }

                LogInfoForClientIO2[] logInfoArray = new LogInfoForClientIO2[sendList.Count];
                int index = 0;
                foreach (Log_IO logio in sendList)
                {
                    logInfoArray[index] = new LogInfoForClientIO2(logio.clientInfo, logio.logType,
                        logio.getSendToPSFilename(), logio.currentTime, logio.processName);
                    if (LogMgr.getInstance().logDebug)
                    {
                        DebugConsole.debug(DebugConsole.logColor
                                , "[Log] [" + logio.getLogTypeStr() + "] [" + logio.processName
                                    + "/" + logio.pid + "] - (" + logio.filename + ")");
                    }
                    index++;
                }

                LogClientIOAPI api = new LogClientIOAPI(AgentMgr.getInstance().logMgr.serverIP,
                    AgentMgr.getInstance().logMgr.serverPort, AgentMgr.getInstance().logMgr.webPath,
                    logInfoArray);

                // One post carries the whole filtered batch, so one failure means none of the
                // batch is reported as sent.
                api.doPost();

                return 0;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                return -1;
            }
        }

    }
}
