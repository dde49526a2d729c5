/*
 * Extension methods over WinForms TreeNode and TreeNodeCollection walk trees breadth-first with a
 * queue or depth-first with explicit stacks, find the first node with a given Name, reorder
 * children and copy a node's display properties into a new node. Sorting copies the children to an
 * array, sorts it with TimSort, writes the results back by index, then descends into each subtree,
 * either by recursion or through a queue. CTreeNodeSorter orders nodes by Text through a
 * CNaturalStringComparer and puts null nodes last; the shared static Sorter is the default
 * comparer for every sort here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    public static class TreeNodeExtensions
    {
        /// <summary>
        /// One comparer instance is shared by all sorts in this class; Sort(TreeNode) falls back to
        /// it when no comparer is passed.
        /// </summary>
        public static readonly CTreeNodeSorter Sorter = new CTreeNodeSorter();

        #region Search

        /// <summary>
        /// Checks the root first, then tests each dequeued node's children before queuing them, so
        /// the shallowest match wins, and among equals the one met first in child order; returns
        /// null when no node in the tree has the name.
        /// </summary>
        public static TreeNode FindBreadthFirstSearch(this TreeNode oRoot, string name)
        {
            if (oRoot.Name == name) { return oRoot; }

            Queue<TreeNode> queue = new Queue<TreeNode>();
            queue.Enqueue(oRoot);

            while (queue.Count > 0)
            {
                foreach (TreeNode oNewNode in queue.Dequeue().Nodes)
                {
                    if (oNewNode.Name.Equals(name)) { return oNewNode; }
                    queue.Enqueue(oNewNode);
                }
            }

            return null;
        }

        /// <summary>
        /// Every node in the collection is checked before any descendant, so a top-level match
        /// beats a deeper one; an empty collection returns null.
        /// </summary>
        public static TreeNode FindBreadthFirstSearch(this TreeNodeCollection oRoot, string name)
        {
            Queue<TreeNode> queue = new Queue<TreeNode>();

            foreach( TreeNode oNode in oRoot )
            {
                if (oNode.Name == name) { return oNode; }
                queue.Enqueue(oNode);
            }

            while (queue.Count > 0)
            {
                foreach (TreeNode oNewNode in queue.Dequeue().Nodes)
                {
                    if (oNewNode.Name == name) { return oNewNode; }
                    queue.Enqueue(oNewNode);
                }
            }

            return null;
        }

        /// <summary>
        /// Lazily yields the root, then each level left to right; a yielded node's children are
        /// read only after the caller resumes, so children added to it in between are also visited.
        /// </summary>
        public static IEnumerable<TreeNode> BreadthFirstSearch(this TreeNode oRoot)
        {
            Queue<TreeNode> queue = new Queue<TreeNode>();
            queue.Enqueue(oRoot);

            while (queue.Count > 0)
            {
                TreeNode oNode = queue.Dequeue();
                yield return oNode;

                foreach (TreeNode oNewNode in oNode.Nodes)
                {
                    queue.Enqueue(oNewNode);
                }
            }
        }

        /// <summary>
        /// Every top-level node is queued up front, so the first level yielded is the collection
        /// itself; an empty collection yields nothing.
        /// </summary>
        public static IEnumerable<TreeNode> BreadthFirstSearch(this TreeNodeCollection oRoot)
        {
            Queue<TreeNode> queue = new Queue<TreeNode>();

            foreach (TreeNode oNode in oRoot.Cast<TreeNode>())
            {
                queue.Enqueue(oNode);
            }

            while (queue.Count > 0)
            {
                TreeNode oNode = queue.Dequeue();
                yield return oNode;

                foreach (TreeNode oNewNode in oNode.Nodes)
                {
                    queue.Enqueue(oNewNode);
                }
            }
        }

        #endregion

        #region Sort

        /// <summary>
        /// Sorts the top level and every subtree on the calling thread, iteratively and level by
        /// level, so it is fit for use on the UI thread, unlike the recursive versions below.
        /// </summary>
        public static void UISafeSort(this TreeNodeCollection oRoot)
        {
            // An empty collection returns at once, as there is nothing to sort.
            if (oRoot.Count == 0)
            {
                return;
            }

            // A snapshot of the nodes is taken so the index writes below read from a fixed order
            // rather than from the collection being rewritten.
            TreeNode[] nodes = oRoot.Cast<TreeNode>().ToArray();

            nodes.TimSort(Sorter.Compare);

            Queue<TreeNode> queue = new Queue<TreeNode>();
            // Writing each sorted node back to its index places it; only nodes with children are
            // queued, so leaves cost no further work.
            for (int i = 0; i < nodes.Length; i++)
            {
                oRoot[i] = nodes[i];
                if (nodes[i].Nodes.Count > 0)
                {
                    queue.Enqueue(nodes[i]);
                }
            }

            while (queue.Count > 0)
            {
                TreeNode oNode = queue.Dequeue();

                // A single child needs no sorting, so it is queued directly and its own children
                // are handled when it comes off the queue; a queued leaf reaches the else branch
                // with an empty array and does nothing.
                if (oNode.Nodes.Count == 1)
                {
                    queue.Enqueue(oNode.Nodes[0]);
                }
                else
                {
                    // Children are copied to a fresh array for the same reason as the top level,
                    // then written back slot by slot after sorting.
                    nodes = new TreeNode[oNode.Nodes.Count];
                    oNode.Nodes.CopyTo(nodes, 0);

                    nodes.TimSort(Sorter.Compare);

                    for (int j = 0; j < nodes.Length; j++)
                    {
                        oNode.Nodes[j] = nodes[j];
                        if (nodes[j].Nodes.Count > 0)
                        {
                            queue.Enqueue(nodes[j]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each top-level node's subtree is sorted in turn, so index writes into the collection
        /// happen on the calling thread and in index order.
        /// </summary>
        public static void Sort(this TreeNodeCollection oRoot)
        {
            // An empty collection gives an empty array, so the loop does nothing.
            TreeNode[] nodes = oRoot.Cast<TreeNode>().ToArray();

            nodes.TimSort(Sorter.Compare);

            // Sort each nodes internal nodes
            for (int i = 0; i < nodes.Length; i++)
            {
                oRoot[i] = nodes[i];
                // Each node is sorted through the recursive TreeNode overload with the default
                // comparer, so call depth grows with the depth of the subtree.
                oRoot[i].Sort();
            }
        }

        #endregion

        #region Recursive

        /// <summary>
        /// Children are pushed in reverse so the first child is popped next; for A with children B
        /// and C, this yields A, all of B's subtree, then C.
        /// </summary>
        public static IEnumerable<TreeNode> DepthFirstSearchPreOrder(this TreeNode oRoot)
        {
            Stack<TreeNode> stack = new Stack<TreeNode>();
            stack.Push(oRoot);

            while (stack.Count > 0)
            {
                var oNode = stack.Pop();
                yield return oNode;

                foreach (TreeNode oNewNode in oNode.Nodes.Cast<TreeNode>().Reverse())
                {
                    stack.Push(oNewNode);
                }
            }
        }

        /// <summary>
        /// output holds parents whose children have been pushed but not finished; when such a
        /// parent is back on top of stack and matches output's top, its children are done and it is
        /// yielded. For A with children B and C: A goes to output, C and B are pushed, the leaves B
        /// and C are yielded, then A is seen again, popped from output and yielded, giving B, C, A.
        /// </summary>
        public static IEnumerable<TreeNode> DepthFirstSearchPostOrder(this TreeNode oRoot)
        {
            Stack<TreeNode> stack = new Stack<TreeNode>();
            Stack<TreeNode> output = new Stack<TreeNode>();

            stack.Push(oRoot);

            while (stack.Count > 0)
            {
                TreeNode oNode = stack.Peek();

                if (oNode.Nodes.Count > 0)
                {
                    TreeNode oPrev = output.PeekOrDefault();
                    if (oPrev != oNode)
                    {
                        output.Push(oNode);
                        foreach (TreeNode oNewNode in oNode.Nodes.Cast<TreeNode>().Reverse())
                        {
                            stack.Push(oNewNode);
                        }
                        continue;
                    }

                    output.Pop();
                }

                yield return oNode;

                stack.Pop();
            }
        }

        /// <summary>
        /// A null comparer falls back to the shared Sorter, and the chosen comparer is passed down
        /// so every level of the subtree uses the same ordering.
        /// </summary>
        public static void Sort(this TreeNode oRoot, IComparer<TreeNode> comparer = null)
        {
            comparer = comparer ?? Sorter;

            TreeNode[] nodes = new TreeNode[oRoot.Nodes.Count];
            oRoot.Nodes.CopyTo(nodes, 0);

            nodes.TimSort(comparer.Compare);

            // Sort each nodes internal nodes
            for (int i = 0; i < nodes.Length; i++)
            {
                oRoot.Nodes[i] = nodes[i];
                oRoot.Nodes[i].Sort(comparer);
            }
        }

        #endregion

        #region Misc

        /// <summary>
        /// Copies display and state properties and shares the source's Tag object and
        /// ContextMenuStrip; child nodes are not copied, so the twin has no children.
        /// </summary>
        public static TreeNode Twin(this TreeNode node)
        {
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

        #endregion
    }

    public class CTreeNodeSorter : IComparer<TreeNode>, IComparer
    {
        #region Public Methods

        /// <summary>
        /// Arguments that are not TreeNode become null through as, so the typed overload sorts them
        /// after every TreeNode.
        /// </summary>
        public int Compare(object x, object y)
        {
            var t1 = x as TreeNode;
            var t2 = y as TreeNode;
            return Compare(t1, t2);
        }
        
        /// <summary>
        /// Compares two objects and returns a value indicating whether one is less than, equal to, or greater than the other.
        /// </summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns>
        /// A signed integer that indicates the relative values of <paramref name="x"/> and <paramref name="y"/>, as shown in the following table.Value Meaning Less than zero <paramref name="x"/> is less than <paramref name="y"/>.Zero <paramref name="x"/> equals <paramref name="y"/>.Greater than zero <paramref name="x"/> is greater than <paramref name="y"/>.
        /// </returns>
        public int Compare(TreeNode x, TreeNode y)
        {
            // Two nulls compare equal and a null is greater than any node, so nulls gather at the
            // end of an ascending sort.
            if (x == null && y == null)
            {
                return 0;
            }
            if (x == null)
            {
                return 1;
            }
            if (y == null)
            {
                return -1;
            }

            // Ordering rests only on Text; Name, Tag and children play no part, so nodes with
            // equal Text compare as 0.
            return Sorter.Compare(x.Text, y.Text);
        }

        #endregion

        #region Private Variables

        private static readonly CNaturalStringComparer Sorter = new CNaturalStringComparer();

        #endregion
    }
}
