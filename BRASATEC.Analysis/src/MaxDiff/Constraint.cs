namespace BRASATEC.Analysis.MaxDiff
{
    /// <summary>
    /// Item A must score at least as high as item B (1-based item numbers, as the settings
    /// store them).
    /// </summary>
    public class Constraint
    {
        public int ItemA { get; set; }

        public int ItemB { get; set; }
    }
}
