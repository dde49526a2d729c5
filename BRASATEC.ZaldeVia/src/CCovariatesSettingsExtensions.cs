/*
 * Extension methods that copy and default-test PriorCovarianceMatrixInfo and AlphaMatrixInfo,
 * which CCovariatesSettings uses in Clone and IsDefault.
 */
using System;
using System.Linq;
using BRASATEC.Application;
using BRASATEC.Data;
using BRASATEC.Data.HB;


namespace BRASATEC.ZaldeVia
{
    public static class CCovariatesSettingsExtensions
    {
        /// <summary>
        /// Copies the variable count, and copies the matrix values only when
        /// GetPriorCovarianceMatrix returns one, so an object with no matrix clones to one with no
        /// matrix.
        /// </summary>
        public static PriorCovarianceMatrixInfo Clone(this PriorCovarianceMatrixInfo matrix)
        {
            PriorCovarianceMatrixInfo newObj = new PriorCovarianceMatrixInfo() { VariableCount = matrix.VariableCount };
            double[,] matrixValues = matrix.GetPriorCovarianceMatrix();

            if (matrixValues != null)
            {
                newObj.SetPriorCovarianceMatrix(matrixValues);
            }

            return newObj;
        }

        /// <summary>
        /// Compares against a freshly constructed instance: equal variable count and
        /// element-by-element equal Matrix sequences.
        /// </summary>
        public static Boolean IsDefault(this PriorCovarianceMatrixInfo matrix)
        {
            PriorCovarianceMatrixInfo temp = new PriorCovarianceMatrixInfo();
            return temp.VariableCount == matrix.VariableCount && temp.Matrix.SequenceEqual(matrix.Matrix);
        }

        /// <summary>
        /// Only the variance matrix is copied with Array.Clone before assignment; the means array
        /// and XmlCovariates are assigned as they are.
        /// </summary>
        public static AlphaMatrixInfo Clone(this AlphaMatrixInfo matrix)
        {
            var ret = new AlphaMatrixInfo {  XmlType = matrix.XmlType };
            IAlphaMatrixInfo target = ret;
            IAlphaMatrixInfo source = matrix;

            if (source.CustomPriorAlphaMeans != null)
            {
                target.CustomPriorAlphaMeans = source.CustomPriorAlphaMeans;
            }

            if (source.CustomPriorAlphaVariances != null)
            {
                target.CustomPriorAlphaVariances = ((double[,])source.CustomPriorAlphaVariances.Clone());
            }

            ret.XmlCovariates = matrix.XmlCovariates;

            return ret;
        }

        /// <summary>
        /// True when matrix.XmlType equals the type of a new AlphaMatrixInfo and that type is
        /// Uninformative; custom means and variances are not compared.
        /// </summary>
        public static Boolean IsDefault(this AlphaMatrixInfo matrix)
        {
            var temp = new AlphaMatrixInfo();
            return temp.XmlType == AlphaMatrixType.Uninformative && temp.XmlType.Equals(matrix.XmlType);
        }
    }
}
