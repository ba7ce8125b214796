using System;

namespace DSAgent.com.lanmeno.dsclient.agent.mode.current
{
    /// <summary>
    /// The exchange ("Current", client mode 1) agent that DSUI's exchange mode starts: it knows no
    /// server and reads no session or policies, and starts what every mode shares under its UI
    /// mode (UIMode_Current keeps the folder monitor off).
    /// </summary>
    public class CurrentAM : AgentMgr
    {
        public CurrentAM(int uiModeType)
            : base(uiModeType)
        {
        }

        public override int getClientMode()
        {
            return 1;
        }

        /// <summary>
        /// DSUI passes its own arguments and ExchangeAutoExitTime through; the agent uses none.
        /// </summary>
        public override void readArgs(string[] args)
        {
        }
    }
}
