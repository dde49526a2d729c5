using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BRASATEC.Data.Conjoint
{
    /// <summary>
    /// A constraint on a respondent's utilities: one level of an attribute above another (Level),
    /// the sign of a linear attribute's coefficient (LinearZero), or one linear coefficient against
    /// another (TwoLinears). Attributes and levels are 0-based.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(LevelConstraint))]
    [XmlInclude(typeof(LinearZeroConstraint))]
    [XmlInclude(typeof(TwoLinearsConstraint))]
    public class Constraint
    {
        public ConstraintType Type { get; set; }

        public ConstraintComparator Comparator { get; set; }

        public int Attribute { get; set; }

        /// <summary>The second attribute of a TwoLinears constraint.</summary>
        public int Attribute2 { get; set; }

        /// <summary>The level that must have the higher utility.</summary>
        public int Level1 { get; set; }

        /// <summary>The level that must have the lower utility.</summary>
        public int Level2 { get; set; }

        public Constraint Clone()
        {
            return (Constraint)MemberwiseClone();
        }

        /// <summary>
        /// Turns one row of a respondent's priors into constraints. The row has one value per level
        /// of every attribute, in attribute order. A zero (or the double.Epsilon that stands for an
        /// empty cell) sets nothing. Between two levels of a categorical attribute with values, the
        /// level with the higher value must have the higher utility. For the summed attribute the
        /// value is the sign of its coefficient; for another continuous attribute the values of its
        /// lowest- and highest-valued levels give the sign.
        /// </summary>
        public static IEnumerable<Constraint> Code(double[] priors, IAttributeInfo attinfo, VariableCodingMethod coding, int summedattribute)
        {
            var result = new List<Constraint>();
            int offset = 0;
            for (int att = 0; att < attinfo.AttributeCount; att++)
            {
                int levels = attinfo.GetAttributeLevelCount(att);
                AttributeCodingMethod method = attinfo.GetAttributeCodingMethod(att);

                if (att == summedattribute)
                {
                    double sign = 0.0;
                    for (int l = 0; l < levels && sign == 0.0; l++)
                    {
                        if (HasPrior(priors[offset + l]))
                            sign = priors[offset + l];
                    }
                    if (sign != 0.0)
                        result.Add(new Constraint { Type = ConstraintType.LinearZero, Attribute = att, Comparator = sign > 0 ? ConstraintComparator.GreaterThan : ConstraintComparator.LessThan });
                }
                else if (method == AttributeCodingMethod.Linear || method == AttributeCodingMethod.LogLinear)
                {
                    double[] values = attinfo.GetAttributeLevelValues(att, false);
                    int low = -1, high = -1;
                    for (int l = 0; l < levels; l++)
                    {
                        if (!HasPrior(priors[offset + l]))
                            continue;
                        if (low == -1 || values[l] < values[low]) low = l;
                        if (high == -1 || values[l] > values[high]) high = l;
                    }
                    if (low != -1 && high != low && priors[offset + high] != priors[offset + low])
                        result.Add(new Constraint { Type = ConstraintType.LinearZero, Attribute = att, Comparator = priors[offset + high] > priors[offset + low] ? ConstraintComparator.GreaterThan : ConstraintComparator.LessThan });
                }
                else if (method != AttributeCodingMethod.Excluded && method != AttributeCodingMethod.SummedTerm)
                {
                    for (int l1 = 0; l1 < levels; l1++)
                    {
                        for (int l2 = 0; l2 < levels; l2++)
                        {
                            double p1 = priors[offset + l1], p2 = priors[offset + l2];
                            if (HasPrior(p1) && HasPrior(p2) && p1 > p2)
                                result.Add(new Constraint { Type = ConstraintType.Level, Comparator = ConstraintComparator.GreaterThan, Attribute = att, Level1 = l1, Level2 = l2 });
                        }
                    }
                }
                offset += levels;
            }
            return result;
        }

        private static bool HasPrior(double value)
        {
            return value != 0.0 && value != double.Epsilon;
        }
    }
}
