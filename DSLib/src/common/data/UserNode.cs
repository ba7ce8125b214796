/*
 * Represents a user in the organization tree, built either from a User XML element or by copy.
 * RoleData for a user always gets path "UserList" and type 2, whatever the XML parent is. Nodes
 * can be ordered by id through IComparable, and clone copies no children.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.common.data
{
    public class UserNode : OrgTreeNode,IComparable
    {
        public static String TagName = "User";

        public UserNode() {
            this.ImageIndex = 2;
            this.SelectedImageIndex = 2;
        }

        public UserNode(XmlNode node) : base(node)
        {
            this.ImageIndex = 2;
            this.SelectedImageIndex = 2;
        }

        public static UserNode createUserNode(XmlNode userNode)
        {
            UserNode node = new UserNode();
            node.name = userNode.Attributes["name"].Value;
            node.id = userNode.Attributes["id"].Value;
            node.roleID = userNode.Attributes["roleID"].Value;
            // The path is fixed to UserList regardless of where the element sits.
            node.path = UserListNode.UserListNode_Name;
            node.Name = node.name;
            node.Text = node.name + "(" + node.id + ")";
            return node;
        }


        public static RoleData createAuthorizeRoleData(XmlNode userNode)
        {
            RoleData data = new RoleData();
            data.name = userNode.Attributes["name"].Value;
            data.id = userNode.Attributes["id"].Value;
            data.roleID = userNode.Attributes["roleID"].Value;
            data.path = UserListNode.UserListNode_Name;
            data.type = 2;
            return data;
        }

        override public RoleData createAuthorizeRoleData()
        {
            RoleData data = new RoleData();
            data.name = this.name;
            data.id = this.id;
            data.roleID = this.roleID;
            // The node's own path can differ, since XmlNodeLoader sets it to the parent's name,
            // but the RoleData always reports UserList.
            data.path = UserListNode.UserListNode_Name;
            data.type = 2;
            return data;
        }

        public override OrgTreeNode clone()
        {
            UserNode node = new UserNode();
            node.name = name;
            node.id = id;
            node.roleID = roleID;
            node.path = path;
            node.Name = Name;
            node.Text = Text;
            return node;
        }

        public int CompareTo(object obj)
        {
            // A null or non-UserNode object compares as smaller, so this node sorts after it.
            // Otherwise order follows string comparison of id, e.g. "u02" after "u01".
            if (obj == null)
            {
                return 1;
            }

            UserNode userNode = obj as UserNode;
            if (userNode == null)
            {
                return 1;
            }
            else
            {
                return this.id.CompareTo(userNode.id);
            }
        }
    }
}
