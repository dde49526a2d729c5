namespace BRASATEC.Data.Conjoint
{
    /// <summary>
    /// How an attribute enters the utility model. The estimators, exports and settings pages name
    /// the codings in several vocabularies; names that mean the same coding share one value.
    /// </summary>
    public enum AttributeCodingMethod
    {
        /// <summary>Not estimated.</summary>
        Excluded = 0,
        None = 0,
        EXCLUDED = 0,
        IGNORED = 0,
        NotSpecified = 0,
        Screener = 0,
        Text = 0,

        /// <summary>Part-worths: one parameter per level but the last (effects coded).</summary>
        PartWorth = 1,
        PART_WORTH = 1,
        PARTWORTH = 1,
        Categorical = 1,
        CATEGORICAL = 1,
        CategoricalDummy = 1,
        Effects = 1,
        EFFECTS = 1,
        Effect = 1,
        EffectsCode = 1,
        Simple = 1,
        Full = 1,

        /// <summary>Dummy-coded part-worths, each level but the last its own independent parameter.</summary>
        Dummy = 2,
        LinearSimple = 2,

        /// <summary>One parameter on the level values (a summed price's effect over its low to high value).</summary>
        Linear = 3,
        LogitEffectsCoding = 3,
        LINEAR = 3,
        CONTINUOUS_LINEAR = 3,
        LinearKnown = 3,

        /// <summary>One parameter on the logarithm of the level values.</summary>
        LogLinear = 4,
        LOG_LINEAR = 4,
        NLogN = 4,

        /// <summary>Piecewise linear: one parameter per segment between adjacent level values.</summary>
        Piecewise = 5,
        PRICE_PIECEWISE = 5,

        /// <summary>Linear and squared level values.</summary>
        Quadratic = 6,
        CONTINUOUS_QUADRATIC = 6,
        QuasiLinear = 6,
        QuadraticKnown = 6,

        /// <summary>Coded by the user, one parameter per level but the last.</summary>
        UserSpecified = 7,
        USER_SPECIFY = 7,
        User = 7,
        USER = 7,
        Custom = 7,
        PriorAndFixed = 7,

        /// <summary>Indicator columns entered by hand, one per level but the last.</summary>
        ManualDummy = 8,
        ManualIndicator = 8,
        ManuallyCoded = 8,

        /// <summary>A term of the summed (total) price, coded through the summed attribute.</summary>
        SummedTerm = 9,
        PriceFunction = 9,

        /// <summary>One coefficient for the whole categorical attribute.</summary>
        CategoricalCoefficients = 10,

        /// <summary>The price entered as a linear term of its own.</summary>
        PRICE_LINEAR = 11,

        Ordinal = 12,
        Margins = 13,
        MultivariateLinear = 14,
        SpringCoding = 15,
        Cubic = 16,
        Square_Root = 17,
        Spline = 18
    }
}
