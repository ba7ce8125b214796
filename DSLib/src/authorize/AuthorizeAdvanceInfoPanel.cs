/*
 * Lets the user assemble a list of roles with five per-role access checkboxes and save or recall
 * such lists as named templates in a combo box. Roles arrive from rolePanel1 by double-click,
 * selection or drag and drop. Every change goes through authorizeDM, and the list view is then
 * refilled from authorizeDM.authorizeList. Checkbox edits write back into each RoleData through
 * the column putters. initAuthorizePanel must run after the constructor and before any event,
 * because dsLib and authorizeDM stay null until then.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Globalization;
using System.Resources;
using System.Collections;
using System.Threading;

using DSLib;
using DSLib.com.lanmeno.dslib.util;
using DSLib.com.lanmeno.dslib.form.authorize.data;
using DSLib.com.lanmeno.dslib.form.authorize;
using DSLib.com.lanmeno.dslib.form.common;
using DSLib.com.lanmeno.dslib.form.common.data;


namespace DSLib.com.lanmeno.dslib.form.authorize
{
    public partial class  AuthorizeAdvanceInfoPanel : UserControl
    {


        /// <summary>
        /// Shared model whose authorizeList is the single source the list view is refilled from
        /// after each add, remove or template load.
        /// </summary>
        public AuthorizeDataModel authorizeDM;
        /// <summary>
        /// DPI scale measured in the constructor; used to scale imageList1 and handed on to
        /// rolePanel1.
        /// </summary>
        private float formDPI;
        private DSFormLib dsLib;
        /// <summary>
        /// Captured in the Load handler; until then changeLanguage leaves thread cultures
        /// untouched.
        /// </summary>
        private Thread ownerThread;


        public AuthorizeDataModel getAuthorizeDM()
        {
            return authorizeDM;
        }

        public AuthorizeAdvanceInfoPanel()
            : base()
        {
            InitializeComponent();

            // Each checkbox column's putter stores the new flag on the row and calls
            // setACLByValue, so the row's acl is rebuilt from its flags. setRoleList goes the
            // other way with setValueByACL.
            acl_ro_Col.AspectPutter = delegate(object rowObject, object newValue) {
                RoleData data = rowObject as RoleData;
                data.isROValue = ((bool)newValue);
                data.setACLByValue();                
            };
            acl_cp_Col.AspectPutter = delegate(object rowObject, object newValue)
            {
                RoleData data = rowObject as RoleData;
                data.isCPValue = ((bool)newValue);
                data.setACLByValue();
            };
            acl_p_Col.AspectPutter = delegate(object rowObject, object newValue)
            {
                RoleData data = rowObject as RoleData;
                data.isPValue = ((bool)newValue);
                data.setACLByValue();
            };
            acl_ps_Col.AspectPutter = delegate(object rowObject, object newValue)
            {
                RoleData data = rowObject as RoleData;
                data.isPSValue = ((bool)newValue);
                data.setACLByValue();
            };
            acl_sw_Col.AspectPutter = delegate(object rowObject, object newValue)
            {
                RoleData data = rowObject as RoleData;
                data.isSWValue = ((bool)newValue);
                data.setACLByValue();
            };

            // imageList1 is replaced by the DPI-adjusted list before the ImageGetter below is
            // created, so row icons come from the scaled images.
            formDPI = HighDpiHelper.GetDpiScale(this);
            imageList1 = HighDpiHelper.AdjustImageList(imageList1, formDPI);

            // The row's type is used directly as the index into imageList1, whose designer entries
            // sit at indexes 0 to 2.
            nameCol.ImageGetter = delegate(object x)
            {
                RoleData data = x as RoleData;
                return imageList1.Images[data.type];
            };
        }

        /// <summary>
        /// Each call subscribes the four rolePanel1 handlers again. The combo is filled before
        /// SelectedIndex is set, so authorizeDM must already be assigned when the change handler
        /// runs.
        /// </summary>
        public void initAuthorizePanel(DSFormLib lib, AuthorizeDataModel dm)
        {
            dsLib = lib;
            authorizeDM = dm;
            rolePanel1.DoubleClickNode += new RolePanel.OrgTreeViewDoubleClick(OnOrgTreeViewDoubleClick);
            rolePanel1.DoubleClickRow += new RolePanel.SearchListViewDoubleClick(OnSearchListViewDoubleClick);
            rolePanel1.SelectListItem += new RolePanel.SearchListViewSelectItem(OnSearchListViewSelectItem);
            rolePanel1.SelectTreeNode += new RolePanel.OrgTreeViewSelectNode(OnOrgTreeViewSelectNode);
            rolePanel1.initRolePanel(dsLib, formDPI);
            // Index 0 is a RoleTemplateItem built only from dsLib and placed before the stored
            // templates. The rest of the class treats index 0 as the entry that clears the list
            // and that cannot be saved or deleted.
            comboBox1.Items.Add(new RoleTemplateItem(dsLib));             
            comboBox1.DisplayMember = "DisplayText";
            comboBox1.ValueMember = "Value";
            authorizeDM.loadRoleTemplate(comboBox1);
            // Moving from -1 to 0 raises SelectedIndexChanged, which calls setRoleList(null, null)
            // and starts the panel with an empty list.
            comboBox1.SelectedIndex = 0;

            objectListView1.LastSortColumn = nameCol;
        }

        /// <summary>
        /// Sets the captured thread's cultures first, so the ComponentResourceManager lookups below
        /// resolve in the new language. Column headers are reapplied one by one, and
        /// BuildList(true) redraws while keeping the current state.
        /// </summary>
        public void changeLanguage(CultureInfo info)
        {

            if (ownerThread != null)
            {
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }

            ComponentResourceManager resource = new ComponentResourceManager(typeof(AuthorizeAdvanceInfoPanel));

            resource.ApplyResources(this, "$this");

            dsLib.ApplyResouce(this, resource);
            dsLib.ApplyResouce(this.components, resource);

            rolePanel1.changeLanguage(info);
            resource.ApplyResources(this.nameCol, "nameCol");
            resource.ApplyResources(this.idCol, "idCol");            

            resource.ApplyResources(this.acl_ro_Col, "acl_ro_Col");
            resource.ApplyResources(this.acl_cp_Col, "acl_cp_Col");
            resource.ApplyResources(this.acl_p_Col, "acl_p_Col");
            resource.ApplyResources(this.acl_ps_Col, "acl_ps_Col");
            resource.ApplyResources(this.acl_sw_Col, "acl_sw_Col");

            objectListView1.BuildList(true);

        }


        /// <summary>
        /// Shows or hides the whole template strip (combo box, settings button and label).
        /// </summary>
        public void enableTempaltePanel(bool enable)
        {
            templatePanel.Visible = enable;
        }

        /// <summary>
        /// The model keeps the given list reference itself, so the view and authorizeDM share one
        /// list.
        /// </summary>
        public void setData(List<RoleData> authorizeList)
        {
            authorizeDM.authorizeList = authorizeList;
            objectListView1.SetObjects(authorizeDM.authorizeList);
            objectListView1.BuildList(true);
        }

        /// <summary>
        /// A null from addSelectNode shows the AuthorizeForm_Msg1 text formatted with 32. On
        /// success the new row is selected, the list view takes focus, and the row is scrolled into
        /// view.
        /// </summary>
        public void OnOrgTreeViewDoubleClick(OrgTreeNode otNode)
        {
            RoleData data = otNode.createAuthorizeRoleData();

            // OrgTreeNode가 부모인 경우는 추가하지 않기 때문에 Null을 리턴하므로
            // Return null인 경우 그냥 return시킴.
            if (data == null)
            {
                return;
            }

            RoleData obj = authorizeDM.addSelectNode(data);
            if(obj!=null)
            {
                objectListView1.SetObjects(authorizeDM.authorizeList);
                objectListView1.BuildList(true);                
                objectListView1.SelectObject(obj);
                
                objectListView1.Select();
                objectListView1.EnsureModelVisible(obj);
            }
            else
            {
                String msg = String.Format(dsLib.getResString("AuthorizeForm_Msg1"), 32);
                dsLib.showSystemMsgBox(msg);
            }
        }

        /// <summary>
        /// Same add, refresh and reveal sequence as the tree double-click, but the row is passed to
        /// the model without a null check.
        /// </summary>
        public void OnSearchListViewDoubleClick(RoleData dataRow)
        {

            RoleData obj = authorizeDM.addSelectNode(dataRow);
            if (obj != null)
            {
                objectListView1.SetObjects(authorizeDM.authorizeList);
                objectListView1.BuildList(true);
                objectListView1.SelectObject(obj);
                objectListView1.Select();

                objectListView1.EnsureModelVisible(obj);
            }
            else
            {
                String msg = String.Format(dsLib.getResString("AuthorizeForm_Msg1"), 32);
                dsLib.showSystemMsgBox(msg);
            }
        }

        /// <summary>
        /// A null result means the add failed and shows the message. An empty result still
        /// refreshes the view but skips scrolling, because there is no first row to reveal.
        /// </summary>
        public void OnSearchListViewSelectItem(IList list)
        {
            List<RoleData> objs = authorizeDM.addSelectNode(list);
            if (objs == null)
            {
                String msg = String.Format(dsLib.getResString("AuthorizeForm_Msg1"), 32);
                dsLib.showSystemMsgBox(msg);
                return;
            }

            objectListView1.SetObjects(authorizeDM.authorizeList);
            objectListView1.BuildList(true);
            objectListView1.SelectObjects(objs);
            objectListView1.Select();
            if (objs.Count != 0)
            {
                objectListView1.EnsureModelVisible(objs[0]);
            }
        }

        /// <summary>
        /// Same handling as the search-list selection, for a multi-node selection in the tree.
        /// </summary>
        public void OnOrgTreeViewSelectNode(IList list)
        {
            List<RoleData> objs = authorizeDM.addSelectNode(list);
            if (objs == null)
            {
                String msg = String.Format(dsLib.getResString("AuthorizeForm_Msg1"), 32);
                dsLib.showSystemMsgBox(msg);
                return;
            }

            objectListView1.SetObjects(authorizeDM.authorizeList);
            objectListView1.BuildList(true);
            objectListView1.SelectObjects(objs);

            objectListView1.Select();
            if (objs.Count != 0)
            {
                objectListView1.EnsureModelVisible(objs[0]);
            }
        }

        /// <summary>
        /// Returns the display name for a tree node or role row; any other object yields an empty
        /// string.
        /// </summary>
        protected String getShowStr(object obj)
        {
            if (obj is OrgTreeNode)
            {
                OrgTreeNode otNode = obj as OrgTreeNode;
                return otNode.name;
            }
            else if (obj is RoleData)
            {
                RoleData rt = obj as RoleData;

                return rt.name;
            }
            return "";
        }

        /// <summary>
        /// Reads the payload of the first format the DataObject offers and treats it as an IList.
        /// Names from it become the drag tooltip. Any exception clears the effect, including the
        /// NullReferenceException from the foreach when the payload is not an IList.
        /// </summary>
        private void canDrop_RolePanel(Object sender, BrightIdeasSoftware.OlvDropEventArgs e)
        {
            //조직도, 조직리스트
            try
            {
                IList objs = ((DataObject)e.DataObject).GetData((((DataObject)e.DataObject).GetFormats())[0]) as IList;
                e.Effect = DragDropEffects.Copy;
                String showStr = "";
                int i = 0;
                foreach (Object obj in objs)
                {
                    // Worked example: with five items, i = 0, 1 and 2 add names, and at i = 3
                    // "..." is added and the loop stops. With exactly three items, no "..."
                    // appears.
                    if (i < 3)
                    {
                        showStr += getShowStr(obj);
                        showStr += "\n";
                    }
                    else
                    {
                        showStr += "...\n";
                        break;
                    }
                    i++;
                }
                e.InfoMessage = showStr;
            }
            catch (Exception ex)
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// File drops and non-DataObject payloads are refused; everything else is checked by
        /// canDrop_RolePanel.
        /// </summary>
        private void objectListView1_CanDrop(object sender, BrightIdeasSoftware.OlvDropEventArgs e)
        {
            if (e.DataObject != null && (e.DataObject is DataObject))
            {
                if (((DataObject)e.DataObject).GetDataPresent(DataFormats.FileDrop))
                {
                    e.Effect = DragDropEffects.None;
                    return;                    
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
        /// Uses the same first-format payload as canDrop_RolePanel. Exceptions are swallowed,
        /// including one from addObjs[0] when the model returns an empty list after the view was
        /// already rebuilt.
        /// </summary>
        private void dropped_RolePanel(Object sender, BrightIdeasSoftware.OlvDropEventArgs e)
        {
            //조직도
            try
            {
                IList objs = ((DataObject)e.DataObject).GetData((((DataObject)e.DataObject).GetFormats())[0]) as IList;
                List<RoleData> addObjs = authorizeDM.addSelectNode(objs);
                if (addObjs == null)
                {
                    String msg = String.Format(dsLib.getResString("AuthorizeForm_Msg1"), 32);
                    dsLib.showSystemMsgBox(msg);
                    return;
                }
                objectListView1.SetObjects(authorizeDM.authorizeList);
                objectListView1.BuildList(true);
                
                objectListView1.SelectObjects(addObjs);

                objectListView1.Select();
                objectListView1.EnsureModelVisible(addObjs[0]);
            }
            catch (Exception ex)
            {
                //무시
            }
 
        }

        /// <summary>
        /// roleAry and aclAry are parallel arrays. index advances even when a role ID is not found,
        /// so later ACLs stay aligned: with roles {5, 9, 12} and acls {a, b, c}, if 9 is missing,
        /// 12 still gets c. A shorter aclAry throws, and the exception is logged.
        /// </summary>
        protected void setRoleList(int[] roleAry, int[] aclAry)
        {
            try
            {
                if (roleAry == null || roleAry.Length == 0)
                {
                    authorizeDM.cleanRow();
                    objectListView1.SetObjects(authorizeDM.authorizeList);
                    objectListView1.BuildList(true);
                    return;
                }
                
                authorizeDM.cleanRow();
                int index = 0;
                foreach (int roleID in roleAry)
                {
                    RoleData data = rolePanel1.getRoleDataByRoleID(roleID);
                    if (data != null)
                    {
                        // Sets the stored acl first, then derives the five checkbox flags from it,
                        // the reverse of the column putters.
                        data.acl = aclAry[index];
                        data.setValueByACL();
                        authorizeDM.addSelectNode(data);
                    }
                    index++;
                }


                objectListView1.SetObjects(authorizeDM.authorizeList);
                objectListView1.BuildList(true);
            }
            catch (Exception ex)
            {
                dsLib.logException(ex);
            }
        }


        /// <summary>
        /// Mirrors CanDrop: file drops are ignored and only DataObject payloads are added.
        /// </summary>
        private void objectListView1_Dropped(object sender, BrightIdeasSoftware.OlvDropEventArgs e)
        {
            if (e.DataObject != null && (e.DataObject is DataObject))
            {
                if (!((DataObject)e.DataObject).GetDataPresent(DataFormats.FileDrop))
                {
                    dropped_RolePanel(sender, e);
                }
            }
        }

        /// <summary>
        /// Double-click removes the single selected row, then refills the view from the model.
        /// </summary>
        private void objectListView1_DoubleClick(object sender, EventArgs e)
        {
            authorizeDM.removeRow(objectListView1.SelectedObject as RoleData);
            objectListView1.SetObjects(authorizeDM.authorizeList);
            objectListView1.BuildList(true);
        }

        /// <summary>
        /// Delete removes every selected row in one model call.
        /// </summary>
        private void objectListView1_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.KeyCode == Keys.Delete)
            {
                authorizeDM.removeRows(objectListView1.SelectedObjects);
                objectListView1.SetObjects(authorizeDM.authorizeList);
                objectListView1.BuildList(true);
            }
        }        

        /// <summary>
        /// Context-menu removal matches the Delete key.
        /// </summary>
        private void removeMI_Click(object sender, EventArgs e)
        {
            authorizeDM.removeRows(objectListView1.SelectedObjects);
            objectListView1.SetObjects(authorizeDM.authorizeList);
            objectListView1.BuildList(true);
       }

        /// <summary>
        /// Numbers the rows 1-based by display position, so after sorting the numbers follow screen
        /// order, not the model order.
        /// </summary>
        private void objectListView1_FormatCell(object sender, BrightIdeasSoftware.FormatCellEventArgs e)
        {
            if (e.Column == noCol)
            {
                e.Item.Text = "" + (e.RowIndex+1);
                e.Item.BackColor = System.Drawing.Color.LightBlue;
            }
        }

        

        private void objectListView1_AfterSorting(object sender, BrightIdeasSoftware.AfterSortingEventArgs e)
        {

        }

        /// <summary>
        /// The settings button opens the template menu at the cursor instead of performing an
        /// action itself.
        /// </summary>
        private void settingJB_Click(object sender, EventArgs e)
        {
            contextMenuStrip1.Show(Control.MousePosition);
        }


        /// <summary>
        /// Index 0 clears the list. Any other entry replaces it with that template's roles and ACLs
        /// through setRoleList.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if(comboBox1.SelectedIndex==0)
            {
                //org
                setRoleList(null, null);
                return;
            }

            RoleTemplateItem item = comboBox1.SelectedItem as RoleTemplateItem;
            int[] roleAry = item.roles;
            int[] aclAry = item.acls;

            setRoleList(roleAry, aclAry);
            
        }

        /// <summary>
        /// A null from the text prompt means the user cancelled. Selecting the new last item raises
        /// SelectedIndexChanged, which reloads the list from the arrays just copied out of the
        /// model. All combo items are then written out.
        /// </summary>
        private void newTemplateMI_Click(object sender, EventArgs e)
        {
            String name = dsLib.showConfirmTextBox(dsLib.getResString("AuthorizeForm_Msg2"),20,new String[] { "=" });

            if(name==null)
            {
                return;
            }
            
            //신규생성
            RoleTemplateItem item = new RoleTemplateItem(dsLib);
            item.name = name;
            item.roles = authorizeDM.getAuthorizeRoleIDAry();
            item.acls = authorizeDM.getAuthorizeRoleAclAry();
            comboBox1.Items.Add(item);
            comboBox1.SelectedIndex = comboBox1.Items.Count-1;

            //template write.
            RoleTemplateItem.saveRoleTemplate(dsLib, comboBox1);
        }

        /// <summary>
        /// Overwrites the selected template with the current rows and rewrites all templates; the
        /// opening handler disables this item at index 0.
        /// </summary>
        private void saveTemplateMI_Click(object sender, EventArgs e)
        {
            RoleTemplateItem item = comboBox1.SelectedItem as RoleTemplateItem;
            item.roles = authorizeDM.getAuthorizeRoleIDAry();
            item.acls = authorizeDM.getAuthorizeRoleAclAry();
            RoleTemplateItem.saveRoleTemplate(dsLib, comboBox1);
        }

        /// <summary>
        /// After the removal, resetting to index 0 raises SelectedIndexChanged and clears the list
        /// before the remaining templates are written.
        /// </summary>
        private void delTemplateMI_Click(object sender, EventArgs e)
        {
            comboBox1.Items.RemoveAt(comboBox1.SelectedIndex);
            comboBox1.SelectedIndex = 0;

            //template write.
            RoleTemplateItem.saveRoleTemplate(dsLib, comboBox1);

        }

        /// <summary>
        /// Save and delete are enabled only while a stored template, not the index-0 entry, is
        /// selected.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if(comboBox1.SelectedIndex==0)
            {
                delTemplateMI.Enabled = false;
                saveTemplateMI.Enabled = false;
            }
            else
            {
                delTemplateMI.Enabled = true;
                saveTemplateMI.Enabled = true;
            }

        }

        /// <summary>
        /// Records the thread that loaded the control, so changeLanguage can set its cultures.
        /// </summary>
        private void AuthorizeAdvanceInfoPanel_Load(object sender, EventArgs e)
        {
            ownerThread = Thread.CurrentThread;
        }






    }
}
