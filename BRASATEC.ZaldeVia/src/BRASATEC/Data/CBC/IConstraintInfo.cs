using BRASATEC.Data.Conjoint;

namespace BRASATEC.Data.CBC
{
    /// <summary>
    /// The utility constraints of a CBC analysis, read one by one in the form the estimation
    /// engines take them.
    /// </summary>
    public interface IConstraintInfo
    {
        int ConstraintCount { get; }

        ConstraintType GetConstraintType(int index);

        /// <summary>The attribute, the level that must be higher and the level it must be above.</summary>
        void GetLevelConstraint(int index, ref int attribute, ref int level1, ref int level2);

        void GetLinearZeroConstraint(int index, ref int attribute, ref ConstraintComparator comparator);

        void GetTwoLinearsConstraint(int index, ref int attribute1, ref ConstraintComparator comparator, ref int attribute2);
    }
}
