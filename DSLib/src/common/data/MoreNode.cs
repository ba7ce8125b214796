/*
 * Placeholder child shown as "..." that stands for children not yet added to the tree. It hands
 * its parent to the XmlNodeLoader set on it, which loads either the first batch (doLoader) or the
 * next batch (doLoaderMore). setLoader must be called before either, as XmlNodeLoader.preLoadChild
 * does.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.common.data
{
    public class MoreNode : OrgTreeNode
    {
        private XmlNodeLoader xmlNodeLoader;

        public static String MoreNode_Name = "...";

        public MoreNode()
        {
            this.name = MoreNode_Name;
            this.id = MoreNode_Name;
            this.Name = MoreNode_Name;
            this.Text = MoreNode_Name;
            this.ImageIndex = 3;
            this.SelectedImageIndex = 3;
        }

        public MoreNode(XmlNode node) : base(node)
        {
            this.name = MoreNode_Name;
            this.id = MoreNode_Name;
            this.Name = MoreNode_Name;
            this.Text = MoreNode_Name;
            this.ImageIndex = 3;
            this.SelectedImageIndex = 3;
        }

        public void setLoader(XmlNodeLoader loader) {
            xmlNodeLoader = loader;
        }

        public void doLoader() {
            xmlNodeLoader.loadChild(this.Parent as OrgTreeNode);
        }

        public void doLoaderMore()
        {
            xmlNodeLoader.loadMore(this.Parent as OrgTreeNode);
        }

    }
}
