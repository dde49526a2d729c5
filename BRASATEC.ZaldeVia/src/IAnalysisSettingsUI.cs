/*
 * Contract for a modal analysis settings dialog fed an exercise, analysis object and filter
 * manager, shown with or without an owner.
 */
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    public interface IAnalysisSettingsUI
    {
        IExercise Exercise { set; }
        IExerciseAna ExerciseAna { get; set; }
        CFilterManager FilterManager { get; set; }
        DialogResult DialogResult { get; }

        DialogResult ShowDialog();

        DialogResult ShowDialog(IWin32Window owner);
    }
}
