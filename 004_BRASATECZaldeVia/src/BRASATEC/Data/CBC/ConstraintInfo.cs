using System;
using System.Xml.Serialization;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.Data.CBC
{
    /// <summary>
    /// The utility constraints kept with a CBC analysis (as XML in the study file) and whether
    /// they are used.
    /// </summary>
    [Serializable]
    public class ConstraintInfo : IConstraintInfo
    {
        public ConstraintInfo()
        {
            Constraints = new Constraint[0];
        }

        public bool Enabled { get; set; }

        public Constraint[] Constraints { get; set; }

        [XmlIgnore]
        public int ConstraintCount
        {
            get { return Constraints == null ? 0 : Constraints.Length; }
        }

        public ConstraintType GetConstraintType(int index)
        {
            return Constraints[index].Type;
        }

        public void GetLevelConstraint(int index, ref int attribute, ref int level1, ref int level2)
        {
            Constraint c = Get(index, ConstraintType.Level);
            attribute = c.Attribute;
            level1 = c.Level1;
            level2 = c.Level2;
        }

        public void GetLinearZeroConstraint(int index, ref int attribute, ref ConstraintComparator comparator)
        {
            Constraint c = Get(index, ConstraintType.LinearZero);
            attribute = c.Attribute;
            comparator = c.Comparator;
        }

        public void GetTwoLinearsConstraint(int index, ref int attribute1, ref ConstraintComparator comparator, ref int attribute2)
        {
            Constraint c = Get(index, ConstraintType.TwoLinears);
            attribute1 = c.Attribute;
            comparator = c.Comparator;
            attribute2 = c.Attribute2;
        }

        private Constraint Get(int index, ConstraintType type)
        {
            Constraint c = Constraints[index];
            if (c.Type != type)
            {
                throw new InvalidOperationException(string.Format("Constraint {0} is a {1} constraint, not a {2} constraint.", index + 1, c.Type, type));
            }
            return c;
        }
    }
}
