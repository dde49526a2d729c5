/*
 * Extension methods on WinForms TreeNode: three traversals of a subtree, a sort of every node's
 * children, and a one-node copy. The traversals are iterators, so each node's Nodes collection is
 * read only when enumeration reaches that node, and changes made to the tree while enumerating
 * affect what is visited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    public static class CTreeNodeExtensions
    {
        public static IEnumerable<TreeNode> BreadthFirstSearch(this TreeNode oRoot)
        {
            Queue<TreeNode> oQueue = new Queue<TreeNode>();
            oQueue.Enqueue(oRoot);

            while (oQueue.Count > 0)
            {
                TreeNode oNode = oQueue.Dequeue();
                // The root comes first, then each level left to right.
                yield return oNode;

                foreach (TreeNode oChildNode in oNode.Nodes)
                {
                    oQueue.Enqueue(oChildNode);
                }
            }
        }

        public static IEnumerable<TreeNode> DepthFirstSearchPreOrder(this TreeNode oRoot)
        {
            Stack<TreeNode> oStack = new Stack<TreeNode>();
            oStack.Push(oRoot);

            while (oStack.Count > 0)
            {
                TreeNode oNode = oStack.Pop();
                yield return oNode;

                // Children are pushed last-to-first so the first child is popped next; for A with
                // children B and C the order is A, B, C.
                foreach (TreeNode oChildNode in oNode.Nodes.Cast<TreeNode>().Reverse())
                {
                    oStack.Push(oChildNode);
                }
            }
        }

        public static IEnumerable<TreeNode> DepthFirstSearchPostOrder(this TreeNode oRoot)
        {
            Stack<TreeNode> oNodeStack = new Stack<TreeNode>();
            Stack<TreeNode> oOutputStack = new Stack<TreeNode>();
            oNodeStack.Push(oRoot);

            while (oNodeStack.Count > 0)
            {
                TreeNode oNode = oNodeStack.Peek();

                if (oNode.Nodes.Count > 0)
                {
                    // Handle parent nodes
                    if (oOutputStack.PeekOrDefault() != oNode)
                    {
                        // We will output parents before we output children
                        oOutputStack.Push(oNode);

                        // Revers copy
                        foreach (TreeNode oChildNode in oNode.Nodes.Cast<TreeNode>().Reverse())
                        {
                            oNodeStack.Push(oChildNode);
                        }
                        continue;
                    }
                    {
                        oOutputStack.Pop();
                    }
                }
                yield return oNode;
                oNodeStack.Pop();
            }
        }

        /// <summary>
        /// Sorts underlying child nodes. Will throw IndexOutOfRangeException if the
        /// underlying node structure changes while sorting.
        /// </summary>
        /// <param name="oRoot">Root node.</param>
        /// <param name="comparer">Comparing class.</param>
        public static void Sort(this TreeNode oRoot, IComparer<TreeNode> comparer = null)
        {
            // Lexicographically
            comparer = comparer ?? new CTreeNodeSorter();

            Queue<TreeNode> oNodeQueue = new Queue<TreeNode>();
            oNodeQueue.Enqueue(oRoot);

            // BFS
            while (oNodeQueue.Count > 0)
            {
                TreeNode oNode = oNodeQueue.Dequeue();

                // Do not add to queue (invoking property too many times may hurt performance)
                if (oNode.Nodes.Count == 0)
                {
                    continue; // leaf
                }
                // A single child needs no ordering but is still queued so its own children get
                // sorted.
                if (oNode.Nodes.Count == 1)
                {
                    oNodeQueue.Enqueue(oNode.Nodes[0]);
                    continue;
                }

                // Copy
                TreeNode[] oNodeArray = new TreeNode[oNode.Nodes.Count];
                for (int i=0; i<oNodeArray.Length; ++i)
                {
                    TreeNode oChildNode = oNode.Nodes[i];
                    // Each child is queued before the collection is cleared; the same TreeNode
                    // objects are re-added, so their subtrees are still sorted when dequeued.
                    oNodeQueue.Enqueue(oChildNode);
                    oNodeArray[i] = oChildNode;
                }

                // Sort
                oNode.Nodes.Clear();
                // Array.Sort is not stable, so siblings the comparer ranks equal may change
                // places.
                Array.Sort(oNodeArray, comparer);
                oNode.Nodes.AddRange(oNodeArray);
            }
        }

        /// <summary>
        /// Copies node with all properties except children collection.
        /// </summary>
        /// <param name="node">Node to copy.</param>
        /// <returns>Copied node.</returns>
        public static TreeNode Twin(this TreeNode node)
        {
            // Only the listed properties are copied: Tag and ContextMenuStrip are shared with the
            // original, the new node has no children, and properties such as NodeFont keep their
            // defaults.
            return new TreeNode(node.Text, node.ImageIndex, node.SelectedImageIndex)
            {
                BackColor = node.BackColor,
                Checked = node.Checked,
                ContextMenuStrip = node.ContextMenuStrip,
                ForeColor = node.ForeColor,
                Name = node.Name,
                StateImageIndex = node.StateImageIndex,
                Tag = node.Tag,
                ToolTipText = node.ToolTipText
            };
        }
    }
}
