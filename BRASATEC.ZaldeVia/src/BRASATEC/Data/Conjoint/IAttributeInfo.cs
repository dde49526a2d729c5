using System.Collections.Generic;

namespace BRASATEC.Data.Conjoint
{
    /// <summary>
    /// The attribute model an estimator or export works on: attributes with their codings, rank
    /// orders and levels, the interactions, and the number of design columns they code into.
    /// </summary>
    public interface IAttributeInfo
    {
        /// <summary>The codings a settings page offers for these attributes.</summary>
        AttributeCodingMethod[] AvailableCodingMethods { get; set; }

        int AttributeCount { get; }

        int InteractionCount { get; }

        void AddAttribute(Attribute attribute);

        void AddAttribute(string label, AttributeCodingMethod codingMethod, AttributeRankOrder rankOrder);

        void AddAttributeLevel(int attribute, string label, double value);

        string GetAttributeLabel(int attribute);

        AttributeCodingMethod GetAttributeCodingMethod(int attribute);

        AttributeRankOrder GetAttributeRankOrder(int attribute);

        int GetAttributeLevelCount(int attribute);

        string GetAttributeLevelLabel(int attribute, int level);

        IEnumerable<string> GetAttributeLevelLabels(int attribute);

        double GetAttributeLevelValue(int attribute, int level, bool centered = false);

        double[] GetAttributeLevelValues(int attribute, bool centered = false);

        void AddInteraction(int attribute1, int attribute2);

        void RemoveInteraction(int index);

        void GetInteraction(int index, ref int attribute1, ref int attribute2);

        bool DoesInteractionExist(int attribute1, int attribute2);

        /// <summary>
        /// The design columns of all main effects and interactions, plus one for the none
        /// alternative when asked. Expanded counts a part-worth attribute with all its levels.
        /// </summary>
        int GetCodedParameterCount(VariableCodingMethod coding, bool expanded, bool includeNone);

        /// <summary>The design columns of one attribute's main effect.</summary>
        int GetCodedParameterCount(int attribute, VariableCodingMethod coding, bool expanded);
    }
}
