using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using DSDeployService.com.lanmeno.deploy.plugin;
using DSDeployShared.com.lanmeno.dsdeploy.deploy;
using DSDeployShared.com.lanmeno.dsdeploy.util;
using DSShared.com.lanmeno.dsclient.util.route;

namespace DSDeployService.com.lanmeno.deploy.remote
{
    /// <summary>
    /// Publishes the service's DSDeployInterface at tcp://127.0.0.1:&lt;DeployPort&gt;/DSDeployInterface
    /// for DSAgent, DSUI and the deploy tools (DSDeployUtil).
    /// </summary>
    public class RemoteServer
    {
        public const string RemoteObjName = "DSDeployInterface";

        private TcpChannel tcpChannel;
        public DeployRemoteObj remoteObj;

        public void start()
        {
            int port = DeployMgr.getInstance().dsSettingCtrl.init_DeployPort;
            Logger.getInstance().log("[RemoteServer] Starting on 127.0.0.1:{0} ...", port);

            BinaryServerFormatterSinkProvider serverProv = new BinaryServerFormatterSinkProvider();
            serverProv.TypeFilterLevel = TypeFilterLevel.Low;
            Hashtable props = new Hashtable();
            props["name"] = "tcp_DSDeployService";
            props["port"] = port;
            props["bindTo"] = "127.0.0.1";
            tcpChannel = new TcpChannel(props, new BinaryClientFormatterSinkProvider(), serverProv);
            ChannelServices.RegisterChannel(tcpChannel, false);

            remoteObj = new DeployRemoteObj();
            RemotingServices.Marshal(remoteObj, RemoteObjName, typeof(DSDeployInterface));
            Logger.getInstance().log("[RemoteServer] Started.");
        }
    }

    /// <summary>
    /// The service side of DSDeployInterface. Files come and go under .config/deploy/tmp (a
    /// rooted name stands for itself); plug-ins run there, each in an AppDomain of its own.
    /// </summary>
    public class DeployRemoteObj : MarshalByRefObject, DSDeployInterface
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public static string getDeployPath(string filename)
        {
            string dir = GUtilCtrl.getInstance().getConfigPath(Path.Combine("deploy", "tmp"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, filename);
        }

        public bool isAlive()
        {
            return true;
        }

        #region receive
        public string receiveFile_Start(string filename, bool isReplace)
        {
            string target = getDeployPath(filename);
            if (File.Exists(target) && !isReplace)
            {
                return null;
            }
            string tmp = target + "." + Guid.NewGuid().ToString("N") + ".tmp";
            File.Create(tmp).Close();
            return tmp;
        }

        public int receiveFile_SendBuff(string tmpFilename, byte[] buffer, int size)
        {
            try
            {
                using (FileStream fs = new FileStream(tmpFilename, FileMode.Append, FileAccess.Write))
                {
                    fs.Write(buffer, 0, size);
                }
                return size;
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
                return -1;
            }
        }

        public int receiveFile_End(string tmpFilename, string filename)
        {
            try
            {
                string target = getDeployPath(filename);
                if (File.Exists(target))
                {
                    File.Delete(target);
                }
                File.Move(tmpFilename, target);
                return 0;
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
                return -1;
            }
        }

        public int receiveFile_Start(ref DSDeployFile dsFile)
        {
            try
            {
                string target = getDeployPath(dsFile.tool_filename);
                dsFile.client_targetFilename = target;
                FileInfo fi = new FileInfo(target);
                if (fi.Exists && fi.Length == dsFile.tool_length && fi.LastWriteTime == dsFile.tool_lastWriteTime)
                {
                    dsFile.client_message = "The same file is already there. (" + target + ")";
                    return 1;
                }
                dsFile.client_tmpFilename = target + "." + Guid.NewGuid().ToString("N") + ".tmp";
                File.Create(dsFile.client_tmpFilename).Close();
                return 0;
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
                dsFile.client_message = ex.Message;
                return -1;
            }
        }

        public int receiveFile_End(ref DSDeployFile dsFile)
        {
            try
            {
                if (File.Exists(dsFile.client_targetFilename))
                {
                    File.Delete(dsFile.client_targetFilename);
                }
                File.Move(dsFile.client_tmpFilename, dsFile.client_targetFilename);
                File.SetLastWriteTime(dsFile.client_targetFilename, dsFile.tool_lastWriteTime);
                return 0;
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
                dsFile.client_message = ex.Message;
                return -1;
            }
        }
        #endregion

        #region send
        public long sendFile_Start(string client_filename)
        {
            FileInfo fi = new FileInfo(getDeployPath(client_filename));
            return fi.Exists ? fi.Length : -1;
        }

        public byte[] sendFile_SendBuff(string client_filename, int index, int length)
        {
            try
            {
                using (FileStream fs = new FileStream(getDeployPath(client_filename), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    fs.Seek(index, SeekOrigin.Begin);
                    byte[] buffer = new byte[length];
                    int read = 0;
                    while (read < length)
                    {
                        int n = fs.Read(buffer, read, length - read);
                        if (n <= 0)
                        {
                            return null;
                        }
                        read += n;
                    }
                    return buffer;
                }
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Ends the process of that pid, or the processes of that name (".exe" optional), waiting
        /// up to timeOut ms for each; returns how many were ended, -1 on error.
        /// </summary>
        public int killProcess(string processName, int timeOut)
        {
            try
            {
                int pid;
                Process[] procs = int.TryParse(processName, out pid)
                    ? new Process[] { Process.GetProcessById(pid) }
                    : Process.GetProcessesByName(Path.GetFileNameWithoutExtension(processName));
                int count = 0;
                foreach (Process p in procs)
                {
                    Logger.getInstance().log("[RemoteServer] kill {0}/{1}", p.ProcessName, p.Id);
                    p.Kill();
                    p.WaitForExit(timeOut);
                    count++;
                }
                return count;
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
                return -1;
            }
        }

        #region plug-in
        public DSPlugInResult runDSPlugin(string filename, params object[] args)
        {
            return runDSPlugin(null, filename, args);
        }

        public DSPlugInResult runDSPlugin(string[] refname, string filename, params object[] args)
        {
            PlugInInstance pi = new PlugInInstance();
            try
            {
                pi.createAppDomain();
                if (refname != null)
                {
                    foreach (string r in refname)
                    {
                        pi.loadReference(getDeployPath(r));
                    }
                }
                return pi.runPlugin(getDeployPath(filename), args);
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
                DSPlugInResult result = new DSPlugInResult(-1);
                result.setException(ex);
                return result;
            }
            finally
            {
                if (pi.dom != null)
                {
                    pi.unloadAppDomain();
                }
            }
        }

        DSShared.com.lanmeno.dsclient.deploy.DSPlugInResult DSShared.com.lanmeno.dsclient.deploy.DSDeployInterface.runDSPlugin(string filename, params object[] args)
        {
            return toSharedResult(runDSPlugin(filename, args));
        }

        DSShared.com.lanmeno.dsclient.deploy.DSPlugInResult DSShared.com.lanmeno.dsclient.deploy.DSDeployInterface.runDSPlugin(string[] refname, string filename, params object[] args)
        {
            return toSharedResult(runDSPlugin(refname, filename, args));
        }

        private static DSShared.com.lanmeno.dsclient.deploy.DSPlugInResult toSharedResult(DSPlugInResult r)
        {
            DSShared.com.lanmeno.dsclient.deploy.DSPlugInResult shared = new DSShared.com.lanmeno.dsclient.deploy.DSPlugInResult(r.result);
            shared.resultTable = r.resultTable;
            return shared;
        }
        #endregion

        public void addRouteRule(string targetIP, string gatewayIP)
        {
            try
            {
                RouteUtil.getInstance().addRouteRule_SingleIP(targetIP, gatewayIP);
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
        }

        public void deleteRouteRule(string targetIP)
        {
            try
            {
                RouteUtil.getInstance().deleteRouteRule_SingleIP(targetIP);
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
        }

        /// <summary>
        /// A file the agent saw written: it goes to the FTP backup and to the WJIP labelling.
        /// </summary>
        public void triggerBackupFile(string filename)
        {
            DeployMgr.getInstance().backupMgr.triggerBackupFile(filename);
            DeployMgr.getInstance().wjipMgr.triggerWJIPFile(filename);
        }

        /// <summary>
        /// The UI has downloaded the configuration: BackupServer.ini and WJIP.ini are read again.
        /// </summary>
        public void ui_loadConfigFromDLP_complete()
        {
            DeployMgr.getInstance().backupMgr.loadBackupServerIni();
            DeployMgr.getInstance().wjipMgr.initWJIPByWJIPIni();
        }

        public void doBackupNow()
        {
            DeployMgr.getInstance().backupMgr.doBackupNow();
            DeployMgr.getInstance().wjipMgr.triggerDoWJIPNow();
        }

        public void setAgentPrivateKey(string privateKey)
        {
            DeployMgr.getInstance().AgentPrivateKey = privateKey;
        }
    }
}
