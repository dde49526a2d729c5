/*
 * Keeps a varcount-square covariance matrix and its inverse, and redraws both each time
 * DrawCovariances is called. Initialize must run first: it sets both matrices to identity, scales
 * the prior by varcount plus five, and picks one of two draw routines. Each draw adds the outer
 * product of every respondent's residual (beta minus mean) onto the scaled prior, then inverts and
 * Cholesky-factors that sum. It then accumulates ietah outer products of correlated normal draws
 * into InverseCovariances and inverts the result into Covariances. Betas and covariate values come
 * from ICurrentBetas; both routines share the scratch arrays adZ and adTemp.
 */
using System.Collections.Generic;
using BRASATEC.Data;

namespace BRASATEC.Analysis.HB
{
    public class CovarianceMatrix
    {
        private int respcount;
        private int varcount;
        private int covariatecount;
        private MultivariateNormals normals;
        private ICurrentBetas currentbetas;
        /// <summary>
        /// InverseCovariances is zeroed and refilled in place by each draw, so a held reference
        /// sees the newest draw; Covariances is reassigned from MatrixMath.Inverse.
        /// </summary>
        public double[][] Covariances { get; private set; }
        public double[][] InverseCovariances { get; private set; }
        private double[][] priorcovariances;
        /// <summary>
        /// Holds the prior plus residual cross-products during a draw, then its inverse, then that
        /// inverse's Cholesky factor, which DrawNormalVector uses as scale.
        /// </summary>
        private double[][] aadCovariances;
        private double[] adZ;
        /// <summary>
        /// Reused first for a respondent's betas and residual, then for each normal draw.
        /// </summary>
        private double[] adTemp;
        /// <summary>
        /// Number of outer products summed per draw: respondents plus variables plus the prior's
        /// five, e.g. 200 respondents and 10 variables give 215.
        /// </summary>
        private int ietah;
        private int priordegreesoffreedom = 5;
        /// <summary>
        /// dCache and adCache hold the current scalar and row inside the outer-product loops.
        /// </summary>
        private double dCache;
        private double[] adCache;

        /// <summary>
        /// priorcovariances must be at least varcount square, since every varcount-by-varcount
        /// entry is scaled below.
        /// </summary>
        public void Initialize(int varcount, int covariatecount, int respcount, MultivariateNormals normals, ICurrentBetas currentbetas, double[][] priorcovariances)
        {
            this.varcount = varcount;
            this.covariatecount = covariatecount;
            this.respcount = respcount;
            this.normals = normals;
            this.currentbetas = currentbetas;
            this.adZ = new double[this.covariatecount];
            this.adTemp = new double[this.varcount];

            ietah = this.respcount + this.varcount + priordegreesoffreedom;

            Covariances = CollectionExtensions.AllocateMatrix<double>(this.varcount);
            for (int i = 0; i < this.varcount; i++)
                Covariances[i][i] = 1;

            InverseCovariances = MatrixMath.Inverse(Covariances);

            // The single-covariate routine subtracts alpha[0] directly and ignores adZ; the other
            // weights each alpha row by the respondent's covariate values.
            if (this.covariatecount == 1)
                DrawCovariances = DrawCovariancesNoCovariates;
            else
                DrawCovariances = DrawCovariancesFromCovariates;

            // Scaled by varcount + 5, e.g. by 15 for 10 variables; each draw starts from this
            // scaled matrix.
            this.priorcovariances = priorcovariances.Copy();
            for (int i = 0; i < this.varcount; i++)
                for (int j = 0; j < this.varcount; j++)
                    this.priorcovariances[i][j] *= this.varcount + this.priordegreesoffreedom;
        }

        /// <summary>
        /// DrawCovariances stays null until Initialize assigns it, so calling it first fails.
        /// </summary>
        public delegate void DrawCovariancesHandler(
            double[][] alpha);
        public DrawCovariancesHandler DrawCovariances { get; private set; }

        private void DrawCovariancesNoCovariates(
            double[][] alpha)
        {
            // Starting each draw from a copy keeps one draw's residual sums out of the next.
            aadCovariances = this.priorcovariances.Copy();
            var alpha0 = alpha[0];
            for (int j = 0; j < this.respcount; ++j)
            {
                // Fills adZ and adTemp with respondent j's covariates and betas; adTemp is then
                // turned into the residual in place.
                this.currentbetas.Get(j, ref adZ, ref adTemp);

                for (int k = 0; k < this.varcount; ++k)
                    adTemp[k] -= alpha0[k];
                // Both triangles are updated, so the running sum stays symmetric.
                for (int k = 0; k < this.varcount; ++k)
                {
                    dCache = adTemp[k];
                    adCache = aadCovariances[k];
                    for (int m = 0; m < this.varcount; ++m)
                        adCache[m] += dCache * adTemp[m];
                }
            }

            aadCovariances = MatrixMath.Inverse(aadCovariances);
            aadCovariances = MatrixMath.Cholesky(aadCovariances);

            // Must start from zero because the loop below only adds.
            InverseCovariances.InitializeZero<double>();
            // Summing ietah outer products of normal vectors scaled by the factor gives a Wishart
            // draw for the inverse covariance.
            for (int j = 0; j < this.ietah; ++j)
            {
                // Draw temp (Sigma^-1) from wishart dist with scale parameter (aadCovariances)
                normals.DrawNormalVector(ref this.adTemp, aadCovariances);
                for (int k = 0; k < this.varcount; ++k)
                {
                    dCache = adTemp[k];
                    adCache = InverseCovariances[k];
                    for (int m = 0; m < this.varcount; ++m)
                        adCache[m] += dCache * adTemp[m];
                }
            }
            // Draw Sigma from Sigma^-1 (inv wishart)
            Covariances = MatrixMath.Inverse(InverseCovariances);
        }

        private void DrawCovariancesFromCovariates(
            double[][] alpha)
        {
            aadCovariances = this.priorcovariances.Copy();
            for (int j = 0; j < this.respcount; ++j)
            {
                this.currentbetas.Get(j, ref adZ, ref adTemp);

                // The mean is the covariate-weighted sum of alpha rows; with z = (1, 0.5), the
                // residual is beta - alpha[0] - 0.5*alpha[1].
                for (int k = 0; k < this.covariatecount; ++k)
                {
                    dCache = adZ[k];
                    adCache = alpha[k];
                    for (int m = 0; m < this.varcount; ++m)
                        adTemp[m] -= dCache * adCache[m];
                }
                for (int k = 0; k < this.varcount; ++k)
                {
                    dCache = adTemp[k];
                    adCache = aadCovariances[k];
                    for (int m = 0; m < this.varcount; ++m)
                        adCache[m] += dCache * adTemp[m];
                }
            }

            // Same inversion, factoring and Wishart accumulation as the single-covariate routine.
            aadCovariances = MatrixMath.Inverse(aadCovariances);
            aadCovariances = MatrixMath.Cholesky(aadCovariances);

            InverseCovariances.InitializeZero<double>();
            for (int j = 0; j < this.ietah; ++j)
            {
                // Draw temp (Sigma^-1) from wishart dist with scale parameter (aadCovariances)
                normals.DrawNormalVector(ref this.adTemp, aadCovariances);
                for (int k = 0; k < this.varcount; ++k)
                {
                    dCache = adTemp[k];
                    adCache = InverseCovariances[k];
                    for (int m = 0; m < this.varcount; ++m)
                        adCache[m] += dCache * adTemp[m];
                }
            }
            // Draw Sigma from Sigma^-1 (inv wishart)
            Covariances = MatrixMath.Inverse(InverseCovariances);
        }
    }
}
