/*
 * Fills an OrgTreeNode's children lazily from one XML element, in batches of LoadBuffer.
 * preLoadChild attaches a "..." placeholder if the element has children. On expansion, loadChild
 * builds, sorts and shows up to LoadBuffer nodes, and each later loadMore shows the next batch.
 * nodeList holds every built child and loadIndex counts those already shown, so one loader serves
 * one parent.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace DSLib.com.lanmeno.dslib.form.common.data
{
    public class XmlNodeLoader
    {
        public static int LoadBuffer = 1000;

        private OrgTreeDataModel dataModel;

        private XmlNode xmlNode;

        private List<OrgTreeNode> nodeList;

        private int loadIndex;

        public XmlNodeLoader(XmlNode node, OrgTreeDataModel otdm)
        {
            xmlNode = node;
            dataModel = otdm;
            nodeList = new List<OrgTreeNode>();
        }

        public void preLoadChild(OrgTreeNode parentNode)
        {
            if (xmlNode.ChildNodes.Count > 0)
            {
                MoreNode node = new MoreNode();
                node.setLoader(this);
                parentNode.Nodes.Add(node);
            }
            else {
                parentNode.isLoadChild = true;
            }
        }

        public void loadChild(OrgTreeNode parentNode)
        {
            // The parent was already loaded, or preLoadChild found no children.
            if (parentNode.isLoadChild)
            {
                return;
            }
            // At this point the placeholder is the only child. It is kept so it can be reused as
            // the trailing "..." after the batch.
            MoreNode moreNode = parentNode.Nodes[0] as MoreNode;
            parentNode.Nodes.Clear();
            foreach (XmlNode cNode in xmlNode.ChildNodes)
            {
                OrgTreeNode oNode = dataModel.factoryTreeNode(cNode);
                if (oNode != null)
                {
                    oNode.path = parentNode.name;
                    new XmlNodeLoader(cNode, dataModel).preLoadChild(oNode);
                    nodeList.Add(oNode);
                }
            }
            // Children are sorted by name, not by XML order.
            nodeList.Sort(delegate (OrgTreeNode one, OrgTreeNode two)
            {
                return one.name.CompareTo(two.name);
            });
            parentNode.isLoadChild = true;
            foreach (OrgTreeNode node in nodeList)
            {
                parentNode.Nodes.Add(node);
                loadIndex++;
                // After LoadBuffer nodes, the placeholder is placed at index loadIndex. Example:
                // 2500 children show 1000 nodes plus "...", while exactly 1000 children show no
                // placeholder.
                if (loadIndex < nodeList.Count && loadIndex >= LoadBuffer)
                {
                    parentNode.Nodes.Add(moreNode);
                    break;
                }
            }
        }

        public void loadMore(OrgTreeNode parentNode)
        {
            if (loadIndex >= nodeList.Count)
            {
                return;
            }
            // The placeholder sits right after the shown nodes, at index loadIndex. Continuing
            // with 2500 children: it is removed, nodes 1000 to 1999 are added, and it is re-added.
            // The next call adds the last 500 and returns without it.
            MoreNode moreNode = parentNode.Nodes[loadIndex] as MoreNode;
            parentNode.Nodes.Remove(moreNode);
            for (int i=0;i<LoadBuffer;i++)
            {
                if (loadIndex < nodeList.Count)
                {
                    OrgTreeNode node = nodeList[loadIndex];
                    parentNode.Nodes.Add(node);
                    loadIndex++;
                }
                else {
                    return;
                }
            }
            if (loadIndex < nodeList.Count) {
                parentNode.Nodes.Add(moreNode);
            }
        }
    }
}
