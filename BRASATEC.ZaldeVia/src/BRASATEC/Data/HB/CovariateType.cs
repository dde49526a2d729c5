namespace BRASATEC.Data.HB
{
    /// <summary>
    /// A covariate is either continuous (one column, its value) or categorical (coded into one
    /// column fewer than it has categories). Categorical, Nominal and Binary name the same kind.
    /// </summary>
    public enum CovariateType
    {
        Continuous = 0,
        Categorical = 1,
        Nominal = 1,
        Binary = 1
    }
}
