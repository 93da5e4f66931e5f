using System;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Ascentium.Research.Windows.Forms.Components;
using Ascentium.Research.Windows.Forms.Components.Enumerations;

namespace MagicCells
{
    /// <summary>
    /// Drop-down of a FilterCombo: the member tree (ThreeStateTreeNodes tagged with MagicMembers;
    /// a node without Tag is a not yet loaded child). It hides itself when the user is done,
    /// which FilterCombo takes as the moment to read the selection.
    /// </summary>
    public partial class MagicTreeFilter : Form, IMessageFilter
    {
        public MagicTreeFilter()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Leaving the drop-down ends the choice: when another window is activated, or (as no
        /// activation is reported without a window manager) on a mouse click outside it.
        /// </summary>
        private void MagicTreeFilter_Deactivate(object sender, EventArgs e)
        {
            this.Hide();
        }

        private void MagicTreeFilter_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                Application.AddMessageFilter(this);
            }
            else
            {
                Application.RemoveMessageFilter(this);
            }
        }

        bool IMessageFilter.PreFilterMessage(ref Message m)
        {
            // WM_LBUTTONDOWN, WM_RBUTTONDOWN, WM_NCLBUTTONDOWN
            if (m.Msg == 0x201 || m.Msg == 0x204 || m.Msg == 0xA1)
            {
                Control target = Control.FromHandle(m.HWnd);
                // A click on a popup of no form (under Mono the combo's own list, still open) only
                // closes that popup.
                if (target == null || (target.FindForm() != this && target.FindForm() != null))
                {
                    this.Hide();
                }
            }
            return false;
        }

        /// <summary>
        /// Return and Escape end the choice.
        /// </summary>
        private void treeFilter_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                this.Hide();
            }
        }

        /// <summary>
        /// Copies the nodes (text, state, tag, expanded and selected) into the empty target.
        /// </summary>
        public void CopyTree(TreeNodeCollection source, TreeNodeCollection target)
        {
            foreach (ThreeStateTreeNode node in source)
            {
                ThreeStateTreeNode copy = new ThreeStateTreeNode(node.Text);
                target.Add(copy);
                copy.Tag = node.Tag;
                // Set before the children are added, so it does not overrule their own states.
                copy.State = node.State;
                CopyTree(node.Nodes, copy.Nodes);
                SetView(copy, node.IsExpanded, node.IsSelected);
            }
        }

        private static void SetView(TreeNode node, bool expanded, bool selected)
        {
            if (expanded)
            {
                node.Expand();
            }
            if (selected && node.TreeView != null)
            {
                node.TreeView.SelectedNode = node;
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("MagicTree");
            WriteNodes(writer, treeFilter.Nodes);
            writer.WriteEndElement();
        }

        private static void WriteNodes(XmlWriter writer, TreeNodeCollection nodes)
        {
            foreach (ThreeStateTreeNode node in nodes)
            {
                writer.WriteStartElement("Node");
                writer.WriteElementString("Text", node.Text);
                writer.WriteElementString("State", node.State.ToString());
                if (node.IsExpanded)
                {
                    writer.WriteElementString("Expanded", "True");
                }
                if (node.IsSelected)
                {
                    writer.WriteElementString("Selected", "True");
                }
                MagicMember member = node.Tag as MagicMember;
                if (member != null)
                {
                    member.WriteXml(writer, null);
                }
                WriteNodes(writer, node.Nodes);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// nav is on the MagicTree element; the nodes are added to treeFilter.
        /// </summary>
        public void ReadXml(XPathNavigator nav)
        {
            ReadNodes(nav, treeFilter.Nodes);
        }

        private static void ReadNodes(XPathNavigator nav, TreeNodeCollection target)
        {
            foreach (XPathNavigator node_nav in nav.Select("Node"))
            {
                ThreeStateTreeNode node = new ThreeStateTreeNode(node_nav.SelectSingleNode("Text").Value);
                target.Add(node);
                XPathNavigator member_nav = node_nav.SelectSingleNode("MagicMember");
                if (member_nav != null)
                {
                    MagicMember member = new MagicMember();
                    member.ReadXml(member_nav);
                    node.Tag = member;
                }
                node.State = (CheckBoxState)Enum.Parse(typeof(CheckBoxState), node_nav.SelectSingleNode("State").Value);
                ReadNodes(node_nav, node.Nodes);
                SetView(node, node_nav.SelectSingleNode("Expanded") != null, node_nav.SelectSingleNode("Selected") != null);
            }
        }
    }
}
