namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Provides various functionality to the CProhibitionsDialog form to customize its appearance.
    /// </summary>
    public interface IProhibitionsUIUser
    {
        /// <summary>Gets whether to show the advanced tab control.</summary>
        bool AdvancedTab { get; }

        /// <summary>Gets whether to allow prohibitions of a level for all levels.</summary>
        bool AllowProhibitAllLevels { get; }

        /// <summary>Gets whether to show the null levels tab control.</summary>
        bool NullLevelsTab { get; }

        /// <summary>Gets the help ID for the pairs tab.</summary>
        string PairsTabHelpId { get; }

        /// <summary>Gets the maximum number of concepts per task.</summary>
        int MaxConceptsPerTask { get; }

        /// <summary>See IInvalidationQuestioner.</summary>
        bool AllowProhibitionsInvalidateDesignFile();

    }
}
