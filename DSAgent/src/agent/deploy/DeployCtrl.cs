using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.property.config;

namespace DSAgent.com.lanmeno.dsclient.agent.deploy
{
    public class DeployCtrl
    {
        public DeployCtrl()
        {
            // Runs once for each DeployCtrl instance, before any getRemoteObj call through this
            // class.
            DSDeployShared.com.lanmeno.dsdeploy.deploy.DSDeployUtil.createRemoteChannel("tcp_DSAgent_DeployCtrl");
        }

        public DSDeployShared.com.lanmeno.dsdeploy.deploy.DSDeployInterface getDSDeployInterface()
        {
            // Unlike the other methods this one does no null check: a null lookup is cast and
            // returned as null, so callers must handle it.
            return (DSDeployShared.com.lanmeno.dsdeploy.deploy.DSDeployInterface)DSDeployShared.com.lanmeno.dsdeploy.deploy.DSDeployUtil.getRemoteObj(
                "127.0.0.1",
                "" + AgentMgr.getInstance().dsSettingCtrl.init_DeployPort
                );
        }

        public void ui_loadConfigFromDLP_complete()
        {
            DSDeployShared.com.lanmeno.dsdeploy.deploy.DSDeployInterface dsDeployInterface =
                (DSDeployShared.com.lanmeno.dsdeploy.deploy.DSDeployInterface)DSDeployShared.com.lanmeno.dsdeploy.deploy.DSDeployUtil.getRemoteObj(
                "127.0.0.1",
                "" + AgentMgr.getInstance().dsSettingCtrl.init_DeployPort
                );
            // If the deploy service cannot be reached as an object, the completion notice is
            // skipped silently.
            if (dsDeployInterface == null) return;
            dsDeployInterface.ui_loadConfigFromDLP_complete();
        }

        public void triggerBackupFile(string filename)
        {
            DSDeployShared.com.lanmeno.dsdeploy.deploy.DSDeployInterface dsDeployInterface =
                (DSDeployShared.com.lanmeno.dsdeploy.deploy.DSDeployInterface)DSDeployShared.com.lanmeno.dsdeploy.deploy.DSDeployUtil.getRemoteObj(
                "127.0.0.1",
                "" + AgentMgr.getInstance().dsSettingCtrl.init_DeployPort
                );
            // Same lookup-and-skip pattern: a null proxy means the backup request for this file is
            // dropped.
            if (dsDeployInterface == null) return;
            dsDeployInterface.triggerBackupFile(filename);
        }

        public void doBackupNow()
        {
            DSDeployShared.com.lanmeno.dsdeploy.deploy.DSDeployInterface dsDeployInterface =
                (DSDeployShared.com.lanmeno.dsdeploy.deploy.DSDeployInterface)DSDeployShared.com.lanmeno.dsdeploy.deploy.DSDeployUtil.getRemoteObj(
                "127.0.0.1",
                "" + AgentMgr.getInstance().dsSettingCtrl.init_DeployPort
                );
            // A null proxy means no backup runs and the caller is not told.
            if (dsDeployInterface == null) return;
            dsDeployInterface.doBackupNow();
        }

        public void dumpBackupInfo()
        {
            // "{0, -20}" left-aligns the label in a 20-character column, so the values line up
            // under the 20 '=' separator below.
            string msg = string.Format("{0, -20} {1}",
                "Ftp Backup", "Info");
            DebugConsole.debug(DebugConsole.debugColor, msg);
            msg = string.Format("{0, -20} {1}",
                "====================", "===================================");
            DebugConsole.debug(DebugConsole.debugColor, msg);
            msg = string.Format("{0, -20} {1}",
                "EnableBackupServer", BackupServerCtrl.getInstance().EnableBackupServer);
            DebugConsole.debug(DebugConsole.debugColor, msg);
            msg = string.Format("{0, -20} {1}",
                "FTP", BackupServerCtrl.getInstance().FtpHost + ":" + BackupServerCtrl.getInstance().FtpPort);
            DebugConsole.debug(DebugConsole.debugColor, msg);
            msg = string.Format("{0, -20} {1}",
                "FTP User", BackupServerCtrl.getInstance().FtpUser);
            DebugConsole.debug(DebugConsole.debugColor, msg);
            msg = string.Format("{0, -20} {1}",
                "FTP Root", BackupServerCtrl.getInstance().FtpRoot);
            DebugConsole.debug(DebugConsole.debugColor, msg);
            msg = string.Format("{0, -20} {1}",
                "EnableMetaFile", BackupServerCtrl.getInstance().EnableMetaFile);
            DebugConsole.debug(DebugConsole.debugColor, msg);
        }
    }
}
