/*
 * Models one attribute as a label, a coding method, a rank order and an array of levels. AddLevel
 * and RemoveLevel replace the array with a new one instead of editing it. Clone calls Clone on
 * each level for the copy.
 */
using System;
using System.Linq;

namespace BRASATEC.Data.Conjoint
{
    /// <summary>
    /// One conjoint attribute as the estimators see it: its label, how it is coded, the a-priori
    /// order of its levels and the levels themselves.
    /// </summary>
    [Serializable]
    public class Attribute
    {
        public Attribute()
        {
            Label = string.Empty;
            Levels = new AttributeLevel[0];
        }

        public Attribute(string label, AttributeCodingMethod codingMethod, AttributeRankOrder rankOrder)
            : this()
        {
            Label = label;
            CodingMethod = codingMethod;
            RankOrder = rankOrder;
        }

        public string Label { get; set; }

        public AttributeCodingMethod CodingMethod { get; set; }

        public AttributeRankOrder RankOrder { get; set; }

        public AttributeLevel[] Levels { get; set; }

        public int LevelCount
        {
            get { return Levels == null ? 0 : Levels.Length; }
        }

        public void AddLevel(AttributeLevel level)
        {
            // A null array is treated as empty, so the first level added gets index 0.
            Levels = (Levels ?? new AttributeLevel[0]).Concat(new[] { level }).ToArray();
        }

        public void RemoveLevel(int level)
        {
            // An index outside 0..LevelCount-1 matches no element, so the levels stay as they are.
            Levels = Levels.Where((l, i) => i != level).ToArray();
        }

        public Attribute Clone()
        {
            // A null level array stays null in the copy rather than becoming empty.
            return new Attribute(Label, CodingMethod, RankOrder)
            {
                Levels = Levels == null ? null : Levels.Select(l => l.Clone()).ToArray()
            };
        }
    }
}
