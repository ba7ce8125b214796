using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BrightIdeasSoftware;

namespace DSLib.com.lanmeno.dslib.form.ctrl
{
    /// <summary>
    /// Fills a list view's small image list with the shell icons of the files it shows, one
    /// image per file type, so an ImageGetter can answer with an index.
    /// </summary>
    public class SysImageListHelper
    {
        private ObjectListView listView;

        public SysImageListHelper(ObjectListView olv)
        {
            this.listView = olv;
        }

        private ImageList getImageList()
        {
            if (listView.SmallImageList == null)
            {
                listView.SmallImageList = new ImageList();
                listView.SmallImageList.ColorDepth = ColorDepth.Depth32Bit;
                listView.SmallImageList.ImageSize = new Size(16, 16);
            }
            return listView.SmallImageList;
        }

        /// <summary>
        /// Index of the file's icon in the small image list, or -1 when the shell has no icon for
        /// it. Programs, shortcuts and icon files have their own icon, so they are keyed by path;
        /// every other file by its extension.
        /// </summary>
        public int GetImageIndex(string path)
        {
            string ext = Path.GetExtension(path).ToLower();
            string key = (ext == ".exe" || ext == ".lnk" || ext == ".ico" || ext.Length == 0) ? path : ext;
            ImageList imageList = getImageList();
            int index = imageList.Images.IndexOfKey(key);
            if (index >= 0)
                return index;
            Icon icon = ShellUtilities.GetFileIcon(path, true, true);
            if (icon == null)
                return -1;
            imageList.Images.Add(key, icon);
            return imageList.Images.IndexOfKey(key);
        }
    }
}
