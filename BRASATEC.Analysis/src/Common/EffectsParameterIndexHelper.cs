using BRASATEC.Data;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.Analysis.Common
{
    /// <summary>
    /// Column positions of the attributes in an effects-coded design row: each attribute's
    /// parameters follow those of the attributes before it.
    /// </summary>
    public class EffectsParameterIndexHelper
    {
        private int[] aiFirstIndex;

        private EffectsParameterIndexHelper()
        {
        }

        public static EffectsParameterIndexHelper Create(IAttributeInfo attinfo)
        {
            EffectsParameterIndexHelper helper = new EffectsParameterIndexHelper();
            helper.aiFirstIndex = new int[attinfo.AttributeCount];

            int iIndex = 0;
            for (int i = 0; i < attinfo.AttributeCount; i++)
            {
                helper.aiFirstIndex[i] = iIndex;
                iIndex += attinfo.GetCodedParameterCount(i, VariableCodingMethod.Effects, false);
            }
            return helper;
        }

        /// <summary>
        /// The column of the parameter for the given level (0-based) of the attribute, e.g. with
        /// two 3-level attributes, attribute 1 level 0 is column 2.
        /// </summary>
        public int GetIndex(int iAttribute, int iParameter)
        {
            return aiFirstIndex[iAttribute] + iParameter;
        }
    }
}
