// Stands in for the UtilityGraphClass class of the utility graph COM library (CoUtilGraphLib), the
// creatable class behind the UtilityGraph coclass; the work is done in UtilityGraph.
namespace CoUtilGraphLib
{
    public class UtilityGraphClass : UtilityGraph
    {
    }
}
