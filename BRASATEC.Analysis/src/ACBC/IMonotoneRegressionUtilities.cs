namespace BRASATEC.Analysis.ACBC
{
    /// <summary>
    /// The utilities a monotone regression run estimated, one record per respondent.
    /// </summary>
    public interface IMonotoneRegressionUtilities
    {
        int RespondentCount { get; }

        void GetUtilities(int idx, ref string id, ref double dFit, ref double[] adUtilities);
    }
}
