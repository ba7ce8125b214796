using System;

using DSClientProxy.com.lanmeno.dsclient.proxy.form;
using DSClientProxy.com.lanmeno.dsclient.proxy.handler;
using DSShared.com.lanmeno.dsclient.property;
using DSShared.com.lanmeno.dsclient.util;
using Fiddler;

namespace DSClientProxy.com.lanmeno.dsclient.proxy
{
    /// <summary>
    /// Process-wide singleton of the proxy: its settings, the proxy session manager, the switches
    /// that the debug window turns, and the debug window itself.
    /// </summary>
    public class GUICtrl
    {
        public static GUICtrl thisInstance;

        public DSSettingCtrl dsSettingCtrl;
        public SessionHandlerMgr shMgr;
        public DebugForm debugForm;

        /// <summary>Sessions pass through without a handler.</summary>
        public bool g_ByPassAll = false;
        /// <summary>Request and response bodies also go to the debug log.</summary>
        public bool g_logRequestBuffer = false;
        public bool g_logResponseBuffer = false;
        /// <summary>Closing the debug window ends the proxy instead of hiding the window.</summary>
        public bool g_StandAlone = false;
        public bool g_debugHttps = false;

        public static GUICtrl getInstance()
        {
            if (thisInstance == null)
                thisInstance = new GUICtrl();
            return thisInstance;
        }

        public GUICtrl()
        {
            dsSettingCtrl = new DSSettingCtrl(Global.CurrentDirectory);
            g_StandAlone = dsSettingCtrl.init_DSClientProxy_StandAlone;
            shMgr = new SessionHandlerMgr();
        }

        /// <summary>Starts the proxy on 127.0.0.1 at DSSetting's [DSClientProxy] Port.</summary>
        public void startProxy()
        {
            FiddlerApplication.Startup(dsSettingCtrl.init_DSClientProxy_Port, false, false);
            debug("DSClientProxy listening on 127.0.0.1:" + dsSettingCtrl.init_DSClientProxy_Port);
        }

        public void event_ui_exit()
        {
            shMgr.stopDebugSession();
            FiddlerApplication.Shutdown();
            debug("**** DSClientProxy exit. ****");
            Environment.Exit(0);
        }

        public static void writeException(Exception ex)
        {
            Logger.getInstance().logException(ex);
        }

        public static void debug(String msg)
        {
            Logger.getInstance().logMsg("[DSClientProxy] " + msg);
        }
    }
}
