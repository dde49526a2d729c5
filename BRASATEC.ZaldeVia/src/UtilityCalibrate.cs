using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Calibrates utilities against calibration concepts, whose purchase-intent answers are
    /// regressed on the concepts' total utilities. Calibrate (ACBC) gives a respondent's "None"
    /// utility: with rating = a + b * utility, the utility at which the fitted rating reaches the
    /// buy/no-buy threshold point of the scale, (threshold - a) / b. CalibrateUtilities (ACA) fits
    /// the logit of the answered likelihood, ln(p / (1 - p)) = a + b * utility, and rescales the
    /// utilities to that scale.
    /// </summary>
    public static class UtilityCalibrate
    {
        /// <summary>
        /// The None utility for one respondent.
        /// </summary>
        /// <param name="adUtilities">The rated concepts' utilities</param>
        /// <param name="adRatings">The concepts' purchase-intent ratings, in the same order</param>
        /// <param name="dThreshold">The scale point that separates buying from not buying</param>
        /// <param name="dFit">Set to the regression's R-squared, or 0 when the ratings do not vary
        /// with the utilities</param>
        public static double Calibrate(double[] adUtilities, double[] adRatings, double dThreshold, ref double dFit)
        {
            if (adUtilities.Length != adRatings.Length || adUtilities.Length < 2)
            {
                throw new ArgumentException("Calibration needs at least two concepts, each with a utility and a rating.");
            }

            double dMeanU, dMeanY, dSuu, dSuy, dSyy;
            Regress(adUtilities, adRatings, out dMeanU, out dMeanY, out dSuu, out dSuy, out dSyy);

            // When the ratings do not change with the utilities (equal ratings or equal utilities),
            // no utility is tied to the threshold; the None utility is then placed at the concepts'
            // mean utility.
            if (dSuu == 0.0 || dSuy == 0.0)
            {
                dFit = 0.0;
                return dMeanU;
            }

            double dSlope = dSuy / dSuu;
            double dIntercept = dMeanY - dSlope * dMeanU;
            dFit = (dSuy * dSuy) / (dSuu * dSyy);
            return (dThreshold - dIntercept) / dSlope;
        }
    
        /// <summary>
        /// Answers nearer 0 or 1 than this are taken as this distance from them, so that their
        /// logit stays finite.
        /// </summary>
        private const double AnswerLimit = 0.05;

        /// <summary>
        /// Rescales a respondent's utilities to the logit of the purchase likelihood. Each utility
        /// is multiplied by the slope b, and the intercept a is spread evenly over the attributes, so
        /// that a concept with one level of each attribute gets a + b * (its utility).
        /// </summary>
        /// <param name="adConceptUtilities">The calibration concepts' total utilities</param>
        /// <param name="adAnswers">The concepts' answers as likelihoods from 0 to 1</param>
        /// <param name="lNumAtts">Number of attributes</param>
        /// <param name="adUtilities">The level utilities, rescaled in place</param>
        /// <param name="dFit">Set to the correlation between the answers' logits and the concepts'
        /// utilities (0 when either does not vary)</param>
        public static void CalibrateUtilities(double[] adConceptUtilities, double[] adAnswers, int lNumAtts, ref double[] adUtilities, ref double dFit)
        {
            if (adConceptUtilities.Length != adAnswers.Length || adConceptUtilities.Length < 2)
            {
                throw new ArgumentException("Calibration needs at least two concepts, each with a utility and an answer.");
            }

            double[] adLogits = new double[adAnswers.Length];
            for (int i = 0; i < adAnswers.Length; i++)
            {
                double p = Math.Min(Math.Max(adAnswers[i], AnswerLimit), 1.0 - AnswerLimit);
                adLogits[i] = Math.Log(p / (1.0 - p));
            }

            double dMeanU, dMeanY, dSuu, dSuy, dSyy;
            Regress(adConceptUtilities, adLogits, out dMeanU, out dMeanY, out dSuu, out dSuy, out dSyy);

            // Without variation there is no slope to rescale by; the utilities stay as they are.
            if (dSuu == 0.0 || dSyy == 0.0)
            {
                dFit = 0.0;
                return;
            }

            double dSlope = dSuy / dSuu;
            double dIntercept = dMeanY - dSlope * dMeanU;
            dFit = dSuy / Math.Sqrt(dSuu * dSyy);
            double dShare = lNumAtts > 0 ? dIntercept / lNumAtts : 0.0;
            for (int i = 0; i < adUtilities.Length; i++)
            {
                adUtilities[i] = adUtilities[i] * dSlope + dShare;
            }
        }

        /// <summary>
        /// The means of the utilities and the answers, and the sums of squares and cross products
        /// of their deviations from those means, for the regression of the answers on the utilities.
        /// </summary>
        private static void Regress(double[] adU, double[] adY, out double dMeanU, out double dMeanY, out double dSuu, out double dSuy, out double dSyy)
        {
            int n = adU.Length;
            dMeanU = 0.0;
            dMeanY = 0.0;
            for (int i = 0; i < n; i++)
            {
                dMeanU += adU[i];
                dMeanY += adY[i];
            }
            dMeanU /= n;
            dMeanY /= n;

            dSuu = 0.0;
            dSuy = 0.0;
            dSyy = 0.0;
            for (int i = 0; i < n; i++)
            {
                double dU = adU[i] - dMeanU;
                double dY = adY[i] - dMeanY;
                dSuu += dU * dU;
                dSuy += dU * dY;
                dSyy += dY * dY;
            }
        }
    }
}
