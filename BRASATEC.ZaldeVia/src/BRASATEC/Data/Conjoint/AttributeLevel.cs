using System;

namespace BRASATEC.Data.Conjoint
{
    /// <summary>
    /// One level of a conjoint attribute: its label and the value the continuous codings use.
    /// </summary>
    [Serializable]
    public class AttributeLevel
    {
        public AttributeLevel()
        {
            Label = string.Empty;
        }

        public AttributeLevel(string label, double value)
        {
            Label = label;
            Value = value;
        }

        public string Label { get; set; }

        public double Value { get; set; }

        public AttributeLevel Clone()
        {
            return new AttributeLevel(Label, Value);
        }
    }
}
