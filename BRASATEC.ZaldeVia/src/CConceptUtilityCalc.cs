using System;
using System.Collections.Generic;
using CoLegacyFileLib;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Computes a product concept's total utility from a respondent's utility vector as the utility
    /// file lays it out: the attributes' parameters in attribute order, then those of each
    /// interaction pair. Each attribute turns the concept's value into coded values by its coding:
    /// part-worth one per level (1 for the concept's level), linear the level value, quadratic the
    /// level value and its square, piecewise the weights of the two neighbouring breakpoints, and
    /// excluded nothing. An interaction's coded values are the products of its two attributes'
    /// coded values. The concept utility is the sum of coded values times parameters.
    /// For an ordinary attribute the concept gives a level number (1-based) and the level value
    /// comes from the .val file; for the summed-price attribute the concept gives the price itself,
    /// placed among the price levels' values.
    /// </summary>
    public class CConceptUtilityCalc
    {
        private int m_lNumAtts;
        private int[] m_alNumLevels;
        private ENUM_LEGACY_FILE_ATT_CODING[] m_aenumCodings;
        private int[][] m_aalInteractions;
        private int m_lSummedPriceIdx;
        private CDoubleArray[] m_aoLevelValues;

        /// <summary>
        /// Sets the layout of the utility vectors to come.
        /// </summary>
        /// <param name="lNumAtts">Number of attributes</param>
        /// <param name="alNumLevels">Level count of each attribute</param>
        /// <param name="aenumCodings">Coding of each attribute</param>
        /// <param name="lNumInteractionEntries">Length of alInteractions</param>
        /// <param name="alInteractions">The utility file's interaction list: pairs of 1-based attribute numbers</param>
        /// <param name="lSummedPriceIdx">Index of the summed-price attribute, or -1 when there is none</param>
        /// <param name="aoLevelValues">Each attribute's level values (.val file)</param>
        public void SetAttributeInfo(int lNumAtts, int[] alNumLevels, ENUM_LEGACY_FILE_ATT_CODING[] aenumCodings,
            int lNumInteractionEntries, int[] alInteractions, int lSummedPriceIdx, CDoubleArray[] aoLevelValues)
        {
            m_lNumAtts = lNumAtts;
            m_alNumLevels = alNumLevels;
            m_aenumCodings = aenumCodings;
            m_lSummedPriceIdx = lSummedPriceIdx;
            m_aoLevelValues = aoLevelValues;

            // An odd last entry has no partner and forms no pair.
            m_aalInteractions = new int[lNumInteractionEntries / 2][];
            for (int i = 0; i < m_aalInteractions.Length; i++)
            {
                m_aalInteractions[i] = new int[] { alInteractions[2 * i] - 1, alInteractions[2 * i + 1] - 1 };
            }
        }

        /// <summary>
        /// The utility of one concept.
        /// </summary>
        /// <param name="oIncluded">Per attribute: whether the concept shows it</param>
        /// <param name="oValues">Per attribute: the level number, or the price for the summed-price attribute</param>
        /// <param name="adUtilities">The respondent's utility vector (a trailing None utility is not used)</param>
        public double GetConceptUtility(CBooleanArray oIncluded, CDoubleArray oValues, double[] adUtilities)
        {
            double[][] aadCoded = new double[m_lNumAtts][];
            for (int a = 0; a < m_lNumAtts; a++)
            {
                aadCoded[a] = CodeAttribute(a, oIncluded[a], oValues[a]);
            }

            double dUtility = 0.0;
            int lParam = 0;
            for (int a = 0; a < m_lNumAtts; a++)
            {
                foreach (double dCoded in aadCoded[a])
                {
                    dUtility += dCoded * Parameter(adUtilities, lParam++);
                }
            }
            foreach (int[] alPair in m_aalInteractions)
            {
                foreach (double dFirst in aadCoded[alPair[0]])
                {
                    foreach (double dSecond in aadCoded[alPair[1]])
                    {
                        dUtility += dFirst * dSecond * Parameter(adUtilities, lParam++);
                    }
                }
            }
            return dUtility;
        }

        private static double Parameter(double[] adUtilities, int lParam)
        {
            if (lParam >= adUtilities.Length)
            {
                throw new Exception("The utility file holds fewer utilities than its attributes' codings require.");
            }
            return adUtilities[lParam];
        }

        /// <summary>
        /// The attribute's coded values for the concept; all zero when the concept leaves the
        /// attribute out.
        /// </summary>
        private double[] CodeAttribute(int lAtt, bool bIncluded, double dValue)
        {
            int lNumLevels = m_alNumLevels[lAtt];
            double[] adCoded;
            bool bByLevelValue = lAtt == m_lSummedPriceIdx;
            switch (m_aenumCodings[lAtt])
            {
                case ENUM_LEGACY_FILE_ATT_CODING.EFAC_EXCLUDED:
                    return new double[0];
                case ENUM_LEGACY_FILE_ATT_CODING.EFAC_LINEAR:
                case ENUM_LEGACY_FILE_ATT_CODING.enumLINEAR_NONZERO:
                    adCoded = new double[] { LevelValue(lAtt, dValue) };
                    break;
                case ENUM_LEGACY_FILE_ATT_CODING.ENUM_LEGACY_FILE_ATT_CODING_QUADRATIC:
                    double dX = LevelValue(lAtt, dValue);
                    adCoded = new double[] { dX, dX * dX };
                    break;
                default:
                    // Part-worth and piecewise: one parameter a level (a breakpoint for piecewise).
                    adCoded = bByLevelValue ? Interpolate(lAtt, dValue) : OneHot(lNumLevels, dValue);
                    break;
            }
            if (!bIncluded)
            {
                Array.Clear(adCoded, 0, adCoded.Length);
            }
            return adCoded;
        }

        /// <summary>
        /// The level value for a level number (the price itself for the summed-price attribute).
        /// A level the .val file gives no value for counts as its number.
        /// </summary>
        private double LevelValue(int lAtt, double dValue)
        {
            if (lAtt == m_lSummedPriceIdx)
            {
                return dValue;
            }
            int lLevel = (int)Math.Round(dValue);
            CDoubleArray oValues = m_aoLevelValues[lAtt];
            return (lLevel >= 1 && oValues != null && lLevel <= oValues.Count) ? oValues[lLevel - 1] : lLevel;
        }

        private static double[] OneHot(int lNumLevels, double dLevel)
        {
            double[] adCoded = new double[lNumLevels];
            int lLevel = (int)Math.Round(dLevel);
            if (lLevel < 1 || lLevel > lNumLevels)
            {
                throw new Exception(string.Format("Level {0} is not a level of an attribute with {1} levels.", dLevel, lNumLevels));
            }
            adCoded[lLevel - 1] = 1.0;
            return adCoded;
        }

        /// <summary>
        /// Weights of the level values around x that reproduce x by linear interpolation; beyond the
        /// first or last value the nearest segment is extended.
        /// </summary>
        private double[] Interpolate(int lAtt, double dX)
        {
            List<double> oPoints = new List<double>(m_aoLevelValues[lAtt]);
            double[] adCoded = new double[m_alNumLevels[lAtt]];
            if (oPoints.Count != adCoded.Length)
            {
                throw new Exception(string.Format("Attribute {0} has {1} levels but {2} level values.", lAtt + 1, adCoded.Length, oPoints.Count));
            }
            if (oPoints.Count == 1)
            {
                adCoded[0] = 1.0;
                return adCoded;
            }

            int k = 0;
            while (k < oPoints.Count - 2 && !Between(dX, oPoints[k], oPoints[k + 1]))
            {
                k++;
            }
            // With the value before the first point, the first segment is extended.
            if (!Between(dX, oPoints[k], oPoints[k + 1]) && Math.Abs(dX - oPoints[0]) < Math.Abs(dX - oPoints[oPoints.Count - 1]))
            {
                k = 0;
            }
            double dSpan = oPoints[k + 1] - oPoints[k];
            double dRight = dSpan == 0.0 ? 0.0 : (dX - oPoints[k]) / dSpan;
            adCoded[k] = 1.0 - dRight;
            adCoded[k + 1] = dRight;
            return adCoded;
        }

        private static bool Between(double dX, double dA, double dB)
        {
            return (dX >= Math.Min(dA, dB)) && (dX <= Math.Max(dA, dB));
        }
    }
}
