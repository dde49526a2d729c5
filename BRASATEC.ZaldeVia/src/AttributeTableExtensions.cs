/*
 * Rewrites, in place, every empty level label in each attribute of the table to a colon.
 */
using BRASATEC.Data.Conjoint;

namespace BRASATEC.ZaldeVia
{
    internal static class AttributeTableExtensions
    {
        public static void ReplaceBlankLevels(this AttributeTable attributeTable)
        {
            for (int iAttribute = 0; iAttribute < attributeTable.AttributeCount; iAttribute++)
            {
                Attribute oAttribute = attributeTable[iAttribute];
                for (int iLevel = 0; iLevel < oAttribute.LevelCount; iLevel++)
                {
                    AttributeLevel oLevel = oAttribute.Levels[iLevel];
                    // Only an exactly empty label is replaced; a null or whitespace-only label is
                    // kept.
                    if (oLevel.Label == "")
                        oLevel.Label = ":";
                }
            }
        }
    }
}
