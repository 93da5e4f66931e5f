// Replaces Ascentium.Research.Windows.Forms.Components.ThreeStateTreeNode (and its CheckBoxState)
// of the third-party three-state tree view library: a tree node whose State follows the check
// boxes of an ordinary System.Windows.Forms.TreeView (CheckBoxes = true). Checking or unchecking a
// node does the same to its whole subtree; each ancestor then becomes Checked when all its
// children are, Unchecked when none are, and Indeterminate otherwise (its box shows unchecked).
// The node hooks its tree view's AfterCheck itself: when State is used, and at the first idle
// moment after it is created (by then it is in its tree, before the user can click).
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Ascentium.Research.Windows.Forms.Components.Enumerations;

namespace Ascentium.Research.Windows.Forms.Components.Enumerations
{
    public enum CheckBoxState
    {
        Unchecked,
        Checked,
        Indeterminate
    }
}

namespace Ascentium.Research.Windows.Forms.Components
{
    public class ThreeStateTreeNode : TreeNode
    {
        private static readonly List<ThreeStateTreeNode> pending = new List<ThreeStateTreeNode>();
        private static bool updating;
        private CheckBoxState state = CheckBoxState.Unchecked;

        public ThreeStateTreeNode()
        {
            HookWhenIdle();
        }

        public ThreeStateTreeNode(string text) : base(text)
        {
            HookWhenIdle();
        }

        // Setting a state gives the node's subtree the same state (Indeterminate: the node only);
        // the ancestors are left as they are.
        public CheckBoxState State
        {
            get
            {
                Hook();
                return state;
            }
            set
            {
                Hook();
                bool was = updating;
                updating = true;
                try
                {
                    if (value == CheckBoxState.Indeterminate)
                        SetOwn(value);
                    else
                        SetSubtree(value);
                }
                finally
                {
                    updating = was;
                }
            }
        }

        public override object Clone()
        {
            ThreeStateTreeNode copy = (ThreeStateTreeNode)base.Clone();
            copy.state = state;
            return copy;
        }

        private void SetOwn(CheckBoxState value)
        {
            state = value;
            Checked = value == CheckBoxState.Checked;
        }

        private void SetSubtree(CheckBoxState value)
        {
            SetOwn(value);
            foreach (TreeNode child in Nodes)
            {
                ThreeStateTreeNode node = child as ThreeStateTreeNode;
                if (node != null)
                    node.SetSubtree(value);
            }
        }

        // Checked when all children are, Unchecked when none are, Indeterminate otherwise.
        private CheckBoxState FromChildren()
        {
            bool any = false, all = true;
            foreach (TreeNode child in Nodes)
            {
                ThreeStateTreeNode node = child as ThreeStateTreeNode;
                CheckBoxState s = node != null ? node.state : (child.Checked ? CheckBoxState.Checked : CheckBoxState.Unchecked);
                any |= s != CheckBoxState.Unchecked;
                all &= s == CheckBoxState.Checked;
            }
            return all ? CheckBoxState.Checked : any ? CheckBoxState.Indeterminate : CheckBoxState.Unchecked;
        }

        // A check box changed (by the user, or by code setting Checked): the subtree follows it,
        // then the ancestors are brought in step.
        private static void OnAfterCheck(object sender, TreeViewEventArgs e)
        {
            ThreeStateTreeNode node = e.Node as ThreeStateTreeNode;
            if (updating || node == null)
                return;
            updating = true;
            try
            {
                node.SetSubtree(node.Checked ? CheckBoxState.Checked : CheckBoxState.Unchecked);
                for (ThreeStateTreeNode p = node.Parent as ThreeStateTreeNode; p != null; p = p.Parent as ThreeStateTreeNode)
                    p.SetOwn(p.FromChildren());
            }
            finally
            {
                updating = false;
            }
        }

        private void Hook()
        {
            TreeView tv = TreeView;
            if (tv == null)
                return;
            tv.AfterCheck -= OnAfterCheck;   // at most one subscription per tree view
            tv.AfterCheck += OnAfterCheck;
        }

        private void HookWhenIdle()
        {
            if (pending.Count == 0)
                Application.Idle += OnIdle;
            pending.Add(this);
        }

        private static void OnIdle(object sender, EventArgs e)
        {
            Application.Idle -= OnIdle;
            ThreeStateTreeNode[] nodes = pending.ToArray();
            pending.Clear();
            HashSet<TreeView> done = new HashSet<TreeView>();
            foreach (ThreeStateTreeNode node in nodes)
                if (node.TreeView != null && done.Add(node.TreeView))
                    node.Hook();
        }
    }
}
