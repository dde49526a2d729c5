using System.Windows.Forms;
using CoUtilGraphLib;

namespace BRASATEC.Analysis.HB
{
    /// <summary>
    /// Lets an estimator plot its iterations on the utility graph window. Without a graph every
    /// call does nothing.
    /// </summary>
    public class UtilityGraphAdapter
    {
        private IUtilityGraph3 graph;

        private UtilityGraphAdapter()
        {
        }

        /// <summary>
        /// owner, when given, becomes the graph window's parent.
        /// </summary>
        public static UtilityGraphAdapter Create(IUtilityGraph3 graph, IWin32Window owner)
        {
            if (graph != null && owner != null)
                graph.SetParentWindow(owner.Handle.ToInt32());
            return new UtilityGraphAdapter { graph = graph };
        }

        public void SetSeries(string strTitle, string[] astrSeries)
        {
            if (graph != null)
                graph.SetSeries(strTitle, ref astrSeries);
        }

        public void AddPoint(int iIteration, double[] adValues)
        {
            if (graph != null)
                graph.AddPoint(iIteration, ref adValues);
        }

        public void Close()
        {
            if (graph != null)
                graph.CloseGraph();
        }
    }
}
