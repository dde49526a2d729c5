using System;
using System.Collections.Generic;

namespace BRASATEC.Analysis
{
    /// <summary>
    /// Helpers for the jagged matrices (rows of columns) and plain arrays that the estimators
    /// work with.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// A square matrix of n rows and n columns, every entry the default value.
        /// </summary>
        public static T[][] AllocateMatrix<T>(int n)
        {
            return AllocateMatrix<T>(n, n);
        }

        public static T[][] AllocateMatrix<T>(int rows, int columns)
        {
            T[][] ret = new T[rows][];
            for (int i = 0; i < rows; i++)
                ret[i] = new T[columns];
            return ret;
        }

        /// <summary>
        /// A deep copy: every row is a new array, so changing the copy leaves the source unchanged.
        /// </summary>
        public static T[][] Copy<T>(this T[][] matrix)
        {
            if (matrix == null)
                return null;

            T[][] ret = new T[matrix.Length][];
            for (int i = 0; i < matrix.Length; i++)
                ret[i] = matrix[i] == null ? null : (T[])matrix[i].Clone();
            return ret;
        }

        public static T[] Copy<T>(this T[] array)
        {
            return array == null ? null : (T[])array.Clone();
        }

        public static void InitializeZero<T>(this T[][] matrix)
        {
            foreach (T[] row in matrix)
                Array.Clear(row, 0, row.Length);
        }

        public static void InitializeZero<T>(this T[] array)
        {
            Array.Clear(array, 0, array.Length);
        }

        public static void Initialize<T>(this T[] array, T value)
        {
            for (int i = 0; i < array.Length; i++)
                array[i] = value;
        }

        public static void Initialize<T>(this T[][] matrix, T value)
        {
            foreach (T[] row in matrix)
                row.Initialize(value);
        }

        public static int RowCount<T>(this T[][] matrix)
        {
            return matrix.Length;
        }

        /// <summary>
        /// The length of the first row; a matrix with no rows has no columns.
        /// </summary>
        public static int ColumnCount<T>(this T[][] matrix)
        {
            return matrix.Length == 0 ? 0 : matrix[0].Length;
        }

        /// <summary>
        /// A new matrix holding the columns of the first matrix followed by those of the second,
        /// row by row. Both must have the same number of rows.
        /// </summary>
        public static T[][] ConcatColumns<T>(this T[][] left, T[][] right)
        {
            if (left.Length != right.Length)
                throw new ArgumentException("The matrices have different numbers of rows.");

            T[][] ret = new T[left.Length][];
            for (int i = 0; i < left.Length; i++)
            {
                ret[i] = new T[left[i].Length + right[i].Length];
                Array.Copy(left[i], 0, ret[i], 0, left[i].Length);
                Array.Copy(right[i], 0, ret[i], left[i].Length, right[i].Length);
            }
            return ret;
        }

        public static double[] Multiply(this double[][] matrix, double[] vector)
        {
            return MatrixMath.Multiply(matrix, vector);
        }

        /// <summary>
        /// The position of the first element that matches, -1 when none does.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> items, Func<T, bool> match)
        {
            int i = 0;
            foreach (T item in items)
            {
                if (match(item))
                    return i;
                i++;
            }
            return -1;
        }

        /// <summary>
        /// count elements starting at start, e.g. {1,2,3,4}.Subset(1, 2) is {2,3}.
        /// </summary>
        public static T[] Subset<T>(this T[] array, int start, int count)
        {
            T[] ret = new T[count];
            Array.Copy(array, start, ret, 0, count);
            return ret;
        }
    }
}
