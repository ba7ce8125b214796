/*
 * Connects the agent to a file check service over .NET Remoting and fetches file headers from it.
 * getInstance builds one shared controller on its first call, choosing the enabled or disabled
 * variant from configuration, and runs initCtrl on it once. initCtrl registers a TCP channel and
 * probes the service with isAlive. getFileHeader then asks a proxy for the header bytes and
 * returns null when there is no proxy or the call throws. Every failure is logged rather than
 * propagated.
 */
using System;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.exception;
using DSShared.com.lanmeno.dsclient.property.config;

using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using DSFileCheckService.com.lanmeno.share;
using System.Runtime.Serialization.Formatters;


namespace DSAgent.com.lanmeno.dsclient.agent.sharepoint
{
    public class SharePointCtrl
    {

        public static SharePointCtrl thisInstance;

        TcpChannel tcpChannel;

        /// <summary>
        /// The variant is fixed by the configuration read on the first call, and later
        /// configuration changes do not replace the instance.
        /// </summary>
        public static SharePointCtrl getInstance()
        {
            if (thisInstance == null)
            {
                if (ConfigListCtrl.getInstance().isEnableSharePointMode())
                    thisInstance = new SharePointCtrl();
                else
                    thisInstance = new DisableSharePointCtrl();

                thisInstance.initCtrl();
            }

            return thisInstance;
        }

        public SharePointCtrl()
        {

        }

        public virtual void initCtrl()
        {
            try
            {
                // The channel is created and registered only once per instance, so a repeated
                // initCtrl call reuses it and only repeats the liveness probe.
                if (tcpChannel == null)
                {
                    BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
                    provider.TypeFilterLevel = TypeFilterLevel.Low;

                    System.Collections.IDictionary props = new System.Collections.Hashtable();
                    props["name"] = "tcp_Sharepoint_DSFCInterface";

                    tcpChannel = new TcpChannel(props, null, provider);

                    ChannelServices.RegisterChannel(tcpChannel, false);
                }

                // A failed probe is only logged, and the controller stays in use, so later
                // getFileHeader calls contact the service again.
                if (!waitForRemoteChannel())
                {
                    Logger.getInstance().logMsg("[error] Can not get SharePoint (DSFileCheckInterface) remote object...");
                }

            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }

        }

        protected virtual DSFileCheckInterface getRemoteObj()
        {
            if (tcpChannel == null)
                return null;

            Type tt = typeof(DSFileCheckInterface);
            int port = ConfigListCtrl.getInstance().DSFileCheckServicePort;
            return (DSFileCheckInterface)Activator.GetObject(tt, "tcp://" + ConfigListCtrl.getInstance().DSFileCheckServiceIP + ":" + port + "/DSFileCheckInterface");
        }


        public bool waitForRemoteChannel()
        {
            try
            {
                // If getRemoteObj returns null, the isAlive call throws, and the catch turns that
                // into a logged exception and false.
                return getRemoteObj().isAlive();
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);

                return false;
            }
        }

        public virtual byte[] getFileHeader(String filename)
        {
            try
            {
                DSFileCheckInterface fc = getRemoteObj();
                if (fc == null)
                    return null;

                return fc.getFileHeader(filename);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);

                return null;
            }
        }

    }
}
