using System;
using DSShared.com.lanmeno.dsclient.remote;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.remote
{
    /// <summary>
    /// The UI's callback as the agent calls it: with no callback registered, or with the UI gone,
    /// a call answers null instead of throwing.
    /// </summary>
    public class DSAgentCallbackAdapter : DSAgentCallbackInterface
    {
        private DSAgentCallbackInterface callback;

        public DSAgentCallbackAdapter(DSAgentCallbackInterface i)
        {
            this.callback = i;
        }

        public String testCallback(String abc)
        {
            if (callback == null)
            {
                return null;
            }
            try
            {
                return callback.testCallback(abc);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                return null;
            }
        }
    }
}
