namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Provides access to the exercises that the tool supports.
    /// </summary>
    public interface IExerciseManager
    {
        /// <summary>Gets the number of exercises supported.</summary>
        int Count { get; }

        /// <summary>Gets an exercise object.</summary>
        /// <param name="lIndex">The index of the exercise</param>
        /// <returns>The exercise</returns>
        IExercise GetExercise(int lIndex);

        /// <summary>Gets an exercise object by its name.</summary>
        /// <param name="strExerciseName">The name of the exercise</param>
        /// <returns>The exercise or null if not found</returns>
        IExercise ExerciseByName(string strExerciseName);
    }
}
