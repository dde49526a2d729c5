using System.Data;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Provides functionality to export data from an exercise.
    /// </summary>
    public interface IExerciseExporter
    {
        /// <summary>Exports data from analysis.</summary>
        /// <param name="oExercise">The exercise</param>
        /// <param name="oExerciseAna">The exercise settings</param>
        /// <param name="strExportFolder">The destination folder</param>
        /// <param name="oData">The data to export</param>
        /// <param name="oCallback">A callback object for exercise settings</param>
        void ExportClicked(IExercise oExercise, IExerciseAna oExerciseAna, string strExportFolder, System.Data.DataTable oData, IReportProgress oCallback);
    }
}
