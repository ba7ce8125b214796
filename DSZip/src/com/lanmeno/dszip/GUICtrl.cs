/*
 * Shared UI helper created on the first getInstance call. It holds a ResourceManager over the
 * embedded DSZip resources, which returns localized strings and images for the current UI culture.
 * It also holds the DSFormLib used for message boxes, wired to a DSLibOwner. Image files can also
 * be loaded from the res folder under the program config directory and placed on PictureBoxes.
 */
using System.Text;

using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using System.Reflection;
using DSZip.com.lanmeno.dszip.util;
using DSShared.com.lanmeno.dsclient.util;
using DSLib.com.lanmeno.dslib;
using System.IO;


namespace DSZip.com.lanmeno.dszip
{
    public class GUICtrl
    {
        public static GUICtrl thisInstance;
        public ResourceManager i18nMgr;
        public DSFormLib dsFormLib;


        public static GUICtrl getInstance()
        {
            if (thisInstance == null)
            {
                thisInstance = new GUICtrl();
            }
            return thisInstance;
        }

        public GUICtrl()
        {
            i18nMgr = new ResourceManager("DSZip.com.lanmeno.dszip.res.DSZip", Assembly.GetExecutingAssembly());
            dsFormLib = new DSFormLib(new DSLibOwner());
        }

        /// <summary>
        /// Returns null when the name is not in the resources.
        /// </summary>
        public string getResString(string name)
        {
            return i18nMgr.GetString(name);
        }

        public Image getResImage(string name)
        {
            return (Image)i18nMgr.GetObject(name);
        }

        public Bitmap getResBitmap(string name)
        {
            return (Bitmap)i18nMgr.GetObject(name);
        }

        public Icon getResBitmapToIcon(string name)
        {
            return Icon.FromHandle(getResBitmap(name).GetHicon());
        }

        /// <summary>
        /// Tries name.png first, then name.bmp, under res; returns null when neither file exists.
        /// </summary>
        public Image getResImageFile(string name)
        {
            string file = Global.getWorkingConfigDirFile("res\\" + name + ".png");
            if (File.Exists(file) == true)
            {
                return dsFormLib.imageFromFile(file);
            }

            file = Global.getWorkingConfigDirFile("res\\" + name + ".bmp");
            if (File.Exists(file) == true)
            {
                return dsFormLib.imageFromFile(file);
            }

            return null;
        }

        /// <summary>
        /// Keeps the PictureBox's current image when no file is found.
        /// </summary>
        public void setPictureBoxImage(PictureBox pb, string name)
        {
            Image res = getResImageFile(name);
            if (res != null)
            {
                pb.Image = res;
            }
        }

        // 2013年2月20日 新增第二種圖檔寫法. (Active 後使用的圖檔.)
        public void setPictureBoxImage(PictureBox pb, string name, string bgName)
        {
            setPictureBoxImage(pb, name);

            Image res = getResImageFile(bgName);
            if (res != null)
            {
                pb.BackgroundImage = res;
            }
        }
    }
}
