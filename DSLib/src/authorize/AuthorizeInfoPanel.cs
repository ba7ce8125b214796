/*
 * Keeps a list of authorized roles that the user fills from the embedded role panel by
 * double-click, selection or drag and drop. Every add or remove goes through the
 * AuthorizeDataModel, and the ObjectListView is then rebuilt from the model's authorizeList. A
 * template combo box lets the user load a saved set of role IDs into that list, or create,
 * overwrite and delete templates; each template change is saved through
 * RoleTemplateItem.saveRoleTemplate. initAuthorizePanel must run before any handler, because it
 * creates authorizeDM and sets dsLib, which every handler uses.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib.form.common.data;
using DSLib.com.lanmeno.dslib.form.authorize.data;
using DSLib.com.lanmeno.dslib.form.common;
using DSLib.com.lanmeno.dslib.util;

namespace DSLib.com.lanmeno.dslib.form.authorize {
    public partial class AuthorizeInfoPanel : UserControl {
        /// <summary>
        /// Holds the authorized roles; the list view always shows its authorizeList after a
        /// rebuild.
        /// </summary>
        public AuthorizeDataModel authorizeDM;

      	public AuthorizeDataModel getAuthorizeDM() {
            return authorizeDM;
        }

        /// <summary>
        /// A negative value means the scale is not known yet; initAuthorizePanel sets it, or the
        /// image getter computes it on first use.
        /// </summary>
        private float formDPI = -1f;

        public AuthorizeInfoPanel() {
            InitializeComponent();
            // Rows are expected to be RoleData; their type value picks one of the three images in
            // imageList1 by index, scaled to the current DPI.
            this.nameCol.ImageGetter = delegate(object x)
            {
                  RoleData nd1 = x as RoleData;
                  // The scale is computed once from the control and cached, so later rows reuse
                  // it.
                  if (this.formDPI < 0) {
                    this.formDPI = HighDpiHelper.GetDpiScale(this);
                  }
                  return HighDpiHelper.ScaleImage(imageList1.Images[nd1.type], this.formDPI);
            };
        }

        private DSFormLib dsLib;

        /// <summary>
        /// The model is created before the role panel events are hooked up, and the panel is
        /// initialized only after that, so its events can reach the handlers here.
        /// </summary>
        public void initAuthorizePanel(DSFormLib lib, float dpi) {
            this.dsLib = lib;
            this.formDPI = dpi;
            this.authorizeDM = new AuthorizeDataModel(dsLib);
            this.rolePanel1.DoubleClickNode += new RolePanel.OrgTreeViewDoubleClick(this.OnOrgTreeViewDoubleClick);
            this.rolePanel1.DoubleClickRow += new RolePanel.SearchListViewDoubleClick(this.OnSearchListViewDoubleClick);
            this.rolePanel1.SelectListItem += new RolePanel.SearchListViewSelectItem(this.OnSearchListViewSelectItem);
            this.rolePanel1.SelectTreeNode += new RolePanel.OrgTreeViewSelectNode(this.OnOrgTreeViewSelectNode);
            this.rolePanel1.initRolePanel(dsLib, this.formDPI);

            // Entry 0 is an unnamed RoleTemplateItem that acts as the empty choice;
            // loadRoleTemplate adds the saved templates after it.
            this.comboBox1.Items.Add(new RoleTemplateItem(this.dsLib));
            this.comboBox1.DisplayMember = "DisplayText";
            this.comboBox1.ValueMember = "Value";
            this.authorizeDM.loadRoleTemplate(this.comboBox1);
            // Selecting index 0 raises SelectedIndexChanged, which returns early for that index,
            // so no template is applied at startup.
            this.comboBox1.SelectedIndex = 0;

            this.objectListView1.LastSortColumn = this.nameCol;
        }

        public void enableTempaltePanel(bool enable){
            this.templatePanel.Visible = enable;
        }

        /// <summary>
        /// The model takes the caller's list object itself rather than a copy, and the view is
        /// rebuilt from it.
        /// </summary>
        public void setData(List<RoleData> authorizeList){
            this.authorizeDM.authorizeList = authorizeList;
            this.objectListView1.SetObjects(this.authorizeDM.authorizeList);
            this.objectListView1.BuildList();
        }

        #region 功能按鈕 

        /// <summary>
        /// A node that cannot be turned into RoleData is ignored without any message.
        /// </summary>
        public void OnOrgTreeViewDoubleClick(OrgTreeNode otNode)
        {
            RoleData row = otNode.createAuthorizeRoleData();
            if (row == null)
            {
                return;
            }
            // addSelectNode returns null when it refuses the row; the user then sees the
            // AuthorizeForm_Msg1 text formatted with the number 32.
            row = this.authorizeDM.addSelectNode(row);
            if (row != null)
            {
                this.objectListView1.SetObjects(this.authorizeDM.authorizeList);
                this.objectListView1.BuildList();
                // The new row is selected, focus moves to the list, and the list scrolls to that
                // row.
                this.objectListView1.SelectObject(row);
				// 自動將焦點移至已授權角色列表並移至該行
				this.objectListView1.Select();
				this.objectListView1.EnsureModelVisible(row);
            }
            else
            {
                String msg = String.Format(dsLib.getResString("AuthorizeForm_Msg1"), 32);
                dsLib.showSystemMsgBox(msg);
            }

        }

        public void OnSearchListViewDoubleClick(RoleData dataRow)
        {

            RoleData row = this.authorizeDM.addSelectNode(dataRow);
            if (row != null)
            {
                this.objectListView1.SetObjects(this.authorizeDM.authorizeList);
                this.objectListView1.BuildList();
                this.objectListView1.SelectObject(row);
				// 自動將焦點移至已授權角色列表並移至該行
				this.objectListView1.Select();
				this.objectListView1.EnsureModelVisible(row);
            }
            else
            {
                String msg = String.Format(dsLib.getResString("AuthorizeForm_Msg1"), 32);
                dsLib.showSystemMsgBox(msg);
            }
        }



        /// <summary>
        /// The list overload returns the rows it added, or null when it refuses; on null the view
        /// is left as it was.
        /// </summary>
        public void OnSearchListViewSelectItem(System.Collections.IList list)
        {
            List<RoleData> selRow = this.authorizeDM.addSelectNode(list);
            if (selRow == null)
            {
                String msg = String.Format(dsLib.getResString("AuthorizeForm_Msg1"), 32);
                dsLib.showSystemMsgBox(msg);
                return;
            }
            this.objectListView1.SetObjects(this.authorizeDM.authorizeList);
            this.objectListView1.BuildList();
            this.objectListView1.SelectObjects(selRow);
			// 自動將焦點移至已授權角色列表並移至該行
			this.objectListView1.Select();
            // An empty result is still selected, but there is no row to scroll to, so the scroll
            // step is skipped.
            if (selRow.Count != 0)
            {
                this.objectListView1.EnsureModelVisible(selRow[0]);
            }
        }

        public void OnOrgTreeViewSelectNode(System.Collections.IList list)
        {
            List<RoleData> selRow = this.authorizeDM.addSelectNode(list);
            if (selRow == null)
            {
                String msg = String.Format(dsLib.getResString("AuthorizeForm_Msg1"), 32);
                dsLib.showSystemMsgBox(msg);
                return;
            }
            this.objectListView1.SetObjects(this.authorizeDM.authorizeList);
            this.objectListView1.BuildList();
            this.objectListView1.SelectObjects(selRow);

			// 自動將焦點移至已授權角色列表並移至該行
			this.objectListView1.Select();
            if (selRow.Count != 0)
            {
                this.objectListView1.EnsureModelVisible(selRow[0]);
            }
        }

        /// <summary>
        /// Builds the text shown for each item in the drag tooltip; any type other than OrgTreeNode
        /// or RoleData shows as an empty line.
        /// </summary>
        protected string getShowStr(Object obj)
        {
            if (obj is OrgTreeNode)
            {
                return ((OrgTreeNode)obj).name;
            }
            if (obj is RoleData)
            {
                return ((RoleData)obj).name;
            }
            return "";
        }

        #region window 物件 Drag & Drop 功能

        /// <summary>
        /// The data is read in the first format the drag offers and must be an IList; any failure,
        /// including a null list in the loop, is caught and the drop is refused.
        /// </summary>
        private void canDrop_RolePanel(object sender, BrightIdeasSoftware.OlvDropEventArgs e)
        {
            try
            {
                System.Collections.IList list = (e.DataObject as DataObject).GetData((e.DataObject as DataObject).GetFormats()[0]) as System.Collections.IList;
                e.Effect = DragDropEffects.Copy;
                string tip = "";
                int k = 0;
                // Only the first three names are shown. With five items, k goes 0, 1 and 2 adding
                // names, then at k = 3 "..." is added and the loop stops; with exactly three items
                // no "..." appears.
                foreach (Object obj in list)
                {
                    if (k < 3)
                        tip = tip + getShowStr(obj) + "\n";
                    else
                    {
                        tip += "...\n";
                        break;
                    }
                    k++;
                }
                e.InfoMessage = tip;
            }
            catch (Exception )
            {
                // Drag 載入物件發生錯誤
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Dragged files are always refused; only DataObject drags without a file list go on to the
        /// role check.
        /// </summary>
        private void objectListView1_CanDrop(object sender, BrightIdeasSoftware.OlvDropEventArgs e)
        {
            if (e.DataObject != null && e.DataObject is DataObject)
            {
                if (((DataObject)e.DataObject).GetDataPresent(DataFormats.FileDrop))
                {
                    e.Effect = DragDropEffects.None;
                }
                else
                {
                    canDrop_RolePanel(sender, e);
                }
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }

        }

        /// <summary>
        /// The drop reads the data the same way as the drag check; any exception is swallowed, so a
        /// failed drop changes nothing and shows no message.
        /// </summary>
        private void dropped_RolePanel(object sender, BrightIdeasSoftware.OlvDropEventArgs e)
        {
            try
            {
                System.Collections.IList list = (e.DataObject as DataObject).GetData((e.DataObject as DataObject).GetFormats()[0]) as System.Collections.IList;

                List<RoleData> selRow = this.authorizeDM.addSelectNode(list);
                if (selRow == null)
                {
                    String msg = String.Format(dsLib.getResString("AuthorizeForm_Msg1"), 32);
                    dsLib.showSystemMsgBox(msg);
                    return;
                }
                this.objectListView1.SetObjects(this.authorizeDM.authorizeList);
                this.objectListView1.BuildList();
                this.objectListView1.SelectObjects(selRow);
				// 自動將焦點移至已授權角色列表並移至該行
				this.objectListView1.Select();
				this.objectListView1.EnsureModelVisible(selRow[0]);
            }
            catch (Exception )
            {
            }
        }

        #endregion

        /// <summary>
        /// Replaces the whole authorized list with the roles for the given IDs; an empty or null
        /// array just clears it.
        /// </summary>
        protected void setRoleList(int[] roleAry) {
            try {

                if (roleAry == null || roleAry.Length == 0) {
                    this.authorizeDM.cleanRow();
                    this.objectListView1.SetObjects(this.authorizeDM.authorizeList);
                    this.objectListView1.BuildList();
                    return;
                }

                this.authorizeDM.cleanRow();
                foreach (int roleId in roleAry) {
                    // IDs that the role panel cannot resolve are skipped. The result of
                    // addSelectNode is ignored, so refused roles give no message here, unlike the
                    // interactive handlers.
                    RoleData lr = this.rolePanel1.getRoleDataByRoleID(roleId);
                    if (lr != null) {
                        this.authorizeDM.addSelectNode(lr);
                    }
                }
                this.objectListView1.SetObjects(this.authorizeDM.authorizeList);
                this.objectListView1.BuildList();

            }
            catch (Exception ex) {
                // Errors are logged, not shown, and the list may be left partly filled.
                dsLib.logException(ex);
            }
        }

        #region ObjectListView events
        /// <summary>
        /// Mirrors the CanDrop filter, so file drops are ignored here as well.
        /// </summary>
        private void objectListView1_Dropped(object sender, BrightIdeasSoftware.OlvDropEventArgs e)
        {
            if (e.DataObject != null && e.DataObject is DataObject)
            {
                if (!((DataObject)e.DataObject).GetDataPresent(DataFormats.FileDrop))
                {
                    dropped_RolePanel(sender, e);
                }
            }
        }

        /// <summary>
        /// Double-clicking removes only the single selected row from the model and then rebuilds
        /// the view.
        /// </summary>
        private void objectListView1_DoubleClick(object sender, EventArgs e)
        {
            this.authorizeDM.removeRow(this.objectListView1.SelectedObject as RoleData);
            this.objectListView1.SetObjects(this.authorizeDM.authorizeList);
            this.objectListView1.BuildList();
        }

        /// <summary>
        /// Delete removes every selected row, the same as the context menu item.
        /// </summary>
        private void objectListView1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                this.authorizeDM.removeRows(this.objectListView1.SelectedObjects);
                this.objectListView1.SetObjects(this.authorizeDM.authorizeList);
                this.objectListView1.BuildList();
            }
        }

        private void removeMI_Click(object sender, EventArgs e)
        {
            this.authorizeDM.removeRows(this.objectListView1.SelectedObjects);
            this.objectListView1.SetObjects(this.authorizeDM.authorizeList);
            this.objectListView1.BuildList();
        }
        #endregion

        #region ObjectListView painter

        /// <summary>
        /// The number column shows the 1-based position in display order, so RowIndex 0 shows "1";
        /// the numbers follow sorting, not the model order.
        /// </summary>
        private void objectListView1_FormatCell(Object sender, BrightIdeasSoftware.FormatCellEventArgs e)
        {
            if (e.Column == this.noCol)
            {
                e.Item.Text = "" + (e.RowIndex + 1);
                e.Item.BackColor = System.Drawing.Color.LightBlue;
            }
        }

        private void objectListView1_AfterSorting(Object sender, BrightIdeasSoftware.AfterSortingEventArgs e)
        {
        }

		#endregion

		#endregion

        #region Template 功能

        /// <summary>
        /// The template menu opens at the current mouse position rather than below the button.
        /// </summary>
        private void settingJB_Click(object sender, EventArgs e)
        {
            this.contextMenuStrip1.Show(Control.MousePosition);
        }

        /// <summary>
        /// Index 0 is the empty entry and leaves the list alone; any other template replaces the
        /// authorized roles with its role IDs.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.comboBox1.SelectedIndex == 0)
                return;
            RoleTemplateItem ri = (this.comboBox1.SelectedItem as RoleTemplateItem);
            int[] roleAry = ri.roles;
            this.setRoleList(roleAry);
        }

        private void newTemplateMI_Click(object sender, EventArgs e)
        {
            // A null result means the prompt was cancelled; 20 and "=" are passed to the prompt as
            // given.
            String s = dsLib.showConfirmTextBox(dsLib.getResString("AuthorizeForm_Msg2"), 20, new String[] { "=" });
            if (s != null)
            {
                RoleTemplateItem ri = new RoleTemplateItem(dsLib);
                ri.name = s;
                // The new template captures the roles authorized at this moment.
                ri.roles = this.authorizeDM.getAuthorizeRoleIDAry();
                this.comboBox1.Items.Add(ri);
                // Selecting the new entry raises SelectedIndexChanged, which reloads the list from
                // the IDs just captured.
                this.comboBox1.SelectedIndex = this.comboBox1.Items.Count - 1;
                RoleTemplateItem.saveRoleTemplate(dsLib, this.comboBox1);
            }
        }

        /// <summary>
        /// Overwrites the selected template's roles; the Opening handler disables this item while
        /// the empty entry is selected.
        /// </summary>
        private void saveTemplateMI_Click(object sender, EventArgs e)
        {
            RoleTemplateItem ri = (this.comboBox1.SelectedItem as RoleTemplateItem);
            ri.roles = this.authorizeDM.getAuthorizeRoleIDAry();
            RoleTemplateItem.saveRoleTemplate(dsLib, this.comboBox1);
        }

        /// <summary>
        /// After the removal, the empty entry is selected; its handler returns early, so the
        /// authorized list stays as it is, and all remaining templates are saved.
        /// </summary>
        private void delTemplateMI_Click(object sender, EventArgs e)
        {
            this.comboBox1.Items.RemoveAt(this.comboBox1.SelectedIndex);
            this.comboBox1.SelectedIndex = 0;
            RoleTemplateItem.saveRoleTemplate(dsLib, this.comboBox1);
        }

        /// <summary>
        /// Save and delete are enabled only when a real template, not entry 0, is selected.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.comboBox1.SelectedIndex == 0)
            {
                this.delTemplateMI.Enabled = false;
                this.saveTemplateMI.Enabled = false;
            }
            else
            {
                this.delTemplateMI.Enabled = true;
                this.saveTemplateMI.Enabled = true;
            }
        }
        #endregion
    
    }
}
