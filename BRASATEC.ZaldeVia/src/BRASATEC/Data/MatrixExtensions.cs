namespace BRASATEC.Data
{
    /// <summary>
    /// Sizes of the rectangular matrices the settings keep (custom prior alpha variances, prior
    /// covariances).
    /// </summary>
    public static class MatrixExtensions
    {
        public static int RowCount<T>(this T[,] matrix)
        {
            return matrix.GetLength(0);
        }

        public static int ColumnCount<T>(this T[,] matrix)
        {
            return matrix.GetLength(1);
        }
    }
}
