// Stands in for CoCBCHBEngineLib.ICBCHBEngine of the CBC HB engine COM library: runs an HB
// estimation on a build file, drawing its progress into an iteration graph.
namespace CoCBCHBEngineLib
{
    public interface ICBCHBEngine
    {
        bool Estimate(string bstrBuildFile, IUtilityGraph2 oGraph, object oProgress);

        /// <summary>The text listing the output files the estimation wrote.</summary>
        string GetOutputInformation();
    }
}
