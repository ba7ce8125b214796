// Stand-in for the TaldeDor multi-select TreeView (TaldeDor.Windows.Controls.TreeView), which no
// package registry serves. Written from its callers (DSLib's RolePanel): a TreeView whose nodes can be
// selected several at a time - a click selects one node, Ctrl+click adds or removes a node, Shift+click
// (or Shift+arrow) selects the shown nodes from the last clicked one, within the limits of
// SelectionMode - and that draws the selected nodes on SelectionBackColor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace TaldeDor.Windows.Controls
{
    public class TreeView : System.Windows.Forms.TreeView
    {
        private readonly List<TreeNode> selection = new List<TreeNode>();
        private TreeNode anchor;
        private Color selectionBackColor = SystemColors.Highlight;
        private TreeViewSelectionMode selectionMode = TreeViewSelectionMode.SingleSelect;
        private readonly MouseEventHandler ownMouseDown;

        // The press being followed from mouse down to mouse up.
        private TreeNode pressNode;
        private bool selectAskedThisPress;
        private bool draggedThisPress;

        public TreeView()
        {
            SelectedNodes = new SelectedNodeCollection(this);
            // The node texts are drawn in OnDrawNode, so that every selected node shows as selected.
            DrawMode = TreeViewDrawMode.OwnerDrawText;
            // Mono's TreeView handles a press (expanding on the plus/minus) in a MouseDown handler of
            // its own, added before any caller's. It is run after the callers' handlers instead, as
            // Windows does, so that a caller's MouseDown sees the press before the tree acts on it.
            MethodInfo handler = typeof(System.Windows.Forms.TreeView).GetMethod("MouseDownHandler",
                BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(object), typeof(MouseEventArgs) }, null);
            if (handler != null)
            {
                ownMouseDown = (MouseEventHandler)Delegate.CreateDelegate(typeof(MouseEventHandler), this, handler);
                MouseDown -= ownMouseDown;
            }
        }

        /// <summary>The selected nodes, in the order they were selected.</summary>
        public SelectedNodeCollection SelectedNodes { get; private set; }

        /// <summary>Background of the selected nodes.</summary>
        public Color SelectionBackColor
        {
            get { return selectionBackColor; }
            set { selectionBackColor = value; Invalidate(); }
        }

        /// <summary>Which nodes may be selected together.</summary>
        public TreeViewSelectionMode SelectionMode
        {
            get { return selectionMode; }
            set
            {
                selectionMode = value;
                if (value == TreeViewSelectionMode.SingleSelect && selection.Count > 1)
                {
                    TreeNode keep = anchor != null && selection.Contains(anchor) ? anchor : selection[0];
                    SetSelection(new List<TreeNode> { keep });
                }
            }
        }

        internal List<TreeNode> CurrentSelection
        {
            get
            {
                // Nodes taken out of the tree leave the selection.
                selection.RemoveAll(n => n.TreeView != this);
                return selection;
            }
        }

        #region Selecting

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            selectAskedThisPress = true;
            base.OnBeforeSelect(e);
        }

        /// <summary>Every selection the tree makes (by mouse or keyboard) goes through the multi-selection first.</summary>
        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            if (e.Node != null)
                ApplyClick(e.Node, ModifierKeys);
            base.OnAfterSelect(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            TreeViewHitTestInfo hit = HitTest(e.X, e.Y);
            bool onNode = hit.Node != null && (hit.Location == TreeViewHitTestLocations.Label
                || hit.Location == TreeViewHitTestLocations.Image || FullRowSelect);
            pressNode = onNode && e.Button == MouseButtons.Left ? hit.Node : null;
            selectAskedThisPress = false;
            draggedThisPress = false;
            base.OnMouseDown(e);
            if (ownMouseDown != null)
                ownMouseDown(this, e);
        }

        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            draggedThisPress = true;
            base.OnItemDrag(e);
        }

        /// <summary>
        /// A click on the node the tree already has as its current one raises no selection in the
        /// tree itself; it still changes the multi-selection (Ctrl+click takes it out, a plain click
        /// keeps it alone).
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            TreeNode node = pressNode;
            pressNode = null;
            if (node == null || selectAskedThisPress || draggedThisPress || e.Button != MouseButtons.Left
                || node.TreeView != this || GetNodeAt(e.X, e.Y) != node)
                return;
            TreeViewCancelEventArgs args = new TreeViewCancelEventArgs(node, false, TreeViewAction.ByMouse);
            OnBeforeSelect(args);
            if (!args.Cancel)
                OnAfterSelect(new TreeViewEventArgs(node, TreeViewAction.ByMouse));
        }

        private void ApplyClick(TreeNode node, Keys modifiers)
        {
            bool ctrl = (modifiers & Keys.Control) != 0;
            bool shift = (modifiers & Keys.Shift) != 0;
            List<TreeNode> current = CurrentSelection;
            if (selectionMode == TreeViewSelectionMode.SingleSelect || (!ctrl && !shift) || anchor == null || anchor.TreeView != this)
            {
                anchor = node;
                SetSelection(new List<TreeNode> { node });
            }
            else if (!shift)
            {
                List<TreeNode> next = new List<TreeNode>(current);
                if (next.Contains(node))
                    next.Remove(node);
                else if (next.Count == 0 || MaySelectTogether(next[0], node))
                    next.Add(node);
                else
                    next = new List<TreeNode> { node };
                anchor = node;
                SetSelection(next);
            }
            else
            {
                List<TreeNode> next = ctrl ? new List<TreeNode>(current) : new List<TreeNode>();
                foreach (TreeNode n in ShownNodesBetween(anchor, node))
                {
                    if (next.Contains(n) || !MaySelectTogether(anchor, n))
                        continue;
                    if (n != node && n != anchor)
                    {
                        TreeViewCancelEventArgs args = new TreeViewCancelEventArgs(n, false, TreeViewAction.ByMouse);
                        base.OnBeforeSelect(args);
                        if (args.Cancel || n.TreeView != this)
                            continue;
                    }
                    next.Add(n);
                }
                SetSelection(next);
            }
        }

        private bool MaySelectTogether(TreeNode a, TreeNode b)
        {
            switch (selectionMode)
            {
                case TreeViewSelectionMode.MultiSelect:
                    return true;
                case TreeViewSelectionMode.MultiSelectSameRootBranch:
                    return RootOf(a) == RootOf(b);
                case TreeViewSelectionMode.MultiSelectSameLevel:
                    return a.Level == b.Level;
                case TreeViewSelectionMode.MultiSelectSameLevelAndRootBranch:
                    return a.Level == b.Level && RootOf(a) == RootOf(b);
                case TreeViewSelectionMode.MultiSelectSameParent:
                    return a.Parent == b.Parent;
                default:
                    return false;
            }
        }

        private static TreeNode RootOf(TreeNode node)
        {
            while (node.Parent != null)
                node = node.Parent;
            return node;
        }

        /// <summary>The nodes shown (not inside collapsed ones) from one node to the other, both included, top to bottom.</summary>
        private static List<TreeNode> ShownNodesBetween(TreeNode a, TreeNode b)
        {
            List<TreeNode> down = new List<TreeNode>();
            for (TreeNode n = a; n != null; n = n.NextVisibleNode)
            {
                down.Add(n);
                if (n == b)
                    return down;
            }
            List<TreeNode> up = new List<TreeNode>();
            for (TreeNode n = b; n != null; n = n.NextVisibleNode)
            {
                up.Add(n);
                if (n == a)
                    return up;
            }
            return new List<TreeNode> { b };
        }

        private void SetSelection(List<TreeNode> next)
        {
            List<TreeNode> current = CurrentSelection;
            foreach (TreeNode n in current)
            {
                if (!next.Contains(n))
                    InvalidateNode(n);
            }
            foreach (TreeNode n in next)
            {
                if (!current.Contains(n))
                    InvalidateNode(n);
            }
            selection.Clear();
            selection.AddRange(next);
        }

        private void InvalidateNode(TreeNode node)
        {
            if (IsHandleCreated && node.TreeView == this)
                Invalidate(new Rectangle(0, node.Bounds.Top, ClientSize.Width, node.Bounds.Height));
        }

        #endregion

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            TreeNode node = e.Node;
            Rectangle r = node.Bounds;
            if (r.Width <= 0 || r.Height <= 0)
                return;
            bool selected = CurrentSelection.Contains(node);
            Color back = selected ? selectionBackColor : (node.BackColor.IsEmpty ? BackColor : node.BackColor);
            Color fore = selected ? SystemColors.HighlightText : (node.ForeColor.IsEmpty ? ForeColor : node.ForeColor);
            using (SolidBrush brush = new SolidBrush(back))
                e.Graphics.FillRectangle(brush, r);
            using (SolidBrush brush = new SolidBrush(fore))
            using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
            {
                format.LineAlignment = StringAlignment.Center;
                e.Graphics.DrawString(node.Text, node.NodeFont ?? Font, brush, r, format);
            }
            if (Focused && node == SelectedNode)
                ControlPaint.DrawFocusRectangle(e.Graphics, r, fore, back);
            base.OnDrawNode(e);
        }
    }

    /// <summary>The selected nodes of a TreeView.</summary>
    public class SelectedNodeCollection
    {
        private readonly TreeView owner;

        internal SelectedNodeCollection(TreeView owner)
        {
            this.owner = owner;
        }

        public int Count
        {
            get { return owner.CurrentSelection.Count; }
        }

        public TreeNode this[int index]
        {
            get { return owner.CurrentSelection[index]; }
        }

        /// <summary>The selected nodes as a new list.</summary>
        public IList getArray()
        {
            return new ArrayList(owner.CurrentSelection);
        }
    }
}
