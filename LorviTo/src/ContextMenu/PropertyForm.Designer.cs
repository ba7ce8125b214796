namespace LorviTo.ContextMenu
{
    partial class PropertyForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("001", 0);
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("002", 1);
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyForm));
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.propList = new System.Windows.Forms.ListView();
            this.colName = new System.Windows.Forms.ColumnHeader();
            this.colValue = new System.Windows.Forms.ColumnHeader();
            this.secuPage1 = new System.Windows.Forms.TabPage();
            this.secuListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.secuPage2 = new System.Windows.Forms.TabPage();
            this.dataListView1 = new BrightIdeasSoftware.DataListView();
            this.NameCol = new BrightIdeasSoftware.OLVColumn();
            this.ReadOnlyCol = new BrightIdeasSoftware.OLVColumn();
            this.CopyPasteCol = new BrightIdeasSoftware.OLVColumn();
            this.PrintCol = new BrightIdeasSoftware.OLVColumn();
            this.SnapshotCol = new BrightIdeasSoftware.OLVColumn();
            this.WatermarkCol = new BrightIdeasSoftware.OLVColumn();
            this.imageList2 = new System.Windows.Forms.ImageList(this.components);
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.watermarkList = new System.Windows.Forms.ListView();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.secuPage1.SuspendLayout();
            this.secuPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataListView1)).BeginInit();
            this.tabPage3.SuspendLayout();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(173, 330);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "確定";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(264, 330);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 2;
            this.button2.Text = "取消";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.secuPage1);
            this.tabControl1.Controls.Add(this.secuPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.tabControl1.Location = new System.Drawing.Point(10, 10);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(332, 314);
            this.tabControl1.TabIndex = 3;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.propList);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(324, 288);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "一般";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // propList
            // 
            this.propList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colName,
            this.colValue});
            this.propList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propList.FullRowSelect = true;
            this.propList.Location = new System.Drawing.Point(3, 3);
            this.propList.MultiSelect = false;
            this.propList.Name = "propList";
            this.propList.Size = new System.Drawing.Size(318, 282);
            this.propList.TabIndex = 1;
            this.propList.UseCompatibleStateImageBehavior = false;
            this.propList.View = System.Windows.Forms.View.Details;
            // 
            // colName
            // 
            this.colName.Text = "屬性";
            this.colName.Width = 102;
            // 
            // colValue
            // 
            this.colValue.Text = "值";
            this.colValue.Width = 200;
            // 
            // secuPage1
            // 
            this.secuPage1.Controls.Add(this.secuListView);
            this.secuPage1.Location = new System.Drawing.Point(4, 22);
            this.secuPage1.Name = "secuPage1";
            this.secuPage1.Size = new System.Drawing.Size(324, 288);
            this.secuPage1.TabIndex = 1;
            this.secuPage1.Text = "安全性";
            this.secuPage1.UseVisualStyleBackColor = true;
            // 
            // secuListView
            // 
            this.secuListView.AutoArrange = false;
            this.secuListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.secuListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.secuListView.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2});
            this.secuListView.Location = new System.Drawing.Point(0, 0);
            this.secuListView.MultiSelect = false;
            this.secuListView.Name = "secuListView";
            this.secuListView.Size = new System.Drawing.Size(324, 288);
            this.secuListView.SmallImageList = this.imageList1;
            this.secuListView.TabIndex = 0;
            this.secuListView.UseCompatibleStateImageBehavior = false;
            this.secuListView.View = System.Windows.Forms.View.Details;
            this.secuListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.secuListView_ColumnClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "群組/使用者";
            this.columnHeader1.Width = 120;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Doc_tree_ou.gif");
            this.imageList1.Images.SetKeyName(1, "Doc_tree_Users.gif");
            this.imageList1.Images.SetKeyName(2, "sort_up_green1.png");
            this.imageList1.Images.SetKeyName(3, "sort_down_green1.png");
            // 
            // secuPage2
            // 
            this.secuPage2.Controls.Add(this.dataListView1);
            this.secuPage2.Location = new System.Drawing.Point(4, 22);
            this.secuPage2.Name = "secuPage2";
            this.secuPage2.Size = new System.Drawing.Size(324, 288);
            this.secuPage2.TabIndex = 3;
            this.secuPage2.Text = "安全性";
            this.secuPage2.UseVisualStyleBackColor = true;
            // 
            // dataListView1
            // 
            this.dataListView1.AllColumns.Add(this.NameCol);
            this.dataListView1.AllColumns.Add(this.ReadOnlyCol);
            this.dataListView1.AllColumns.Add(this.CopyPasteCol);
            this.dataListView1.AllColumns.Add(this.PrintCol);
            this.dataListView1.AllColumns.Add(this.SnapshotCol);
            this.dataListView1.AllColumns.Add(this.WatermarkCol);
            this.dataListView1.CellEditUseWholeCell = false;
            this.dataListView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.NameCol,
            this.ReadOnlyCol,
            this.CopyPasteCol,
            this.PrintCol,
            this.SnapshotCol,
            this.WatermarkCol});
            this.dataListView1.DataSource = null;
            this.dataListView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataListView1.Location = new System.Drawing.Point(0, 0);
            this.dataListView1.Name = "dataListView1";
            this.dataListView1.ShowGroups = false;
            this.dataListView1.ShowImagesOnSubItems = true;
            this.dataListView1.Size = new System.Drawing.Size(324, 288);
            this.dataListView1.SmallImageList = this.imageList2;
            this.dataListView1.TabIndex = 0;
            this.dataListView1.UseCompatibleStateImageBehavior = false;
            this.dataListView1.UseOverlays = false;
            this.dataListView1.View = System.Windows.Forms.View.Details;
            // 
            // NameCol
            // 
            this.NameCol.AspectName = "GetName";
            this.NameCol.Text = "群組/使用者";
            this.NameCol.Width = 120;
            // 
            // ReadOnlyCol
            // 
            this.ReadOnlyCol.AspectName = "IsReadOnly";
            this.ReadOnlyCol.CheckBoxes = true;
            this.ReadOnlyCol.HeaderImageKey = "read_only_唯讀.png";
            this.ReadOnlyCol.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.ReadOnlyCol.IsEditable = false;
            this.ReadOnlyCol.ShowTextInHeader = false;
            this.ReadOnlyCol.Sortable = false;
            this.ReadOnlyCol.Text = "唯讀";
            this.ReadOnlyCol.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.ReadOnlyCol.ToolTipText = "唯讀";
            this.ReadOnlyCol.Width = 40;
            // 
            // CopyPasteCol
            // 
            this.CopyPasteCol.AspectName = "IsCopyPaste";
            this.CopyPasteCol.CheckBoxes = true;
            this.CopyPasteCol.HeaderImageKey = "copy_paste_複製.png";
            this.CopyPasteCol.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.CopyPasteCol.IsEditable = false;
            this.CopyPasteCol.ShowTextInHeader = false;
            this.CopyPasteCol.Sortable = false;
            this.CopyPasteCol.Text = "剪貼";
            this.CopyPasteCol.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.CopyPasteCol.ToolTipText = "複製貼上";
            this.CopyPasteCol.Width = 40;
            // 
            // PrintCol
            // 
            this.PrintCol.AspectName = "IsPrint";
            this.PrintCol.CheckBoxes = true;
            this.PrintCol.HeaderImageKey = "print_列印.png";
            this.PrintCol.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.PrintCol.IsEditable = false;
            this.PrintCol.ShowTextInHeader = false;
            this.PrintCol.Sortable = false;
            this.PrintCol.Text = "列印";
            this.PrintCol.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.PrintCol.ToolTipText = "列印";
            this.PrintCol.Width = 40;
            // 
            // SnapshotCol
            // 
            this.SnapshotCol.AspectName = "IsSnapshot";
            this.SnapshotCol.CheckBoxes = true;
            this.SnapshotCol.HeaderImageKey = "print_screen_擷圖.png";
            this.SnapshotCol.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.SnapshotCol.IsEditable = false;
            this.SnapshotCol.ShowTextInHeader = false;
            this.SnapshotCol.Sortable = false;
            this.SnapshotCol.Text = "截圖";
            this.SnapshotCol.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.SnapshotCol.ToolTipText = "截圖";
            this.SnapshotCol.Width = 40;
            // 
            // WatermarkCol
            // 
            this.WatermarkCol.AspectName = "IsWatermark";
            this.WatermarkCol.CheckBoxes = true;
            this.WatermarkCol.HeaderImageKey = "screen_watermark_螢幕浮水印.png";
            this.WatermarkCol.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.WatermarkCol.IsEditable = false;
            this.WatermarkCol.ShowTextInHeader = false;
            this.WatermarkCol.Sortable = false;
            this.WatermarkCol.Text = "水印";
            this.WatermarkCol.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.WatermarkCol.ToolTipText = "螢幕浮水印";
            this.WatermarkCol.Width = 40;
            // 
            // imageList2
            // 
            this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
            this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList2.Images.SetKeyName(0, "read_only_唯讀.png");
            this.imageList2.Images.SetKeyName(1, "copy_paste_複製.png");
            this.imageList2.Images.SetKeyName(2, "print_列印.png");
            this.imageList2.Images.SetKeyName(3, "print_screen_擷圖.png");
            this.imageList2.Images.SetKeyName(4, "screen_watermark_螢幕浮水印.png");
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.watermarkList);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(324, 288);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "浮水印";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // watermarkList
            // 
            this.watermarkList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2,
            this.columnHeader3});
            this.watermarkList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.watermarkList.FullRowSelect = true;
            this.watermarkList.Location = new System.Drawing.Point(0, 0);
            this.watermarkList.MultiSelect = false;
            this.watermarkList.Name = "watermarkList";
            this.watermarkList.ShowItemToolTips = true;
            this.watermarkList.Size = new System.Drawing.Size(324, 288);
            this.watermarkList.TabIndex = 2;
            this.watermarkList.UseCompatibleStateImageBehavior = false;
            this.watermarkList.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "屬性";
            this.columnHeader2.Width = 102;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "值";
            this.columnHeader3.Width = 200;
            // 
            // PropertyForm
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.button2;
            this.ClientSize = new System.Drawing.Size(352, 360);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PropertyForm";
            this.Padding = new System.Windows.Forms.Padding(10);
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "內容";
            this.Load += new System.EventHandler(this.PropertyForm_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.secuPage1.ResumeLayout(false);
            this.secuPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataListView1)).EndInit();
            this.tabPage3.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.ListView propList;
        private System.Windows.Forms.ColumnHeader colName;
        private System.Windows.Forms.ColumnHeader colValue;
        private System.Windows.Forms.TabPage secuPage1;
        private System.Windows.Forms.ListView secuListView;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.ListView watermarkList;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.TabPage secuPage2;
        private BrightIdeasSoftware.DataListView dataListView1;
        private BrightIdeasSoftware.OLVColumn NameCol;
        private BrightIdeasSoftware.OLVColumn ReadOnlyCol;
        private BrightIdeasSoftware.OLVColumn CopyPasteCol;
        private BrightIdeasSoftware.OLVColumn PrintCol;
        private BrightIdeasSoftware.OLVColumn SnapshotCol;
        private BrightIdeasSoftware.OLVColumn WatermarkCol;
        private System.Windows.Forms.ImageList imageList2;
    }
}
