/*
 * Gives the estimators the linear algebra they need on jagged double[][] matrices: determinant,
 * inverse, Cholesky factor and matrix-vector product. Determinant and Inverse work on a copy and
 * share the same partial pivoting, which picks the largest absolute entry in the column to limit
 * rounding. Cholesky and Multiply read the input directly and allocate only their result. The
 * double[,] overload of Determinant converts to jagged form first.
 */
using System;

namespace BRASATEC.Analysis
{
    /// <summary>
    /// Dense matrix arithmetic on jagged (row-major) matrices, as the estimators use it.
    /// </summary>
    public static class MatrixMath
    {
        /// <summary>
        /// Determinant by Gaussian elimination with partial pivoting. The input is not changed.
        /// </summary>
        public static double Determinant(double[][] matrix)
        {
            // Example: [[2,1],[4,3]]. Column 0 pivots on row 1 (|4| > |2|), the swap flips det to
            // -1, and det then becomes -4. Row 1 becomes [0,-0.5], so det ends at -4 * -0.5 = 2,
            // which equals 2*3 - 1*4.
            int n = matrix.Length;
            double[][] a = matrix.Copy();
            double det = 1.0;

            for (int col = 0; col < n; col++)
            {
                int pivot = col;
                for (int row = col + 1; row < n; row++)
                    if (Math.Abs(a[row][col]) > Math.Abs(a[pivot][col]))
                        pivot = row;

                // Only an exact zero pivot counts as singular; a tiny nonzero pivot carries on and
                // gives a determinant near zero.
                if (a[pivot][col] == 0.0)
                    return 0.0;

                // Each row swap flips the determinant's sign, so det tracks every swap.
                if (pivot != col)
                {
                    double[] tmp = a[pivot];
                    a[pivot] = a[col];
                    a[col] = tmp;
                    det = -det;
                }

                // Elimination leaves an upper triangle, so the determinant is the product of the
                // pivots times the swap signs.
                det *= a[col][col];
                for (int row = col + 1; row < n; row++)
                {
                    double factor = a[row][col] / a[col][col];
                    // Rows already zero in this column need no work.
                    if (factor == 0.0)
                        continue;
                    // Starting at col is enough, because entries left of it are already zero in
                    // both rows.
                    for (int k = col; k < n; k++)
                        a[row][k] -= factor * a[col][k];
                }
            }

            return det;
        }

        public static double Determinant(double[,] matrix)
        {
            return Determinant(ToJagged(matrix));
        }

        /// <summary>
        /// Inverse by Gauss-Jordan elimination with partial pivoting. A singular matrix throws.
        /// </summary>
        public static double[][] Inverse(double[][] matrix)
        {
            int n = matrix.Length;
            double[][] a = matrix.Copy();
            // inv starts as the identity and receives every row operation applied to a, so once a
            // becomes the identity, inv holds the inverse.
            double[][] inv = CollectionExtensions.AllocateMatrix<double>(n);
            for (int i = 0; i < n; i++)
                inv[i][i] = 1.0;

            for (int col = 0; col < n; col++)
            {
                int pivot = col;
                for (int row = col + 1; row < n; row++)
                    if (Math.Abs(a[row][col]) > Math.Abs(a[pivot][col]))
                        pivot = row;

                if (a[pivot][col] == 0.0)
                    throw new ArithmeticException("The matrix is singular and cannot be inverted.");

                if (pivot != col)
                {
                    double[] tmp = a[pivot]; a[pivot] = a[col]; a[col] = tmp;
                    // The same swap on inv keeps the two matrices in step.
                    tmp = inv[pivot]; inv[pivot] = inv[col]; inv[col] = tmp;
                }

                // d is saved first because a[col][col] itself is divided down to 1 inside the
                // loop.
                double d = a[col][col];
                for (int k = 0; k < n; k++)
                {
                    a[col][k] /= d;
                    inv[col][k] /= d;
                }

                // Unlike in Determinant, rows above the pivot are cleared too, leaving column col
                // a unit vector.
                for (int row = 0; row < n; row++)
                {
                    if (row == col)
                        continue;
                    double factor = a[row][col];
                    if (factor == 0.0)
                        continue;
                    for (int k = 0; k < n; k++)
                    {
                        a[row][k] -= factor * a[col][k];
                        inv[row][k] -= factor * inv[col][k];
                    }
                }
            }

            return inv;
        }

        /// <summary>
        /// The lower-triangular L with L times L' equal to the (symmetric, positive definite)
        /// input. A matrix that is not positive definite throws.
        /// </summary>
        public static double[][] Cholesky(double[][] matrix)
        {
            int n = matrix.Length;
            double[][] l = CollectionExtensions.AllocateMatrix<double>(n);

            for (int i = 0; i < n; i++)
            {
                // Only the diagonal and lower triangle of the input are read (j <= i), so the
                // upper triangle is taken to mirror it.
                for (int j = 0; j <= i; j++)
                {
                    double sum = matrix[i][j];
                    for (int k = 0; k < j; k++)
                        sum -= l[i][k] * l[j][k];

                    // Example: [[4,2],[2,5]] gives l00 = 2, l10 = 2/2 = 1 and l11 = sqrt(5 - 1*1)
                    // = 2.
                    if (i == j)
                    {
                        // A zero or negative value means the matrix is not positive definite;
                        // [[1,2],[2,1]] gives 1 - 2*2 = -3 at the second diagonal entry.
                        if (sum <= 0.0)
                            throw new ArithmeticException("The matrix is not positive definite.");
                        l[i][i] = Math.Sqrt(sum);
                    }
                    else
                        l[i][j] = sum / l[j][j];
                }
            }

            return l;
        }

        /// <summary>
        /// Matrix times column vector: one entry per matrix row.
        /// </summary>
        public static double[] Multiply(double[][] matrix, double[] vector)
        {
            double[] ret = new double[matrix.Length];
            for (int i = 0; i < matrix.Length; i++)
            {
                double sum = 0.0;
                double[] row = matrix[i];
                // The loop runs over the vector's length, so each row needs at least that many
                // entries; extra row entries are ignored.
                for (int j = 0; j < vector.Length; j++)
                    sum += row[j] * vector[j];
                ret[i] = sum;
            }
            return ret;
        }

        private static double[][] ToJagged(double[,] matrix)
        {
            int rows = matrix.GetLength(0), cols = matrix.GetLength(1);
            double[][] ret = CollectionExtensions.AllocateMatrix<double>(rows, cols);
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < cols; j++)
                    ret[i][j] = matrix[i, j];
            return ret;
        }
    }
}
