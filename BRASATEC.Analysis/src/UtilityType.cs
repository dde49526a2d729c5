namespace BRASATEC.Analysis
{
    /// <summary>
    /// Whether a provider holds one utility set per respondent or one for the whole sample.
    /// </summary>
    public enum UtilityType
    {
        Individual,
        Aggregate
    }
}
