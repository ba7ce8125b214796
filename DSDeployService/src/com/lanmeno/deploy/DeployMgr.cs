using DSDeployShared.com.lanmeno.dsdeploy.util;
using System;

namespace DSDeployService.com.lanmeno.deploy
{
    public class DeployMgr
    {
        public static DeployMgr thisInstance = null;

        /// <summary>
        /// Lazy singleton with no locking: two threads calling at the same time before the first
        /// call ends could each build an instance. The first call also changes the process current
        /// directory.
        /// </summary>
        public static DeployMgr getInstance()
        {
            if (thisInstance == null)
            {
                thisInstance = new DeployMgr();
                thisInstance.initMgr();
            }
            return thisInstance;
        }

        // work dir checker.
        public DeployMgr()
        {
            // Sets the working directory to the base path so that relative paths used later
            // resolve there, and creates the default directories before any manager is built.
            System.IO.Directory.SetCurrentDirectory(GUtilCtrl.getInstance().getBelroVioPath(""));
            Global.checkAndMakeDefaultDirectory();
        }

        /// <summary>
        /// Values are not in lifecycle order: ServiceStarted (15) means OnStart returned, while
        /// Started (20) is set later by the worker thread after every manager has started.
        /// </summary>
        public const int ServiceState_Init = 0;
        public const int ServiceState_Starting = 10;
        public const int ServiceState_ServiceStarted = 15;
        public const int ServiceState_Started = 20;
        public const int ServiceState_Stoping = 30;
        public const int ServiceState_Stoped = 40;
        public const int ServiceState_StartFailed = 1000;
        public const int ServiceState_StopFailed = 2000;

        private System.Object m_AgentPrivateKeyLock = new System.Object();
        private String m_AgentPrivateKey = null;

        public int serviceState = ServiceState_Init;
        public DSDeployShared.com.lanmeno.dsdeploy.property.DSSettingCtrl dsSettingCtrl = null;
        public DSDeployService.com.lanmeno.deploy.remote.RemoteServer remoteServer = null;
        public DSDeployService.com.lanmeno.deploy.plugin.PlugInCtrl plugInCtrl = null;
        public DSDeployService.com.lanmeno.deploy.backup.BackupMgr backupMgr = null;
        public DSDeployService.com.lanmeno.deploy.wjip.WJIPMgr wjipMgr = null;
        public DSDeployService.com.lanmeno.deploy.reg.RegMgr regMgr = null;
        public DSDeployService.com.lanmeno.deploy.cert.CertMgr certMgr = null;


        public System.Threading.ManualResetEvent serviceStopEvent = new System.Threading.ManualResetEvent(false);

        public string ServiceStateStr
        {
            get
            {
                switch (serviceState)
                {
                    case ServiceState_Init:
                        return "Init";
                    case ServiceState_Starting:
                        return "Starting";
                    case ServiceState_ServiceStarted:
                        return "ServiceStarted";
                    case ServiceState_Started:
                        return "Started";
                    case ServiceState_Stoping:
                        return "Stoping";
                    case ServiceState_Stoped:
                        return "Stoped";
                    case ServiceState_StartFailed:
                        return "StartFailed";
                    case ServiceState_StopFailed:
                        return "StopFailed";
                    default:
                        return "Unknown(" + serviceState + ")";
                }
            }
        }

        public int ServiceState
        {
            set
            {
                this.serviceState = value;
                // Every state change is logged, including repeated sets to the same value.
                DSDeployShared.com.lanmeno.dsdeploy.util.Logger.getInstance().logMsg("[DeployMgr] change ServiceState: " + serviceState + " (" + ServiceStateStr + ")");
            }
            get
            {
                return this.serviceState;
            }
        }

        public String AgentPrivateKey
        {
            set
            {
                lock (m_AgentPrivateKeyLock)
                {
                    this.m_AgentPrivateKey = value;
                }
            }
            get
            {
                lock (m_AgentPrivateKeyLock)
                {
                    return this.m_AgentPrivateKey;
                }
            }
        }


        public void initMgr()
        {
            Logger.getInstance().logMsg("DeployMgr.initMgr()");
            Logger.getInstance().logMsg("CurrentDir=" + Global.CurrentDirectory);

            this.ServiceState = ServiceState_Init;
            // One try covers all constructions, so a failure leaves the managers after it null.
            // The start and stop steps then fail on those nulls, and the exceptions are logged.
            try
            {
                dsSettingCtrl = new DSDeployShared.com.lanmeno.dsdeploy.property.DSSettingCtrl();
                remoteServer = new DSDeployService.com.lanmeno.deploy.remote.RemoteServer();
                plugInCtrl = new DSDeployService.com.lanmeno.deploy.plugin.PlugInCtrl();
                backupMgr = new DSDeployService.com.lanmeno.deploy.backup.BackupMgr();
                wjipMgr = new DSDeployService.com.lanmeno.deploy.wjip.WJIPMgr();
                regMgr = new DSDeployService.com.lanmeno.deploy.reg.RegMgr();
                certMgr = new DSDeployService.com.lanmeno.deploy.cert.CertMgr();
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }

        /// <summary>
        /// Returns at once and the managers start on a background thread, so OnStart finishes
        /// quickly. OnStart then sets ServiceStarted, which can overwrite Started if the thread has
        /// already finished.
        /// </summary>
        public void startMgr()
        {
            Logger.getInstance().logMsg("DeployMgr.startMgr()");
            this.ServiceState = ServiceState_Starting;
            System.Threading.Thread th = new System.Threading.Thread(new System.Threading.ThreadStart(startMgr_Thread));
            th.Start();
        }


        /// <summary>
        /// Each step checks the stop event first, so a stop that arrives mid-start skips the steps
        /// still to run. Each step is caught on its own so one failing manager does not block the
        /// rest.
        /// </summary>
        protected void startMgr_Thread()
        {
            try
            {
                if (!serviceStopEvent.WaitOne(0))
                {
                    backupMgr.startMgr();
                }
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            try
            {
                if (!serviceStopEvent.WaitOne(0))
                {
                    wjipMgr.startMgr();
                }
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            try
            {
                if (!serviceStopEvent.WaitOne(0))
                {
                    remoteServer.start();
                }
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            // Unlike the steps before it, this call is not in a try, so an exception here ends the
            // thread and Started is never set.
            if (!serviceStopEvent.WaitOne(0))
            {
                DSDeployService.com.lanmeno.deploy.process.ProcessMgr.getInstance().startProcessMgr();
            }
            // Started is only set when no stop arrived, so it cannot overwrite Stoping or Stoped.
            if (!serviceStopEvent.WaitOne(0))
            {
                this.ServiceState = ServiceState_Started;
            }
        }


        public void stopMgr()
        {
            Logger.getInstance().logMsg("DeployMgr.stopMgr()");
            this.ServiceState = ServiceState_Stoping;

            // do stop.
            this.serviceStopEvent.Set();

            try
            {
                this.backupMgr.stopMgr();
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }

            try
            {
                this.wjipMgr.stopMgr();
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }

            DSDeployService.com.lanmeno.deploy.process.ProcessMgr.getInstance().stopProcessMgr();
            this.ServiceState = ServiceState_Stoped;
        }

    }
}
