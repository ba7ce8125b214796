using System;
using DSAgent.com.lanmeno.dsclient.agent.mode.offline;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.mode.ceo
{
    /// <summary>
    /// The CEO agent: an offline agent whose licence is the executive officer's, checked against
    /// this machine's host name and MAC rather than its host ID.
    /// </summary>
    public class CeoAM : OfflineAM
    {
        public CeoAM(int uiModeType)
            : base(uiModeType)
        {
        }

        public override int getClientMode()
        {
            return 3;
        }

        protected override bool verifyPLF()
        {
            if (plFile.readFromFile() != 0)
            {
                return false;
            }
            return plFile.checkPLF_CEO(GUtilCtrl.getInstance().getWindowsHostName());
        }
    }
}
