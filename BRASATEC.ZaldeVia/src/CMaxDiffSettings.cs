/*
 * Holds counts and flags for max-diff sets. The constructor zeroes the three totals, clears both
 * include flags and sizes BestByPos and WorstByPos to numItemsPerSet, one slot per item position.
 * A negative count throws.
 */
namespace BRASATEC.ZaldeVia
{
    public class CMaxDiffSettings
    {
        public int NumItemsPerSet { get; set; }
        public int TotalBestSets { get; set; }
        public int TotalWorstSets { get; set; }
        public int TotalResps { get; set; }
        public int[] WorstByPos { get; set; }
        public int[] BestByPos { get; set; }

        public bool IncludeBest { get; set; }
        public bool IncludeWorst { get; set; }

        public CMaxDiffSettings( int numItemsPerSet )
        {
            TotalBestSets = TotalWorstSets = TotalResps = 0;
            WorstByPos = new int[numItemsPerSet];
            BestByPos = new int[numItemsPerSet];

            IncludeBest = IncludeWorst = false;
            NumItemsPerSet = numItemsPerSet;
        }
    }
}
