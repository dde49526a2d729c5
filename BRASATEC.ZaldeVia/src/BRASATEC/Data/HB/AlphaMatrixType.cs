namespace BRASATEC.Data.HB
{
    /// <summary>
    /// How the HB upper-level model estimates alpha (the population means). The callers use three
    /// vocabularies; names that mean the same share one value: no covariates (a single,
    /// uninformative prior), covariates coded from respondent data, and a custom prior alpha.
    /// </summary>
    public enum AlphaMatrixType
    {
        Uninformative = 0,
        SinglePrior = 0,
        None = 0,
        NONE = 0,
        NoCovariates = 0,

        Covariates = 1,
        Codings = 1,
        XmlFile = 1,
        ALPHAMATRIX = 1,
        LOADED_FILE = 1,
        PropertyBased = 1,

        Custom = 2,
        CustomPrior = 2,
        LOADED_TABLE = 2,
        REPPRICE = 2
    }
}
