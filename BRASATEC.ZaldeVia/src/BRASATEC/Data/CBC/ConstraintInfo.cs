/*
 * Holds a list of typed utility constraints behind IConstraintInfo. A caller reads
 * ConstraintCount, asks GetConstraintType for an entry, and then calls the getter that matches
 * that type. Each getter copies the entry's fields into its ref arguments. The getters share Get,
 * which throws when the entry has a different type, so the type must be checked first. QueryErrors
 * reports malformed entries without throwing.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using BRASATEC.Application;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.Data.CBC
{
    /// <summary>
    /// The utility constraints kept with a CBC analysis (as XML in the study file) and whether
    /// they are used.
    /// </summary>
    [Serializable]
    public class ConstraintInfo : IConstraintInfo, ISupportErrorQueries
    {
        public ConstraintInfo()
        {
            // The setter accepts null, and ConstraintCount reads null as zero.
            Constraints = new Constraint[0];
        }

        public bool Enabled { get; set; }

        public Constraint[] Constraints { get; set; }

        /// <summary>
        /// Derived from Constraints, so it is not written to the XML.
        /// </summary>
        [XmlIgnore]
        public int ConstraintCount
        {
            get { return Constraints == null ? 0 : Constraints.Length; }
        }

        public ConstraintType GetConstraintType(int index)
        {
            // Requires Constraints to be set and index to be in 0..ConstraintCount-1; otherwise
            // the array access throws.
            return Constraints[index].Type;
        }

        /// <summary>
        /// Fields are copied only after Get has confirmed the type, so on a mismatch the ref
        /// arguments keep the caller's values.
        /// </summary>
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

        /// <summary>
        /// Each constraint must name attributes (and levels) by non-negative index, a level
        /// constraint two different levels and a two-linears constraint two different attributes.
        /// Whether an index lies within the attribute table is checked by the settings page.
        /// </summary>
        public IEnumerable<ErrorQueryInfo> QueryErrors(object obj = null)
        {
            var errors = new ErrorQueryList();
            for (int i = 0; i < ConstraintCount; i++)
            {
                Constraint c = Constraints[i];
                // A negative attribute index is reported once, and the type-specific checks are
                // skipped for that entry.
                if (c.Attribute < 0)
                {
                    errors.Add("Error: Constraint {0} names no attribute.", i + 1);
                    continue;
                }
                // LinearZero entries need only the attribute check above, so the switch has no
                // case for them.
                switch (c.Type)
                {
                    case ConstraintType.Level:
                        // Messages number from one. For example, index 2 with Attribute 0 and
                        // Level1 = Level2 = 1 reads "Constraint 3 compares level 2 of attribute 1
                        // with itself."
                        if (c.Level1 < 0 || c.Level2 < 0)
                            errors.Add("Error: Constraint {0} names no level of attribute {1}.", i + 1, c.Attribute + 1);
                        else if (c.Level1 == c.Level2)
                            errors.Add("Error: Constraint {0} compares level {1} of attribute {2} with itself.", i + 1, c.Level1 + 1, c.Attribute + 1);
                        break;
                    case ConstraintType.TwoLinears:
                        if (c.Attribute2 < 0)
                            errors.Add("Error: Constraint {0} names no second attribute.", i + 1);
                        else if (c.Attribute2 == c.Attribute)
                            errors.Add("Error: Constraint {0} compares attribute {1} with itself.", i + 1, c.Attribute + 1);
                        break;
                }
            }
            return errors;
        }

        private Constraint Get(int index, ConstraintType type)
        {
            Constraint c = Constraints[index];
            if (c.Type != type)
            {
                // For example, index 0 holding a LinearZero entry requested as Level reads
                // "Constraint 1 is a LinearZero constraint, not a Level constraint."
                throw new InvalidOperationException(string.Format("Constraint {0} is a {1} constraint, not a {2} constraint.", index + 1, c.Type, type));
            }
            return c;
        }
    }
}
