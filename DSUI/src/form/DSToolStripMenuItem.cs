using System.Windows.Forms;

namespace DSUI.com.lanmeno.dsclient.ui.form
{
    /// <summary>
    /// An item of the tray menu. Whether it shows is what the modes set and what the menu settings
    /// (.config\DSMenu.ini, "name=false" hides an item) allow: an item the settings hide stays hidden.
    /// </summary>
    public class DSToolStripMenuItem : ToolStripMenuItem
    {
        public new bool Visible
        {
            get { return base.Visible; }
            set { base.Visible = value && DSToolStripSetting.isVisible(Name); }
        }
    }

    /// <summary>
    /// A separator of the tray menu, shown under the same rule as the items.
    /// </summary>
    public class DSToolStripSeparator : ToolStripSeparator
    {
        public new bool Visible
        {
            get { return base.Visible; }
            set { base.Visible = value && DSToolStripSetting.isVisible(Name); }
        }
    }

    internal static class DSToolStripSetting
    {
        internal static bool isVisible(string name)
        {
            GUICtrl gui = GUICtrl.getInstance();
            return gui.menuSettingCtrl == null || name == null || gui.menuSettingCtrl.isVisible(name);
        }
    }
}
