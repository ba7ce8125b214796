// Stand-in for the ObjectListView library (BrightIdeasSoftware): the delegates and event
// arguments that the parts' lists use, written from their callers.
using System;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    /// <summary>Returns the value a column shows for a model object.</summary>
    public delegate object AspectGetterDelegate(object rowObject);

    /// <summary>Writes a new value of a column back into a model object.</summary>
    public delegate void AspectPutterDelegate(object rowObject, object newValue);

    /// <summary>Turns a column's value into the text of its cell.</summary>
    public delegate string AspectToStringConverterDelegate(object value);

    /// <summary>Returns the image of a cell: an index or key into SmallImageList, or an Image.</summary>
    public delegate object ImageGetterDelegate(object rowObject);

    /// <summary>Returns the key of the group a model object falls into.</summary>
    public delegate object GroupKeyGetterDelegate(object rowObject);

    /// <summary>Turns a group key into the group's title.</summary>
    public delegate string GroupKeyToTitleConverterDelegate(object groupKey);

    /// <summary>Formats a row once its cells are filled.</summary>
    public delegate void RowFormatterDelegate(OLVListItem olvItem);

    /// <summary>Raised for each row as it is built, after RowFormatter.</summary>
    public class FormatRowEventArgs : EventArgs
    {
        internal FormatRowEventArgs(OLVListItem item, int rowIndex)
        {
            Item = item;
            RowIndex = rowIndex;
        }

        public OLVListItem Item { get; private set; }
        /// <summary>Position of the row in the list as shown.</summary>
        public int RowIndex { get; private set; }
        public object Model { get { return Item.RowObject; } }
    }

    /// <summary>Raised for each cell of a row when UseCellFormatEvents is set.</summary>
    public class FormatCellEventArgs : FormatRowEventArgs
    {
        internal FormatCellEventArgs(OLVListItem item, int rowIndex, OLVColumn column, OLVListSubItem subItem)
            : base(item, rowIndex)
        {
            Column = column;
            SubItem = subItem;
        }

        public OLVColumn Column { get; private set; }
        public OLVListSubItem SubItem { get; private set; }
    }

    /// <summary>
    /// Raised before a cell's tooltip shows. Text starts as the row's ToolTipText when
    /// ShowItemToolTips is set; an empty Text shows no tooltip.
    /// </summary>
    public class ToolTipShowingEventArgs : EventArgs
    {
        internal ToolTipShowingEventArgs(OLVListItem item, OLVColumn column, string text)
        {
            Item = item;
            Column = column;
            Text = text;
        }

        public OLVListItem Item { get; private set; }
        public OLVColumn Column { get; private set; }
        public string Text { get; set; }
        public string Title { get; set; }
        /// <summary>Colour of the tooltip's text; Color.Empty keeps the tooltip's own.</summary>
        public System.Drawing.Color ForeColor { get; set; }
    }

    /// <summary>
    /// Raised while something is dragged over the list (CanDrop) and when it is dropped (Dropped).
    /// A CanDrop handler sets Effect (None refuses the drop) and may set InfoMessage, which is shown
    /// beside the cursor.
    /// </summary>
    public class OlvDropEventArgs : EventArgs
    {
        internal OlvDropEventArgs(object dataObject, DragDropEffects effect)
        {
            DataObject = dataObject;
            Effect = effect;
        }

        /// <summary>The data being dragged (the IDataObject of the drag).</summary>
        public object DataObject { get; internal set; }
        public DragDropEffects Effect { get; set; }
        public string InfoMessage { get; set; }
    }

    /// <summary>How the rows of one grouping pass are ordered; handlers of BeforeCreatingGroups may change it.</summary>
    public class GroupingParameters
    {
        internal GroupingParameters(OLVColumn groupByColumn, SortOrder groupByOrder,
            OLVColumn sortItemsByColumn, SortOrder sortItemsOrder, OLVColumn secondarySort, SortOrder secondarySortOrder)
        {
            GroupByColumn = groupByColumn;
            GroupByOrder = groupByOrder;
            SortItemsByColumn = sortItemsByColumn;
            SortItemsOrder = sortItemsOrder;
            SecondarySort = secondarySort;
            SecondarySortOrder = secondarySortOrder;
        }

        internal OLVColumn GroupByColumn { get; private set; }
        internal SortOrder GroupByOrder { get; private set; }
        internal OLVColumn SortItemsByColumn { get; private set; }
        internal SortOrder SortItemsOrder { get; private set; }
        /// <summary>Orders the rows inside a group where the first item sort leaves them equal.</summary>
        public OLVColumn SecondarySort { get; set; }
        public SortOrder SecondarySortOrder { get; set; }
    }

    /// <summary>Raised before the groups of the list are made.</summary>
    public class CreateGroupsEventArgs : EventArgs
    {
        internal CreateGroupsEventArgs(GroupingParameters parameters)
        {
            Parameters = parameters;
        }

        public GroupingParameters Parameters { get; private set; }
    }

    /// <summary>Raised after the list was sorted by a column (LastSortColumn, LastSortOrder).</summary>
    public class AfterSortingEventArgs : EventArgs
    {
        internal AfterSortingEventArgs()
        {
        }
    }
}
