/*
 * Keeps attributes, interactions and the offered codings in arrays, and every edit replaces the
 * affected array with a new one. Attributes and levels are addressed by zero-based index.
 * Interactions store attribute indices rather than references, so they depend on the attribute
 * order. GetCodedParameterCount turns each attribute's coding and level count into a number of
 * estimated parameters. QueryErrors reports codings and interactions the model cannot use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using BRASATEC.Application;

namespace BRASATEC.Data.Conjoint
{
    /// <summary>
    /// The attribute model kept with an analysis (written as XML in the study file) and built on
    /// the fly by the estimators: attributes, interactions and the codings offered for them.
    /// </summary>
    [Serializable]
    public class AttributeTable : IAttributeInfo, ISupportErrorQueries
    {
        public AttributeTable()
        {
            // AttributeCount and InteractionCount read Length directly, so these arrays must not
            // be set to null.
            Attributes = new Attribute[0];
            Interactions = new AttributeInteraction[0];
            AvailableCodingMethods = new AttributeCodingMethod[0];
        }

        public Attribute[] Attributes { get; set; }

        public AttributeInteraction[] Interactions { get; set; }

        public AttributeCodingMethod[] AvailableCodingMethods { get; set; }

        /// <summary>
        /// Read-only; an index outside 0..AttributeCount-1 throws.
        /// </summary>
        public Attribute this[int attribute]
        {
            get { return Attributes[attribute]; }
        }

        /// <summary>
        /// Derived from the arrays, so it is not written to the XML.
        /// </summary>
        [XmlIgnore]
        public int AttributeCount
        {
            get { return Attributes.Length; }
        }

        [XmlIgnore]
        public int InteractionCount
        {
            get { return Interactions.Length; }
        }

        /// <summary>
        /// True once the attributes carry labels, i.e. the table has been filled from an exercise.
        /// </summary>
        [XmlIgnore]
        public bool AttributeLabelsInitialized
        {
            // An empty table yields false, even though All would be true for no elements. A single
            // attribute with a null or empty label also makes it false.
            get { return Attributes.Length > 0 && Attributes.All(a => !string.IsNullOrEmpty(a.Label)); }
        }

        public void AddAttribute(Attribute attribute)
        {
            // The attribute is stored by reference, so later changes to the passed object show in
            // the table.
            Attributes = Attributes.Concat(new[] { attribute }).ToArray();
        }

        public void AddAttribute(string label, AttributeCodingMethod codingMethod, AttributeRankOrder rankOrder)
        {
            AddAttribute(new Attribute(label, codingMethod, rankOrder));
        }

        /// <summary>
        /// Drops the attribute; the interactions keep their attribute indices, so the caller
        /// removes those that named it.
        /// </summary>
        public void RemoveAttribute(int attribute)
        {
            // Later attributes move down one index. For example, removing attribute 1 of three
            // moves attribute 2 to index 1, and an interaction (0,2) then names an index that
            // QueryErrors reports as not in the table.
            Attributes = Attributes.Where((a, i) => i != attribute).ToArray();
        }

        public void AddAttributeLevel(int attribute, string label, double value)
        {
            // Levels are appended, so the new level's index is the previous LevelCount.
            Attributes[attribute].AddLevel(new AttributeLevel(label, value));
        }

        public string GetAttributeLabel(int attribute)
        {
            return Attributes[attribute].Label;
        }

        public AttributeCodingMethod GetAttributeCodingMethod(int attribute)
        {
            return Attributes[attribute].CodingMethod;
        }

        public AttributeRankOrder GetAttributeRankOrder(int attribute)
        {
            return Attributes[attribute].RankOrder;
        }

        public int GetAttributeLevelCount(int attribute)
        {
            return Attributes[attribute].LevelCount;
        }

        public string GetAttributeLevelLabel(int attribute, int level)
        {
            return Attributes[attribute].Levels[level].Label;
        }

        public IEnumerable<string> GetAttributeLevelLabels(int attribute)
        {
            // Evaluated when enumerated, over the level array current at the call. A later
            // AddLevel or RemoveLevel replaces that array and is not seen.
            return Attributes[attribute].Levels.Select(l => l.Label);
        }

        /// <summary>
        /// The level's value; centered, it is taken from the mean of the attribute's level values.
        /// </summary>
        public double GetAttributeLevelValue(int attribute, int level, bool centered = false)
        {
            AttributeLevel[] levels = Attributes[attribute].Levels;
            double value = levels[level].Value;
            // For example, values 1, 2 and 6 have a mean of 3, so centered level 0 gives -2 and
            // level 2 gives 3.
            return centered ? value - levels.Average(l => l.Value) : value;
        }

        public double[] GetAttributeLevelValues(int attribute, bool centered = false)
        {
            // With centered set, the mean is recomputed for every level.
            int count = GetAttributeLevelCount(attribute);
            var values = new double[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = GetAttributeLevelValue(attribute, i, centered);
            }
            return values;
        }

        public void AddInteraction(int attribute1, int attribute2)
        {
            // No range, self or duplicate check is made here. AttributeView refuses self and
            // duplicate pairs before calling, and QueryErrors reports indices outside the table.
            Interactions = Interactions.Concat(new[] { new AttributeInteraction(attribute1, attribute2) }).ToArray();
        }

        public void RemoveInteraction(int index)
        {
            // An index outside the list leaves the interactions unchanged.
            Interactions = Interactions.Where((interaction, i) => i != index).ToArray();
        }

        public void GetInteraction(int index, ref int attribute1, ref int attribute2)
        {
            attribute1 = Interactions[index].Attribute1;
            attribute2 = Interactions[index].Attribute2;
        }

        public bool DoesInteractionExist(int attribute1, int attribute2)
        {
            // The order of the pair does not matter, so (2,0) matches a stored (0,2).
            return Interactions.Any(i => (i.Attribute1 == attribute1 && i.Attribute2 == attribute2)
                || (i.Attribute1 == attribute2 && i.Attribute2 == attribute1));
        }

        /// <summary>
        /// For example, expanded part-worth attributes with 3 and 4 levels give 3 + 4 = 7
        /// parameters. Their interaction adds 3 × 4 = 12, and includeNone adds one more, for 20 in
        /// all.
        /// </summary>
        public int GetCodedParameterCount(VariableCodingMethod coding, bool expanded, bool includeNone)
        {
            int count = 0;
            for (int i = 0; i < AttributeCount; i++)
            {
                count += GetCodedParameterCount(i, coding, expanded);
            }
            // An interaction with an excluded or summed-term attribute adds nothing, because one
            // of its factors is 0.
            foreach (AttributeInteraction interaction in Interactions)
            {
                count += GetCodedParameterCount(interaction.Attribute1, coding, expanded)
                    * GetCodedParameterCount(interaction.Attribute2, coding, expanded);
            }
            return includeNone ? count + 1 : count;
        }

        public int GetCodedParameterCount(int attribute, VariableCodingMethod coding, bool expanded)
        {
            // For example, a piecewise or spline attribute with 5 levels gives 4 parameters; with
            // no levels, Math.Max keeps the count at 0 instead of -1.
            int levels = GetAttributeLevelCount(attribute);
            switch (GetAttributeCodingMethod(attribute))
            {
                case AttributeCodingMethod.Excluded:
                case AttributeCodingMethod.SummedTerm:
                    return 0;
                case AttributeCodingMethod.PartWorth:
                case AttributeCodingMethod.Dummy:
                case AttributeCodingMethod.UserSpecified:
                case AttributeCodingMethod.ManualDummy:
                    // Expanded gives one parameter per level; otherwise VariableCoder works out
                    // the length for the chosen variable coding.
                    return expanded ? levels : VariableCoder.GetCodedVariableLength(coding, levels);
                case AttributeCodingMethod.Piecewise:
                case AttributeCodingMethod.Spline:
                    return Math.Max(levels - 1, 0);
                case AttributeCodingMethod.Quadratic:
                    return 2;
                default:
                    // Codings not listed above, such as Linear, count one parameter.
                    return 1;
            }
        }

        /// <summary>
        /// Each attribute's coding must be one the table offers; a coding on the level values
        /// needs levels with two different values (quadratic: three; log-linear: positive values). An interaction must
        /// name two attributes of the table; one with an excluded attribute is only a warning.
        /// </summary>
        public IEnumerable<ErrorQueryInfo> QueryErrors(object obj = null)
        {
            var errors = new ErrorQueryList();
            for (int i = 0; i < AttributeCount; i++)
            {
                Attribute attribute = Attributes[i];
                AttributeCodingMethod coding = attribute.CodingMethod;
                // Excluded attributes skip every check, including whether Excluded is among the
                // offered codings.
                if (coding == AttributeCodingMethod.Excluded)
                    continue;
                // A null or empty offered list lets any coding pass this check.
                if (AvailableCodingMethods != null && AvailableCodingMethods.Length > 0 && !AvailableCodingMethods.Contains(coding))
                {
                    errors.Add("Error: The coding method of attribute {0} ('{1}') is not available for this analysis.", i + 1, attribute.Label);
                    // A coding that is not offered is reported once, and its level-value checks
                    // are skipped.
                    continue;
                }
                switch (coding)
                {
                    case AttributeCodingMethod.Linear:
                    case AttributeCodingMethod.LogLinear:
                    case AttributeCodingMethod.Piecewise:
                    case AttributeCodingMethod.Quadratic:
                        double[] values = GetAttributeLevelValues(i);
                        int needed = coding == AttributeCodingMethod.Quadratic ? 3 : 2;
                        // Values are compared for exact equality. For example, levels 1, 2, 2 give
                        // two distinct values: an error for quadratic coding, but enough for
                        // linear coding.
                        if (values.Distinct().Count() < needed)
                            errors.Add("Error: Attribute {0} ('{1}') is coded on its level values, which need at least {2} different values.", i + 1, attribute.Label, needed);
                        else if (coding == AttributeCodingMethod.LogLinear && values.Any(v => v <= 0))
                            errors.Add("Error: Attribute {0} ('{1}') is log-linear coded, so its level values must all be greater than zero.", i + 1, attribute.Label);
                        break;
                }
            }
            for (int i = 0; i < InteractionCount; i++)
            {
                AttributeInteraction interaction = Interactions[i];
                // The range check comes first, so the else branch only indexes attributes that
                // exist.
                if (interaction.Attribute1 < 0 || interaction.Attribute1 >= AttributeCount
                    || interaction.Attribute2 < 0 || interaction.Attribute2 >= AttributeCount)
                    errors.Add("Error: Interaction {0} names an attribute that is not in the table.", i + 1);
                else if (Attributes[interaction.Attribute1].CodingMethod == AttributeCodingMethod.Excluded
                    || Attributes[interaction.Attribute2].CodingMethod == AttributeCodingMethod.Excluded)
                    errors.Add(ErrorQueryType.Warning, "Warning: Interaction {0} ({1} x {2}) includes an excluded attribute and is not estimated.",
                        i + 1, Attributes[interaction.Attribute1].Label, Attributes[interaction.Attribute2].Label);
            }
            return errors;
        }

        /// <summary>
        /// A copy that shares nothing with this table.
        /// </summary>
        public AttributeTable Clone()
        {
            return new AttributeTable
            {
                Attributes = Attributes.Select(a => a.Clone()).ToArray(),
                Interactions = Interactions.Select(i => new AttributeInteraction(i.Attribute1, i.Attribute2)).ToArray(),
                AvailableCodingMethods = (AttributeCodingMethod[])AvailableCodingMethods.Clone()
            };
        }
    }
}
