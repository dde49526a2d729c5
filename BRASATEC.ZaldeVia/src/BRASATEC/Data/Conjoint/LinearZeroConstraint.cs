using System;

namespace BRASATEC.Data.Conjoint
{
    /// <summary>
    /// The coefficient of a linear attribute must be above (or below) zero.
    /// </summary>
    [Serializable]
    public class LinearZeroConstraint : Constraint
    {
        public LinearZeroConstraint()
        {
            Type = ConstraintType.LinearZero;
        }

        public LinearZeroConstraint(int attribute, ConstraintComparator comparator)
            : this()
        {
            Attribute = attribute;
            Comparator = comparator;
        }
    }
}
