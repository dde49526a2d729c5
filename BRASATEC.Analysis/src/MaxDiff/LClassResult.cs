/*
 * Outcome of Estimate: finished, canceled by the user, or failed.
 */
namespace BRASATEC.Analysis.MaxDiff
{
    public enum LClassResult
    {
        Success,
        Canceled,
        Failed
    }
}
