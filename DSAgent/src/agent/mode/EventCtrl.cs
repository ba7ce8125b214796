/*
 * Event handlers for agent connection and policy changes. A connection change passes the new
 * server address and web paths to both the background and log managers. Switching to master or
 * slave is only logged. Loading policies hands the session's private key to the deploy interface.
 * A policy process starting or exiting tells the idle-check controller to re-evaluate.
 */
using System;
using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSShared.com.lanmeno.dsclient.util;
using DSAgent.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.property.config;
using System.Collections.Concurrent;
using ClientStub_CSharp;

namespace DSAgent.com.lanmeno.dsclient.agent.mode {
    public class EventCtrl {
        public void AgentMgr_ConnectIP_Change(AgentMgr agentMgr, String dlpIP, int dlpPort, String webRoot, String webPath, String webUpload) {
            // Both managers get the same five values, so background work and log uploads go to the
            // same server.
            Logger.getInstance().logMsg("[DSAgent] [EventCtrl] 重新連結至 ({0}:{1})", dlpIP, dlpPort);
            agentMgr.backgroundMgr.setBackgroundMgrEnv(dlpIP, dlpPort, webRoot, webPath, webUpload);
            agentMgr.logMgr.setLogMgrEnv(dlpIP, dlpPort, webRoot, webPath, webUpload);
        }
        
        public void AgentMgr_Connect_To_Master(AgentMgr agentMgr, String dlpIP, int dlpPort, String webRoot, String webPath, String webUpload) {
            DebugConsole.debug("[EventCtrl] Connect to Master ({0}:{1})", dlpIP, dlpPort);
            Logger.getInstance().logMsg("[DSAgent] [EventCtrl] 切換至 Master ({0}:{1})", dlpIP, dlpPort);
        }

        public void AgentMgr_Connect_To_Slave(AgentMgr agentMgr, String dlpIP, int dlpPort, String webRoot, String webPath, String webUpload) {
            DebugConsole.debug("[EventCtrl] Connect to Slave ({0}:{1})", dlpIP, dlpPort);
            Logger.getInstance().logMsg("[DSAgent] [EventCtrl] 切換至 Slave ({0}:{1})", dlpIP, dlpPort);
        }

        public void PolicyMgr_Load_Policys() {
            // Failures are logged and swallowed, so a problem setting the key does not abort the
            // caller.
            try {
                AgentMgr.getInstance().deployCtrl.getDSDeployInterface().setAgentPrivateKey(AgentMgr.getInstance().sessionMgr.privateKey);
            } catch (Exception ex) {
                Logger.getInstance().logException(ex);
            }
       }

        /// <summary>
        /// The pp argument is not used; start and exit send the same notification.
        /// </summary>
        public void PolicyMgr_New_PolicyProcess(PolicyProcess pp) {
            AgentMgr.getInstance().idleCheckCtrl.notifyPolicyProcessChange();
        }

        public void PolicyMgr_Exit_PolicyProcess(PolicyProcess pp) {
            AgentMgr.getInstance().idleCheckCtrl.notifyPolicyProcessChange();
        }

    }
}
