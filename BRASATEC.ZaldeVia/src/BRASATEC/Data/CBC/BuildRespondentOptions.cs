using System;

namespace BRASATEC.Data.CBC
{
    /// <summary>
    /// Choices for coding a CBC respondent: leave the None answers out, or keep only the best
    /// choices (best from all) or only the worst choices of best-worst tasks.
    /// </summary>
    [Flags]
    public enum BuildRespondentOptions
    {
        NONE = 0,
        IGNORE_NONE_DATA = 1,
        ONLY_BEST_WORST = 2,
        ONLY_WORST_BEST = 4
    }
}
