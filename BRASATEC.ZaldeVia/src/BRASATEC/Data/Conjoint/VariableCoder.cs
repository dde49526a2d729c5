using System;

namespace BRASATEC.Data.Conjoint
{
    /// <summary>
    /// Codes a categorical level into design columns, one per level but the last (full dummy coding: one per level). Effects coding
    /// gives the last level -1 in every column, dummy coding gives it all zeros; level 0 (absent)
    /// is all zeros in both.
    /// </summary>
    public static class VariableCoder
    {
        public static int GetCodedVariableLength(VariableCodingMethod coding, int levelCount)
        {
            return coding == VariableCodingMethod.DummyFull ? levelCount : Math.Max(levelCount - 1, 0);
        }

        /// <summary>
        /// The columns of a 0-based level index; a negative index means the attribute is absent.
        /// </summary>
        public static int[] Code(VariableCodingMethod coding, int levelCount, int level)
        {
            var columns = new int[GetCodedVariableLength(coding, levelCount)];
            if (level < 0 || level >= levelCount)
            {
                return columns;
            }
            if (level < columns.Length)
            {
                columns[level] = 1;
            }
            else if (coding == VariableCodingMethod.Effects)
            {
                for (int i = 0; i < columns.Length; i++)
                {
                    columns[i] = -1;
                }
            }
            return columns;
        }
    }
}
