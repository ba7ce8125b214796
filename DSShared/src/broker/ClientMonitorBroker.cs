/*
 * A broker for the client monitor in which every operation is an empty virtual method, so calls
 * have no effect unless a derived class overrides them. updateClientMonitor is the only concrete
 * step, and it chains the list update and the restart.
 */
using System;
using System.Collections.Generic;

using DSShared.com.lanmeno.dsclient.policy;

namespace DSShared.com.lanmeno.dsclient.broker
{
    #region ClientMonitorBroker

    public class ClientMonitorBroker
    {
        protected static ClientMonitorBroker thisInstance = null;
        protected static ClientMonitorBroker createBroker()
        {
            return new ClientMonitorBroker();
        }
        /// <summary>
        /// Creates the shared instance lazily through createBroker, which builds the base type. A
        /// derived broker is returned only if a derived class assigns thisInstance before the first
        /// call.
        /// </summary>
        public static ClientMonitorBroker getInstance()
        {
            if( thisInstance == null )
            {
                thisInstance = ClientMonitorBroker.createBroker();
            }

            return thisInstance;
        }

        protected virtual void executeCommand(int cmd)
        {

        }

        public virtual void restartClientMonitor()
        {

        }

        public virtual void stopClientMonitor()
        {

        }

        public virtual void updateClientMonitorList(List<String> list)
        {

        }

        /// <summary>
        /// The restart runs even when the list update did nothing or failed, because both calls
        /// happen unconditionally.
        /// </summary>
        public void updateClientMonitor(List<String> list)
        {
            this.updateClientMonitorList(list);
            this.restartClientMonitor();
        }

        public virtual void setClientMonitorLicense(PolicyLicenseFile plFile)
        {

        }
    }

    #endregion
}
