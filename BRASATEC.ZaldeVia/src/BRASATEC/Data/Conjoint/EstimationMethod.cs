namespace BRASATEC.Data.Conjoint
{
    /// <summary>
    /// The estimator the coded respondent data is prepared for.
    /// </summary>
    public enum EstimationMethod
    {
        HB = 0,
        MonotoneRegression = 1,
        Logit = 2
    }
}
