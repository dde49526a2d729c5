namespace BRASATEC.Analysis.ACBC
{
    /// <summary>
    /// The estimator a build is coded for.
    /// </summary>
    public enum EstimationMethod
    {
        HB,
        MonotoneRegression,
        Logit
    }
}
