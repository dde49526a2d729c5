// Stands in for CoLClassEngineLib.ILClassProgress of the latent class engine COM library: the
// progress callback the caller hands to ILClassEngine.Estimate.
namespace CoLClassEngineLib
{
    public interface ILClassProgress
    {
        bool CheckCancel();

        void HideProgress();

        void ShowProgress(string bstrTitle);

        void SetStatus(string bstrText, double dProgress);

        void AppendLog(string bstrText);
    }
}
