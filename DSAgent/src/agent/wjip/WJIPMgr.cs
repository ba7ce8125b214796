using DSAgent.com.lanmeno.dsclient.agent.mode.online;

namespace DSAgent.com.lanmeno.dsclient.agent.wjip
{
    /// <summary>
    /// The online agent's WJIP labelling side; it belongs to the online agent that made it.
    /// </summary>
    public class WJIPMgr
    {
        public OnlineAM onlineAM;

        public WJIPMgr(OnlineAM am)
        {
            this.onlineAM = am;
        }
    }
}
