/*
 * Adapts the client stub's owner callbacks to this application. Messages and exceptions go to the
 * shared Logger with a "[DSUI] " prefix. When UIDebugConfig.net_Debug equals 1 they are also
 * echoed to the GUI agent. The debug and trace queries combine that flag with the GUI's debug
 * setting, and SSL support is taken from the DSSettingCtrl passed to the constructor.
 */
using System;
using DSUI.com.lanmeno.dsclient.ui.property;

namespace DSUI.com.lanmeno.dsclient.ui.net
{
    public class ClientStubOwner : ClientStub_CSharp.IClientStub_Owner
    {
        private DSSettingCtrl dsSettingCtrl;

        public ClientStubOwner(DSSettingCtrl ctrl)
        {
            this.dsSettingCtrl = ctrl;
        }

        #region IClientStub_Owner Members

        public void debug(string msg)
        {
            // synchronization thread safety, UI thread safety
            DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("[DSUI] " + msg);

            if (DSUI.com.lanmeno.dsclient.ui.command.UIDebugConfig.net_Debug == 1)
            {
                GUICtrl.getInstance().agent_Debug("[DSUI] " + msg);
            }
        }

        public void log(Exception ex)
        {                       
            // synchronization thread safety,  UI thread safety
            DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);

            if (DSUI.com.lanmeno.dsclient.ui.command.UIDebugConfig.net_Debug == 1)
            {
                GUICtrl.getInstance().agent_Debug("[DSUI] " + ex.Message);
                // Besides the message line, the whole exception is also written to the GUI agent.
                GUICtrl.getInstance().agent_WriteException(ex);
            }
        }

        public void log(string msg)
        {            
            // synchronization thread safety, UI thread safety
            DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("[DSUI] " + msg);

            if (DSUI.com.lanmeno.dsclient.ui.command.UIDebugConfig.net_Debug == 1)
            {
                GUICtrl.getInstance().agent_Debug("[DSUI] " + msg);
            }
        }

        /// <summary>
        /// True when either the GUI debug setting is on or net_Debug is 1; the non-short-circuit |
        /// evaluates both sides.
        /// </summary>
        public bool isDebug()
        {
            return ( 
                GUICtrl.getInstance().dsDebug.isDebug() | 
                DSUI.com.lanmeno.dsclient.ui.command.UIDebugConfig.net_Debug == 1
                );
        }

        /// <summary>
        /// Gives exactly the same answer as isDebug, so tracing follows the same two switches.
        /// </summary>
        public bool isTrace()
        {
            return (
                GUICtrl.getInstance().dsDebug.isDebug() | 
                DSUI.com.lanmeno.dsclient.ui.command.UIDebugConfig.net_Debug == 1
                );
        }

        public bool supportSSL()
        {
            return dsSettingCtrl.supportSSL();
        }

        /// <summary>
        /// Returns a fixed protocol number that does not depend on any setting.
        /// </summary>
        public int useClientStubProtocolVer()
        {
            return 1013;
        }

        #endregion

       
       
    }
}
