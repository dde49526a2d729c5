namespace BRASATEC.Data.HB
{
    /// <summary>
    /// The custom prior alpha and the coding of a respondent's covariate values into the columns
    /// of the upper-level model.
    /// </summary>
    public interface IAlphaMatrixInfo
    {
        double[] CustomPriorAlphaMeans { get; set; }

        double[,] CustomPriorAlphaVariances { get; set; }

        double[] CodeCovariates(double[] values);
    }
}
