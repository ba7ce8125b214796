using System;
using System.Diagnostics;
using ClientStub_CSharp;
using DSUI.com.lanmeno.dsclient.ui.mode;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSUI.com.lanmeno.dsclient.ui.property;

namespace DSUI.com.lanmeno.dsclient.ui.session
{
    /// <summary>
    /// How this client logs in to the management server: by host ID or by Windows domain account,
    /// to the master or the slave server. A desktop logs in as itself and updates itself; a
    /// multi-session host (DSSetting [UISetting] SessionType=1, terminal server) logs in each
    /// session as a thin client with its session id, and leaves updates to the host.
    /// The results are ClientStub's LOGIN_* codes (LOGIN_OK 1024).
    /// </summary>
    public class SessionCtrl
    {
        public static SessionCtrl createSessionCtrlByDSSetting()
        {
            if (DSSettingCtrl.getInstance().isSupportMultiSession())
            {
                return new MultiSession_SessionCtrl();
            }
            return new SessionCtrl();
        }

        protected NetCtrl net()
        {
            return NetCtrl.getInstance();
        }

        public virtual int loginByHostID()
        {
            return ClientStub.HostLogin(net().serverIP, net().serverPort, net().webPath, net().getClientInfo());
        }

        public virtual int loginByHostID_Slave()
        {
            return ClientStub.HostLoginSlave(net().serverIP, net().serverPort, net().webPath, net().getClientInfo());
        }

        public virtual int loginByNTDomain(String username, String domainSvrName)
        {
            return ClientStub.NTDomainLogin(net().serverIP, net().serverPort, net().webPath, username, domainSvrName, net().getClientInfo());
        }

        public virtual int loginByNTDomain_Slave(String username, String domainSvrName)
        {
            return ClientStub.NTDomainLoginSlave(net().serverIP, net().serverPort, net().webPath, username, domainSvrName, net().getClientInfo());
        }

        public virtual UpdateClientCtrl factoryUpdateClientCtrl()
        {
            return new UpdateClientCtrl();
        }
    }

    public class MultiSession_SessionCtrl : SessionCtrl
    {
        protected String getSessionId()
        {
            return "" + Process.GetCurrentProcess().SessionId;
        }

        public override int loginByHostID()
        {
            return ClientStub.HostLoginThinClient(net().serverIP, net().serverPort, net().webPath, net().getClientInfo(), getSessionId());
        }

        /// <summary>
        /// The slave server takes thin-client logins on the same call.
        /// </summary>
        public override int loginByHostID_Slave()
        {
            return loginByHostID();
        }

        public override int loginByNTDomain(String username, String domainSvrName)
        {
            return ClientStub.NTDomainLoginThinClient(net().serverIP, net().serverPort, net().webPath, username, domainSvrName, net().getClientInfo(), getSessionId());
        }

        public override int loginByNTDomain_Slave(String username, String domainSvrName)
        {
            return loginByNTDomain(username, domainSvrName);
        }

        public override UpdateClientCtrl factoryUpdateClientCtrl()
        {
            return new MultiSession_UpdateClientCtrl();
        }
    }
}
