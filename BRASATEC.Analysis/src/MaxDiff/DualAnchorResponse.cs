namespace BRASATEC.Analysis.MaxDiff
{
    /// <summary>
    /// Answer to the indirect (dual-response) anchor question after a set; the values are the
    /// stored answer codes.
    /// </summary>
    public enum DualAnchorResponse
    {
        None = 0,
        NoneOfTheseWereImportant = 1,
        AllOfTheseWereImportant = 2,
        SomeOfTheseWereImportant = 3
    }
}
