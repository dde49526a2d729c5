using System;

namespace BRASATEC.Data.Conjoint
{
    /// <summary>
    /// Level1 of the attribute must have a higher utility than Level2.
    /// </summary>
    [Serializable]
    public class LevelConstraint : Constraint
    {
        public LevelConstraint()
        {
            Type = ConstraintType.Level;
            Comparator = ConstraintComparator.GreaterThan;
        }
    }
}
