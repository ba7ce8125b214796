/*
 * Root of the Shortcut branch, labelled "Shortcut". isLoadChild starts true because
 * OrgTreeDataModel adds its children directly, with no loader or placeholder. The XML constructor
 * overwrites the attribute values read by the base with the fixed name.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.common.data
{
    public class ShortCutNode : OrgTreeNode
    {
        public static String ShortCutNode_Name = "Shortcut";

        public ShortCutNode() {
            this.name = ShortCutNode_Name;
            this.id = ShortCutNode_Name;
            this.Name = ShortCutNode_Name;
            this.Text = ShortCutNode_Name;
            this.ImageIndex = 0;
            this.SelectedImageIndex = 0;
            this.isLoadChild = true;
        }

        public ShortCutNode(XmlNode node) : base(node)
        {
            this.name = ShortCutNode_Name;
            this.id = ShortCutNode_Name;
            this.Name = ShortCutNode_Name;
            this.Text = ShortCutNode_Name;
            this.ImageIndex = 0;
            this.SelectedImageIndex = 0;
            this.isLoadChild = true;
        }
    }
}
