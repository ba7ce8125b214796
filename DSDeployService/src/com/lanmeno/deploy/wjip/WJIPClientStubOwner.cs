using ClientStub_CSharp;
using System;
using DSShared.com.lanmeno.dsclient.commu.agent;
using DSShared.com.lanmeno.dsclient;
using DSDeployService.com.lanmeno.deploy;
using DSDeployShared.com.lanmeno.dsdeploy.util;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.crypto;

namespace DSDeployService.com.lanmeno.deploy.wjip
{
    /// <summary>
    /// Routes client-stub logging into the WJIP log; debug and trace both follow RESTTrace.
    /// </summary>
    public class WJIPClientStubOwner : IClientStub_Owner
    {
        public WJIPMgr wjipMgr;
        public WJIPClientStubOwner(WJIPMgr mgr)
        {
            wjipMgr = mgr;
        }

        public void debug(string msg)
        {
            DSDeployShared.com.lanmeno.dsdeploy.util.Logger.getWJIPInstance().logMsg(msg);
        }

        public void log(Exception ex)
        {
            DSDeployShared.com.lanmeno.dsdeploy.util.Logger.getWJIPInstance().logException(ex);
        }

        public void log(string msg)
        {
            DSDeployShared.com.lanmeno.dsdeploy.util.Logger.getWJIPInstance().logMsg(msg);
        }

        public bool isDebug()
        {
            return WJIPMgr.RESTTrace;
        }

        public bool isTrace()
        {
            return WJIPMgr.RESTTrace;
        }

        public bool supportSSL()
        {
            return false;
        }

        public int useClientStubProtocolVer()
        {
            // Fixed protocol version reported to the client stub; changing it changes what the
            // stub negotiates with the server.
            return 1018;
        }
    }
}
