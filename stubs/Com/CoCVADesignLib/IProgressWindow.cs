// Stands in for CoCVADesignLib.IProgressWindow of the CVA design COM library: the progress window through
// which the library's engines report their status, ask whether the user cancelled and hand over
// their final report.
namespace CoCVADesignLib
{
    public interface IProgressWindow
    {
        /// <summary>Shows the status text and the progress, a fraction from 0 to 1.</summary>
        void SetStatus(string bstrText, double dProgress);

        /// <summary>True once the user has asked to cancel.</summary>
        bool CheckCancel();

        /// <summary>Hands over the engine's report of the finished run.</summary>
        void SetFinalReport(string bstrReport);
    }
}
