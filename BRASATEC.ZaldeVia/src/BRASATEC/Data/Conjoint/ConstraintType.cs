namespace BRASATEC.Data.Conjoint
{
    /// <summary>
    /// A utility constraint: between two levels of an attribute, on the sign of a linear term, or
    /// between two linear terms. The callers' different spellings share the values.
    /// </summary>
    public enum ConstraintType
    {
        Level = 0,
        LEVEL = 0,
        LEVEL_CONSTRAINT = 0,
        PARTWORTH = 0,

        LinearZero = 1,
        LINEAR_ZERO = 1,
        LINEAR_ZERO_CONSTRAINT = 1,
        Linear = 1,

        TwoLinears = 2,
        TWO_LINEARS = 2,
        TWO_LINEAR = 2,
        TWO_LINEARS_CONSTRAINT = 2,
        LinearRelationship = 2
    }
}
