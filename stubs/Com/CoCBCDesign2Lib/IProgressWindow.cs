// Stands in for CoCBCDesign2Lib.IProgressWindow of the CBC design COM library: the progress window a
// caller hands to an engine, which reports its status, asks whether the user cancelled and hands
// over its final report. The window of the program implements this interface; being derived from
// the progress interfaces of the other engine libraries, it can be cast to each of them, as one COM
// object that supports all of them can.
namespace CoCBCDesign2Lib
{
    public interface IProgressWindow : CoACAOLSLib.IProgressWindow, CoCVAUtilCalcLib.IProgressWindow, CoCVADesignLib.IProgressWindow
    {
        /// <summary>Shows the status text and the progress, a fraction from 0 to 1.</summary>
        new void SetStatus(string bstrText, double dProgress);

        /// <summary>True once the user has asked to cancel.</summary>
        new bool CheckCancel();

        /// <summary>Hands over the engine's report of the finished run.</summary>
        new void SetFinalReport(string bstrReport);
    }
}
