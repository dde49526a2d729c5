using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Represents an exercise in a study.
    /// </summary>
    public interface IExercise : ICloneable
    {
        /// <summary>Gets the exercise ID.</summary>
        int ExerciseId { get; }

        /// <summary>Gets the exercise name.</summary>
        string Name { get; }

        /// <summary>Creates the analysis settings object for the exercise.</summary>
        /// <returns>The created analysis settings</returns>
        IExerciseAna CreateExerciseAna();

        /// <summary>Returns whether the license for the exercise is exceeded.</summary>
        /// <param name="bError">Set when an error occurred</param>
        /// <param name="strError">The error message</param>
        /// <returns>True if the license is exceeded</returns>
        bool IsLicenseExceeded(ref bool bError, ref string strError);

        /// <summary>Verifies the exercise for analysis.</summary>
        /// <param name="enumSettings">The analysis settings</param>
        /// <param name="oExerciseAna">The exercise analysis settings</param>
        /// <param name="strError">The error message</param>
        /// <returns>True if the exercise is valid for analysis</returns>
        bool VerifyForAnalysis(EAnalysisSettings.Enum enumSettings, IExerciseAna oExerciseAna, ref string strError);

        /// <summary>Gets the analysis type.</summary>
        EExerciseType.Enum AnalysisType { get; }
    }
}
