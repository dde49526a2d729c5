namespace BRASATEC.Analysis.HB
{
    /// <summary>
    /// The current draw of each respondent's betas with the respondent's covariate values.
    /// </summary>
    public interface ICurrentBetas
    {
        /// <summary>
        /// Copies respondent idx's covariates into adCovariates and betas into adBetas; both
        /// arrays are reused by the caller.
        /// </summary>
        void Get(int idx, ref double[] adCovariates, ref double[] adBetas);
    }
}
