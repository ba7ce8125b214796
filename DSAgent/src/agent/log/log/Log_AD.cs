using System;
using System.Collections;
using System.Collections.Generic;
using ClientStub_CSharp.com.lanmeno.clientstub.log;
using ClientStub_CSharp.com.lanmeno.clientstub.log.ad;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.log.log
{
    /// <summary>
    /// An access-denied entry (print, print screen, capture software, copy and paste), stored as
    /// "logType|time|fields>client" with each process as "pid&lt;name&lt;file&lt;acl&lt;policyAcl"
    /// (characters Windows file names can't hold), and posted with LogAccessDeny in its category.
    /// </summary>
    public abstract class Log_AD : Log
    {
        public int logType;

        public abstract int getCategory();

        protected abstract String buildFields();

        protected abstract void parseFields(String[] fields, int start);

        public abstract ADLog toADLog();

        public override string buildLogStr()
        {
            return logType + SplitFlag1_Str + currentTime + SplitFlag1_Str + buildFields() + SplitFlag2_Str + getClientInfoStr(clientInfo);
        }

        public override int parseLogStr(string logStr)
        {
            if (logStr == null || logStr.Length == 0)
            {
                return -1;
            }
            try
            {
                int p = logStr.LastIndexOf(SplitFlag2);
                String[] fields = logStr.Substring(0, p).Split(SplitFlag1);
                logType = Convert.ToInt32(fields[0]);
                currentTime = Convert.ToInt64(fields[1]);
                parseFields(fields, 2);
                return parseClientInfoStr(logStr.Substring(p + 1));
            }
            catch (Exception e)
            {
                Logger.getInstance().logMsg("LogMgr.parseLogStr error.(" + GetType().Name + ":[" + logStr + "])");
                Logger.getInstance().logException(e);
                return -1;
            }
        }

        public override int sendLogToPS(LogCtrl logCtrl)
        {
            return sendLogToPS(logCtrl, new Log[] { this });
        }

        public override int sendLogToPS(LogCtrl logCtrl, IList list)
        {
            try
            {
                ADLog[] infos = new ADLog[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    infos[i] = ((Log_AD)list[i]).toADLog();
                }
                LogMgr logMgr = AgentMgr.getInstance().logMgr;
                LogAccessDenyAPI api = new LogAccessDenyAPI(logMgr.serverIP, logMgr.serverPort, logMgr.webPath, getCategory(), infos);
                api.doPost();
                return 0;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                return -1;
            }
        }

        public static String infoToStr(LogProcessInfo info)
        {
            return info.ToString();
        }

        public static LogProcessInfo strToInfo(String str)
        {
            String[] f = str.Split(SplitFlag4);
            LogProcessInfo info = new LogProcessInfo();
            info.pid = Convert.ToInt32(f[0]);
            info.processName = f[1];
            info.filename = f[2];
            info.acl = Convert.ToInt64(f[3]);
            info.policy_acl = Convert.ToInt64(f[4]);
            return info;
        }

        public static String infosToStr(List<LogProcessInfo> infos)
        {
            String s = "" + infos.Count;
            foreach (LogProcessInfo info in infos)
            {
                s += SplitFlag1_Str + infoToStr(info);
            }
            return s;
        }

        public static List<LogProcessInfo> strToInfos(String[] fields, ref int index)
        {
            int count = Convert.ToInt32(fields[index++]);
            List<LogProcessInfo> infos = new List<LogProcessInfo>();
            for (int i = 0; i < count; i++)
            {
                infos.Add(strToInfo(fields[index++]));
            }
            return infos;
        }
    }

    public class Log_AD_Print : Log_AD
    {
        public LogProcessInfo pInfo;
        public String printer = "";

        public override int getCategory() { return ADLog.ADLog_Category_Print; }

        protected override String buildFields()
        {
            return infoToStr(pInfo) + SplitFlag1_Str + printer;
        }

        protected override void parseFields(String[] fields, int start)
        {
            pInfo = strToInfo(fields[start]);
            printer = fields[start + 1];
        }

        public override ADLog toADLog()
        {
            return new ADForPrint(clientInfo, logType, pInfo, printer, currentTime);
        }
    }

    public class Log_AD_PrintScreen : Log_AD
    {
        public List<LogProcessInfo> pInfos = new List<LogProcessInfo>();

        public override int getCategory() { return ADLog.ADLog_Category_PrintScreen; }

        protected override String buildFields()
        {
            return infosToStr(pInfos);
        }

        protected override void parseFields(String[] fields, int start)
        {
            pInfos = strToInfos(fields, ref start);
        }

        public override ADLog toADLog()
        {
            return new ADForPrintScreen(clientInfo, logType, pInfos, currentTime);
        }
    }

    public class Log_AD_AltPrintScreen : Log_AD
    {
        public LogProcessInfo pInfo;

        public override int getCategory() { return ADLog.ADLog_Category_AltPrintScreen; }

        protected override String buildFields()
        {
            return infoToStr(pInfo);
        }

        protected override void parseFields(String[] fields, int start)
        {
            pInfo = strToInfo(fields[start]);
        }

        public override ADLog toADLog()
        {
            return new ADForAltPrintScreen(clientInfo, logType, pInfo, currentTime);
        }
    }

    public class Log_AD_CaptureSoftware : Log_AD
    {
        public List<LogProcessInfo> pInfos = new List<LogProcessInfo>();
        public int capturePID;
        public String captureProcessName = "";

        public override int getCategory() { return ADLog.ADLog_Category_CaptureSoftware; }

        protected override String buildFields()
        {
            return infosToStr(pInfos) + SplitFlag1_Str + capturePID + SplitFlag1_Str + captureProcessName;
        }

        protected override void parseFields(String[] fields, int start)
        {
            pInfos = strToInfos(fields, ref start);
            capturePID = Convert.ToInt32(fields[start]);
            captureProcessName = fields[start + 1];
        }

        public override ADLog toADLog()
        {
            return new ADForCaptureSoftware(clientInfo, logType, pInfos, capturePID, captureProcessName, currentTime);
        }
    }

    public class Log_AD_CopyPaste : Log_AD
    {
        public LogProcessInfo srcInfo;
        public int srcWriteToken;
        public LogProcessInfo targetInfo;
        public int targetWriteToken;

        public override int getCategory() { return ADLog.ADLog_Category_CopyPaste; }

        protected override String buildFields()
        {
            return infoToStr(srcInfo) + SplitFlag1_Str + srcWriteToken + SplitFlag1_Str + infoToStr(targetInfo) + SplitFlag1_Str + targetWriteToken;
        }

        protected override void parseFields(String[] fields, int start)
        {
            srcInfo = strToInfo(fields[start]);
            srcWriteToken = Convert.ToInt32(fields[start + 1]);
            targetInfo = strToInfo(fields[start + 2]);
            targetWriteToken = Convert.ToInt32(fields[start + 3]);
        }

        public override ADLog toADLog()
        {
            return new ADForCopyPaste(clientInfo, logType, srcInfo, srcWriteToken, targetInfo, targetWriteToken, currentTime);
        }
    }
}
