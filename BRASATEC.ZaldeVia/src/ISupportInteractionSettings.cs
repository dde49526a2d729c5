using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Functionality for UI for addition of interactions.
    /// </summary>
    public interface ISupportInteractionSettings
    {
        /// <summary>Gets or sets the confidence interval.</summary>
        double ConfidenceInterval { get; set; }

        /// <summary>Gets or sets the HBU file.</summary>
        string HbuFile { get; set; }

        /// <summary>Gets the exercise type.</summary>
        EInteractionSearchToolExercise.Enum ExerciseType { get; }
    }
}
