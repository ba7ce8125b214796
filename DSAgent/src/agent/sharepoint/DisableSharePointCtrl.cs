/*
 * The SharePoint controller used when SharePoint mode is off in configuration. initCtrl does
 * nothing, so no TCP channel is registered and no liveness probe runs, and both the remote object
 * and every file header request come back null.
 */
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.exception;
using DSShared.com.lanmeno.dsclient.property.config;

using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using DSFileCheckService.com.lanmeno.share;
using System.Runtime.Serialization.Formatters;

namespace DSAgent.com.lanmeno.dsclient.agent.sharepoint
{
    public class DisableSharePointCtrl : SharePointCtrl
    {
        public override void initCtrl()
        {
        }

        protected override DSFileCheckInterface getRemoteObj()
        {
            return null;
        }

        public override byte[] getFileHeader(string filename)
        {
            return null;
        }
    }
}
