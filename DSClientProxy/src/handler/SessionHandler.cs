using System;

using Fiddler;

namespace DSClientProxy.com.lanmeno.dsclient.proxy.handler
{
    /// <summary>
    /// The handler that took a session through the proxy: this one passes it on to the server it
    /// names, as it came.
    /// </summary>
    public class SessionHandler
    {
        public virtual String getAction()
        {
            return "Forward";
        }

        public virtual String getActionDetail(Session oS)
        {
            return getAction() + " to " + oS.fullUrl + " (" + oS.responseCode + ")";
        }
    }
}
