// Stands in for CoLClassEngineLib.ILClassEngine of the latent class engine COM library: runs the
// estimation on a build file, reporting through the progress and grid callbacks.
namespace CoLClassEngineLib
{
    public interface ILClassEngine
    {
        bool Estimate(string bstrBuildFile, ILClassProgress oProgress, ILClassGrid oGrid);
    }
}
