namespace BRASATEC.Analysis.CBC
{
    /// <summary>
    /// Which answers of best-worst tasks a build codes. Names that mean the same share a value:
    /// both best and worst (bests chosen from all concepts, worsts from the rest), best only,
    /// worst only. RANKINGS codes the answers as a ranking; removeScaleAnchoredBinaries codes both
    /// without the binary anchor answers.
    /// </summary>
    public enum BestWorstBuildOptions
    {
        NO_BEST_WORST = 0,

        BOTH_BEST_WORST = 1,
        Both = 1,
        BestWorst = 1,
        BestAndWorst = 1,
        BestsFromAll = 1,

        ONLY_BEST = 2,
        Best = 2,
        BestOnly = 2,

        ONLY_WORST = 3,
        Worst = 3,
        WorstOnly = 3,

        RANKINGS = 4,

        removeScaleAnchoredBinaries = 5
    }
}
