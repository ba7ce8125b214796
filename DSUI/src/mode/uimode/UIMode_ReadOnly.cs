namespace DSUI.com.lanmeno.dsclient.ui.mode.uimode
{
    /// <summary>
    /// Read-only mode (as DSAgent's UIMode_ReadOnly): the menus of the full mode, while the agent
    /// runs without its file monitor and no vault is started.
    /// </summary>
    public class UIMode_ReadOnly : UIMode_Full
    {
        public new const int MODE = 2;

        public override string getUIModeName()
        {
            return "唯讀模式";
        }

        public override int getUIMode()
        {
            return MODE;
        }

        public override bool isSupportVault()
        {
            return false;
        }
    }
}
