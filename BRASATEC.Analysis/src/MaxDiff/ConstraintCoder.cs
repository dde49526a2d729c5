using System.Collections.Generic;
using System.Linq;

namespace BRASATEC.Analysis.MaxDiff
{
    public static class ConstraintCoder
    {
        /// <summary>
        /// The constraints as pairs of parameter indexes {greater, lesser}. Without an anchor the
        /// last item is the reference, fixed at zero, and is given as -1; with an anchor every
        /// item has its own parameter. Pairs of an item with itself or outside 1..numitems are
        /// left out.
        /// </summary>
        public static int[][] Code(IEnumerable<Constraint> constraints, int numitems, AnchorMethod method)
        {
            List<int[]> ret = new List<int[]>();
            foreach (Constraint c in constraints ?? Enumerable.Empty<Constraint>())
            {
                if (c.ItemA == c.ItemB || c.ItemA < 1 || c.ItemB < 1 || c.ItemA > numitems || c.ItemB > numitems)
                    continue;
                ret.Add(new[] { ParameterIndex(c.ItemA - 1, numitems, method), ParameterIndex(c.ItemB - 1, numitems, method) });
            }
            return ret.ToArray();
        }

        /// <summary>
        /// The parameter of a 0-based item, -1 for the fixed reference item.
        /// </summary>
        public static int ParameterIndex(int item, int numitems, AnchorMethod method)
        {
            if (method == AnchorMethod.Constrained && item == numitems - 1)
                return -1;
            return item;
        }

        /// <summary>
        /// Items less the reference item without an anchor; every item with one.
        /// </summary>
        public static int ParameterCount(int numitems, AnchorMethod method)
        {
            return method == AnchorMethod.Constrained ? numitems - 1 : numitems;
        }
    }
}
