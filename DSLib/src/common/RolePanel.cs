/*
 * Shows an organization tree and a keyword search over one data model, and raises events when rows
 * or nodes are double-clicked or picked from context menus. initRolePanel must run before the
 * panel is used: it builds the OrgTreeDataModel around orgTreeView, loads it, and gives the
 * DPI-scaled image list to both result lists and the tree. The search tab holds two lists, one for
 * tree entries and one for users, which are filled on each search. Expand and collapse are allowed
 * only after a mouse press on a plus/minus glyph. Shortcut menu actions change the model and then
 * reload its settings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib.form.common.data;
using System.Collections;
using DSLib.com.lanmeno.dslib.util;
using System.Drawing;
using System.Threading;
using System.Globalization;
using System.ComponentModel;

namespace DSLib.com.lanmeno.dslib.form.common
{
    public partial class RolePanel : UserControl
    {
        /// <summary>
        /// Set by initRolePanel; supplies resource strings and applies localized resources to child
        /// controls.
        /// </summary>
        private DSFormLib dsLib;

        private OrgTreeDataModel orgTreeDM;

        /// <summary>
        /// Stays -1 until initRolePanel stores the form's DPI for image scaling.
        /// </summary>
        private float formDPI = -1;

        /// <summary>
        /// Captured in RolePanel_Load; while it is null, changeLanguage skips the culture switch.
        /// </summary>
        private System.Threading.Thread ownerThread;

        public RolePanel()
        {
            InitializeComponent();
        }

        public RoleData getRoleDataByRoleID(int roleID)
        {
            // Needs initRolePanel to have created orgTreeDM first.
            return orgTreeDM.getRoleDataByRoleID(roleID);
        }

        public void initRolePanel(DSFormLib lib, float dpi)
        {
            dsLib = lib;
            formDPI = dpi;

            try
            {
                // The model fills orgTreeView. The three loads run in order (org XML, settings,
                // special nodes); an exception stops the rest, is only written to the console, and
                // the image setup below still runs.
                orgTreeDM = new OrgTreeDataModel(dsLib, orgTreeView);
                orgTreeDM.loadOrgXML();
                orgTreeDM.loadOrgSetting();
                orgTreeDM.loadSpeicalNode();
            }
            catch (Exception exp)
            {
              Console.WriteLine(exp.ToString());  
            }

            // 드래그를 위해 lv의 image리스트 셋팅
            imageList1 = HighDpiHelper.AdjustImageList(imageList1, formDPI);
            searchListView.SmallImageList = imageList1;
            searchListView.LargeImageList = imageList1;

            nameCol.ImageGetter = delegate(object x)
            {
                // The row objects are expected to be RoleData; the cast yields null for any other
                // type.
                RoleData data = x as RoleData;
                return imageList1.Images[data.type];
            };
            userListView.SmallImageList = imageList1;
            userListView.LargeImageList = imageList1;

            userNameCol.ImageGetter = delegate(object x)
            {
                RoleData data = x as RoleData;
                return imageList1.Images[data.type];
            };

            //검색 결과가 없을때 lv에 빈행 추가시 오류 방지를 위해서
            //lv에 LastSortColumn 설정
            searchListView.LastSortColumn = nameCol;
            userListView.LastSortColumn = userNameCol;

            //imgList 오류 수정
            orgTreeView.ImageList = imageList1;
        }

        /// <summary>
        /// Setting CurrentUICulture matters because ApplyResources without an explicit culture
        /// reads that culture's resources. The columns get their header text by name, and BuildList
        /// redraws both lists with the new headers.
        /// </summary>
        public void changeLanguage(CultureInfo info)
        {
            if (ownerThread != null)
            {
                ownerThread.CurrentCulture = info;
                ownerThread.CurrentUICulture = info;
            }

            ComponentResourceManager resources = new ComponentResourceManager(typeof(RolePanel));
            resources.ApplyResources(this, "$this");
            dsLib.ApplyResouce(this, resources);
            dsLib.ApplyResouce(components, resources);

            resources.ApplyResources(nameCol, "nameCol");
            resources.ApplyResources(idCol, "idCol");
            resources.ApplyResources(pathCol, "pathCol");

            resources.ApplyResources(userNameCol, "userNameCol");
            resources.ApplyResources(userIDCol, "userIDCol");

            searchListView.BuildList();
            userListView.BuildList();
        }

        /// <summary>
        /// Cleared and refilled on every search, then handed to the list views through SetObjects.
        /// </summary>
        private List<RoleData> searchList = new List<RoleData>();
        private List<RoleData> searchUserList = new List<RoleData>();
        /// <summary>
        /// The keyword is trimmed. A blank keyword skips both searches, so both lists show empty,
        /// but the search tab is still selected.
        /// </summary>
        private void searchJB_Click(object sender, EventArgs e)
        {
            searchList.Clear();
            searchUserList.Clear();

            if (keywordJTF.Text.Trim().Length != 0)
            {
                orgTreeDM.searchOrgTree(searchList, keywordJTF.Text.Trim());
                orgTreeDM.searchUserList(searchUserList, keywordJTF.Text.Trim());
            }

            searchListView.SetObjects(searchList);
            searchListView.BuildList();

            userListView.SetObjects(searchUserList);
            userListView.BuildList();
            tabControl1.SelectTab(tp_searchPage);
        }

        /// <summary>
        /// Restores the gray placeholder text and returns to the tree tab. The result lists are
        /// cleared but the list views are not rebuilt here.
        /// </summary>
        private void treeViewJB_Click(object sender, EventArgs e)
        {
            searchList.Clear();
            searchUserList.Clear();
            keywordJTF.ForeColor = Color.DarkGray;
            keywordJTF.Text = dsLib.getResString("RolePanel_Msg1");

            tabControl1.SelectTab(tp_treePage);
        }

        private void orgTreeView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // The drag carries all selected nodes, not just the node under the pointer.
            DoDragDrop(orgTreeView.SelectedNodes.getArray(), DragDropEffects.Copy);
        }

        private void searchListView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            DoDragDrop(searchListView.SelectedObjects, DragDropEffects.Copy);
        }

        public delegate void OrgTreeViewDoubleClick(OrgTreeNode otNode);

        public event OrgTreeViewDoubleClick DoubleClickNode;

        /// <summary>
        /// The event fires only when exactly one node is selected. A multi-selection double-click
        /// does nothing.
        /// </summary>
        private void orgTreeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (DoubleClickNode != null)
            {
                IList list = orgTreeView.SelectedNodes.getArray();
                if (list == null || list.Count != 1) return;
                DoubleClickNode(list[0] as OrgTreeNode);
            }
        }

        public delegate void SearchListViewDoubleClick(RoleData data);

        public event SearchListViewDoubleClick DoubleClickRow;

        private void searchListView_DoubleClick(object sender, EventArgs e)
        {
            if (DoubleClickRow != null)
            {
                // Receives whatever SelectedObject gives, cast to RoleData, which can be null.
                DoubleClickRow(searchListView.SelectedObject as RoleData);
            }
        }

        private void addShortCutMI_Click(object sender, EventArgs e)
        {
            // loadOrgSetting reloads after the change so the tree reflects the updated shortcuts.
            orgTreeDM.addShortCut(orgTreeView.SelectedNodes.getArray());
            orgTreeDM.loadOrgSetting();
        }

        private void deleteShortCutMI_Click(object sender, EventArgs e)
        {
            orgTreeDM.removeShortCut(orgTreeView.SelectedNodes.getArray());
            orgTreeDM.loadOrgSetting();
        }

        public delegate void SearchListViewSelectItem(IList list);

        public event SearchListViewSelectItem SelectListItem;

        private void selectMI_Click(object sender, EventArgs e)
        {
            if (SelectListItem != null)
            {
                SelectListItem(searchListView.SelectedObjects);
            }
        }

        /// <summary>
        /// All shortcut items start hidden each time, and at most one group is shown for a single
        /// selected node. A shortcut root shows clean; user-list and org nodes show nothing extra;
        /// a direct child of a shortcut shows delete; a node whose path lacks the shortcut name
        /// shows add. A grandchild under a shortcut matches no branch, so only addSelectMI stays
        /// visible. With several nodes selected, only addSelectMI stays visible as well.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            toolStripSeparator1.Visible = false;
            addShortCutMI.Visible = false;
            deleteShortCutMI.Visible = false;
            cleanShortCutMI.Visible = false;

            if (orgTreeView.SelectedNodes.Count == 1)
            {
                OrgTreeNode otNode = orgTreeView.SelectedNodes[0] as OrgTreeNode;
                if (otNode is ShortCutNode)
                {
                    toolStripSeparator1.Visible = true;
                    cleanShortCutMI.Visible = true;
                    return;
                }
                else if (otNode is UserListNode || otNode is OrgNode)
                {
                    return;
                }
                else if (otNode.Parent is ShortCutNode)
                {
                    toolStripSeparator1.Visible = true;
                    deleteShortCutMI.Visible = true;
                    return;
                }
                else if (otNode.FullPath.IndexOf(ShortCutNode.ShortCutNode_Name) == -1)
                {
                    toolStripSeparator1.Visible = true;
                    addShortCutMI.Visible = true;
                    return;
                }
            }
        }

        public delegate void OrgTreeViewSelectNode(IList list);

        public event OrgTreeViewSelectNode SelectTreeNode;

        private void addSelectMI_Click(object sender, EventArgs e)
        {
            if (SelectTreeNode != null)
            {
                SelectTreeNode(orgTreeView.SelectedNodes.getArray());
            }
        }

        /// <summary>
        /// A MoreNode works as a load-more row: selecting it loads further items and cancels the
        /// selection, so it never becomes selected.
        /// </summary>
        private void orgTreeView_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node is MoreNode)
            {
                (e.Node as MoreNode).doLoaderMore();
                e.Cancel = true;
            }
        }

        /// <summary>
        /// False by default and reset on every non-glyph mouse press. Expansion by keyboard or by
        /// double-clicking the node text is therefore cancelled.
        /// </summary>
        private bool allowNodeToExpandOrCollapse = false;

        private void orgTreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            if (!allowNodeToExpandOrCollapse)
            {
                e.Cancel = true;
                return;
            }

            // Children load lazily: until isLoadChild is set, the first child is taken to be a
            // MoreNode placeholder whose loader fills the node.
            OrgTreeNode otNode = e.Node as OrgTreeNode;
            if (!otNode.isLoadChild)
            {
                (e.Node.Nodes[0] as MoreNode).doLoader();
            }
        }

        private void userListView_DoubleClick(object sender, EventArgs e)
        {
            if (DoubleClickRow != null)
            {
                DoubleClickRow(userListView.SelectedObject as RoleData);
            }
        }

        private void userListView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            DoDragDrop(userListView.SelectedObjects, DragDropEffects.Copy);
        }

        private void selectUserMI_Click(object sender, EventArgs e)
        {
            if (SelectListItem != null)
            {
                SelectListItem(userListView.SelectedObjects);
            }
        }

        /// <summary>
        /// Clears the text on every focus entry, including a keyword the user already typed.
        /// </summary>
        private void keywordJTF_Enter(object sender, EventArgs e)
        {
            keywordJTF.ForeColor = Color.Black;
            keywordJTF.Text = "";
        }

        private void keywordJTF_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Enter runs the same search as the button; the handler does not read its
                // arguments.
                searchJB_Click(null, null);
            }
        }

        private void cleanShortCutMI_Click(object sender, EventArgs e)
        {
            orgTreeDM.cleanShortCut();
            orgTreeDM.loadOrgSetting();
        }

        private void orgTreeView_MouseDown(object sender, MouseEventArgs e)
        {
            // The hit test runs on every press, and any location other than the plus/minus glyph
            // clears the flag.
            TreeViewHitTestInfo hitTest = orgTreeView.HitTest(e.X, e.Y);
            if (hitTest != null && hitTest.Location == TreeViewHitTestLocations.PlusMinus)
            {
                allowNodeToExpandOrCollapse = true;
            }
            else
            {
                allowNodeToExpandOrCollapse = false;
            }
        }

        private void orgTreeView_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            if (!allowNodeToExpandOrCollapse)
            {
                e.Cancel = true;
                return;
            }
        }

        private void RolePanel_Load(object sender, EventArgs e)
        {
            // Load runs on the thread that owns the control, which changeLanguage later uses to
            // set its culture.
            this.ownerThread = System.Threading.Thread.CurrentThread;
        }
    }
}
