namespace BRASATEC.Analysis.MaxDiff
{
    /// <summary>
    /// A MaxDiff respondent: the sets answered and, when used, the direct anchor answer for
    /// every item (indexed by item).
    /// </summary>
    public class Respondent
    {
        public Respondent()
        {
            Weight = 1.0;
        }

        public string ID { get; set; }

        public double Weight { get; set; }

        public double[] Demographics { get; set; }

        public Task[] Tasks { get; set; }

        public BinaryAnchorResponse[] ItemAnchorResponses { get; set; }
    }
}
