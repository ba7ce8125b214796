/*
 * Holds the server address and web path used for background work, and owns two sub-managers. The
 * offline license manager is created in the constructor and lives as long as this object. The
 * expire manager is created only when the session's check-expire-file setting is on, and it is
 * null otherwise. setBackgroundMgrEnv is expected to run before the address is used: it stores ip
 * and port and rebuilds dlpWebPath from webRoot and webPath. The dump methods print that address
 * and each sub-manager's state to a DumpFile or the debug console, and the start, stop and trigger
 * methods forward to the sub-managers.
 */
using System;
using System.Windows.Forms;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.background.license;
using DSShared.com.lanmeno.dsclient.policy;
using DSShared.com.lanmeno.dsclient.util;
using DSAgent.com.lanmeno.dsclient.agent.background.expire;

namespace DSAgent.com.lanmeno.dsclient.agent.background
{
    public class BackGroundMgr
    {
        /// <summary>
        /// Stays null until setBackgroundMgrEnv runs; String.Format prints a null argument as
        /// empty, so the dumped address then has no host.
        /// </summary>
        public String dlpIP = null;
        public int dlpPort;
         
        // init-web-server 
        public String dlpWebPath = "/DLP/servlet/SecurityFSSafeServlet";  // format will be : /DLP/servlet/SecurityFSSafeServlet
        /// <summary>
        /// These defaults stay in place until setBackgroundMgrEnv overwrites all three together.
        /// </summary>
        public String init_webRoot = "DLP";                               // format will be : DLP
        public String init_webPath = "/servlet/SecurityFSSafeServlet";    // format will be : /servlet/SecurityFSSafeServlet
        public String init_webUpload = "/servlet/UploadFileServlet";      // format will be : /servlet/UploadFileServlet

        // sub class
        public ExpireMgr expireMgr = null;
        public OfflineLicenseMgr offlineLicenseMgr = null;

        public BackGroundMgr()
        {
            offlineLicenseMgr = new OfflineLicenseMgr(this);
        }

        // webPath, uploadPath --> original dlpWebPath & dlpUploadPath
        // between "/DLP" + webPath
        public void setBackgroundMgrEnv(String ip, int port, 
            String webRoot, 
            String webPath, String webUpload)
        {
            this.dlpIP = ip;
            this.dlpPort = port;

            // Joins root and path with a leading slash, so webRoot needs no slashes and webPath
            // must start with one: "DLP" + "/servlet/SecurityFSSafeServlet" gives
            // "/DLP/servlet/SecurityFSSafeServlet", the same as the default.
            this.dlpWebPath = "/" + webRoot + webPath;

            init_webRoot = webRoot;
            init_webPath = webPath;
            init_webUpload = webUpload;
        }

        public void dumpFile(DumpFile dumpFile)
        {
            dumpFile_BackgroundMgr(dumpFile);
            dumpFile.dumpMsg("");

            offlineLicenseMgr.dumpFile_OfflineLicense(dumpFile);
            dumpFile.dumpMsg("");

            // expireMgr is null when it was never started, when it was stopped, or when checking
            // is disabled; the message reports the current setting so the reason can be told
            // apart.
            if ( expireMgr == null ){
                String msg 
                    = String.Format("ExpireMgr 尚未啟動. ( EnableCheckExpireFile:{0} )", 
                    AgentMgr.getInstance().sessionMgr.enableCheckExpireFile);
                dumpFile.dumpMsg(msg);
                return;
            }
            expireMgr.dumpFile_ExpireMgr(dumpFile);
        }

        public void dumpFile_BackgroundMgr(DumpFile dumpFile)
        {
            dumpFile.dumpMsg("////======================================================================////");
            dumpFile.dumpMsg("////== BackgroundMgr =====================================================////");
            dumpFile.dumpMsg("////======================================================================////");
            // Prints the address as an http URL made of host, port and the combined web path.
            String msg = String.Format("BackGroundMgr (http://{0}:{1}{2})", dlpIP, dlpPort, dlpWebPath);
            dumpFile.dumpMsg(msg);
        }

        public void dumpBackgroundMgr()
        {
            String msg = String.Format("BackGroundMgr (http://{0}:{1}{2})", dlpIP, dlpPort, dlpWebPath);
            DebugConsole.debug(DebugConsole.debugColor, msg);
        }

        // offlineLicenseMgr
        public void dumpOfflineLicenseMgr()
        {
            dumpBackgroundMgr();
            DebugConsole.debug(DebugConsole.debugColor, "");
            offlineLicenseMgr.dumpOfflineLicenseMgr();
        }

        public void dumpExpireMgr()
        {
            dumpBackgroundMgr();
            DebugConsole.debug(DebugConsole.debugColor, "");
            if (expireMgr == null)
            {
                String msg 
                    = String.Format("ExpireMgr 尚未啟動. ( EnableCheckExpireFile:{0} )",
                    AgentMgr.getInstance().sessionMgr.enableCheckExpireFile);
                DebugConsole.debug(DebugConsole.debugColor, msg);
                return;
            }
            expireMgr.dumpExpireMgr();
        }

        public void startExpireMgr()
        {
            // Restarting first stops any running instance, so two expire managers never run at the
            // same time.
            if (expireMgr != null)
            {
                stopExpireMgr();
            }

            // When checking is disabled, expireMgr stays null after the old instance has been
            // stopped, so a restart also serves to switch the manager off.
            if (AgentMgr.getInstance().sessionMgr.enableCheckExpireFile)
            {
                expireMgr = new ExpireMgr(this);
                expireMgr.startMgr();
            }
        }

        public void stopExpireMgr() {
            if (expireMgr != null)
            {
                expireMgr.stopMgr();
                // Clearing the field makes the dump report "not started" and turns
                // triggerExpireUpdateNow into a no-op.
                expireMgr = null;
            }
        }

        public void triggerExpireUpdateNow(){
            if (expireMgr != null)
            {
                expireMgr.triggerUpdateNow();
            }
        }

        public void monitorPlf(PolicyLicenseFile plFile)
        {
            offlineLicenseMgr.monitorPlf(plFile);
        }

        public void monitorPlf()
        {
            // This overload resolves the policy file's path inside the user settings folder and
            // monitors that path instead of a loaded PolicyLicenseFile.
            String pFile = GUtilCtrl.getInstance().getUserSettingPath(Global.BelroVioPolicyFile);
            offlineLicenseMgr.monitorPlf(pFile);
        }

        public void stopOfflineLicenseMgr() { 
            // The offlineLicenseMgr field is kept after stopping, unlike expireMgr, which is set
            // to null.
            offlineLicenseMgr.stopMgr();
        }

        public void triggerPlfUpdateNow()
        {
            offlineLicenseMgr.triggerUpdateNow();
        }
    }
}
