using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib.util;

namespace DSLib.com.lanmeno.dslib
{
    /// <summary>
    /// Base of DSFormLib: reaches the host through I_DSLib_Owner for strings, images, paths and
    /// logging, and holds the window helper.
    /// </summary>
    public class DSLib
    {
        private I_DSLib_Owner owner;
        private GUtilCtrl gUtilCtrl;

        public DSLib(I_DSLib_Owner o)
        {
            this.owner = o;
            this.gUtilCtrl = new GUtilCtrl(this);
        }

        public I_DSLib_Owner getOwner() { return owner; }

        public GUtilCtrl getGUtilCtrl() { return gUtilCtrl; }

        public String getResString(String name)
        {
            return owner.getResString(name);
        }

        public Image getResImage(String name)
        {
            return owner.getResImage(name);
        }

        public void logException(Exception ex)
        {
            owner.logException(ex);
        }

        public void writeException(Exception ex)
        {
            owner.writeException(ex);
        }

        /// <summary>
        /// A name the owner has no image for leaves the picture as it is.
        /// </summary>
        public void setPictureBoxImage(PictureBox pb, String name)
        {
            Image img = getResImage(name);
            if (img != null)
            {
                pb.Image = img;
            }
        }

        /// <summary>
        /// Reads the whole file first, so the image does not keep the file open or locked.
        /// </summary>
        public Image imageFromFile(String filename)
        {
            byte[] data = File.ReadAllBytes(filename);
            using (MemoryStream ms = new MemoryStream(data))
            {
                return new Bitmap(Image.FromStream(ms));
            }
        }
    }
}
