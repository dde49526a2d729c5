namespace BRASATEC.Analysis
{
    /// <summary>
    /// One respondent's utilities with the fit of the estimate and the respondent's weight.
    /// </summary>
    public class UtilityRecord
    {
        public string ID { get; set; }

        public double Weight { get; set; }

        public double UtilityFit { get; set; }

        public double[] Utilities { get; set; }
    }
}
