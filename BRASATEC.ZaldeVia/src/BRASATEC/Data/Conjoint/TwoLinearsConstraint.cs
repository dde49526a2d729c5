using System;
using System.Xml.Serialization;

namespace BRASATEC.Data.Conjoint
{
    /// <summary>
    /// The coefficient of one linear attribute must be above (or below) that of another.
    /// </summary>
    [Serializable]
    public class TwoLinearsConstraint : Constraint
    {
        public TwoLinearsConstraint()
        {
            Type = ConstraintType.TwoLinears;
        }

        public TwoLinearsConstraint(int attribute1, ConstraintComparator comparator, int attribute2)
            : this()
        {
            Attribute = attribute1;
            Comparator = comparator;
            Attribute2 = attribute2;
        }

        [XmlIgnore]
        public int Attribute1
        {
            get { return Attribute; }
            set { Attribute = value; }
        }
    }
}
