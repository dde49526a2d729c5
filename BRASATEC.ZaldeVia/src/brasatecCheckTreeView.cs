/*
 * Mirrors a caller-owned list of CCheckTreeViewNode objects as a checkable tree, keeping each
 * object in its TreeNode's Tag so edits can be copied straight back onto the same objects. The
 * m_bChecking flag marks checks made by the code rather than the user. While it is set, the rule
 * that blocks nodes without a check box is lifted and the cascade to children is skipped. A user
 * check on a node cascades down through CheckChildren, and reading back walks the whole tree
 * before handing out the stored list.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// A tree with check boxes built from CCheckTreeViewNode items (SetCheckTreeViewNodes) and read
    /// back into them (GetCheckTreeViewNodes gives the same nodes, in the same order, with the checks
    /// and expansions the user left). Checking a node checks its children alike; a node without a
    /// check box keeps its check.
    /// </summary>
    public class brasatecCheckTreeView : TreeView
    {
        /// <summary>
        /// The list last given to SetCheckTreeViewNodes; its objects are the ones tagged on the
        /// tree nodes and updated by ReadNodes.
        /// </summary>
        private ArrayList m_colNodes = new ArrayList();
        private bool m_bChecking;

        public brasatecCheckTreeView()
        {
            CheckBoxes = true;
            HideSelection = false;
        }

        public string HelpContextId { get; set; }

        public void SetCheckTreeViewNodes(ArrayList colNodes)
        {
            m_colNodes = colNodes ?? new ArrayList();
            BeginUpdate();
            // Set before adding nodes so that OnBeforeCheck lets a node without a check box take
            // its stored check; the finally clears it even if building the tree throws.
            m_bChecking = true;
            try
            {
                Nodes.Clear();
                AddNodes(Nodes, m_colNodes);
            }
            finally
            {
                m_bChecking = false;
                EndUpdate();
            }
        }

        public void GetCheckTreeViewNodes(ArrayList colNodes)
        {
            ReadNodes(Nodes);
            // Appends rather than replaces, so the caller normally passes an empty list; the
            // entries are the same objects, now carrying the tree's checks and expansions.
            colNodes.AddRange(m_colNodes);
        }

        protected override void OnBeforeCheck(TreeViewCancelEventArgs e)
        {
            CCheckTreeViewNode oNode = e.Node.Tag as CCheckTreeViewNode;
            if (!m_bChecking && oNode != null && !oNode.CheckBox)
            {
                // Cancelling stops a user click from toggling a node that is shown greyed because
                // it has no check box.
                e.Cancel = true;
            }
            base.OnBeforeCheck(e);
        }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            base.OnAfterCheck(e);
            if (m_bChecking)
            {
                return;
            }
            // Checks set by CheckChildren raise this event again; the flag makes those nested
            // calls return at once, since CheckChildren already walks every level itself.
            m_bChecking = true;
            try
            {
                CheckChildren(e.Node, e.Node.Checked);
            }
            finally
            {
                m_bChecking = false;
            }
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            if (!string.IsNullOrEmpty(HelpContextId))
            {
                Program.ShowHelpTopic(this, HelpContextId);
                hevent.Handled = true;
            }
            base.OnHelpRequested(hevent);
        }

        private static void AddNodes(TreeNodeCollection colTreeNodes, ArrayList colNodes)
        {
            foreach (CCheckTreeViewNode oNode in colNodes)
            {
                // The node text is the item's Name; the item itself goes into Tag for ReadNodes
                // and the check rules.
                TreeNode oTreeNode = colTreeNodes.Add(oNode.Name);
                oTreeNode.Tag = oNode;
                oTreeNode.Checked = oNode.Checked;
                if (!oNode.CheckBox)
                {
                    oTreeNode.ForeColor = SystemColors.GrayText;
                }
                if (oNode.Children != null)
                {
                    AddNodes(oTreeNode.Nodes, oNode.Children);
                }
                if (oNode.Expanded)
                {
                    oTreeNode.Expand();
                }
            }
        }

        private static void ReadNodes(TreeNodeCollection colTreeNodes)
        {
            foreach (TreeNode oTreeNode in colTreeNodes)
            {
                CCheckTreeViewNode oNode = oTreeNode.Tag as CCheckTreeViewNode;
                if (oNode != null)
                {
                    oNode.Checked = oTreeNode.Checked;
                    oNode.Expanded = oTreeNode.IsExpanded;
                }
                ReadNodes(oTreeNode.Nodes);
            }
        }

        private static void CheckChildren(TreeNode oTreeNode, bool bChecked)
        {
            foreach (TreeNode oChild in oTreeNode.Nodes)
            {
                CCheckTreeViewNode oNode = oChild.Tag as CCheckTreeViewNode;
                // A child without a check box keeps its state, but the walk still goes on into its
                // descendants, which are checked alike.
                if (oNode == null || oNode.CheckBox)
                {
                    oChild.Checked = bChecked;
                }
                CheckChildren(oChild, bChecked);
            }
        }
    }
}
