namespace BRASATEC.Data.Conjoint
{
    /// <summary>
    /// The section an ACBC task comes from: build-your-own, screening, or the choice tournament.
    /// </summary>
    public enum TaskType
    {
        BYO = 0,
        Byo = 0,

        Screener = 1,
        Screening = 1,

        Standard = 2,
        Choice = 2,
        ChoiceTASK = 2
    }
}
