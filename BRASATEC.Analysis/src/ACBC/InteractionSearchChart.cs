namespace BRASATEC.Analysis.ACBC
{
    /// <summary>
    /// The joint utilities of one significant attribute pair: Effects[i, j] is the utility of
    /// level i of the first attribute together with level j of the second.
    /// </summary>
    public class InteractionSearchChart
    {
        public double PValue { get; set; }

        public string Attribute1 { get; set; }

        public string[] Levels1 { get; set; }

        public string Attribute2 { get; set; }

        public string[] Levels2 { get; set; }

        public double[,] Effects { get; set; }
    }
}
