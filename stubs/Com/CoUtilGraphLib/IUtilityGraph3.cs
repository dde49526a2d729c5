// Stands in for CoUtilGraphLib.IUtilityGraph3 of the utility graph COM library: the iteration graph
// window in which an HB estimation plots its progress (series such as fit and average variance,
// one point an iteration).
namespace CoUtilGraphLib
{
    public interface IUtilityGraph3
    {
        /// <summary>Makes the graph window a child of the given window handle.</summary>
        void SetParentWindow(int hWnd);

        /// <summary>Names the plotted series; the next points carry one value a series.</summary>
        void SetSeries(string bstrTitle, ref string[] astrSeriesNames);

        /// <summary>Adds the values of each series at one iteration and redraws.</summary>
        void AddPoint(int lIteration, ref double[] adValues);

        /// <summary>Closes the graph window; the points stay until the next SetSeries.</summary>
        void CloseGraph();
    }
}
