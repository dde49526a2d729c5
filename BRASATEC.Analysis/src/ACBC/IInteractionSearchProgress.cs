namespace BRASATEC.Analysis.ACBC
{
    /// <summary>
    /// Receives the interaction search's progress and one report row per model tried.
    /// </summary>
    public interface IInteractionSearchProgress
    {
        void ShowProgress();

        void AddMessage(string strText, double dProgress);

        bool CheckForCancel();

        /// <summary>
        /// The joint utilities of an attribute pair whose interaction is significant.
        /// </summary>
        void AddChart(InteractionSearchChart chart);

        /// <summary>
        /// One model: its label, parameter count, log-likelihood, chi-square and p-value against
        /// the main-effects model, gain in percent certainty, and the logit report.
        /// </summary>
        void AddReport(string strLabel, int iNumParameters, double dLogLikelihood, double dChiSquare,
                       double dPValue, double dPctCertaintyGain, IReportGrid report);
    }
}
