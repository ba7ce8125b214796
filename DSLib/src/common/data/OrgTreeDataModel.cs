/*
 * Builds and maintains the organization TreeView from the XML loaded by OrgTreeXML: a Groups
 * branch, a UserList branch, an optional Shortcut branch of saved role IDs, and a separate
 * EveryOne group. Branches fill lazily: XmlNodeLoader gives each node a "..." placeholder, and
 * factoryTreeNode turns XML children into nodes when one is expanded. Searches and role lookups
 * read the XML directly, so they also find nodes that were never expanded. loadOrgXML must run
 * first, because it sets orgTreeXML, which loadOrgSetting, the searches and getRoleDataByRoleID
 * read.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib.config;

namespace DSLib.com.lanmeno.dslib.form.common.data
{
    public class OrgTreeDataModel
    {
        /// <summary>
        /// Holds only the Groups root nodes; UserList and Shortcut nodes are added to the view but
        /// not to this list.
        /// </summary>
        private List<OrgTreeNode> treeList;

        private TreeView orgTreeView;

        private OrgSettingCtrl orgSettingCtrl;

        /// <summary>
        /// The current Shortcut branch, or null when it has no children.
        /// </summary>
        private ShortCutNode scNode;

        private GroupNode everyOneNode;

        private global::DSLib.com.lanmeno.dslib.config.OrgTreeXML orgTreeXML;

        private DSFormLib dsLib;

        public OrgTreeDataModel(DSFormLib lib, TreeView treeView)
        {
            dsLib = lib;
            orgTreeView = treeView;
            treeList = new List<OrgTreeNode>();
            orgSettingCtrl = new OrgSettingCtrl(dsLib);
        }

        /// <summary>
        /// Maps an XML element to a node by its tag: "User", "Group" or "Org". Any other child,
        /// such as a text or comment node, yields null and is skipped by XmlNodeLoader.
        /// </summary>
        public OrgTreeNode factoryTreeNode(XmlNode xmlNode)
        {
            if (xmlNode.Name == UserNode.TagName)
            {
                UserNode node = new UserNode(xmlNode);
                return node;
            }
            if (xmlNode.Name == GroupNode.TagName)
            {
                GroupNode node = new GroupNode(xmlNode);
                return node;
            }
            if (xmlNode.Name == "Org")
            {
                OrgNode node = new OrgNode(xmlNode);
                return node;
            }
            return null;
        }

        protected void addSearchOrgTree(List<RoleData> searchList, RoleData data)
        {
            // Deduplicates by roleID, keeping the first record with a given roleID.
            foreach (RoleData t in searchList)
            {
                if (t.roleID == data.roleID)
                {
                    return;
                }
            }
            searchList.Add(data);
        }

        public void searchOrgTree(List<RoleData> searchList, String keyword)
        {
            searchList.Clear();
            // Matching is a case-insensitive substring test on name or id. For example, keyword
            // "SAL" matches a group named "Sales". An empty keyword matches every group, because
            // IndexOf("") returns 0.
            String keyword2 = keyword.ToLower();
            XmlNodeList nodeList = orgTreeXML.getTag_GroupNode();
            foreach (XmlNode node in nodeList)
            {
                RoleData data = GroupNode.createAuthorizeRoleData(node);
                if (data.name.ToLower().IndexOf(keyword2) != -1 ||
                    data.id.ToLower().IndexOf(keyword2) != -1)
                {
                    addSearchOrgTree(searchList, data);
                }
            }
        }

        public void searchUserList(List<RoleData> searchList, String keyword)
        {
            searchList.Clear();
            String keyword2 = keyword.ToLower();
            XmlNodeList nodeList = orgTreeXML.getTag_UserList();
            foreach (XmlNode node in nodeList)
            {
                RoleData data = UserNode.createAuthorizeRoleData(node);
                if (data.name.ToLower().IndexOf(keyword2) != -1 ||
                    data.id.ToLower().IndexOf(keyword2) != -1)
                {
                    addSearchOrgTree(searchList, data);
                }
            }
        }

        public void loadGroupXML(XmlNode groupNode)
        {
            OrgNode orgNode = new OrgNode(groupNode);

            treeList.Add(orgNode);

            // The loader adds a "..." placeholder if the Groups element has children, so the child
            // nodes are created only on expansion.
            new XmlNodeLoader(groupNode,this).preLoadChild(orgNode);

            orgTreeView.Nodes.Add(orgNode);
        }

        public void loadUserListXML(XmlNode userListNode)
        {
            UserListNode node = new UserListNode(userListNode);

            new XmlNodeLoader(userListNode, this).preLoadChild(node);

            orgTreeView.Nodes.Add(node);
        }

        public void loadOrgXML()
        {
            treeList.Clear();
            try
            {
                orgTreeXML = new OrgTreeXML(dsLib);
                orgTreeXML.loadXML();
                XmlNodeList nodeList = orgTreeXML.getTag_OrgTree();
                if (nodeList == null || nodeList.Count == 0)
                {
                    return;
                }
                // Only the first OrgTree element is read. Its direct children named "Groups" or
                // "UserList" become top-level branches in document order, and other children are
                // ignored.
                XmlNodeList orgTree = nodeList.Item(0).ChildNodes;
                foreach (XmlNode node in orgTree)
                {
                    if (node.Name == OrgNode.OrgNode_Name)
                    {
                        loadGroupXML(node);
                    }
                    else if (node.Name == UserListNode.UserListNode_Name)
                    {
                        loadUserListXML(node);
                    }
                }
            }
            catch (Exception e)
            {
                // On any failure the whole tree is dropped rather than left half built.
                dsLib.logException(e);
                this.treeList.Clear();
                this.orgTreeView.Nodes.Clear();
            }
        }

        public RoleData getRoleDataByRoleID(int roleID) {
            // Role ID 1 is the built-in EveryOne group, which has no XML entry. Other IDs are
            // looked up among groups first and then among users; for example, 42 goes to the group
            // search, then the user search, and yields null if neither holds it.
            if (roleID == 1) {
                GroupNode gNode = GroupNode.createEveryOneNode();
                return gNode.createAuthorizeRoleData();
            }
            XmlNode groupRoleData = searchGropXMLByRoleID(roleID+"");
            if (groupRoleData != null)
            {
                return GroupNode.createAuthorizeRoleData(groupRoleData);
            }
            XmlNode userData = searchUserXMLByRoleID(roleID+"");
            if (userData != null) {
                return UserNode.createAuthorizeRoleData(userData);
            }
            return null;
        }

        /// <summary>
        /// Linear scan that returns the first group whose roleID attribute equals the text. Every
        /// group element must carry a roleID attribute.
        /// </summary>
        public XmlNode searchGropXMLByRoleID(String roleID)
        {
            XmlNodeList nodeList = orgTreeXML.getTag_GroupNode();
            foreach (XmlNode cNode in nodeList)
            {
                if (cNode.Attributes["roleID"].Value == roleID)
                {
                    return cNode;
                }
            }
            return null;
        }

        public XmlNode searchUserXMLByRoleID(String roleID)
        {
            XmlNodeList nodeList = orgTreeXML.getTag_UserList();
            foreach (XmlNode cNode in nodeList)
            {
                if (cNode.Attributes["roleID"].Value == roleID)
                {
                    return cNode;
                }
            }
            return null;
        }

        public void loadOrgSetting()
        {

            // The old Shortcut branch is removed before rebuilding, so repeated calls do not stack
            // branches.
            if (scNode != null)
            {
                orgTreeView.Nodes.Remove(scNode);
                scNode = null;
            }

            orgSettingCtrl.loadOrgSetting();

            if (orgSettingCtrl.groupNodeList.Count > 0)
            {
                scNode = new ShortCutNode();
                foreach (String rid in orgSettingCtrl.groupNodeList)
                {
                    // Each saved role ID is tried as a group first and then as a user; IDs found
                    // in neither are skipped.
                    XmlNode gNode = searchGropXMLByRoleID(rid);
                    if (gNode != null)
                    {
                        GroupNode group = GroupNode.createGroupNode(gNode);
                        new XmlNodeLoader(gNode, this).preLoadChild(group);
                        scNode.Nodes.Add(group);
                    }
                    else
                    {
                        XmlNode uNode = searchUserXMLByRoleID(rid);
                        if (uNode != null)
                        {
                            UserNode group = UserNode.createUserNode(uNode);
                            new XmlNodeLoader(uNode, this).preLoadChild(group);
                            scNode.Nodes.Add(group);
                        }
                    }
                }
            }

            // The branch is shown only if at least one saved ID resolved. It is inserted at
            // position 1, after the first top-level node.
            if (scNode != null && scNode.Nodes.Count > 0)
            {
                orgTreeView.Nodes.Insert(1, scNode);
            }
            else
            {
                scNode = null;
            }
        }

        public void addShortCut(System.Collections.IList selectList)
        {
            foreach (OrgTreeNode node in selectList)
            {
                // A node whose full path contains "Shortcut" counts as already inside the Shortcut
                // branch and is not added; this is a substring test on the path. Only the file
                // changes, and the visible branch is rebuilt when loadOrgSetting runs.
                if (node.FullPath.IndexOf(ShortCutNode.ShortCutNode_Name) == -1)
                {
                    orgSettingCtrl.addRoleID(node.roleID);
                }
            }
            orgSettingCtrl.saveOrgSetting();
        }

        public void removeShortCut(System.Collections.IList selectList)
        {
            foreach (OrgTreeNode node in selectList)
            {
                // Only entries under the Shortcut branch are removed from the list.
                if (node.FullPath.IndexOf(ShortCutNode.ShortCutNode_Name) != -1)
                {
                    orgSettingCtrl.removeRoleID(node.roleID);
                }
            }
            orgSettingCtrl.saveOrgSetting();
        }

        public void cleanShortCut()
        {
            orgSettingCtrl.cleanRoleID();
            orgSettingCtrl.saveOrgSetting();
        }

        public void loadSpeicalNode() {
            // The previous EveryOne node is removed first, so the view holds at most one, and the
            // new one is appended at the end.
            if (everyOneNode != null)
            {
                orgTreeView.Nodes.Remove(everyOneNode);
                everyOneNode = null;
            }
            everyOneNode = GroupNode.createEveryOneNode();
            orgTreeView.Nodes.Add(everyOneNode);
        }
    }
}
