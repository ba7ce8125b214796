// Stand-in for the ObjectListView library (BrightIdeasSoftware.ObjectListView), which no package
// registry serves. Written from the parts' calls: a ListView that shows a collection of model
// objects, one row each, its cells read from the objects through the OLVColumns; it sorts by a
// clicked column, groups rows by a column's group keys, formats rows and cells through events,
// draws images, check boxes, decorations and highlighted text itself, shows cell tooltips, takes
// drops, starts drags of its rows, filters rows, and saves and restores its column layout.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    public class ObjectListView : ListView, ISupportInitialize
    {
        private readonly List<object> objects = new List<object>();
        // The collection handed to SetObjects: the list keeps it and BuildList reads it again, so a
        // caller that refills that collection and rebuilds sees its new rows (as ObjectListView does).
        private IEnumerable source;
        private readonly Dictionary<object, OLVListItem> itemOfModel = new Dictionary<object, OLVListItem>(new ReferenceComparer());
        private SortOrder lastSortOrder = SortOrder.Ascending;
        private bool showGroups = true;
        private bool isSimpleDropSink;
        private int rowHeight = -1;
        private ImageList rowHeightImages;
        private IModelFilter modelFilter;
        private BaseRenderer defaultRenderer;
        private string emptyListMsg;
        private Font emptyListMsgFont;
        private bool useOverlays;
        private Label emptyLabel;
        private Label overlayLabel;
        private OlvDropEventArgs lastDropArgs;
        private string shownDropMessage;
        private readonly ToolTip dropTip = new ToolTip();
        private bool selectionChangedPending;
        private bool adjustingWidths;

        // Tooltips of cells and headers wait InitialDelay before they show.
        private readonly Timer tipTimer = new Timer();
        private Control tipControl;
        private Point tipLocation;
        private string tipText;
        private string tipTitle;
        private Color tipForeColor;
        private readonly Color defaultTipForeColor;
        private OLVListItem tipItem;
        private int tipColumn = -1;
        private Control headerControl;
        private OLVColumn tipHeader;

        public ObjectListView()
        {
            AllColumns = new List<OLVColumn>();
            OverlayText = new TextOverlay(this);
            CellToolTip = new ToolTip();
            defaultTipForeColor = CellToolTip.ForeColor;
            SortGroupItemsByPrimaryColumn = true;
            SecondarySortOrder = SortOrder.Ascending;
            AlternateRowBackColor = Color.Empty;
            // Every cell is drawn by OnDrawSubItem: images from ImageGetter, check boxes,
            // decorations and renderers need it.
            base.OwnerDraw = true;
            tipTimer.Tick += TipTimer_Tick;
        }

        #region Events

        /// <summary>Raised while something is dragged over the list, when IsSimpleDropSink is set.</summary>
        public event EventHandler<OlvDropEventArgs> CanDrop;
        /// <summary>Raised when something that CanDrop accepted is dropped.</summary>
        public event EventHandler<OlvDropEventArgs> Dropped;
        public event EventHandler<FormatRowEventArgs> FormatRow;
        /// <summary>Raised for each cell when UseCellFormatEvents is set.</summary>
        public event EventHandler<FormatCellEventArgs> FormatCell;
        public event EventHandler<ToolTipShowingEventArgs> CellToolTipShowing;
        public event EventHandler<CreateGroupsEventArgs> BeforeCreatingGroups;
        public event EventHandler<AfterSortingEventArgs> AfterSorting;
        /// <summary>Raised once after a run of selection changes.</summary>
        public event EventHandler SelectionChanged;

        #endregion

        #region Properties

        /// <summary>Every column, shown or hidden (OLVColumn.IsVisible); Columns holds the shown ones.</summary>
        public List<OLVColumn> AllColumns { get; private set; }

        /// <summary>The model objects of the list, before filtering.</summary>
        public IEnumerable Objects
        {
            get { return new ArrayList(objects); }
            set { SetObjects(value); }
        }

        public Color AlternateRowBackColor { get; set; }
        /// <summary>Every second row gets AlternateRowBackColor.</summary>
        public bool UseAlternatingBackColors { get; set; }
        public bool UseCellFormatEvents { get; set; }
        public bool ShowItemCountOnGroups { get; set; }
        /// <summary>Rows inside a group are ordered by the first column; when false, by the grouping column.</summary>
        public bool SortGroupItemsByPrimaryColumn { get; set; }
        /// <summary>Cells of other columns show what their ImageGetter returns, too.</summary>
        public bool ShowImagesOnSubItems { get; set; }
        /// <summary>Kept for the callers; no caller starts cell editing, so it changes nothing here.</summary>
        public bool CellEditUseWholeCell { get; set; }
        public RowFormatterDelegate RowFormatter { get; set; }
        /// <summary>When set, dragging rows starts a drag of what it makes.</summary>
        public SimpleDragSource DragSource { get; set; }
        /// <summary>The tooltip that shows cell tooltips (its delays apply).</summary>
        public ToolTip CellToolTip { get; private set; }

        /// <summary>The column the rows are sorted and grouped by.</summary>
        public OLVColumn LastSortColumn { get; set; }

        public OLVColumn PrimarySortColumn
        {
            get { return LastSortColumn; }
            set { LastSortColumn = value; }
        }

        /// <summary>Orders rows that LastSortColumn leaves equal.</summary>
        public OLVColumn SecondarySortColumn { get; set; }
        public SortOrder SecondarySortOrder { get; set; }

        /// <summary>Rows are put into groups by the sort column's group keys.</summary>
        public new bool ShowGroups
        {
            get { return showGroups; }
            set { showGroups = value; base.ShowGroups = value; }
        }

        /// <summary>The list takes drops, asking CanDrop and telling Dropped.</summary>
        public bool IsSimpleDropSink
        {
            get { return isSimpleDropSink; }
            set
            {
                isSimpleDropSink = value;
                if (value)
                    AllowDrop = true;
            }
        }

        /// <summary>
        /// The callers' small images. Without one, the list keeps an empty image list of its own in
        /// the ListView's SmallImageList, only to give the rows RowHeight; it is not shown here.
        /// </summary>
        public new ImageList SmallImageList
        {
            get
            {
                ImageList list = base.SmallImageList;
                return list == rowHeightImages ? null : list;
            }
            set
            {
                base.SmallImageList = value;
                ApplyRowHeight();
            }
        }

        /// <summary>Height of a row in pixels, when no SmallImageList sets it.</summary>
        public int RowHeight
        {
            get { return rowHeight; }
            set { rowHeight = value; ApplyRowHeight(); }
        }

        /// <summary>Only the objects it accepts are shown; null shows all.</summary>
        public IModelFilter ModelFilter
        {
            get { return modelFilter; }
            set { modelFilter = value; BuildList(true); }
        }

        /// <summary>Draws the text of every cell; null draws plain text.</summary>
        public BaseRenderer DefaultRenderer
        {
            get { return defaultRenderer; }
            set { defaultRenderer = value; Invalidate(); }
        }

        /// <summary>Shown over the list while it has no rows.</summary>
        public string EmptyListMsg
        {
            get { return emptyListMsg; }
            set { emptyListMsg = value; UpdateOverlays(); }
        }

        public Font EmptyListMsgFont
        {
            get { return emptyListMsgFont; }
            set { emptyListMsgFont = value; UpdateOverlays(); }
        }

        /// <summary>OverlayText is shown over the list.</summary>
        public bool UseOverlays
        {
            get { return useOverlays; }
            set { useOverlays = value; UpdateOverlays(); }
        }

        public TextOverlay OverlayText { get; private set; }

        /// <summary>
        /// Kept for the callers. Cells are always drawn by this list (in Details view), since check
        /// boxes, images from ImageGetter, decorations and renderers need it.
        /// </summary>
        public new bool OwnerDraw { get; set; }

        /// <summary>Kept for the callers. Rows are always real ListViewItems here, so groups work in every list.</summary>
        public new bool VirtualMode { get; set; }

        /// <summary>A row's ToolTipText is the starting text of its cells' tooltips.</summary>
        public new bool ShowItemToolTips { get; set; }

        /// <summary>Index of the only selected row; -1 when none or several are selected. Setting -1 clears the selection.</summary>
        public int SelectedIndex
        {
            get { return SelectedIndices.Count == 1 ? SelectedIndices[0] : -1; }
            set
            {
                if (InvokeIfNeeded(() => SelectedIndex = value))
                    return;
                foreach (ListViewItem item in SelectedItems.Cast<ListViewItem>().ToList())
                {
                    if (item.Index != value)
                        item.Selected = false;
                }
                if (value >= 0 && value < Items.Count)
                {
                    Items[value].Selected = true;
                    Items[value].Focused = true;
                }
            }
        }

        /// <summary>The model of the only selected row; null when none or several are selected.</summary>
        public object SelectedObject
        {
            get
            {
                OLVListItem item = SelectedIndices.Count == 1 ? Items[SelectedIndices[0]] as OLVListItem : null;
                return item == null ? null : item.RowObject;
            }
        }

        /// <summary>The models of the selected rows, in the order shown; a new list each time.</summary>
        public IList SelectedObjects
        {
            get
            {
                ArrayList list = new ArrayList();
                foreach (int index in SelectedIndices.Cast<int>().OrderBy(i => i))
                {
                    OLVListItem item = Items[index] as OLVListItem;
                    if (item != null)
                        list.Add(item.RowObject);
                }
                return list;
            }
        }

        internal IEnumerable<OLVColumn> ShownColumns
        {
            get { return Columns.OfType<OLVColumn>(); }
        }

        #endregion

        #region Objects

        /// <summary>Shows these objects, keeping the selection of those still present.</summary>
        public void SetObjects(IEnumerable collection)
        {
            if (InvokeIfNeeded(() => SetObjects(collection)))
                return;
            source = collection;
            objects.Clear();
            if (collection != null)
                objects.AddRange(collection.Cast<object>());
            BuildList(true);
        }

        /// <summary>Reads the row of this object again (texts, images, formatting); may be called from any thread.</summary>
        public void RefreshObject(object modelObject)
        {
            RefreshObjects(new object[] { modelObject });
        }

        private void RefreshObjects(IList modelObjects)
        {
            if (InvokeIfNeeded(() => RefreshObjects(modelObjects)))
                return;
            foreach (object model in modelObjects)
            {
                OLVListItem item = FindItem(model);
                if (item == null)
                    continue;
                FillItem(item, item.Index);
                if (IsHandleCreated)
                    Invalidate(item.Bounds);
            }
        }

        public void BuildList()
        {
            BuildList(true);
        }

        /// <summary>
        /// Makes the rows again from the objects: filtered by ModelFilter, sorted by LastSortColumn
        /// (then SecondarySortColumn) and, with ShowGroups, grouped. shouldPreserveState keeps the
        /// selected objects selected and the top row on top.
        /// </summary>
        public void BuildList(bool shouldPreserveState)
        {
            if (InvokeIfNeeded(() => BuildList(shouldPreserveState)))
                return;
            if (source != null)
            {
                objects.Clear();
                objects.AddRange(source.Cast<object>());
            }
            RebuildColumns();
            IList previousSelection = shouldPreserveState ? SelectedObjects : new ArrayList();
            OLVListItem previousTop = shouldPreserveState ? GetTopItem() : null;
            int previousTopIndex = previousTop == null ? 0 : previousTop.Index;

            List<object> rows = objects.Where(o => modelFilter == null || modelFilter.Filter(o)).ToList();
            List<OLVListItem> made = new List<OLVListItem>();
            BeginUpdate();
            try
            {
                Items.Clear();
                Groups.Clear();
                itemOfModel.Clear();
                base.ShowGroups = showGroups;
                OLVColumn groupColumn = LastSortColumn ?? AllColumns.FirstOrDefault();
                if (showGroups && groupColumn != null)
                {
                    MakeGroupedItems(rows, groupColumn, made);
                }
                else
                {
                    SortRows(rows, LastSortColumn, lastSortOrder, SecondarySortColumn, SecondarySortOrder);
                    foreach (object model in rows)
                    {
                        OLVListItem item = new OLVListItem(model);
                        FillItem(item, made.Count);
                        made.Add(item);
                    }
                }
                Items.AddRange(made.ToArray());
                foreach (OLVListItem item in made)
                {
                    if (!itemOfModel.ContainsKey(item.RowObject))
                        itemOfModel[item.RowObject] = item;
                }
                foreach (object model in previousSelection)
                {
                    OLVListItem item = FindItem(model);
                    if (item != null)
                        item.Selected = true;
                }
            }
            finally
            {
                EndUpdate();
            }
            // The list stays scrolled to the same row position.
            if (previousTopIndex > 0 && Items.Count > 0)
            {
                ListViewItem top = Items[Math.Min(previousTopIndex, Items.Count - 1)];
                try
                {
                    TopItem = top;
                }
                catch (Exception)
                {
                    top.EnsureVisible();
                }
            }
            ApplyRowHeight();
            UpdateOverlays();
        }

        private void MakeGroupedItems(List<object> rows, OLVColumn groupColumn, List<OLVListItem> made)
        {
            SortOrder groupOrder = lastSortOrder == SortOrder.None ? SortOrder.Ascending : lastSortOrder;
            OLVColumn itemColumn = SortGroupItemsByPrimaryColumn ? (GetColumn(0) ?? groupColumn) : groupColumn;
            GroupingParameters parameters = new GroupingParameters(groupColumn, groupOrder,
                itemColumn, groupOrder, SecondarySortColumn, SecondarySortOrder);
            OnBeforeCreatingGroups(new CreateGroupsEventArgs(parameters));

            List<object> keys = new List<object>();
            Dictionary<object, List<object>> members = new Dictionary<object, List<object>>();
            object nullKey = new object();
            foreach (object model in rows)
            {
                object key = SafeGroupKey(parameters.GroupByColumn, model) ?? nullKey;
                List<object> list;
                if (!members.TryGetValue(key, out list))
                {
                    list = new List<object>();
                    members[key] = list;
                    keys.Add(key);
                }
                list.Add(model);
            }
            int sign = parameters.GroupByOrder == SortOrder.Descending ? -1 : 1;
            keys = keys.Select((k, i) => new KeyValuePair<object, int>(k, i))
                .OrderBy(p => p, Comparer<KeyValuePair<object, int>>.Create((a, b) =>
                {
                    int c = CompareValues(a.Key == nullKey ? null : a.Key, b.Key == nullKey ? null : b.Key) * sign;
                    return c != 0 ? c : a.Value.CompareTo(b.Value);
                }))
                .Select(p => p.Key).ToList();

            foreach (object key in keys)
            {
                List<object> list = members[key];
                SortRows(list, parameters.SortItemsByColumn, parameters.SortItemsOrder,
                    parameters.SecondarySort, parameters.SecondarySortOrder);
                string title = parameters.GroupByColumn.GetGroupTitle(key == nullKey ? null : key);
                if (ShowItemCountOnGroups)
                    title = string.Format("{0} ({1})", title, list.Count);
                ListViewGroup group = new ListViewGroup(title);
                Groups.Add(group);
                foreach (object model in list)
                {
                    OLVListItem item = new OLVListItem(model);
                    FillItem(item, made.Count);
                    item.Group = group;
                    made.Add(item);
                }
            }
        }

        /// <summary>Fills a row's cells from its model and formats it: alternating colour, RowFormatter, FormatRow, FormatCell.</summary>
        private void FillItem(OLVListItem item, int rowIndex)
        {
            object model = item.RowObject;
            item.SubItems.Clear();
            int count = Math.Max(1, Columns.Count);
            for (int i = 0; i < count; i++)
            {
                OLVColumn column = GetColumn(i);
                OLVListSubItem sub = new OLVListSubItem(column == null ? Convert.ToString(model) : column.GetStringValue(model));
                if (column != null && (i == 0 || ShowImagesOnSubItems))
                    sub.ImageSelector = column.GetImage(model);
                if (i > 0)
                    item.SubItems.Add(sub);
                else if (item.SubItems.Count == 0)
                    item.SubItems.Add(sub);
                else
                    item.SubItems[0] = sub;
            }
            object selector = ((OLVListSubItem)item.SubItems[0]).ImageSelector;
            if (selector is int)
                item.ImageIndex = (int)selector;
            else if (selector is string)
                item.ImageKey = (string)selector;

            item.UseItemStyleForSubItems = true;
            item.Font = Font;
            item.ForeColor = ForeColor;
            item.BackColor = UseAlternatingBackColors && rowIndex % 2 == 1 && !AlternateRowBackColor.IsEmpty
                ? AlternateRowBackColor : BackColor;
            if (RowFormatter != null)
                RowFormatter(item);
            OnFormatRow(new FormatRowEventArgs(item, rowIndex));
            if (UseCellFormatEvents)
            {
                item.UseItemStyleForSubItems = false;
                for (int i = 1; i < item.SubItems.Count; i++)
                {
                    item.SubItems[i].BackColor = item.BackColor;
                    item.SubItems[i].ForeColor = item.ForeColor;
                    item.SubItems[i].Font = item.Font;
                }
                for (int i = 0; i < item.SubItems.Count; i++)
                    OnFormatCell(new FormatCellEventArgs(item, rowIndex, GetColumn(i), (OLVListSubItem)item.SubItems[i]));
            }
        }

        private OLVListItem FindItem(object model)
        {
            if (model == null)
                return null;
            OLVListItem item;
            if (itemOfModel.TryGetValue(model, out item))
                return item;
            return Items.OfType<OLVListItem>().FirstOrDefault(i => Equals(i.RowObject, model));
        }

        private OLVListItem GetTopItem()
        {
            if (Items.Count == 0 || View != View.Details)
                return null;
            try
            {
                return TopItem as OLVListItem;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        #region Selection

        /// <summary>Selects the row of this object only.</summary>
        public void SelectObject(object modelObject)
        {
            SelectObjects(new object[] { modelObject });
        }

        /// <summary>Selects the rows of these objects only; the first gets the focus.</summary>
        public void SelectObjects(IList modelObjects)
        {
            if (InvokeIfNeeded(() => SelectObjects(modelObjects)))
                return;
            HashSet<OLVListItem> wanted = new HashSet<OLVListItem>();
            OLVListItem first = null;
            foreach (object model in modelObjects)
            {
                OLVListItem item = FindItem(model);
                if (item == null)
                    continue;
                wanted.Add(item);
                if (first == null)
                    first = item;
            }
            foreach (ListViewItem item in SelectedItems.Cast<ListViewItem>().ToList())
            {
                if (!wanted.Contains(item as OLVListItem))
                    item.Selected = false;
            }
            foreach (OLVListItem item in wanted)
                item.Selected = true;
            if (first != null)
                first.Focused = true;
        }

        public void SelectAll()
        {
            if (InvokeIfNeeded(SelectAll))
                return;
            BeginUpdate();
            try
            {
                foreach (ListViewItem item in Items)
                    item.Selected = true;
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>Scrolls the row of this object into view.</summary>
        public void EnsureModelVisible(object modelObject)
        {
            if (InvokeIfNeeded(() => EnsureModelVisible(modelObject)))
                return;
            OLVListItem item = FindItem(modelObject);
            if (item != null)
                item.EnsureVisible();
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (selectionChangedPending)
                return;
            selectionChangedPending = true;
            if (IsHandleCreated)
                BeginInvoke(new Action(RaiseSelectionChanged));
            else
                RaiseSelectionChanged();
        }

        private void RaiseSelectionChanged()
        {
            selectionChangedPending = false;
            EventHandler handler = SelectionChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #endregion

        #region Sorting

        /// <summary>Sorts (and groups) the rows by this column.</summary>
        public void Sort(OLVColumn columnToSort, SortOrder order)
        {
            if (InvokeIfNeeded(() => Sort(columnToSort, order)))
                return;
            LastSortColumn = columnToSort;
            lastSortOrder = order;
            BuildList(true);
            OnAfterSorting(new AfterSortingEventArgs());
        }

        /// <summary>A click on a sortable column's header sorts by it, ascending first, then the other way on each click.</summary>
        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            base.OnColumnClick(e);
            OLVColumn column = GetColumn(e.Column);
            if (column == null || !column.Sortable)
                return;
            SortOrder order = column == LastSortColumn && lastSortOrder == SortOrder.Ascending
                ? SortOrder.Descending : SortOrder.Ascending;
            Sort(column, order);
        }

        private static void SortRows(List<object> rows, OLVColumn first, SortOrder firstOrder, OLVColumn second, SortOrder secondOrder)
        {
            bool useFirst = first != null && firstOrder != SortOrder.None;
            bool useSecond = second != null && secondOrder != SortOrder.None;
            if (!useFirst && !useSecond)
                return;
            int firstSign = firstOrder == SortOrder.Descending ? -1 : 1;
            int secondSign = secondOrder == SortOrder.Descending ? -1 : 1;
            var keyed = rows.Select((model, index) => new
            {
                Model = model,
                Index = index,
                First = useFirst ? SafeValue(first, model) : null,
                Second = useSecond ? SafeValue(second, model) : null
            }).ToList();
            keyed.Sort((a, b) =>
            {
                int c = useFirst ? CompareValues(a.First, b.First) * firstSign : 0;
                if (c == 0 && useSecond)
                    c = CompareValues(a.Second, b.Second) * secondSign;
                return c != 0 ? c : a.Index.CompareTo(b.Index);
            });
            rows.Clear();
            rows.AddRange(keyed.Select(k => k.Model));
        }

        private static object SafeValue(OLVColumn column, object model)
        {
            try
            {
                return column.GetValue(model);
            }
            catch (MissingMemberException)
            {
                return null;
            }
        }

        private static object SafeGroupKey(OLVColumn column, object model)
        {
            try
            {
                return column.GetGroupKey(model);
            }
            catch (MissingMemberException)
            {
                return null;
            }
        }

        /// <summary>Nulls first; values of one comparable type by their order; numbers by value; the rest by text.</summary>
        internal static int CompareValues(object x, object y)
        {
            if (x == null)
                return y == null ? 0 : -1;
            if (y == null)
                return 1;
            if (x is string && y is string)
                return string.Compare((string)x, (string)y, StringComparison.CurrentCulture);
            if (x.GetType() == y.GetType() && x is IComparable)
                return ((IComparable)x).CompareTo(y);
            if (IsNumber(x) && IsNumber(y))
                return Convert.ToDouble(x).CompareTo(Convert.ToDouble(y));
            return string.Compare(Convert.ToString(x), Convert.ToString(y), StringComparison.CurrentCulture);
        }

        private static bool IsNumber(object o)
        {
            return o is sbyte || o is byte || o is short || o is ushort || o is int || o is uint
                || o is long || o is ulong || o is float || o is double || o is decimal;
        }

        #endregion

        #region Columns

        internal OLVColumn GetColumn(int index)
        {
            return index >= 0 && index < Columns.Count ? Columns[index] as OLVColumn : null;
        }

        /// <summary>Puts the visible columns of AllColumns into Columns when the set shown differs.</summary>
        private void RebuildColumns()
        {
            foreach (ColumnHeader header in Columns)
            {
                OLVColumn column = header as OLVColumn;
                if (column != null && !AllColumns.Contains(column))
                    AllColumns.Add(column);
            }
            List<OLVColumn> wanted = AllColumns.Where(c => c.IsVisible).ToList();
            List<ColumnHeader> shown = Columns.Cast<ColumnHeader>().ToList();
            if (wanted.Count == shown.Count && wanted.All(c => shown.Contains(c)))
                return;
            Columns.Clear();
            Columns.AddRange(wanted.ToArray());
        }

        protected override void OnColumnWidthChanged(ColumnWidthChangedEventArgs e)
        {
            base.OnColumnWidthChanged(e);
            if (adjustingWidths)
                return;
            adjustingWidths = true;
            try
            {
                OLVColumn column = GetColumn(e.ColumnIndex);
                if (column != null)
                {
                    int width = ClampWidth(column, column.Width);
                    if (width != column.Width)
                        column.Width = width;
                }
                FillFreeSpace();
            }
            finally
            {
                adjustingWidths = false;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (!adjustingWidths)
            {
                adjustingWidths = true;
                try
                {
                    FillFreeSpace();
                }
                finally
                {
                    adjustingWidths = false;
                }
            }
            UpdateOverlays();
        }

        private static int ClampWidth(OLVColumn column, int width)
        {
            if (column.MinimumWidth >= 0 && width < column.MinimumWidth)
                width = column.MinimumWidth;
            if (column.MaximumWidth >= 0 && width > column.MaximumWidth)
                width = column.MaximumWidth;
            return width;
        }

        /// <summary>Gives the columns with FillsFreeSpace the width the others leave.</summary>
        private void FillFreeSpace()
        {
            List<OLVColumn> fillers = ShownColumns.Where(c => c.FillsFreeSpace).ToList();
            if (fillers.Count == 0)
                return;
            int others = Columns.Cast<ColumnHeader>().Where(c => !fillers.Contains(c)).Sum(c => c.Width);
            int free = ClientSize.Width - others - SystemInformation.VerticalScrollBarWidth;
            int each = Math.Max(20, free / fillers.Count);
            foreach (OLVColumn column in fillers)
            {
                int width = ClampWidth(column, each);
                if (column.Width != width)
                    column.Width = width;
            }
        }

        private void ApplyRowHeight()
        {
            if (rowHeight <= 0 || (base.SmallImageList != null && base.SmallImageList != rowHeightImages))
                return;
            if (rowHeightImages == null || rowHeightImages.ImageSize.Height != Math.Min(rowHeight, 256))
            {
                rowHeightImages = new ImageList();
                rowHeightImages.ImageSize = new Size(1, Math.Min(rowHeight, 256));
            }
            if (base.SmallImageList != rowHeightImages)
                base.SmallImageList = rowHeightImages;
        }

        // The designers wrap their settings in BeginInit/EndInit; the shown columns and the row
        // height are settled once all are set.
        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
            RebuildColumns();
            ApplyRowHeight();
        }

        #endregion

        #region State

        private const int StateMagic = 0x53564C4F; // "OLVS"
        private const int StateVersion = 1;

        /// <summary>The column layout (shown, width, order), the sort and the grouping, as bytes for RestoreState.</summary>
        public byte[] SaveState()
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(StateMagic);
                writer.Write(StateVersion);
                writer.Write(AllColumns.Count);
                foreach (OLVColumn column in AllColumns)
                {
                    bool shown = column.ListView == this;
                    writer.Write(column.IsVisible);
                    writer.Write(column.Width);
                    writer.Write(shown ? column.DisplayIndex : -1);
                }
                writer.Write(AllColumns.IndexOf(LastSortColumn));
                writer.Write((int)lastSortOrder);
                writer.Write(showGroups);
                writer.Write((int)View);
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>Applies what SaveState saved; false (and no change) when the bytes are not a state of these columns.</summary>
        public bool RestoreState(byte[] state)
        {
            if (state == null)
                return false;
            int count, sortIndex, sortOrder, view;
            bool groups;
            bool[] visible;
            int[] widths, displayIndexes;
            try
            {
                using (BinaryReader reader = new BinaryReader(new MemoryStream(state)))
                {
                    if (reader.ReadInt32() != StateMagic || reader.ReadInt32() != StateVersion)
                        return false;
                    count = reader.ReadInt32();
                    if (count != AllColumns.Count)
                        return false;
                    visible = new bool[count];
                    widths = new int[count];
                    displayIndexes = new int[count];
                    for (int i = 0; i < count; i++)
                    {
                        visible[i] = reader.ReadBoolean();
                        widths[i] = reader.ReadInt32();
                        displayIndexes[i] = reader.ReadInt32();
                    }
                    sortIndex = reader.ReadInt32();
                    sortOrder = reader.ReadInt32();
                    groups = reader.ReadBoolean();
                    view = reader.ReadInt32();
                }
            }
            catch (EndOfStreamException)
            {
                return false;
            }
            if (InvokeIfNeeded(() => RestoreState(state)))
                return true;

            for (int i = 0; i < count; i++)
                AllColumns[i].IsVisible = visible[i];
            RebuildColumns();
            for (int i = 0; i < count; i++)
                AllColumns[i].Width = widths[i];
            foreach (int i in Enumerable.Range(0, count).Where(i => displayIndexes[i] >= 0 && AllColumns[i].ListView == this)
                .OrderBy(i => displayIndexes[i]))
            {
                if (displayIndexes[i] < Columns.Count)
                    AllColumns[i].DisplayIndex = displayIndexes[i];
            }
            LastSortColumn = sortIndex >= 0 && sortIndex < count ? AllColumns[sortIndex] : null;
            lastSortOrder = (SortOrder)sortOrder;
            ShowGroups = groups;
            if (Enum.IsDefined(typeof(View), view))
                View = (View)view;
            BuildList(true);
            return true;
        }

        #endregion

        #region Drawing

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawBackground();
            OLVColumn column = e.Header as OLVColumn;
            Rectangle r = Rectangle.Inflate(e.Bounds, -4, 0);
            Image image = null;
            if (column != null && !string.IsNullOrEmpty(column.HeaderImageKey) && SmallImageList != null
                && SmallImageList.Images.ContainsKey(column.HeaderImageKey))
                image = SmallImageList.Images[column.HeaderImageKey];
            bool showText = column == null || column.ShowTextInHeader || image == null;
            HorizontalAlignment align = column != null && column.HeaderTextAlign.HasValue
                ? column.HeaderTextAlign.Value : e.Header.TextAlign;
            if (image != null)
            {
                Size size = FitSize(image.Size, r.Height - 2);
                Rectangle ir = showText
                    ? new Rectangle(r.X, r.Y + (r.Height - size.Height) / 2, size.Width, size.Height)
                    : ImageDecoration.Align(r, size, AlignmentOf(align));
                e.Graphics.DrawImage(image, ir);
                if (showText)
                {
                    r.X += size.Width + 3;
                    r.Width -= size.Width + 3;
                }
            }
            if (column != null && column == LastSortColumn && lastSortOrder != SortOrder.None)
            {
                DrawSortMark(e.Graphics, new Rectangle(e.Bounds.Right - 12, e.Bounds.Y, 9, e.Bounds.Height), lastSortOrder);
                r.Width -= 12;
            }
            if (showText)
            {
                using (StringFormat format = MakeFormat(align))
                using (SolidBrush brush = new SolidBrush(e.ForeColor.IsEmpty ? ForeColor : e.ForeColor))
                    e.Graphics.DrawString(e.Header.Text, e.Font ?? Font, brush, r, format);
            }
        }

        private static void DrawSortMark(Graphics g, Rectangle r, SortOrder order)
        {
            int midY = r.Y + r.Height / 2;
            Point[] points = order == SortOrder.Ascending
                ? new[] { new Point(r.X, midY + 2), new Point(r.X + 8, midY + 2), new Point(r.X + 4, midY - 2) }
                : new[] { new Point(r.X, midY - 2), new Point(r.X + 8, midY - 2), new Point(r.X + 4, midY + 2) };
            g.FillPolygon(SystemBrushes.ControlDark, points);
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            // In Details view the cells are drawn one by one in OnDrawSubItem.
            if (View != View.Details)
                e.DrawDefault = true;
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            OLVListItem item = e.Item as OLVListItem;
            OLVColumn column = e.Header as OLVColumn;
            if (item == null || column == null || e.SubItem == null)
            {
                e.DrawDefault = true;
                return;
            }
            Graphics g = e.Graphics;
            Rectangle cell = e.Bounds;
            OLVListSubItem sub = e.SubItem as OLVListSubItem;
            bool styleOfItem = item.UseItemStyleForSubItems;
            Color back = styleOfItem ? item.BackColor : e.SubItem.BackColor;
            Color fore = styleOfItem ? item.ForeColor : e.SubItem.ForeColor;
            Font font = (styleOfItem ? item.Font : e.SubItem.Font) ?? Font;
            bool selected = item.Selected && (FullRowSelect || e.ColumnIndex == 0) && (Focused || !HideSelection);
            if (selected)
            {
                back = SystemColors.Highlight;
                fore = SystemColors.HighlightText;
            }
            using (SolidBrush brush = new SolidBrush(back.IsEmpty ? BackColor : back))
                g.FillRectangle(brush, cell);

            Rectangle content = Rectangle.Inflate(cell, -2, 0);
            if (column.CheckBoxes)
            {
                int side = Math.Min(13, cell.Height - 2);
                Size boxSize = new Size(side, side);
                Rectangle box = column.TextAlign == HorizontalAlignment.Center
                    ? ImageDecoration.Align(content, boxSize, ContentAlignment.MiddleCenter)
                    : column.TextAlign == HorizontalAlignment.Right
                        ? ImageDecoration.Align(content, boxSize, ContentAlignment.MiddleRight)
                        : ImageDecoration.Align(content, boxSize, ContentAlignment.MiddleLeft);
                bool isChecked = AsBool(SafeValue(column, item.RowObject));
                ControlPaint.DrawCheckBox(g, box, ButtonState.Flat | (isChecked ? ButtonState.Checked : ButtonState.Normal));
            }
            else
            {
                Image image = sub == null ? null : ResolveImage(sub.ImageSelector);
                if (image != null)
                {
                    Size size = SmallImageList != null
                        ? FitSize(SmallImageList.ImageSize, cell.Height)
                        : FitSize(image.Size, Math.Min(16, cell.Height));
                    g.DrawImage(image, new Rectangle(content.X, cell.Y + (cell.Height - size.Height) / 2, size.Width, size.Height));
                    content.X += size.Width + 2;
                    content.Width -= size.Width + 2;
                }
                using (StringFormat format = MakeFormat(column.TextAlign))
                {
                    if (defaultRenderer != null)
                        defaultRenderer.DrawText(g, content, e.SubItem.Text, font, fore, format);
                    else
                        using (SolidBrush brush = new SolidBrush(fore.IsEmpty ? ForeColor : fore))
                            g.DrawString(e.SubItem.Text, font, brush, content, format);
                }
            }
            if (sub != null && sub.Decoration != null)
                sub.Decoration.Draw(g, cell);
        }

        private Image ResolveImage(object selector)
        {
            if (selector == null)
                return null;
            Image image = selector as Image;
            if (image != null)
                return image;
            ImageList images = SmallImageList;
            if (images == null)
                return null;
            if (selector is int)
            {
                int index = (int)selector;
                return index >= 0 && index < images.Images.Count ? images.Images[index] : null;
            }
            string key = selector as string;
            return key != null && images.Images.ContainsKey(key) ? images.Images[key] : null;
        }

        private static Size FitSize(Size size, int maxHeight)
        {
            if (size.Height <= maxHeight || size.Height == 0)
                return size;
            return new Size(Math.Max(1, size.Width * maxHeight / size.Height), maxHeight);
        }

        private static StringFormat MakeFormat(HorizontalAlignment align)
        {
            StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
            format.LineAlignment = StringAlignment.Center;
            format.Trimming = StringTrimming.EllipsisCharacter;
            format.Alignment = align == HorizontalAlignment.Center ? StringAlignment.Center
                : align == HorizontalAlignment.Right ? StringAlignment.Far : StringAlignment.Near;
            return format;
        }

        private static ContentAlignment AlignmentOf(HorizontalAlignment align)
        {
            return align == HorizontalAlignment.Center ? ContentAlignment.MiddleCenter
                : align == HorizontalAlignment.Right ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft;
        }

        private static bool AsBool(object value)
        {
            if (value == null)
                return false;
            if (value is bool)
                return (bool)value;
            try
            {
                return Convert.ToBoolean(value);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Shows EmptyListMsg while the list has no rows, and OverlayText while UseOverlays is set.</summary>
        internal void UpdateOverlays()
        {
            bool showEmpty = Items.Count == 0 && !string.IsNullOrEmpty(emptyListMsg);
            if (showEmpty)
            {
                if (emptyLabel == null)
                    emptyLabel = MakeOverlayLabel();
                emptyLabel.Text = emptyListMsg;
                emptyLabel.Font = emptyListMsgFont ?? Font;
                emptyLabel.BackColor = BackColor;
                emptyLabel.ContextMenuStrip = ContextMenuStrip;
                Size size = emptyLabel.PreferredSize;
                int top = View == View.Details ? Font.Height + 12 : 8;
                emptyLabel.Bounds = new Rectangle(Math.Max(0, (ClientSize.Width - size.Width) / 2), top,
                    Math.Min(size.Width, ClientSize.Width), size.Height);
                emptyLabel.Visible = true;
                emptyLabel.BringToFront();
            }
            else if (emptyLabel != null)
            {
                emptyLabel.Visible = false;
            }

            bool showOverlay = useOverlays && OverlayText != null && !string.IsNullOrEmpty(OverlayText.Text);
            if (showOverlay)
            {
                if (overlayLabel == null)
                    overlayLabel = MakeOverlayLabel();
                overlayLabel.Text = OverlayText.Text;
                overlayLabel.Font = Font;
                overlayLabel.BackColor = BackColor;
                overlayLabel.ContextMenuStrip = ContextMenuStrip;
                Size size = overlayLabel.PreferredSize;
                overlayLabel.Bounds = new Rectangle(Math.Max(0, ClientSize.Width - size.Width - SystemInformation.VerticalScrollBarWidth - 4),
                    Math.Max(0, ClientSize.Height - size.Height - SystemInformation.HorizontalScrollBarHeight - 4), size.Width, size.Height);
                overlayLabel.Visible = true;
                overlayLabel.BringToFront();
            }
            else if (overlayLabel != null)
            {
                overlayLabel.Visible = false;
            }
        }

        private Label MakeOverlayLabel()
        {
            Label label = new Label();
            label.AutoSize = false;
            label.ForeColor = SystemColors.GrayText;
            label.TextAlign = ContentAlignment.MiddleCenter;
            // Drags over the label act on the list (UpdateOverlays gives it the list's menu).
            label.AllowDrop = true;
            label.DragEnter += (s, e) => OnDragEnter(e);
            label.DragOver += (s, e) => OnDragOver(e);
            label.DragLeave += (s, e) => OnDragLeave(e);
            label.DragDrop += (s, e) => OnDragDrop(e);
            Controls.Add(label);
            return label;
        }

        #endregion

        #region Mouse, check boxes and tooltips

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            HideTip();
            if (e.Button != MouseButtons.Left)
                return;
            OLVListItem item;
            OLVColumn column;
            if (!HitCell(e.Location, out item, out column) || !column.CheckBoxes || !column.IsEditable || !column.CanPutValue)
                return;
            // A click on a check box cell writes the flipped value back to the model.
            column.PutValue(item.RowObject, !AsBool(SafeValue(column, item.RowObject)));
            RefreshObject(item.RowObject);
        }

        private bool HitCell(Point p, out OLVListItem item, out OLVColumn column)
        {
            ListViewHitTestInfo hit = HitTest(p);
            item = hit.Item as OLVListItem;
            column = null;
            if (item == null || hit.SubItem == null)
                return false;
            column = GetColumn(item.SubItems.IndexOf(hit.SubItem));
            return column != null;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            ListViewHitTestInfo hit = HitTest(e.Location);
            OLVListItem item = hit.Item as OLVListItem;
            int columnIndex = item != null && hit.SubItem != null ? item.SubItems.IndexOf(hit.SubItem) : -1;
            if (item == tipItem && columnIndex == tipColumn)
                return;
            tipItem = item;
            tipColumn = columnIndex;
            HideTip();
            if (item == null)
                return;
            string text = ShowItemToolTips && !string.IsNullOrEmpty(item.ToolTipText) ? item.ToolTipText : null;
            ToolTipShowingEventArgs args = new ToolTipShowingEventArgs(item, GetColumn(columnIndex), text);
            OnCellToolTipShowing(args);
            if (!string.IsNullOrEmpty(args.Text))
                StartTip(this, new Point(e.X + 12, e.Y + 20), args.Text, args.Title, args.ForeColor);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            tipItem = null;
            tipColumn = -1;
            HideTip();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            HookHeader();
            UpdateOverlays();
        }

        /// <summary>
        /// Column ToolTipText shows over the header. Mono's ListView draws its header in a child
        /// control of its own (field header_control), whose mouse moves are watched here.
        /// </summary>
        private void HookHeader()
        {
            if (headerControl != null)
                return;
            FieldInfo field = typeof(ListView).GetField("header_control", BindingFlags.NonPublic | BindingFlags.Instance);
            headerControl = field == null ? null : field.GetValue(this) as Control;
            if (headerControl == null)
                return;
            headerControl.MouseMove += (s, e) =>
            {
                OLVColumn column = HeaderColumnAt(e.X);
                if (column == tipHeader)
                    return;
                tipHeader = column;
                HideTip();
                if (column != null && !string.IsNullOrEmpty(column.ToolTipText))
                    StartTip(headerControl, new Point(e.X + 12, e.Y + 20), column.ToolTipText, null, Color.Empty);
            };
            headerControl.MouseLeave += (s, e) =>
            {
                tipHeader = null;
                HideTip();
            };
            headerControl.MouseDown += (s, e) => HideTip();
        }

        private OLVColumn HeaderColumnAt(int x)
        {
            int left = 0;
            foreach (ColumnHeader header in Columns.Cast<ColumnHeader>().OrderBy(h => h.DisplayIndex))
            {
                if (x >= left && x < left + header.Width)
                    return header as OLVColumn;
                left += header.Width;
            }
            return null;
        }

        private void StartTip(Control control, Point location, string text, string title, Color foreColor)
        {
            tipControl = control;
            tipLocation = location;
            tipText = text;
            tipTitle = title;
            tipForeColor = foreColor;
            tipTimer.Interval = Math.Max(1, CellToolTip.InitialDelay);
            tipTimer.Start();
        }

        private void TipTimer_Tick(object sender, EventArgs e)
        {
            tipTimer.Stop();
            if (tipControl == null || tipText == null || !tipControl.IsHandleCreated)
                return;
            CellToolTip.ToolTipTitle = tipTitle ?? "";
            CellToolTip.ForeColor = tipForeColor.IsEmpty ? defaultTipForeColor : tipForeColor;
            CellToolTip.Show(tipText, tipControl, tipLocation, Math.Max(1, CellToolTip.AutoPopDelay));
        }

        private void HideTip()
        {
            tipTimer.Stop();
            if (tipControl != null && tipControl.IsHandleCreated)
                CellToolTip.Hide(tipControl);
            tipControl = null;
            tipText = null;
        }

        #endregion

        #region Drag and drop

        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            base.OnItemDrag(e);
            if (DragSource == null || e.Button != MouseButtons.Left)
                return;
            object data = DragSource.StartDrag(this);
            if (data != null)
                DoDragDrop(data, DragSource.GetAllowedEffects(data));
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            if (isSimpleDropSink)
                AskCanDrop(drgevent);
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);
            if (isSimpleDropSink)
                AskCanDrop(drgevent);
        }

        protected override void OnDragLeave(EventArgs e)
        {
            base.OnDragLeave(e);
            lastDropArgs = null;
            ShowDropMessage(null, Point.Empty);
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            ShowDropMessage(null, Point.Empty);
            if (!isSimpleDropSink)
                return;
            OlvDropEventArgs args = lastDropArgs;
            lastDropArgs = null;
            if (args == null)
            {
                args = new OlvDropEventArgs(drgevent.Data, DragDropEffects.None);
                OnCanDrop(args);
            }
            args.DataObject = drgevent.Data;
            if (args.Effect != DragDropEffects.None)
                OnDropped(args);
        }

        private void AskCanDrop(DragEventArgs drgevent)
        {
            OlvDropEventArgs args = new OlvDropEventArgs(drgevent.Data, DragDropEffects.None);
            OnCanDrop(args);
            lastDropArgs = args;
            drgevent.Effect = OneEffect(args.Effect & drgevent.AllowedEffect);
            ShowDropMessage(args.InfoMessage, PointToClient(new Point(drgevent.X, drgevent.Y)));
        }

        /// <summary>The one effect the drag gets when the handler accepted several: copy before move before link.</summary>
        private static DragDropEffects OneEffect(DragDropEffects effects)
        {
            foreach (DragDropEffects one in new[] { DragDropEffects.Copy, DragDropEffects.Move, DragDropEffects.Link })
            {
                if ((effects & one) != 0)
                    return one;
            }
            return DragDropEffects.None;
        }

        private void ShowDropMessage(string message, Point location)
        {
            if (message == shownDropMessage)
                return;
            shownDropMessage = message;
            if (!IsHandleCreated)
                return;
            dropTip.Hide(this);
            if (!string.IsNullOrEmpty(message))
                dropTip.Show(message, this, location.X + 16, location.Y + 16);
        }

        #endregion

        #region Raising events

        private void OnCanDrop(OlvDropEventArgs args)
        {
            EventHandler<OlvDropEventArgs> handler = CanDrop;
            if (handler != null)
                handler(this, args);
        }

        private void OnDropped(OlvDropEventArgs args)
        {
            EventHandler<OlvDropEventArgs> handler = Dropped;
            if (handler != null)
                handler(this, args);
        }

        private void OnFormatRow(FormatRowEventArgs args)
        {
            EventHandler<FormatRowEventArgs> handler = FormatRow;
            if (handler != null)
                handler(this, args);
        }

        private void OnFormatCell(FormatCellEventArgs args)
        {
            EventHandler<FormatCellEventArgs> handler = FormatCell;
            if (handler != null)
                handler(this, args);
        }

        private void OnCellToolTipShowing(ToolTipShowingEventArgs args)
        {
            EventHandler<ToolTipShowingEventArgs> handler = CellToolTipShowing;
            if (handler != null)
                handler(this, args);
        }

        private void OnBeforeCreatingGroups(CreateGroupsEventArgs args)
        {
            EventHandler<CreateGroupsEventArgs> handler = BeforeCreatingGroups;
            if (handler != null)
                handler(this, args);
        }

        private void OnAfterSorting(AfterSortingEventArgs args)
        {
            EventHandler<AfterSortingEventArgs> handler = AfterSorting;
            if (handler != null)
                handler(this, args);
        }

        #endregion

        /// <summary>Runs the action on the list's thread when called from another; true when it did.</summary>
        private bool InvokeIfNeeded(Action action)
        {
            if (IsHandleCreated && InvokeRequired)
            {
                Invoke(action);
                return true;
            }
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                tipTimer.Dispose();
                CellToolTip.Dispose();
                dropTip.Dispose();
            }
            base.Dispose(disposing);
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }

    /// <summary>The same list as ObjectListView. (The original makes its rows on demand; here every row is an item.)</summary>
    public class FastObjectListView : ObjectListView
    {
    }

    /// <summary>An ObjectListView whose rows come from a data source (a list, or an IListSource such as a DataTable).</summary>
    public class DataListView : ObjectListView
    {
        private object dataSource;

        public object DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                IListSource source = value as IListSource;
                SetObjects(source != null ? source.GetList() : value as IEnumerable);
            }
        }
    }
}
