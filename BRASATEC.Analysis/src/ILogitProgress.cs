namespace BRASATEC.Analysis
{
    /// <summary>
    /// Progress sink of an aggregate logit run. dProgress in AddMessage is a fraction from 0 to 1.
    /// </summary>
    public interface ILogitProgress
    {
        void ShowProgress();

        void AddMessage(string strText, double dProgress);

        /// <summary>
        /// Polled between iterations; true stops the run with LogitResult.Canceled.
        /// </summary>
        bool CheckForCancel();

        void HideProgress();
    }
}
