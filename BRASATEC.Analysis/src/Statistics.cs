/*
 * Computes chi-square upper-tail probabilities from the regularized upper incomplete gamma
 * function, which in turn needs the log of the gamma function. ChiSquaredC maps its inputs to a =
 * df/2 and x = chi2/2. The gamma ratio picks a series or a continued fraction by comparing x with
 * a + 1, and both branches scale their result by exp(-x + a ln x - ln Gamma(a)).
 */
using System;

namespace BRASATEC.Analysis
{
    public static class Statistics
    {
        /// <summary>
        /// Upper-tail probability of the chi-square distribution, P(X &gt;= chi2) with df degrees
        /// of freedom, e.g. ChiSquaredC(3.841, 1) is about 0.05.
        /// </summary>
        public static double ChiSquaredC(double chi2, double df)
        {
            // Nonpositive chi2 or df returns 1.0 before any gamma call. For df 2 and chi2 2, a = 1
            // and x = 1 take the series branch and return about e^-1 = 0.368.
            if (chi2 <= 0.0 || df <= 0.0)
                return 1.0;
            return UpperIncompleteGammaRatio(df / 2.0, chi2 / 2.0);
        }

        /// <summary>
        /// Q(a, x) = Gamma(a, x) / Gamma(a): the series below a + 1, the continued fraction above.
        /// </summary>
        private static double UpperIncompleteGammaRatio(double a, double x)
        {
            if (x < a + 1.0)
            {
                double sum = 1.0 / a, term = sum;
                for (int n = 1; n < 1000; n++)
                {
                    term *= x / (a + n);
                    sum += term;
                    if (Math.Abs(term) < Math.Abs(sum) * 1e-15)
                        break;
                }
                // The series yields the lower ratio P(a, x), so it is subtracted from 1. At most
                // 1000 terms are summed, stopping once a term falls below 1e-15 of the running
                // sum.
                return 1.0 - sum * Math.Exp(-x + a * Math.Log(x) - LogGamma(a));
            }

            // tiny replaces near-zero denominators so the modified Lentz recurrence below never
            // divides by zero, and h then equals Q directly after scaling.
            const double tiny = 1e-300;
            double b = x + 1.0 - a, c = 1.0 / tiny, d = 1.0 / b, h = d;
            for (int i = 1; i < 1000; i++)
            {
                double an = -i * (i - a);
                b += 2.0;
                d = an * d + b;
                if (Math.Abs(d) < tiny) d = tiny;
                c = b + an / c;
                if (Math.Abs(c) < tiny) c = tiny;
                d = 1.0 / d;
                double del = d * c;
                h *= del;
                if (Math.Abs(del - 1.0) < 1e-15)
                    break;
            }
            return Math.Exp(-x + a * Math.Log(x) - LogGamma(a)) * h;
        }

        /// <summary>
        /// ln Gamma(x) by the Lanczos approximation (g = 7, nine coefficients).
        /// </summary>
        private static double LogGamma(double x)
        {
            double[] coef = { 0.99999999999980993, 676.5203681218851, -1259.1392167224028,
                              771.32342877765313, -176.61502916214059, 12.507343278686905,
                              -0.13857109526572012, 9.9843695780195716e-6, 1.5056327351493116e-7 };
            // The reflection formula Gamma(x)Gamma(1-x) = pi/sin(pi x) moves an argument below 0.5
            // to 1 - x, which is above 0.5, so the recursion goes only one level deep.
            if (x < 0.5)
                return Math.Log(Math.PI / Math.Abs(Math.Sin(Math.PI * x))) - LogGamma(1.0 - x);

            x -= 1.0;
            double a = coef[0];
            double t = x + 7.5;
            for (int i = 1; i < 9; i++)
                a += coef[i] / (x + i);
            return 0.5 * Math.Log(2 * Math.PI) + (x + 0.5) * Math.Log(t) - t + Math.Log(a);
        }
    }
}
