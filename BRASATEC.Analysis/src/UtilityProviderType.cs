namespace BRASATEC.Analysis
{
    /// <summary>
    /// Where a provider's utilities come from: a utility file or an estimate held in memory.
    /// </summary>
    public enum UtilityProviderType
    {
        File,
        Memory
    }
}
