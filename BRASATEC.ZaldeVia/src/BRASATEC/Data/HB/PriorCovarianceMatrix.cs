using System;
using System.Xml.Serialization;

namespace BRASATEC.Data.HB
{
    /// <summary>
    /// A custom prior covariance matrix for HB: the number of variables (parameters) and, once
    /// entered, the square matrix of that size. The XML keeps the matrix row by row in Matrix.
    /// </summary>
    [Serializable]
    public class PriorCovarianceMatrix
    {
        private int m_iNumVariables;

        public PriorCovarianceMatrix()
        {
            Matrix = new double[0];
        }

        public int VariableCount
        {
            get { return m_iNumVariables; }
            set { SetNumVariables(value); }
        }

        [XmlIgnore]
        public int NumVariables
        {
            get { return m_iNumVariables; }
        }

        /// <summary>
        /// The entries row by row; empty while no matrix of the current size has been entered.
        /// </summary>
        public double[] Matrix { get; set; }

        /// <summary>
        /// Changing the number of variables drops a matrix of the old size.
        /// </summary>
        public void SetNumVariables(int numVariables)
        {
            if (numVariables < 0)
            {
                throw new ArgumentOutOfRangeException("numVariables");
            }
            if (numVariables != m_iNumVariables && Matrix != null && Matrix.Length != 0)
            {
                Matrix = new double[0];
            }
            m_iNumVariables = numVariables;
        }

        /// <summary>
        /// The matrix, or null while none of the current size has been entered.
        /// </summary>
        public double[,] GetPriorCovarianceMatrix()
        {
            int n = m_iNumVariables;
            if (Matrix == null || n == 0 || Matrix.Length != n * n)
            {
                return null;
            }
            var ret = new double[n, n];
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    ret[i, j] = Matrix[i * n + j];
                }
            }
            return ret;
        }

        /// <summary>
        /// Takes a square matrix; its size becomes the number of variables.
        /// </summary>
        public void SetPriorCovarianceMatrix(double[,] matrix)
        {
            int n = matrix.GetLength(0);
            if (matrix.GetLength(1) != n)
            {
                throw new ArgumentException("The prior covariance matrix must be square.", "matrix");
            }
            var values = new double[n * n];
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    values[i * n + j] = matrix[i, j];
                }
            }
            m_iNumVariables = n;
            Matrix = values;
        }
    }
}
