/*
 * A remote contract for deployment. It covers a liveness check, chunked file transfer in each
 * direction (start, buffer calls, end), process killing, running plug-ins with optional referenced
 * names, route rules, backups, and a notice that UI config loading from DLP has completed.
 */
using System;

namespace DSShared.com.lanmeno.dsclient.deploy
{
    public interface DSDeployInterface
    {
        Boolean isAlive();
        /// <summary>
        /// The String returned here is what the buffer and end calls receive as their tmpFilename
        /// parameter in the receive direction.
        /// </summary>
        String receiveFile_Start(String filename, Boolean isReplace);
        int receiveFile_SendBuff(String tmpFilename, byte[] buffer, int size);
        int receiveFile_End(String tmpFilename, String filename);
        long sendFile_Start(String client_filename);
        byte[] sendFile_SendBuff(String client_filename, int index, int length);
        int killProcess(String processName, int timeOut);

        DSPlugInResult runDSPlugin(String filename, params object[] args);
        DSPlugInResult runDSPlugin(String[] refname, String filename, params object[] args);

        void addRouteRule(String targetIP, String gatewayIP);
        void deleteRouteRule(String targetIP);

        void triggerBackupFile(String filename);

        void ui_loadConfigFromDLP_complete();
        void doBackupNow();
    }
}
