/*
 * Handles set-file-role-token log records. The constructor resolves the inherited temp, send and
 * cut file fields through getUserLogPath, and factoryLog returns an empty
 * Log_ClientSetFileRoleToken. log preserves a nonzero currentTime, replaces clientInfo, and then
 * posts the record or saves it.
 */
using System;
using System.Windows.Forms;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.net;
using ClientStub_CSharp.com.lanmeno.clientstub.log;
using ClientStub_CSharp.com.lanmeno.clientstub.log.data;

namespace DSUI.com.lanmeno.dsclient.ui.log.type
{
    public class LogCtrl_ClientSetFileRoleToken : LogCtrl
    {
        public LogCtrl_ClientSetFileRoleToken()
        {
            logTmpFilename = GUtilCtrl.getInstance().getUserLogPath(Global.LogClientSetFileRoleToken_TmpFile);
            logSendFilename = GUtilCtrl.getInstance().getUserLogPath(Global.LogClientSetFileRoleToken_SendFile);
            logCutFilename = GUtilCtrl.getInstance().getUserLogPath(Global.LogClientSetFileRoleToken_CutFile);
        }

        public override Log factoryLog()
        {
            return new Log_ClientSetFileRoleToken();
        }
        
        //return:是否当场发送Log,发送失败则log到本地临时文件，等待网络连接正常后集中上传到PS
        public override bool log(Log log)
        {
            //设置时间
            if (log.currentTime == 0)
                log.currentTime = GUtilCtrl.getInstance().convertToCLongTime(DateTime.Now);
            //设置客户机信息
            log.clientInfo = NetCtrl.getInstance().getClientInfo();

            // Stays -1 unless a send is tried, so only a sendLogToPS result of exactly 0 skips
            // saveLog.
            int ret = -1;
            //处理Log：选择是否当场发送，还是立刻缓存
            if(log.trySendToServer)
                ret = log.sendLogToPS();
            

            // Saving happens both when sending was skipped and when it failed, and the method
            // returns false in either case.
            if (ret != 0)
            {//没有发送成功则放在本地记录，等网络正常后统一发送
                saveLog(log);
                return false;
            }
            return true;
        }
    }//end of class.
}
