namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Provides functions for an exercise's study design.
    /// </summary>
    public interface IExerciseAna
    {
        /// <summary>Loads an exercise analysis file.</summary>
        /// <param name="oStudyFile">The study file</param>
        void Load(CStudyFile oStudyFile);

        /// <summary>Saves an exercise analysis file.</summary>
        /// <param name="oStudyFile">The study file</param>
        void Save(CStudyFile oStudyFile);

        /// <summary>Gets or sets the exercise ID.</summary>
        int ExerciseId { get; set; }

        /// <summary>Creates an exact copy of the object.</summary>
        /// <returns>The created clone</returns>
        IExerciseAna Clone();

        /// <summary>Updates questions after renaming them.</summary>
        /// <param name="oStudyFile">The study file</param>
        void ConvertPwdFieldNames(CStudyFile oStudyFile);
    }
}
