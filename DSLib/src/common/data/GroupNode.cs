/*
 * Represents a group in the organization tree and turns group XML elements into tree nodes or
 * RoleData records. A group's path is "Groups" when its XML parent is the Groups element, and
 * otherwise it is the parent's name attribute. Both the static XML factory and the instance copy
 * stamp type 1 onto the RoleData. searchNodeByRoleID walks the node and its loaded children depth
 * first, and clone copies the subtree recursively.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.common.data
{
    public class GroupNode : OrgTreeNode
    {
        public static string TagName = "Group";

        public GroupNode() {
            this.ImageIndex = 1;
            this.SelectedImageIndex = 1;
        }

        public GroupNode(XmlNode node) : base(node)
        {
            this.ImageIndex = 1;
            this.SelectedImageIndex = 1;
        }

        /// <summary>
        /// Builds the built-in EveryOne group with roleID "1", the value that
        /// OrgTreeDataModel.getRoleDataByRoleID treats specially. Its display text becomes
        /// "EveryOne(EveryOne)".
        /// </summary>
        public static GroupNode createEveryOneNode() {
            GroupNode node = new GroupNode();
            node.name = "EveryOne";
            node.id = "EveryOne";
            node.roleID = "1";
            node.path = OrgNode.OrgNode_Name;
            node.Name = node.name;
            node.Text = node.name + "(" + node.id + ")";
            return node;
        }

        public static GroupNode createGroupNode(XmlNode groupNode)
        {
            GroupNode node = new GroupNode();
            node.name = groupNode.Attributes["name"].Value;
            node.id = groupNode.Attributes["id"].Value;
            node.roleID = groupNode.Attributes["roleID"].Value;
            // The XML parent decides the path. A group directly under the Groups element gets
            // "Groups", and a nested group gets its parent group's name, e.g. a group under one
            // named "Sales" gets path "Sales".
            if (groupNode.ParentNode.Name == OrgNode.TagName)
            {
                node.path = OrgNode.OrgNode_Name;
            }
            else
            {
                node.path = groupNode.ParentNode.Attributes["name"].Value;
            }
            node.Name = node.name;
            node.Text = node.name + "(" + node.id + ")";
            return node;
        }

        public static RoleData createAuthorizeRoleData(XmlNode groupNode)
        {
            RoleData data = new RoleData();
            data.name = groupNode.Attributes["name"].Value;
            data.id = groupNode.Attributes["id"].Value;
            data.roleID = groupNode.Attributes["roleID"].Value;
            if (groupNode.ParentNode.Name == OrgNode.TagName)
            {
                data.path = OrgNode.OrgNode_Name;
            }
            else
            {
                data.path = groupNode.ParentNode.Attributes["name"].Value;
            }
            // Type 1 marks a group; users get type 2.
            data.type = 1;
            return data;
        }

        override public RoleData createAuthorizeRoleData()
        {
            RoleData data = new RoleData();
            data.name = this.name;
            data.id = this.id;
            data.roleID = this.roleID;
            data.path = this.path;
            data.type = 1;
            return data;
        }

        override public OrgTreeNode searchNodeByRoleID(String rid)
        {
            if (roleID == rid)
            {
                return this;
            }
            // The search is preorder, so the first match wins. Only children already added to
            // Nodes are searched, so groups not yet expanded by XmlNodeLoader are not reached.
            foreach (OrgTreeNode cNode in this.Nodes)
            {
                OrgTreeNode rNode = cNode.searchNodeByRoleID(rid);
                if (rNode != null)
                {
                    return rNode;
                }
            }
            return null;
        }

        override public OrgTreeNode clone() {
            GroupNode node = new GroupNode();
            node.name = name;
            node.id = id;
            node.roleID = roleID;
            node.path = path;
            node.Name = Name;
            node.Text = Text;
            // Children whose clone returns null are dropped. MoreNode keeps the base clone, which
            // returns null, so "..." placeholders never appear in a copy. isLoadChild is not
            // copied.
            foreach (OrgTreeNode c in this.Nodes)
            {
                OrgTreeNode cNode = c.clone();
                if (cNode != null)
                {
                    node.Nodes.Add(cNode);
                }
            }
            return node;
        }
    }
}
