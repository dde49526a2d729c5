// Stands in for the ACABuild coclass of the ACA build COM library (CoACABuildLib). The program only names it in
// its install probe, so it has no members.
namespace CoACABuildLib
{
    public class ACABuild
    {
    }
}
