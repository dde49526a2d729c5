namespace BRASATEC.Analysis
{
    /// <summary>
    /// Outcome of a logit run. Stopped names the same outcome as Canceled.
    /// </summary>
    public enum LogitResult
    {
        Success = 0,
        Canceled = 1,
        Stopped = 1,
        IllConditioned = 2,
        DidNotConverge = 3,
        FAILED = 4
    }
}
