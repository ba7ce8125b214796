/*
 * Remotable callback for the agent: as a MarshalByRefObject it is used by reference across
 * remoting, and its one method echoes its input with a prefix.
 */
using DSShared.com.lanmeno.dsclient.remote;
using System;
using System.Runtime.Remoting;
namespace DSUI.com.lanmeno.dsclient.ui.mode
{
    public class AgentCallbackCtrl : MarshalByRefObject, DSAgentCallbackInterface
    {
        public AgentCallbackCtrl()
        {
        }

        public string testCallback(string abc)
        {
            return "AgentCallbackCtrl.testCallback(" + abc + ")";
        }
    }
}
