namespace BRASATEC.Application
{
    /// <summary>
    /// A progress display that long jobs drive through their callback object: the callback is
    /// cast to IProgressMeter to move the bar and to ask whether the user cancelled.
    /// </summary>
    public interface IProgressMeter
    {
        /// <summary>
        /// Moves the bar to iPercent (0..100) and shows strText beside it.
        /// </summary>
        void SetPosition(int iPercent, string strText);

        /// <summary>
        /// True once the user has asked to cancel; the job stops at its next check.
        /// </summary>
        bool CheckForCancel();
    }
}
