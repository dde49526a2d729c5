namespace BRASATEC.Analysis
{
    /// <summary>
    /// How utilities are rescaled for reporting. The zero-centred differences go by several
    /// names, all the same conversion: each attribute's levels centred on zero, then all
    /// utilities scaled so that the attribute ranges average 100 points. Raw leaves them as
    /// estimated.
    /// </summary>
    public enum UtilityConversionType
    {
        ZeroCenteredDiffs = 0,
        ZERO_CENTER_UTILS = 0,
        PrefVar_Diff_ZeroCenter = 0,
        TypeRepeatRangeByAttributeLevel = 0,
        Raw = 1
    }
}
