// Stands in for CoCVADesignLib.ENUM_CVA_TASK_TYPE of the CVA design COM library: how many concepts
// a CVA task shows.
namespace CoCVADesignLib
{
    public enum ENUM_CVA_TASK_TYPE
    {
        CTT_INVALID = 0,
        /// <summary>Two concepts a task.</summary>
        CTT_PAIRWISE = 1,
        /// <summary>One concept a task.</summary>
        CTT_SINGLE_CONCEPT = 2
    }
}
