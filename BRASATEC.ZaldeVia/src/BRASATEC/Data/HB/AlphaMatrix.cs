using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace BRASATEC.Data.HB
{
    /// <summary>
    /// The HB alpha (upper-level means) model: its type, the covariates offered and included, and
    /// the custom prior alpha means and variances. Its public read/write members are the XML that
    /// the study file and the clipboard keep.
    /// </summary>
    [Serializable]
    public class AlphaMatrix : IAlphaMatrixInfo
    {
        public AlphaMatrix()
        {
            XmlType = AlphaMatrixType.Uninformative;
            XmlCovariates = new CovariateVariableInfo[0];
        }

        public AlphaMatrixType XmlType { get; set; }

        [XmlIgnore]
        public AlphaMatrixType Type
        {
            get { return XmlType; }
            set { XmlType = value; }
        }

        [XmlArrayItem("Covariate")]
        public CovariateVariableInfo[] XmlCovariates { get; set; }

        [XmlIgnore]
        public CovariateVariableInfo[] CovariateInfo
        {
            get { return XmlCovariates; }
        }

        [XmlIgnore]
        public int NumIncludedCovariates
        {
            get { return XmlCovariates == null ? 0 : XmlCovariates.Count(c => c.Include); }
        }

        /// <summary>
        /// The columns of the upper-level design: the intercept plus the coded columns of every
        /// included covariate.
        /// </summary>
        [XmlIgnore]
        public int NumCodedCovariates
        {
            get { return 1 + (XmlCovariates == null ? 0 : XmlCovariates.Where(c => c.Include).Sum(c => c.CodedColumnCount)); }
        }

        public double[] CustomPriorAlphaMeans { get; set; }

        [XmlIgnore]
        public double[,] CustomPriorAlphaVariances { get; set; }

        /// <summary>
        /// The variances as rows, the form the XML keeps them in.
        /// </summary>
        [XmlArray("CustomPriorAlphaVariances")]
        [XmlArrayItem("Row")]
        public double[][] XmlCustomPriorAlphaVariances
        {
            get
            {
                if (CustomPriorAlphaVariances == null)
                {
                    return null;
                }
                int rows = CustomPriorAlphaVariances.GetLength(0);
                int columns = CustomPriorAlphaVariances.GetLength(1);
                var ret = new double[rows][];
                for (int i = 0; i < rows; i++)
                {
                    ret[i] = new double[columns];
                    for (int j = 0; j < columns; j++)
                    {
                        ret[i][j] = CustomPriorAlphaVariances[i, j];
                    }
                }
                return ret;
            }
            set
            {
                if (value == null)
                {
                    CustomPriorAlphaVariances = null;
                    return;
                }
                int columns = value.Length == 0 ? 0 : value.Max(r => r.Length);
                var matrix = new double[value.Length, columns];
                for (int i = 0; i < value.Length; i++)
                {
                    for (int j = 0; j < value[i].Length; j++)
                    {
                        matrix[i, j] = value[i][j];
                    }
                }
                CustomPriorAlphaVariances = matrix;
            }
        }

        /// <summary>
        /// Codes one respondent's covariate values (one per entry of XmlCovariates) into the
        /// upper-level design row: 1 for the intercept, then for each included covariate its value
        /// (continuous) or one 0/1 column per category but the last (categorical, categories
        /// numbered from 1).
        /// </summary>
        double[] IAlphaMatrixInfo.CodeCovariates(double[] values)
        {
            var coded = new List<double> { 1.0 };
            for (int i = 0; i < XmlCovariates.Length; i++)
            {
                CovariateVariableInfo covariate = XmlCovariates[i];
                if (!covariate.Include)
                {
                    continue;
                }

                double value = values[i];
                if (covariate.Type != CovariateType.Categorical)
                {
                    coded.Add(value);
                    continue;
                }

                if (Math.Abs(value - Math.Round(value)) > 0.0)
                {
                    throw new Exception(string.Format("Categorical covariate #{0} may only contain integers.", i + 1));
                }
                int category = (int)Math.Round(value);
                if (category < 1 || category > covariate.NumCategories)
                {
                    throw new Exception(string.Format("An invalid category for categorical covariate #{0} was encountered.", i + 1));
                }
                for (int j = 1; j < covariate.NumCategories; j++)
                {
                    coded.Add(category == j ? 1.0 : 0.0);
                }
            }
            return coded.ToArray();
        }
    }
}
