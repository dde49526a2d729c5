namespace BRASATEC.Data.Conjoint
{
    /// <summary>
    /// How a categorical (part-worth) attribute is turned into design columns: effects coding
    /// (the last level is -1 in every column) or dummy coding (the last level is all zeros).
    /// </summary>
    public enum VariableCodingMethod
    {
        Effects = 0,
        EFFECTS = 0,
        Effect = 0,
        EffectCoding = 0,
        Generic = 0,
        STATISTICAL = 0,

        Dummy = 1
    }
}
