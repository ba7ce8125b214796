/*
 * Base tree node for the organization view, holding name, id, roleID and path alongside the
 * TreeNode display state. The XML constructor needs name, id and roleID attributes and shows the
 * node as name(id), e.g. "Sales(S01)". The virtual defaults return null or match only the node
 * itself.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace DSLib.com.lanmeno.dslib.form.common.data
{
    public class OrgTreeNode : TreeNode
    {
        public String name;

        public String id;

        public String roleID;

        /// <summary>
        /// Once this is true, XmlNodeLoader.loadChild returns at once without touching the
        /// children.
        /// </summary>
        public bool isLoadChild;

        public String path = "";

        public OrgTreeNode() {
            this.ImageIndex = 0;
            this.SelectedImageIndex = 0;
        }

        public OrgTreeNode(XmlNode node) {
            name = node.Attributes["name"].Value;
            id = node.Attributes["id"].Value;
            roleID = node.Attributes["roleID"].Value;
            Name = name;
            Text = name + "(" + id + ")";
            this.ImageIndex = 0;
            this.SelectedImageIndex = 0;
        }

        virtual public RoleData createAuthorizeRoleData()
        {
            return null;
        }

        virtual public OrgTreeNode searchNodeByRoleID(String rid)
        {
            if (roleID == rid)
            {
                return this;
            }
            return null;
        }

        virtual public OrgTreeNode clone() {
            return null;
        }
    }
}
