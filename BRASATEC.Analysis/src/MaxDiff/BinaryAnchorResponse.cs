namespace BRASATEC.Analysis.MaxDiff
{
    /// <summary>
    /// Answer to a direct (binary) anchor question about one item: Include puts the item above
    /// the anchor, NotInclude below it, Empty means no answer.
    /// </summary>
    public enum BinaryAnchorResponse
    {
        Empty,
        Include,
        NotInclude
    }
}
