namespace BRASATEC.Analysis.MaxDiff
{
    /// <summary>
    /// Which answers of each set are coded.
    /// </summary>
    public enum MaxDiffIncludedResponses
    {
        Both,
        Best,
        Worst
    }
}
