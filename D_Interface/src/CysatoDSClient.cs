/*
 * Gives callers one process-wide handle to a remote CysatoDSInterface service and forwards each
 * call to it unchanged. The constructor picks the transport: a numeric string goes through the TCP
 * channel controller, and anything that fails to parse goes through the IPC controller. Callers
 * get the shared instance from getInstance, and every wrapper then relays through the remoteObject
 * proxy, whose results and exceptions come back as the remote side produces them.
 */
using System;
using System.Runtime.CompilerServices;
using D_Interface.channel;
using D_Interface;

namespace D_Interface
{
    /// <summary>
    /// Marked Serializable so arrays of it can be copied by value across the remoting channel in
    /// trigger_online_fire_dsevent; Type defaults to -1 and Message to an empty string.
    /// </summary>
    [Serializable]
    public class CysatoDSEvent
    {
        public int Type = -1;
        public String Message = "";
    }
    
    public class CysatoDSClient
    {
        private static CysatoDSClient thisInstance;

        public CysatoDSInterface remoteObject;

        /// <summary>
        /// Only the first call's basePortStr is used; later calls return that same instance
        /// whatever string they pass.
        /// </summary>
        public static CysatoDSClient getInstance(String basePortStr)
        {
            if (thisInstance == null)
            {
                thisInstance = new CysatoDSClient(basePortStr);
            }
            
            return thisInstance;
        }

        public CysatoDSClient(String basePortStr)
        {
            try //as tcp url
            {
                // Used only as a parse check: a non-numeric string throws here and drops to the
                // IPC branch, while the TCP controller catches its own errors and returns null
                // instead of throwing.
                Convert.ToInt32(basePortStr);
                remoteObject = CysatoDSTcpChannelCtrl.getRemoteObj(basePortStr);
            }
            catch (Exception)
            {
                // Null when the chosen controller failed, in which case every forwarding method
                // below throws NullReferenceException.
                remoteObject = CysatoDSIpcChannelCtrl.getRemoteObj(basePortStr);
            }
            
        }

        public void close()
        {
        }
        
        public int addEncryptFiles(String[] path)
        {
            return remoteObject.addEncryptFiles(path);
        }

        public int addDecryptFiles(String[] path)
        {
            return remoteObject.addDecryptFiles(path);
        }

        public bool isBelroVioLogin()
        {
            return remoteObject.isBelroVioLogin();
        }

        public int launchURL(String url)
        {
            return remoteObject.launchURL(url);
        }

        public void trigger_online_disconnect(long disconnectDuration)
        {
            remoteObject.trigger_online_disconnect(disconnectDuration);
        }

        public void trigger_online_reconnect_success(String ip, int port, bool isSlave)
        {
            remoteObject.trigger_online_reconnect_success(ip, port, isSlave);
        }

        public void trigger_offline_license_update()
        {
            remoteObject.trigger_offline_license_update();
        }

        public String trigger_DSUI_command(String cmd, params String[] args)
        {
            return remoteObject.trigger_DSUI_command(cmd, args);
        }

        public void trigger_do_logout(int type)
        {
            remoteObject.trigger_do_logout(type);
        }

        public void trigger_online_setting_change()
        {
            remoteObject.trigger_online_setting_change();
        }

        public void trigger_online_fire_dsevent(CysatoDSEvent[] events)
        {
            remoteObject.trigger_online_fire_dsevent(events);
        }

    }
}
