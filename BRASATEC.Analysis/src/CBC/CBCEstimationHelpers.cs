using System.Collections.Generic;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.Analysis.CBC
{
    public static class CBCEstimationHelpers
    {
        /// <summary>
        /// One label per expanded utility, in utility-file order: every level of every attribute
        /// ("Attribute: Level"), every level pair of every interaction ("A: a x B: b"), then
        /// "None" when bIncludeNone. bLevelLabelsOnly leaves out the attribute labels.
        /// </summary>
        public static IEnumerable<string> GetExpandedVariableLabels(IAttributeInfo attinfo, bool bIncludeNone, bool bLevelLabelsOnly)
        {
            List<string> ret = new List<string>();
            for (int i = 0; i < attinfo.AttributeCount; i++)
                for (int j = 0; j < attinfo.GetAttributeLevelCount(i); j++)
                    ret.Add(LevelLabel(attinfo, i, j, bLevelLabelsOnly));

            for (int k = 0; k < attinfo.InteractionCount; k++)
            {
                int a = 0, b = 0;
                attinfo.GetInteraction(k, ref a, ref b);
                for (int j = 0; j < attinfo.GetAttributeLevelCount(a); j++)
                    for (int m = 0; m < attinfo.GetAttributeLevelCount(b); m++)
                        ret.Add(LevelLabel(attinfo, a, j, bLevelLabelsOnly) + " x " + LevelLabel(attinfo, b, m, bLevelLabelsOnly));
            }

            if (bIncludeNone)
                ret.Add("None");
            return ret;
        }

        private static string LevelLabel(IAttributeInfo attinfo, int iAtt, int iLevel, bool bLevelLabelsOnly)
        {
            string strLevel = attinfo.GetAttributeLevelLabel(iAtt, iLevel);
            return bLevelLabelsOnly ? strLevel : attinfo.GetAttributeLabel(iAtt) + ": " + strLevel;
        }
    }
}
