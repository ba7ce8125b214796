/*
 * Implements IClientStub_Owner so the client stub library can log through the shared Logger and
 * read flags from DSSettingCtrl. Messages get a "[DSAgent]" prefix and are also sent to
 * DebugConsole when AgentDebugConfig.net_Debug equals 1. The debug and trace queries return true
 * if either the setting controller or that flag turns debugging on.
 */
using DSShared.com.lanmeno.dsclient.property;
using ClientStub_CSharp;
using DSShared.com.lanmeno.dsclient.util;
using DSAgent.com.lanmeno.dsclient.debug;

namespace DSAgent.com.lanmeno.dsclient.agent.mode {

    public class ClientStubOwner : IClientStub_Owner
    {
        private DSSettingCtrl dsSettingCtrl;

        public ClientStubOwner(DSSettingCtrl ctrl)
        {
            this.dsSettingCtrl = ctrl;
        }

        public void debug(string msg)
        {
            Logger.getInstance().logMsg("[DSAgent] " + msg);
            if (AgentDebugConfig.net_Debug == 1)
            {
                DebugConsole.debug(msg);
            }
        }

        public void log(System.Exception ex)
        {
            Logger.getInstance().logException(ex, AgentDebugConfig.net_Debug == 1);
        }

        public void log(string msg)
        {
            Logger.getInstance().logMsg("[DSAgent] " + msg);
            if (AgentDebugConfig.net_Debug == 1)
            {
                DebugConsole.debug(msg);
            }
        }

        public bool isDebug()
        {
            // This is true when either source enables debugging, so the static flag can force it
            // on even when the setting is off. isTrace uses the same condition.
            return dsSettingCtrl.isDebug() || AgentDebugConfig.net_Debug == 1;
        }

        public bool isTrace()
        {
            return dsSettingCtrl.isDebug() || AgentDebugConfig.net_Debug == 1;
        }

        public bool supportSSL()
        {
            return dsSettingCtrl.supportSSL();
        }

        public int useClientStubProtocolVer()
        {
            return 1013;
        }
    }
}
