using System;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.remote.channel;
using System.Diagnostics;
using System.ServiceProcess;
using DSShared.com.lanmeno.dsclient.property;

namespace DSShared.com.lanmeno.dsclient.remote
{
    public class DSAgentUtil
    {

        public static bool haveDSAgentProcess()           {
            return Global.checkHaveSessionDSAgent();
        }


        

        public static int createRemoteChannel(DSSettingCtrl dsSetting)
        {
            return DSAgentUtil.createRemoteChannel(dsSetting, "DSAgentUtil");
        }


        public static int createRemoteChannel(DSSettingCtrl dsSetting, string componentName)
        {
            int myCurSession = Process.GetCurrentProcess().SessionId;

            {
                try
                {
                    //포트가 숫자인경우 에이전트 보호설정 => Tcp Channel 사용
                    Convert.ToInt32(dsSetting.init_RemotePortStr);

                    return ClientTcpChannelCtrl.createRemoteChannel(componentName + "_DSAgentInterface_" + myCurSession);
                }
                catch (Exception)
                {
                }
            }
            //포트가 문자인경우  에이전트 미보호설정 => Ipc Channel 사용
            return ClientIpcChannelCtrl.createRemoteChannel(componentName + "_DSAgentInterface_" + myCurSession);
        }

      
        public static DSAgentInterface getRemoteObj(DSSettingCtrl dsSetting)
        {

            try
            {
                //포트가 숫자인경우 에이전트 보호설정 => Tcp Channel 사용
                Convert.ToInt32(dsSetting.init_RemotePortStr);

                return (DSAgentInterface)ClientTcpChannelCtrl.getRemoteObj(dsSetting.init_RemotePortStr);

            }
            catch (Exception)
            {
            }

            //포트가 문자인경우  에이전트 미보호설정 => Ipc Channel 사용
            return (DSAgentInterface)ClientIpcChannelCtrl.getRemoteObj(dsSetting.init_RemotePortStr);
            

        }





        public static int waitForAgentStart(String agentDirectory, int timeout)
        {
            if (haveDSAgentProcess() == false)
            {
                return -1;
            }

            DSSettingCtrl dsSetting = new DSSettingCtrl(agentDirectory);

            if (createRemoteChannel(dsSetting) != 0)
            {
                return -2;
            }

            int totalWait = 0;
            while (totalWait < timeout)
            {
                try
                {
                    DSAgentInterface remoteObj = getRemoteObj(dsSetting);

                    if (remoteObj != null && remoteObj.isAlive())
                    {
                        return 0;
                    }
                }
                catch (Exception e)
                {
                   Logger.getInstance().logException(e);
                }

                totalWait += 1000;
                System.Threading.Thread.Sleep(1000);
            }

            return -3;
        }


        public static bool isPolicyProcess(String agentDirectory, string processName)
        {

            if (haveDSAgentProcess() == false)
            {
                return false;
            }

            DSSettingCtrl dsSetting = new DSSettingCtrl(agentDirectory);

            if (createRemoteChannel(dsSetting) != 0)
            {
                return false;
            }

            try
            {
                return getRemoteObj(dsSetting).isPolicyProcess(processName);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                return false;
            }
        }


        public static int ts_command(String agentDirectory, String cmd)
        {
            if (haveDSAgentProcess() == false)
            {
                return -1;
            }

            DSSettingCtrl dsSetting = new DSSettingCtrl(agentDirectory);

            if (createRemoteChannel(dsSetting) != 0)
            {
                return -2;
            }

            getRemoteObj(dsSetting).ts_command(cmd);

            return 0;
        }



        public static void hideTaskbarMsg(String agentDirectory)
        {
            if (haveDSAgentProcess() == false)
            {
                return ;
            }

            DSSettingCtrl dsSetting = new DSSettingCtrl(agentDirectory);

            if (createRemoteChannel(dsSetting) != 0)
            {
                return ;
            }
            
            getRemoteObj(dsSetting).hideTaskbarMsg();
        }

    }
}
