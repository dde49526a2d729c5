namespace BRASATEC.Analysis.ACBC
{
    public interface IMonotoneRegressionProgress
    {
        void ShowProgress();

        /// <summary>
        /// dProgress is the fraction done, from 0 to 1.
        /// </summary>
        void AddMessage(string strText, double dProgress);

        bool CheckForCancel();

        void HideProgress();
    }
}
