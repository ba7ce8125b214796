using System.Drawing;
using System.Globalization;
using System.Resources;

namespace DSUI.Properties
{
    /// <summary>
    /// The front end's own images, from Resources.resx beside this file (blank placeholders).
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
                    resourceMan = new ResourceManager("DSUI.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static Bitmap header_bg { get { return (Bitmap)ResourceManager.GetObject("header_bg", Culture); } }

        internal static Bitmap header_lt { get { return (Bitmap)ResourceManager.GetObject("header_lt", Culture); } }
    }
}
