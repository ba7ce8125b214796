// Stand-in for the ObjectListView library (BrightIdeasSoftware): the row and cell of a list, which
// carry their model object and what the list draws on them, written from their callers.
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    /// <summary>A row of an ObjectListView, showing one model object.</summary>
    public class OLVListItem : ListViewItem
    {
        internal OLVListItem(object rowObject)
        {
            RowObject = rowObject;
        }

        public object RowObject { get; private set; }

        /// <summary>What ImageGetter returned for the first cell (an index, key or Image).</summary>
        internal object ImageSelector { get; set; }
    }

    /// <summary>A cell of an OLVListItem.</summary>
    public class OLVListSubItem : ListViewItem.ListViewSubItem
    {
        internal OLVListSubItem(string text)
        {
            Text = text;
        }

        /// <summary>Drawn over the cell after its contents.</summary>
        public IDecoration Decoration { get; set; }

        /// <summary>What ImageGetter returned for this cell (an index, key or Image).</summary>
        internal object ImageSelector { get; set; }
    }

    /// <summary>Something drawn over a cell.</summary>
    public interface IDecoration
    {
        void Draw(Graphics g, Rectangle cellBounds);
    }

    /// <summary>An image drawn at one corner or side of a cell, with transparency 0 (invisible) to 255 (opaque).</summary>
    public class ImageDecoration : IDecoration
    {
        private readonly Image image;
        private readonly int transparency;
        private readonly ContentAlignment alignment;

        public ImageDecoration(Image image, int transparency, ContentAlignment alignment)
        {
            this.image = image;
            this.transparency = transparency;
            this.alignment = alignment;
        }

        public void Draw(Graphics g, Rectangle cellBounds)
        {
            if (image == null)
                return;
            Size size = image.Size;
            if (size.Height > cellBounds.Height)
                size = new Size(size.Width * cellBounds.Height / size.Height, cellBounds.Height);
            Rectangle r = Align(cellBounds, size, alignment);
            if (transparency >= 255)
            {
                g.DrawImage(image, r);
                return;
            }
            ColorMatrix matrix = new ColorMatrix();
            matrix.Matrix33 = transparency / 255f;
            using (ImageAttributes attributes = new ImageAttributes())
            {
                attributes.SetColorMatrix(matrix);
                g.DrawImage(image, r, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
            }
        }

        internal static Rectangle Align(Rectangle outer, Size size, ContentAlignment alignment)
        {
            int x = outer.X, y = outer.Y;
            switch (alignment)
            {
                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    x = outer.X + (outer.Width - size.Width) / 2;
                    break;
                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                    x = outer.Right - size.Width;
                    break;
            }
            switch (alignment)
            {
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.MiddleRight:
                    y = outer.Y + (outer.Height - size.Height) / 2;
                    break;
                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomRight:
                    y = outer.Bottom - size.Height;
                    break;
            }
            return new Rectangle(new Point(x, y), size);
        }
    }

    /// <summary>Text drawn over the list (bottom right) while UseOverlays is set.</summary>
    public class TextOverlay
    {
        internal TextOverlay(ObjectListView listView)
        {
            this.listView = listView;
        }

        private readonly ObjectListView listView;
        private string text;

        public string Text
        {
            get { return text; }
            set { text = value; listView.UpdateOverlays(); }
        }
    }
}
