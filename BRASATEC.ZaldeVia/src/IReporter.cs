namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The progress display that exports, analyses and the data generator report to: the
    /// IReportProgress messages and bar, a check whether the user asked to stop, and Begin/End
    /// around a run (the analysis dialog shows its status line and bar between them).
    /// </summary>
    public interface IReporter : IReportProgress
    {
        /// <summary>True once the user has asked to stop; the job stops at its next check.</summary>
        bool CheckForCancel();

        /// <summary>Shows the progress display at 0%.</summary>
        void Begin();

        /// <summary>Completes and hides the progress display.</summary>
        void End();
    }
}
