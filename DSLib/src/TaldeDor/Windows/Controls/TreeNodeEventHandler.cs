/*
 * Delegate type for callbacks that receive a single WinForms TreeNode.
 */
using System.Windows.Forms;

namespace TaldeDor.Windows.Controls
{
    public delegate void TreeNodeEventHandler (TreeNode tn);          
}
