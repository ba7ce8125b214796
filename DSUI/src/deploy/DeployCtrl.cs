using System;
using System.Data.Common;
using DSDeployShared.com.lanmeno.dsdeploy.deploy;
using DSDeployInterface = DSShared.com.lanmeno.dsclient.deploy.DSDeployInterface;

namespace DSUI.com.lanmeno.dsclient.ui.deploy
{
    public class DeployCtrl
    {
        public DeployCtrl()
        {
            // Runs once per instance, before any method below can look up the remote object.
            DSDeployUtil.createRemoteChannel("tcp_DSUI_DeployCtrl");
        }

        public void addRouteRule(String targetIP, String gatewayIP)
        {
            // Concatenating with an empty string turns the numeric port into the string argument,
            // e.g. 9000 becomes "9000".
            DSDeployInterface dsDeploy = (DSDeployInterface)DSDeployUtil.getRemoteObj("127.0.0.1", GUICtrl.getInstance().dsSettingCtrl.init_DeployPort + "");
            if (dsDeploy == null)
                return;
            dsDeploy.addRouteRule(targetIP,gatewayIP);
        }

        public void deleteRouteRule(String targetIP)
        {
            DSDeployInterface dsDeploy = (DSDeployInterface)DSDeployUtil.getRemoteObj("127.0.0.1", GUICtrl.getInstance().dsSettingCtrl.init_DeployPort + "");
            if (dsDeploy == null)
                return;
            dsDeploy.deleteRouteRule(targetIP);
        }

        public void ui_loadConfigFromDLP_complete()
        {
            DSDeployInterface dsDeploy = (DSDeployInterface)DSDeployUtil.getRemoteObj("127.0.0.1", GUICtrl.getInstance().dsSettingCtrl.init_DeployPort + "");
            if (dsDeploy == null)
                return;
            dsDeploy.ui_loadConfigFromDLP_complete();
        }

        public void triggerBackupFile(String filename) 
        {
            DSDeployInterface dsDeploy = (DSDeployInterface)DSDeployUtil.getRemoteObj("127.0.0.1", GUICtrl.getInstance().dsSettingCtrl.init_DeployPort + "");
            if (dsDeploy == null)
                return;
            dsDeploy.triggerBackupFile(filename);
        }

    }
}
