// Stands in for the CVABuild coclass of the CVA build COM library (CoCVABuildLib). The program only names it in
// its install probe, so it has no members.
namespace CoCVABuildLib
{
    public class CVABuild
    {
    }
}
