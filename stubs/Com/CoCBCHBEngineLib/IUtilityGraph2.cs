// Stands in for CoCBCHBEngineLib.IUtilityGraph2 of the CBC HB engine COM library: the iteration
// graph window through which an HB estimation shows its progress. CoUtilGraphLib.UtilityGraph
// implements it.
namespace CoCBCHBEngineLib
{
    public interface IUtilityGraph2
    {
        /// <summary>Makes the graph window a child of the given window handle.</summary>
        void SetParentWindow(int hWnd);

        /// <summary>Names the plotted series; the next points carry one value a series.</summary>
        void SetSeries(string bstrTitle, ref string[] astrSeriesNames);

        /// <summary>Adds the values of each series at one iteration and redraws.</summary>
        void AddPoint(int lIteration, ref double[] adValues);
    }
}
