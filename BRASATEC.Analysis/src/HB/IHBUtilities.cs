namespace BRASATEC.Analysis.HB
{
    /// <summary>
    /// The utilities an HB run estimated: per respondent the mean of the saved draws and the fit.
    /// </summary>
    public interface IHBUtilities
    {
        int RespondentCount { get; }

        void GetUtilities(int idx, ref double dFit, ref double[] adUtilities);
    }
}
