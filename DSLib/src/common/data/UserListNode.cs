/*
 * Root of the UserList branch, with name, id and text fixed to "UserList". The XML constructor
 * ignores the element's attributes, so roleID stays null, and the children come from
 * XmlNodeLoader.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.common.data
{
    public class UserListNode : OrgTreeNode
    {
        public static String UserListNode_Name = "UserList";

        public UserListNode()
        {
            this.name = UserListNode_Name;
            this.id = UserListNode_Name;
            this.Name = UserListNode_Name;
            this.Text = UserListNode_Name;
            this.ImageIndex = 0;
            this.SelectedImageIndex = 0;
        }

        public UserListNode(XmlNode node)
        {
            this.name = UserListNode_Name;
            this.id = UserListNode_Name;
            this.Name = UserListNode_Name;
            this.Text = UserListNode_Name;
            this.ImageIndex = 0;
            this.SelectedImageIndex = 0;
        }

    }
}
