namespace BRASATEC.Data.Conjoint
{
    /// <summary>
    /// How a categorical (part-worth) attribute is turned into design columns: effects coding
    /// (the last level is -1 in every column), dummy coding (the last level is all zeros) or, for
    /// monotone regression, full dummy coding (one column a level).
    /// </summary>
    public enum VariableCodingMethod
    {
        Effects = 0,
        EFFECTS = 0,
        Effect = 0,
        EffectCoding = 0,
        Generic = 0,
        STATISTICAL = 0,

        Dummy = 1,
        DummyFull = 2
    }
}
