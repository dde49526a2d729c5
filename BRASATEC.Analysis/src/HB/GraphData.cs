namespace BRASATEC.Analysis.HB
{
    /// <summary>
    /// What the iteration graph plots besides the fit: the average importances (spread of the
    /// average utilities) or the average variance of the utilities.
    /// </summary>
    public enum GraphData
    {
        AverageImportances,
        AverageVariance
    }
}
