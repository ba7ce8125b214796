/*
 * Picks a logging or a silent debug object from the UI settings. DSDebug forwards logDebug to the
 * shared Logger and reports isDebug as true. The DSRelease subclass drops messages and reports
 * false. getInstance returns whatever GUICtrl holds in its dsDebug field.
 */
namespace DSUI.com.lanmeno.dsclient.ui
{
    using DSShared.com.lanmeno.dsclient.util;

    public class DSDebug
    {
        public static DSDebug createDSDebug(DSUI.com.lanmeno.dsclient.ui.property.DSSettingCtrl uiSettingCtrl)
        {
            if (uiSettingCtrl.isDebug())
            {
                return new DSDebug();
            }
            else
            {
                // Returned through the DSDebug type, so callers switch behaviour by virtual
                // dispatch and need not check the setting again.
                return new DSRelease();
            }
        }

        /*******************************************************************************/

        //  Static method
        public static DSDebug getInstance()
        {
            return GUICtrl.getInstance().dsDebug;
        }

        //  Method
        public virtual void logDebug(string component, string msg)
        {
            Logger.getInstance().logDebug(component, msg);
        }

        public virtual bool isDebug()
        {
            return true;
        }
    }

    public class DSRelease : DSDebug
    {
        public override void logDebug(string component, string msg)
        {
            //  Do nothing
        }

        public override bool isDebug()
        {
            return false;
        }
    }
}
