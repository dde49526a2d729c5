namespace BRASATEC.Data.Conjoint
{
    /// <summary>
    /// How ACBC treats the levels a respondent dropped from the BYO/screening sections.
    /// </summary>
    public enum OmittedLevelOption
    {
        NoLevelsOmitted = 0,
        None = 0,

        /// <summary>Omitted levels are missing: they take no part in the tasks.</summary>
        LevelsOmitted = 1,
        Missing = 1,

        /// <summary>Omitted levels are inferior to the levels the respondent kept.</summary>
        WorstLevelsOmitted = 2,
        Inferior = 2,

        /// <summary>Omitted levels were not available to the respondent.</summary>
        NotAvailableOmitted = 3,
        CAN_NOT_HAPPEN = 3
    }
}
