namespace DSUI.com.lanmeno.dsclient.ui.mode.uimode
{
    /// <summary>
    /// Vault mode (as DSAgent's UIMode_Vault): the full mode with the vault always on, whatever the
    /// config list says; the start checks that the vault driver is alive.
    /// </summary>
    public class UIMode_Vault : UIMode_Full
    {
        public new const int MODE = 8;

        public override string getUIModeName()
        {
            return "保險櫃模式";
        }

        public override int getUIMode()
        {
            return MODE;
        }

        public override bool isSupportVault()
        {
            return true;
        }
    }
}
