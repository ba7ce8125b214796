/*
 * Root node for the Groups branch, with name, id and text all set to "Groups". Its XML constructor
 * reads none of the element's attributes, so roleID stays null and search matches come from
 * descendants. Search and clone recurse through loaded children the same way GroupNode does.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.common.data
{
    public class OrgNode : OrgTreeNode
    {
        public static String TagName = "Groups";

        public static String OrgNode_Name = "Groups";

        public OrgNode() {
            this.name = OrgNode_Name;
            this.id = OrgNode_Name;
            this.Name = OrgNode_Name;
            this.Text = OrgNode_Name;
            this.ImageIndex = 0;
            this.SelectedImageIndex = 0;
        }

        /// <summary>
        /// Does not chain to the XML base constructor, so a Groups element without name, id or
        /// roleID attributes is accepted.
        /// </summary>
        public OrgNode(XmlNode node)
        {
            this.name = OrgNode_Name;
            this.id = OrgNode_Name;
            this.Name = OrgNode_Name;
            this.Text = OrgNode_Name;
            this.ImageIndex = 0;
            this.SelectedImageIndex = 0;
            this.SelectedImageIndex = 0;
        }

        override public OrgTreeNode searchNodeByRoleID(String rid)
        {
            if (roleID == rid)
            {
                return this;
            }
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

        override public OrgTreeNode clone()
        {
            OrgNode node = new OrgNode();
            node.name = name;
            node.id = id;
            node.roleID = roleID;
            node.path = path;
            node.Name = Name;
            node.Text = Text;
            foreach (OrgTreeNode c in this.Nodes)
            {
                // Null clones, such as MoreNode placeholders, are skipped.
                OrgTreeNode cNode = c.clone();
                if (cNode != null) {
                    node.Nodes.Add(cNode);
                }
            }
            return node;
        }
    }
}
