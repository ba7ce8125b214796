/*
 * Mode 1 changes only its name and number, and always reports multi-session support.
 */
using System.Windows.Forms;

namespace DSUI.com.lanmeno.dsclient.ui.mode.uimode
{
     public class UIMode_Current : UIMode
     {
          public const int MODE = 1;

          public override string getUIModeName()
          {
               return "流通模式";
          }


          public override int getUIMode()
          {
               return MODE;
          }


          public override bool isSupportMultiSession()
          {
               return true;
          }
     }
}
