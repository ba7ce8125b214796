using System;
using ClientStub_CSharp;
using ClientStub_CSharp.com.lanmeno.clientstub;
using DSShared.com.lanmeno.dsclient.util;

namespace DSUI.com.lanmeno.dsclient.ui.log{
    public class Log {
        public long currentTime;
        public CClientInfo clientInfo;
        public bool trySendToServer = true;

        public String getClientInfoStr(CClientInfo info){
            return info.ClientIP + ";" + info.ClientMac + ";" + info.HostID + ";" +
                info.WindowHostName + ";" + info.WindowLoginName;
        }


        public int parseClientInfoStr(String str)
        {
            try
            {
                String []ary = str.Split(";".ToCharArray());

                clientInfo = new CClientInfo("", "", "", "", "");
                clientInfo.ClientIP = ary[0];
                clientInfo.ClientMac = ary[1];
                clientInfo.HostID = ary[2];
                clientInfo.WindowHostName = ary[3];
                clientInfo.WindowLoginName = ary[4];

                return Global.DSClientStatus_Normal;
            }catch(Exception e){
                Logger.getInstance().logMsg("LogMgr.parseLogStr error.(logStr:[" + str + "])");
                Logger.getInstance().logException(e);

                clientInfo = null;
                return -1;
            }
        }
        
        public virtual String buildLogStr(){
            return null;
        }

        public virtual int parseLogStr(String logStr){
            return -1;
        }

        public virtual int sendLogToPS(){
            return -1;
        }

        public virtual int sendLogToPS(System.Collections.IList list){
            return -1;
        }


    }
}
