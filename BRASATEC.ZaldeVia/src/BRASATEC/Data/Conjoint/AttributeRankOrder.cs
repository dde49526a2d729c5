namespace BRASATEC.Data.Conjoint
{
    /// <summary>
    /// The a-priori preference order of an attribute's levels. The callers use several
    /// vocabularies; names that mean the same order share one value.
    /// </summary>
    public enum AttributeRankOrder
    {
        /// <summary>No order is known.</summary>
        None = 0,
        NONE = 0,
        NA = 0,
        Unranked = 0,
        NotRanked = 0,
        PreRanking_None = 0,
        LowerIsBetter = 0,

        /// <summary>Later levels are preferred (worst to best).</summary>
        Ascending = 1,
        AscendingLevelIsMoreDesirable = 1,
        BestHigh = 1,
        WorstToBest = 1,
        WORST_TO_BEST = 1,
        WorstToBest_MostPreferredIsLow = 1,
        Worst2Best = 1,
        LeastPreferred = 1,
        Worst = 1,

        /// <summary>Earlier levels are preferred (best to worst).</summary>
        Descending = 2,
        BestToWorst = 2,
        BEST_TO_WORST = 2,
        BestToWorst_MostPreferredIsHigh = 2,
        Best2Worst = 2,
        MostPreferred = 2,
        Best = 2
    }
}
