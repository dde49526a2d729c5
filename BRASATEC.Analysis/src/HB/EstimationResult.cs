namespace BRASATEC.Analysis.HB
{
    /// <summary>
    /// Outcome of an individual-level estimation (HB, monotone regression). OK names the same
    /// outcome as Success.
    /// </summary>
    public enum EstimationResult
    {
        Success = 0,
        OK = 0,
        Cancelled = 1,
        Error = 2,
        IOError = 3
    }
}
