/*
 * Mode 9 behaves exactly like UIMode_LogOnly except for its name and number. Its MODE constant
 * hides the inherited 6, and getUIMode returns 9.
 */
using DSShared.com.lanmeno.dsclient.property;

namespace DSUI.com.lanmeno.dsclient.ui.mode.uimode
{
     public class UIMode_ProtectOnly : UIMode_LogOnly
     {
          public new const int MODE = 9;

          public override string getUIModeName()
          {
               return "Protect Only 模式";
          }

          public override int getUIMode()
          {
               return MODE;
          }
     }
}
