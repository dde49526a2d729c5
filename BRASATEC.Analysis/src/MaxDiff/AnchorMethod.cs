namespace BRASATEC.Analysis.MaxDiff
{
    /// <summary>
    /// How MaxDiff scores are anchored. Constrained: no anchor, the last item is the reference
    /// fixed at zero. Direct: the per-item binary anchor questions. Indirect: the dual-response
    /// anchor question after each set. DirectOrIndirect: both. With an anchor the anchor is the
    /// zero reference and every item gets a parameter.
    /// </summary>
    public enum AnchorMethod
    {
        Constrained,
        Direct,
        Indirect,
        DirectOrIndirect
    }
}
