namespace BRASATEC.Analysis.HB
{
    /// <summary>
    /// Draws of multivariate normal vectors: a vector of independent standard normals times a
    /// lower-triangular (Cholesky) factor gives a draw with covariance L L'.
    /// </summary>
    public class MultivariateNormals
    {
        private readonly IRandomNumberGenerator rand;
        private double[] adZ = new double[0];

        public MultivariateNormals(IRandomNumberGenerator rand)
        {
            this.rand = rand;
        }

        public MultivariateNormals(int iSeed)
            : this(new MTRandomGenerator(iSeed))
        {
        }

        /// <summary>
        /// Fills adResult with L times z, z standard normal, so that the draw has mean 0 and
        /// covariance L L'. adResult must be as long as L has rows.
        /// </summary>
        public void DrawNormalVector(ref double[] adResult, double[][] aadCholesky)
        {
            int n = aadCholesky.Length;
            if (adZ.Length != n)
                adZ = new double[n];
            for (int i = 0; i < n; i++)
                adZ[i] = rand.NextNormal();

            for (int i = 0; i < n; i++)
            {
                double sum = 0.0;
                double[] row = aadCholesky[i];
                for (int j = 0; j <= i; j++)
                    sum += row[j] * adZ[j];
                adResult[i] = sum;
            }
        }

        /// <summary>
        /// A draw with the given mean: adMean plus L times z.
        /// </summary>
        public void DrawNormalVector(ref double[] adResult, double[] adMean, double[][] aadCholesky)
        {
            DrawNormalVector(ref adResult, aadCholesky);
            for (int i = 0; i < adMean.Length; i++)
                adResult[i] += adMean[i];
        }
    }
}
