/*
 * Keeps a user-chosen list of files in an ObjectListView, with icons, state colours, grouping and
 * tooltips. Files come in through the browse dialog, drag-and-drop or outside callers, and go out
 * through the button, the Delete key or the context menu. The files themselves live in a list held
 * by the owner: adding goes through a FileSelectCtrl built around the list view, and deleting
 * edits owner.getFileList() and then asks the owner to rebuild. initFileSelectPanel must run
 * before the user touches the panel, since it wires the column getters and reads any saved layout.
 * changeLanguage can switch the UI thread's culture only after Load has recorded that thread.
 */
using BrightIdeasSoftware;
using DSLib.com.lanmeno.dslib.form.common.ctrl;
using DSLib.com.lanmeno.dslib.form.ctrl;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.common
{
    public class FileSelectPanel : UserControl
    {
        /// <summary>
        /// Used for logging, message boxes, resource images, localisation helpers and reaching the
        /// form owner. It is null until initFileSelectPanel runs.
        /// </summary>
        private DSFormLib dsLib;
        /// <summary>
        /// Supplies the file list that backs the rows, the form name for the state file, message
        /// text and sub-icon names by file type.
        /// </summary>
        private IFileSelectPanel owner;

        /// <summary>
        /// Maps a full path to an index in the system image list attached to fileListView, giving
        /// each file its shell icon.
        /// </summary>
        private SysImageListHelper helper;
        /// <summary>
        /// Stays null until Load fires, which is what changeLanguage checks before changing
        /// cultures.
        /// </summary>
        private Thread ownerThread = null;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        public System.Windows.Forms.Button deleteFileJB;
        public System.Windows.Forms.Button browseFileJB;
        private System.Windows.Forms.Panel panel2;
        public System.Windows.Forms.CheckBox isGroupJC;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel4;
        public BrightIdeasSoftware.FastObjectListView fileListView;
        public BrightIdeasSoftware.OLVColumn fileCol;
        private BrightIdeasSoftware.OLVColumn stateCol;
        private BrightIdeasSoftware.OLVColumn extCol;
        private BrightIdeasSoftware.OLVColumn dateCol;
        private BrightIdeasSoftware.OLVColumn sizeCol;
        private BrightIdeasSoftware.OLVColumn pathCol;
        public System.Windows.Forms.OpenFileDialog browseFileDialog;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        public System.Windows.Forms.ToolStripMenuItem selectAllMI;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        public System.Windows.Forms.ToolStripMenuItem deleteFileMI;
        private System.Windows.Forms.ToolStripMenuItem showMsgMI;

        public FileSelectPanel()
        {
            InitializeComponent();
            // Lets rows be dragged out of the list as files.
            fileListView.DragSource = new FileDragSource();
            // Built after InitializeComponent because it needs the list view to exist.
            helper = new SysImageListHelper(fileListView);
        }
        /// <summary>
        /// Must be called before the panel is used; the event handlers dereference dsLib and owner.
        /// </summary>
        public void initFileSelectPanel(DSFormLib lib,IFileSelectPanel o) {
            this.dsLib = lib;
            this.owner = o;
            // Delays are in milliseconds: the tooltip appears after 0.1 s and stays 5 s.
            this.fileListView.CellToolTip.AutoPopDelay = 5000;
            this.fileListView.CellToolTip.InitialDelay = 100;
            this.fileListView.CellToolTip.ReshowDelay = 5000;

            // Every row object is treated as IData here and in the getters below. RowFormatter
            // runs as each row is formatted, so the whole-row tooltip always matches that row's
            // current path.
            fileListView.RowFormatter = delegate (OLVListItem item)
            {
                item.ToolTipText = (item.RowObject as IData).fileInfo.FullName;
            };

            // The icon index comes from the system image list for the file's full path.
            fileCol.ImageGetter = delegate (object x) { return helper.GetImageIndex((x as IData).fileInfo.FullName); };
            // An AspectGetter takes priority over the column's AspectName, so this column shows
            // the shell's type description for the path rather than "getExt".
            extCol.AspectGetter = delegate (object x) { return ShellUtilities.GetFileType((x as IData).fileInfo.FullName); };

            // The group key is the first day of the month, so files written on 3 and 28 March
            // share one group. The title is formatted with the current culture.
            dateCol.GroupKeyGetter = delegate (object x) {
                DateTime d = (x as IData).fileInfo.LastWriteTime;
                return new DateTime(d.Year, d.Month, 1); };
            // Receives the first-of-month DateTime made by GroupKeyGetter. "MMMM yyyy" gives the
            // full month name and the four-digit year.
            dateCol.GroupKeyToTitleConverter = delegate (object x) { return ((DateTime)x).ToString("MMMM yyyy"); };
            sizeCol.AspectGetter = delegate (object x) {
                // FileInfo.Length throws if the file is gone. Zero is returned as a boxed long so
                // the converter's (long) unbox and the long groupies still work; a boxed int would
                // fail the cast.
                try { return (x as IData).fileInfo.Length; }
                catch { return (long)0; }
            };
            // Receives the value from the AspectGetter above. If it is not a boxed long, the cast
            // throws and the cell shows the text for zero bytes.
            sizeCol.AspectToStringConverter = delegate (object x) {
                try { return IData.sizeConvert((long)x); }
                catch { return IData.sizeConvert(0); } };
            // Groups by size thresholds in bytes, with one more title than limits. Under 1 is "0
            // Bytes", 1 up to 1 MiB is "KB", up to 1 GiB is "MB", and the rest "GB". A 500-byte
            // file lands in "KB" and a 2,000,000-byte file in "MB".
            sizeCol.MakeGroupies<long>(new long[] { 1, 1024 * 1024, 1024 * 1024 * 1024 }, new string[] { "0 Bytes", "KB", "MB", "GB" });

            // Set before RestoreState so a saved layout can override this default sort column.
            fileListView.LastSortColumn = stateCol;
            try {
                // The path is built from the owner's form name plus ".state", so each form keeps
                // its own layout file. Any failure in the lookup, the read or the restore is
                // logged, and initialisation returns normally.
                string configPath = dsLib.getFormOwner().getUserConfigPath(owner.getFormName() + ".state");
                if (File.Exists(configPath))
                {
                    FileStream fs = File.OpenRead(configPath);
                    byte[] data = new byte[fs.Length];
                    fs.Read(data, 0, (int)fs.Length);
                    fs.Close();
                    fileListView.RestoreState(data);
                    // Keeps the checkbox in step with the restored grouping. A change here fires
                    // isGroupJC_CheckedChanged, which rebuilds the list.
                    isGroupJC.Checked = fileListView.ShowGroups;
                }
            } catch (Exception e) {
                dsLib.logException(e);
            }
            
        }
        /// <summary>
        /// Uses dsLib, so initFileSelectPanel must have run first.
        /// </summary>
        public void changeLanguage(CultureInfo info) {
            // ownerThread is only set once Load has run. Before that, only the resources are
            // reapplied under the calling thread's culture.
            if (ownerThread != null) {
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }
            // ApplyResources looks up resources for the calling thread's CurrentUICulture. The
            // culture set above therefore takes effect only when this runs on the thread recorded
            // in Load.
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FileSelectPanel));
            resources.ApplyResources(this, "$this");
            dsLib.ApplyResouce(this, resources);
            dsLib.ApplyResouce(this.components, resources);
            // The columns and the dialog are applied by resource name one at a time, after the
            // control tree and the components container.
            resources.ApplyResources(this.stateCol, "stateCol");
            resources.ApplyResources(this.fileCol, "fileCol");
            resources.ApplyResources(this.extCol, "extCol");
            resources.ApplyResources(this.dateCol, "dateCol");
            resources.ApplyResources(this.sizeCol, "sizeCol");
            resources.ApplyResources(this.pathCol, "pathCol");
            resources.ApplyResources(this.browseFileDialog, "browseFileDialog");
            // Rebuilds while keeping state, so month titles, sizes and file types render in the
            // new culture.
            fileListView.BuildList(true);

        }
        /// <summary>
        /// Multiselect is on, so FileNames can hold several paths. They all go to a single
        /// FileSelectCtrl together with the list view. Cancelling adds nothing.
        /// </summary>
        private void browseFileJB_Click(object sender, EventArgs e)
        {
            if (browseFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                new FileSelectCtrl(owner.getIFileSelectOwner(),browseFileDialog.FileNames, fileListView).addSelectFileUI();
            }
        }

        /// <summary>
        /// Only removes entries from the owner's file list; nothing here touches files on disk. The
        /// Delete key and the context menu both land here as well.
        /// </summary>
        private void deleteFileJB_Click(object sender, EventArgs e)
        {
            // With an empty list the method returns silently, without the no-selection message.
            if (owner.getFileList().Count ==0)
            {
                return;
            }
            // The no-selection message appears only when the list has rows but none are selected.
            if (fileListView.SelectedObjects==null || fileListView.SelectedObjects.Count==0) {
                dsLib.showSystemMsgBox(this.owner.getMsg_InfoMsg_EncryptForm_Msg9());
                return;
            }
            // When every row is selected the list is cleared in one call instead of removing item
            // by item.
            if (fileListView.SelectedObjects.Count == owner.getFileList().Count)
            {
                owner.getFileList().Clear();
            }
            else
            {
                foreach (IData f in fileListView.SelectedObjects)
                {
                    owner.getFileList().Remove(f);
                }
            }
            // The owner rebuilds the view, then the selection is reset so no removed object stays
            // selected.
            owner.getIFileSelectOwner().buildList(true);
            fileListView.SelectedIndex = -1;
        }

        /// <summary>
        /// BuildList(true) regroups or ungroups the rows while keeping the selection and scroll
        /// position.
        /// </summary>
        private void isGroupJC_CheckedChanged(object sender, EventArgs e)
        {
            fileListView.ShowGroups = isGroupJC.Checked;
            fileListView.BuildList(true);
        }

        /// <summary>
        /// Runs while a drag hovers over the list; IsSimpleDropSink is set in the designer. The
        /// effect set here decides whether Dropped fires at all.
        /// </summary>
        private void fileListView_CanDrop(object sender, OlvDropEventArgs e)
        {
            // DataObject is tested first. Other IDataObject sources are read through the
            // "FileName" format, falling back to the file drop list.
            if (e.DataObject != null && e.DataObject is DataObject && (e.DataObject as DataObject).GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy | DragDropEffects.Move;
                // GetFileDropList returns the paths as a StringCollection, so no array handling is
                // needed in this branch.
                StringCollection ss = (e.DataObject as DataObject).GetFileDropList();
                string info = "";
                int index = 0;
                foreach (string f in ss)
                {
                    // Shows at most three paths. Any fourth or later file adds one "..." line, so
                    // five files give three paths and "...".
                    if (index < 3)
                    {
                        info += f.ToString() + "\n";
                    }
                    else
                    {
                        info += "...\n";
                        break;
                    }
                    index++;
                }
                e.InfoMessage = info;
            }else if (e.DataObject!=null && e.DataObject is IDataObject && (e.DataObject as IDataObject).GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy | DragDropEffects.Move;
                // The ?? takes whichever of the two formats returns data first, and the result is
                // read as an untyped Array of names.
                Array files = ((e.DataObject as IDataObject).GetData("FileName") ?? (e.DataObject as IDataObject).GetData(DataFormats.FileDrop)) as Array;
                string info = "";
                int index = 0;
                foreach (string i in files)
                {
                    if (index < 3)
                    {
                        info += i.ToString() + "\n";
                    }
                    else
                    {
                        info += "...\n";
                        break;
                    }
                    index++;
                }
                e.InfoMessage = info;
            }
            else
            {
                // Anything without a file drop is refused and no info message is set.
                e.Effect = DragDropEffects.None;
                return;
            }
        }
        /// <summary>
        /// 添加文件选择路径
        /// </summary>
        /// <param name="files"></param>
        public void addSelectFile(string[] files)
        {
            // Lets other code add paths by the same route as the browse button and drag-and-drop.
            new FileSelectCtrl(owner.getIFileSelectOwner(), files, fileListView).addSelectFileUI();
        }
        public void addSelectFile_OwnerDoing(string[] files)
        {
            // Same as addSelectFile except that the add is done by a FileSelectDoCtrl instead of a
            // FileSelectCtrl.
            new FileSelectDoCtrl(owner.getIFileSelectOwner(), files, fileListView).addSelectFileUI();
        }
        /// <summary>
        /// Takes the same two branches as CanDrop so accepted drops are handled the same way.
        /// </summary>
        private void fileListView_Dropped(object sender, OlvDropEventArgs e)
        {
            if (e.DataObject != null && e.DataObject is DataObject && (e.DataObject as DataObject).GetDataPresent(DataFormats.FileDrop))
            {
                // With autoConvert false, the file drop data is taken in its stored form and cast
                // straight to a string array.
                new FileSelectCtrl(owner.getIFileSelectOwner(), (string[])(e.DataObject as DataObject).GetData(DataFormats.FileDrop, false), fileListView).addSelectFileUI();
            }else if (e.DataObject != null && e.DataObject is IDataObject && (e.DataObject as IDataObject).GetDataPresent(DataFormats.FileDrop))
            {
                Array files = ((e.DataObject as IDataObject).GetData("FileName") ?? (e.DataObject as IDataObject).GetData(DataFormats.FileDrop)) as Array;
                // FileSelectCtrl takes a string array, so the untyped Array is copied element by
                // element.
                string[] temp = new string[files.Length];
                int i = 0;
                foreach (string s in files)
                {
                    temp[i++] = s;
                }
                new FileSelectCtrl(owner.getIFileSelectOwner(), temp, fileListView).addSelectFileUI();
            }
        }

        /// <summary>
        /// Fires for each cell because UseCellFormatEvents is on in the designer. Only the state
        /// and file columns are touched here; other cells keep their default look.
        /// </summary>
        private void fileListView_FormatCell(object sender, FormatCellEventArgs e)
        {
            if (e.Column == stateCol)
            {
                IData idata = (IData)e.Item.RowObject;
                // The state text takes its colour from the row's own state, so the row decides the
                // colour.
                e.SubItem.ForeColor = idata.getStateColor();
            }else if (e.Column == fileCol) {
                try {
                    IData idata = (IData)e.Item.RowObject;
                    // A file that no longer exists, an unrecognised type and right-to-left layout
                    // all clear the overlay. This stops a stale decoration from staying on a
                    // reused row.
                    if (!File.Exists(idata.fileInfo.FullName))
                    {
                        e.SubItem.Decoration = null;
                        return;
                    }
                    // The owner maps the file to a resource image name, which dsLib.getResImage
                    // then loads below. A null name means no sub-icon for that type.
                    string temp = owner.getFileSubIconByEncryptedFileType(idata.fileInfo.FullName);
                    if (temp == null)
                    {
                        e.SubItem.Decoration = null;
                        return;
                    }
                    else
                    {
                        if (dsLib.getFormOwner().isRightToLeft()) {
                            e.SubItem.Decoration = null;
                            return;
                        }
                        // Overlays the sub-icon at full opacity on the lower left of the file
                        // icon.
                        e.SubItem.Decoration = new ImageDecoration(dsLib.getResImage(temp),
                            255, System.Drawing.ContentAlignment.BottomLeft);
                    }
               } catch (Exception ex) {
                    // Any failure while checking or loading the image is logged and the overlay
                    // cleared, so a single bad row does not break drawing.
                    dsLib.logException(ex);
                    e.SubItem.Decoration = null;
                }
            }
        }

        private void fileListView_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Delete is handled. Other keys keep the list view's default behaviour.
            if (e.KeyCode == Keys.Delete)
            {
                // Reuses the button handler, which reads neither sender nor the event args.
                deleteFileJB_Click(sender, null);
            }
        }

        private void fileListView_DoubleClick(object sender, EventArgs e)
        {
            // SelectedObject is null when zero rows, or more than one, are selected, and a
            // double-click then does nothing.
            IData data = (IData)fileListView.SelectedObject;
            if (data == null) return;
            if (data.exInfo != null)
            {
                ExceptionMsgForm msgForm = new ExceptionMsgForm(this.dsLib);
                msgForm.setMsg(data.exInfo);
                msgForm.ShowDialog();
                // ShowDialog does not dispose the form when it closes, so it is disposed here once
                // the dialog returns.
                msgForm.Dispose();
            }
        }

        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            // Runs each time the menu opens, so the detail item always follows the current
            // selection.
            IList selectRows = fileListView.SelectedObjects;
            // The detail item is shown only for a single selected row that carries exception info.
            if (selectRows != null && selectRows.Count == 1)
            {
                IData data = (IData)fileListView.SelectedObject;
                if (data != null && data.exInfo != null)
                {
                    showMsgMI.Visible = true;
                }
                else
                {
                    showMsgMI.Visible = false;
                }
            }
            else
            {
                showMsgMI.Visible = false;
            }
        }

        private void showMsgMI_Click(object sender, EventArgs e)
        {
            // The menu item is visible only when exactly one row with exception info is selected.
            // The checks here repeat that rule for a click that comes any other way.
            IData data = (IData)fileListView.SelectedObject;
            if (data == null) return;
            if (data.exInfo != null)
            {
                ExceptionMsgForm msgForm = new ExceptionMsgForm(this.dsLib);
                msgForm.setMsg(data.exInfo);
                msgForm.ShowDialog();
                msgForm.Dispose();
            }
        }

        private void deleteFileMI_Click(object sender, EventArgs e)
        {
            // Both arguments can be null because the delete handler reads neither of them.
            deleteFileJB_Click(null, null);
        }

        private void selectAllMI_Click(object sender, EventArgs e)
        {
            // Selects every row, so a following delete takes the path that clears the whole list
            // at once.
            fileListView.SelectAll();
        }

        private void FileSelectPanel_Load(object sender, EventArgs e)
        {
            // Records the UI thread so changeLanguage can switch its culture.
            ownerThread = Thread.CurrentThread;
        }
        /// <summary>
        /// Leaves CreateGroupsEventArgs unchanged, so the groups come from each column's own key
        /// getter and title converter.
        /// </summary>
        private void fileListView_BeforeCreatingGroups(object sender, CreateGroupsEventArgs e)
        {

        }

        private void fileListView_CellToolTipShowing(object sender, ToolTipShowingEventArgs e)
        {
            // Tooltip text comes from the row's tooltip first, then its exception message, then
            // its full path. The state column is tinted with the state colour.
            e.ForeColor =Color.Black;
            if (e.Column == stateCol)
            {
                  
                if ((e.Item.RowObject as IData).tooltip != null)
                {
                    e.Text = (e.Item.RowObject as IData).tooltip;
                    e.ForeColor = (e.Item.RowObject as IData).getStateColor();
                }
                else if ((e.Item.RowObject as IData).exInfo != null)
                {
                    e.Text = (e.Item.RowObject as IData).exInfo.getShowMessage();
                    e.ForeColor = (e.Item.RowObject as IData).getStateColor();
                }
                else {
                    e.Text = (e.Item.RowObject as IData).fileInfo.FullName;
                    e.ForeColor = (e.Item.RowObject as IData).getStateColor();
                }

            }
            else if (e.Column == fileCol) {
                e.Text = (e.Item.RowObject as IData).fileInfo.FullName;
                e.ForeColor = Color.Black;
            }
        }

        /// <summary>
        /// The components container holds contextMenuStrip1. Child controls are disposed by
        /// base.Dispose through the Controls collection.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out panel4 with the list view and panel3, and panel3 holds the two buttons and the
        /// grouping checkbox. The list is a virtual-mode, owner-drawn FastObjectListView. Each
        /// AspectName names an IData member that is read unless an AspectGetter replaces it.
        /// isGroupJC is checked before its CheckedChanged handler is attached, so construction
        /// triggers no rebuild. The dialog has DereferenceLinks off, so a chosen shortcut is
        /// returned as the shortcut file itself.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileSelectPanel));
            this.panel1 = new System.Windows.Forms.Panel();
            this.deleteFileJB = new System.Windows.Forms.Button();
            this.browseFileJB = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.isGroupJC = new System.Windows.Forms.CheckBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.fileListView = new BrightIdeasSoftware.FastObjectListView();
            this.fileCol = new BrightIdeasSoftware.OLVColumn();
            this.stateCol = new BrightIdeasSoftware.OLVColumn();
            this.extCol = new BrightIdeasSoftware.OLVColumn();
            this.dateCol = new BrightIdeasSoftware.OLVColumn();
            this.sizeCol = new BrightIdeasSoftware.OLVColumn();
            this.pathCol = new BrightIdeasSoftware.OLVColumn();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.selectAllMI = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.deleteFileMI = new System.Windows.Forms.ToolStripMenuItem();
            this.showMsgMI = new System.Windows.Forms.ToolStripMenuItem();
            this.browseFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileListView)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.deleteFileJB);
            this.panel1.Controls.Add(this.browseFileJB);
            this.panel1.Name = "panel1";
            // 
            // deleteFileJB
            // 
            resources.ApplyResources(this.deleteFileJB, "deleteFileJB");
            this.deleteFileJB.Name = "deleteFileJB";
            this.deleteFileJB.UseVisualStyleBackColor = true;
            this.deleteFileJB.Click += new System.EventHandler(this.deleteFileJB_Click);
            // 
            // browseFileJB
            // 
            resources.ApplyResources(this.browseFileJB, "browseFileJB");
            this.browseFileJB.Name = "browseFileJB";
            this.browseFileJB.UseVisualStyleBackColor = true;
            this.browseFileJB.Click += new System.EventHandler(this.browseFileJB_Click);
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.isGroupJC);
            this.panel2.Name = "panel2";
            // 
            // isGroupJC
            // 
            resources.ApplyResources(this.isGroupJC, "isGroupJC");
            this.isGroupJC.Checked = true;
            this.isGroupJC.CheckState = System.Windows.Forms.CheckState.Checked;
            this.isGroupJC.Name = "isGroupJC";
            this.isGroupJC.UseVisualStyleBackColor = true;
            this.isGroupJC.CheckedChanged += new System.EventHandler(this.isGroupJC_CheckedChanged);
            // 
            // panel3
            // 
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Controls.Add(this.panel1);
            this.panel3.Controls.Add(this.panel2);
            this.panel3.Name = "panel3";
            // 
            // panel4
            // 
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Controls.Add(this.fileListView);
            this.panel4.Controls.Add(this.panel3);
            this.panel4.Name = "panel4";
            // 
            // fileListView
            // 
            resources.ApplyResources(this.fileListView, "fileListView");
            this.fileListView.AllColumns.Add(this.fileCol);
            this.fileListView.AllColumns.Add(this.stateCol);
            this.fileListView.AllColumns.Add(this.extCol);
            this.fileListView.AllColumns.Add(this.dateCol);
            this.fileListView.AllColumns.Add(this.sizeCol);
            this.fileListView.AllColumns.Add(this.pathCol);
            this.fileListView.AllowColumnReorder = true;
            this.fileListView.AlternateRowBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(192)))));
            this.fileListView.BackColor = System.Drawing.SystemColors.Info;
            this.fileListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.fileCol,
            this.stateCol,
            this.extCol,
            this.dateCol,
            this.sizeCol,
            this.pathCol});
            this.fileListView.ContextMenuStrip = this.contextMenuStrip1;
            this.fileListView.Cursor = System.Windows.Forms.Cursors.Default;
            this.fileListView.EmptyListMsgFont = new System.Drawing.Font("Arial", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fileListView.FullRowSelect = true;
            this.fileListView.HideSelection = false;
            this.fileListView.IsSimpleDropSink = true;
            this.fileListView.Name = "fileListView";
            this.fileListView.OverlayText.Text = resources.GetString("resource.Text");
            this.fileListView.OwnerDraw = true;
            this.fileListView.RowHeight = 17;
            this.fileListView.ShowItemCountOnGroups = true;
            this.fileListView.ShowItemToolTips = true;
            this.fileListView.SortGroupItemsByPrimaryColumn = false;
            this.fileListView.UseAlternatingBackColors = true;
            this.fileListView.UseCellFormatEvents = true;
            this.fileListView.UseCompatibleStateImageBehavior = false;
            this.fileListView.UseOverlays = false;
            this.fileListView.View = System.Windows.Forms.View.Details;
            this.fileListView.VirtualMode = true;
            this.fileListView.BeforeCreatingGroups += new System.EventHandler<BrightIdeasSoftware.CreateGroupsEventArgs>(this.fileListView_BeforeCreatingGroups);
            this.fileListView.CanDrop += new System.EventHandler<BrightIdeasSoftware.OlvDropEventArgs>(this.fileListView_CanDrop);
            this.fileListView.CellToolTipShowing += new System.EventHandler<BrightIdeasSoftware.ToolTipShowingEventArgs>(this.fileListView_CellToolTipShowing);
            this.fileListView.Dropped += new System.EventHandler<BrightIdeasSoftware.OlvDropEventArgs>(this.fileListView_Dropped);
            this.fileListView.FormatCell += new System.EventHandler<BrightIdeasSoftware.FormatCellEventArgs>(this.fileListView_FormatCell);
            this.fileListView.DoubleClick += new System.EventHandler(this.fileListView_DoubleClick);
            this.fileListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.fileListView_KeyDown);
            // 
            // fileCol
            // 
            this.fileCol.AspectName = "getFileName";
            resources.ApplyResources(this.fileCol, "fileCol");
            this.fileCol.UseInitialLetterForGroup = true;
            // 
            // stateCol
            // 
            this.stateCol.AspectName = "getState";
            resources.ApplyResources(this.stateCol, "stateCol");
            // 
            // extCol
            // 
            this.extCol.AspectName = "getExt";
            resources.ApplyResources(this.extCol, "extCol");
            // 
            // dateCol
            // 
            this.dateCol.AspectName = "getDate";
            resources.ApplyResources(this.dateCol, "dateCol");
            // 
            // sizeCol
            // 
            this.sizeCol.AspectName = "getSize";
            resources.ApplyResources(this.sizeCol, "sizeCol");
            this.sizeCol.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // pathCol
            // 
            this.pathCol.AspectName = "getPath";
            resources.ApplyResources(this.pathCol, "pathCol");
            // 
            // contextMenuStrip1
            // 
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectAllMI,
            this.toolStripSeparator1,
            this.deleteFileMI,
            this.showMsgMI});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // selectAllMI
            // 
            resources.ApplyResources(this.selectAllMI, "selectAllMI");
            this.selectAllMI.Name = "selectAllMI";
            this.selectAllMI.Click += new System.EventHandler(this.selectAllMI_Click);
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // deleteFileMI
            // 
            resources.ApplyResources(this.deleteFileMI, "deleteFileMI");
            this.deleteFileMI.Name = "deleteFileMI";
            this.deleteFileMI.Click += new System.EventHandler(this.deleteFileMI_Click);
            // 
            // showMsgMI
            // 
            resources.ApplyResources(this.showMsgMI, "showMsgMI");
            this.showMsgMI.Name = "showMsgMI";
            this.showMsgMI.Click += new System.EventHandler(this.showMsgMI_Click);
            // 
            // browseFileDialog
            // 
            this.browseFileDialog.DereferenceLinks = false;
            resources.ApplyResources(this.browseFileDialog, "browseFileDialog");
            this.browseFileDialog.InitialDirectory = "Desktop";
            this.browseFileDialog.Multiselect = true;
            // 
            // FileSelectPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panel4);
            this.Name = "FileSelectPanel";
            this.Load += new System.EventHandler(this.FileSelectPanel_Load);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.fileListView)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
