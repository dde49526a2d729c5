/*
 * Contract for the compute action, given exercise, analysis object and analysis dialog.
 */
namespace BRASATEC.ZaldeVia
{
    public interface IAnalyzer
    {
        void ComputeClicked(IExercise oExercise, IExerciseAna oExerciseAna, dlgAnalysis oAnalysisDlg);
    }
}
