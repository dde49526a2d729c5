using System;

namespace BRASATEC.Data.HB
{
    /// <summary>
    /// One respondent variable offered as an HB covariate: whether it is used, its name in the
    /// data, its kind and, for a categorical covariate, its number of categories.
    /// </summary>
    [Serializable]
    public class CovariateVariableInfo
    {
        public CovariateVariableInfo()
        {
            Label = string.Empty;
        }

        public CovariateVariableInfo(bool include, string label, CovariateType type, int numCategories)
        {
            Include = include;
            Label = label;
            Type = type;
            NumCategories = numCategories;
        }

        public bool Include { get; set; }

        public string Label { get; set; }

        public CovariateType Type { get; set; }

        public int NumCategories { get; set; }

        /// <summary>
        /// The number of design columns the covariate takes when it is included.
        /// </summary>
        public int CodedColumnCount
        {
            get { return Type == CovariateType.Categorical ? Math.Max(NumCategories - 1, 0) : 1; }
        }
    }
}
