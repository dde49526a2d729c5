/*
 * Extension methods that copy and default-check the PriorCovarianceMatrix and AlphaMatrix settings
 * types. Each Clone builds a fresh instance and copies fields across. Each IsDefault compares
 * against a newly constructed instance, so what counts as default follows whatever the
 * parameterless constructor sets.
 */
using System;
using System.Linq;
using BRASATEC.Data.HB;

namespace BRASATEC.ZaldeVia
{
    public static class CCBCHBSettingsExtensions
    {
        public static PriorCovarianceMatrix Clone(this PriorCovarianceMatrix matrix)
        {
            PriorCovarianceMatrix values = new PriorCovarianceMatrix();
            // The variable count is set before any matrix is supplied. The matrix is copied only
            // when the source returns one, so a null source matrix leaves the clone with just its
            // variable count set.
            values.SetNumVariables(matrix.NumVariables);
            double[,] innerEntityMatrix = matrix.GetPriorCovarianceMatrix();
            if (innerEntityMatrix != null)
            {
                values.SetPriorCovarianceMatrix(innerEntityMatrix);
            }
            return values;
        }

        public static Boolean IsDefault(this PriorCovarianceMatrix matrix)
        {
            var defaultMatrix = new PriorCovarianceMatrix();
            // Both the variable count and every element of Matrix, in order, must match the
            // freshly constructed instance.
            return defaultMatrix.NumVariables == matrix.NumVariables
                && defaultMatrix.Matrix.SequenceEqual(matrix.Matrix);
        }


        public static AlphaMatrix Clone(this AlphaMatrix matrix)
        {
            AlphaMatrix values = new AlphaMatrix { XmlType = matrix.XmlType };
            IAlphaMatrixInfo dest = values;
            IAlphaMatrixInfo src = matrix;

            if (src.CustomPriorAlphaMeans != null)
            {
                // Array.Clone gives the copy its own array of doubles, so later element edits on
                // either object do not reach the other; null arrays are simply left unset on the
                // clone.
                dest.CustomPriorAlphaMeans = (double[])src.CustomPriorAlphaMeans.Clone();
            }
            if (src.CustomPriorAlphaVariances != null)
            {
                dest.CustomPriorAlphaVariances = (double[,])src.CustomPriorAlphaVariances.Clone();
            }

            values.XmlCovariates = matrix.XmlCovariates;
            return values;
        }

        public static Boolean IsDefault(this AlphaMatrix matrix)
        {
            var defaultMatrix = new AlphaMatrix();
            // Only XmlType is compared; custom means, variances and covariates play no part in
            // whether the matrix counts as default.
            return defaultMatrix.XmlType == matrix.XmlType;
        }
    }
}
