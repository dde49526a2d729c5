namespace BRASATEC.Analysis
{
    /// <summary>
    /// How much the logit report shows: Standard the iterations and estimates, Detailed adds the
    /// fit statistics, Full also the variances and covariances of the estimates.
    /// </summary>
    public enum LogitReportDetail
    {
        Standard = 0,
        Detailed = 1,
        Full = 2
    }
}
