using System;

namespace BRASATEC.Data.Conjoint
{
    /// <summary>
    /// A two-way interaction between attributes, by their 0-based indexes.
    /// </summary>
    [Serializable]
    public class AttributeInteraction
    {
        public AttributeInteraction()
        {
        }

        public AttributeInteraction(int attribute1, int attribute2)
        {
            Attribute1 = attribute1;
            Attribute2 = attribute2;
        }

        public int Attribute1 { get; set; }

        public int Attribute2 { get; set; }
    }
}
