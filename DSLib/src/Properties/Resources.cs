using System.Drawing;
using System.Globalization;
using System.Resources;

namespace DSLib.Properties
{
    /// <summary>
    /// The library's own images, from Resources.resx beside this file (blank placeholders).
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("DSLib.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        private static Bitmap getBitmap(string name)
        {
            return (Bitmap)ResourceManager.GetObject(name, Culture);
        }

        internal static Bitmap _1279110103_clean { get { return getBitmap("_1279110103_clean"); } }

        internal static Bitmap _1279110272_adept_notifier_warning { get { return getBitmap("_1279110272_adept_notifier_warning"); } }

        internal static Bitmap _1374076553_cog_icon_2_48x48 { get { return getBitmap("_1374076553_cog_icon_2_48x48"); } }

        internal static Bitmap bt_right { get { return getBitmap("bt_right"); } }

        internal static Bitmap search { get { return getBitmap("search"); } }

        internal static Bitmap tree { get { return getBitmap("tree"); } }
    }
}
