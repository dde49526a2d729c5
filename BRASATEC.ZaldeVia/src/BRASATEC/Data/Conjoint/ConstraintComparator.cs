namespace BRASATEC.Data.Conjoint
{
    /// <summary>
    /// The relation a constraint asks for between its two sides.
    /// </summary>
    public enum ConstraintComparator
    {
        GreaterThan = 0,
        GreaterThanOrEqualTo = 0,

        LessThan = 1,
        LESS_THAN = 1,

        Equal = 2,
        EQUALS = 2
    }
}
