/*
 * Builds prior covariance matrices for model parameters under several codings. Effects and the
 * attribute-based Dummy overload walk the attributes in order, advancing a running parameter index
 * by each attribute's parameter count. Only Effects also fills blocks for attribute interactions
 * and for the optional none parameter. The group-size Dummy overload works from explicit group
 * sizes, and MaxDiff fills every entry with priorvariance and doubles the diagonal. Every matrix
 * built here is symmetric.
 */
using System;
using System.Collections.Generic;
using BRASATEC.Data;
using BRASATEC.Data.Conjoint;
using DC = BRASATEC.Data.Conjoint;
using System.Linq;

namespace BRASATEC.Analysis.HB
{
    public static class PriorCovarianceMatrix
    {
        public static double[][] Effects(
            double priorvariance,
            IAttributeInfo attinfo,
            bool includenone)
        {
            // Sizes the matrix; the index walk below must end on this same count.
            int iParCount = attinfo.GetCodedParameterCount(VariableCodingMethod.Effects, false, includenone);

            var ada = CollectionExtensions.AllocateMatrix<double>(iParCount);

            int iParIndex = 0;
            for (int attIndex = 0; attIndex < attinfo.AttributeCount; ++attIndex)
                switch (attinfo.GetAttributeCodingMethod(attIndex))
                {
                    // Single-parameter attributes get priorvariance on their one diagonal entry.
                    case DC.AttributeCodingMethod.Piecewise:
                    case DC.AttributeCodingMethod.LinearKnown:
                    case DC.AttributeCodingMethod.QuadraticKnown:
                        ada[iParIndex][iParIndex] = priorvariance;
                        ++iParIndex;
                        break;
                    // LinearSimple gets levels minus one independent diagonal entries.
                    case DC.AttributeCodingMethod.LinearSimple:
                        for (int i = 0; i < (attinfo.GetAttributeLevelCount(attIndex) - 1); ++i)
                        {
                            ada[iParIndex][iParIndex] = priorvariance;
                            ++iParIndex;
                        }
                        break;
                    // For n levels: n-1 parameters, diagonal (n-1)v/n, off-diagonal -v/n; with n =
                    // 4 and v = 2 that is 1.5 and -0.5. Coding methods not listed add no entries
                    // and don't advance iParIndex.
                    case DC.AttributeCodingMethod.Full:
                        int iFullLevelCount = attinfo.GetAttributeLevelCount(attIndex);
                        for (int i = 0; i < iFullLevelCount - 1; ++i)
                            for (int j = i; j < iFullLevelCount - 1; ++j)
                                if (i == j)
                                    ada[iParIndex + i][iParIndex + j] = (iFullLevelCount - 1) * priorvariance / iFullLevelCount;
                                else
                                {
                                    ada[iParIndex + i][iParIndex + j] = -1 * priorvariance / iFullLevelCount;
                                    ada[iParIndex + j][iParIndex + i] = ada[iParIndex + i][iParIndex + j];
                                }
                        iParIndex += iFullLevelCount - 1;
                        break;
                }

            // Interactions
            for (int i = 0; i < attinfo.AttributeCount - 1; ++i)
                for (int j = i + 1; j < attinfo.AttributeCount; ++j)
                    if (attinfo.DoesInteractionExist(i, j))
                    {
                        int iIAttParCount = attinfo.GetCodedParameterCount(i, VariableCodingMethod.Effects, false);
                        int jIAttParCount = attinfo.GetCodedParameterCount(j, VariableCodingMethod.Effects, false);
                        int iInteractionCount = iIAttParCount * jIAttParCount;

                        // These act as level counts a and b: parameters plus one, never below 2;
                        // the block has (a-1)(b-1) rows.
                        int numActualParams = Math.Max(2, iIAttParCount + 1);
                        int numJParams = Math.Max(2, jIAttParCount + 1);

                        double val = priorvariance / iInteractionCount;

                        // for each attribute-i parameter
                        for (int iParmI = 0; iParmI < numActualParams - 1; iParmI++)
                        {
                            // for each attribute-j parameter
                            for (int jParmI = 0; jParmI < numJParams - 1; jParmI++)
                            {
                                // The j parameter varies fastest; with b-1 = 2, (iParmI 1, jParmI
                                // 0) sits 2 rows into the block.
                                int indexI = iParIndex + (numJParams - 1) * iParmI + jParmI;
                                // for each other attribute-i parameter
                                for (int iParmJ = 0; iParmJ < numActualParams - 1; iParmJ++)
                                    // for each other attribute-j parameter
                                    for (int jParmJ = 0; jParmJ < numJParams - 1; jParmJ++)
                                    {
                                        int indexJ = iParIndex + (numJParams - 1) * iParmJ + jParmJ;
                                        // On the diagonal the value is (a-1)(b-1) times val. For
                                        // two 3-level attributes with 2 parameters each: val =
                                        // v/4, and the diagonal is v.
                                        if (indexI == indexJ)
                                            ada[indexI][indexJ] = (numActualParams - 1) * (numJParams - 1) * val;
                                        else
                                        {
                                            // For two 3-level attributes (val = v/4): entries
                                            // differing on both attributes get v/4, and entries
                                            // sharing one index get -2·v/4 = -v/2.
                                            if (iParmI != iParmJ && jParmI != jParmJ)
                                                // different on both attributes
                                                ada[indexI][indexJ] = val;
                                            else if (jParmI != jParmJ)
                                                // same on i but different on j
                                                ada[indexI][indexJ] = -1 * ((numActualParams - 1) * val);
                                            else if (iParmI != iParmJ)
                                                // same on j but different on i
                                                ada[indexI][indexJ] = -1 * ((numJParams - 1) * val);
                                            ada[indexJ][indexI] = ada[indexI][indexJ];

                                        }
                                    }
                            }
                        }
                        // Advances past this interaction block so the next block, or none, starts
                        // right after it.
                        iParIndex += (numActualParams - 1) * (numJParams - 1);
                    }

            // None
            if (includenone)
                ada[iParIndex][iParIndex] = priorvariance;

            return ada;
        }

        public static double[][] Dummy(
           double priorvariance,
           IAttributeInfo attinfo,
           bool includenone)
        {
            int iParCount = attinfo.GetCodedParameterCount(VariableCodingMethod.Dummy, false, includenone);

            var ada = CollectionExtensions.AllocateMatrix<double>(iParCount);
            // Every parameter, including none and any interaction terms, starts with variance
            // priorvariance.
            for (int i = iParCount - 1; i >= 0; --i)
                ada[i][i] = priorvariance;

            // Full blocks are rewritten only when there are no interactions; otherwise the matrix
            // stays diagonal.
            if (attinfo.InteractionCount == 0)
            {
                int iParIndex = 0;
                for (int i = 0; i < attinfo.AttributeCount; ++i)
                    switch (attinfo.GetAttributeCodingMethod(i))
                    {
                        case DC.AttributeCodingMethod.Piecewise:
                        case DC.AttributeCodingMethod.LinearKnown:
                        case DC.AttributeCodingMethod.QuadraticKnown:
                            // These attributes keep the plain diagonal and only advance the index.
                            ++iParIndex;
                            break;
                        case DC.AttributeCodingMethod.LinearSimple:
                            iParIndex += attinfo.GetAttributeLevelCount(i) - 1;
                            break;
                        case DC.AttributeCodingMethod.Full:
                            {
                                // Full blocks become 2v on the diagonal and v off it, e.g. [[2v,
                                // v], [v, 2v]] for 3 levels.
                                int iFullLevelCount = attinfo.GetAttributeLevelCount(i);
                                for (int iLevel = 0; iLevel < iFullLevelCount - 1; ++iLevel)
                                    for (int iRemainingLevel = iLevel; iRemainingLevel < iFullLevelCount - 1; ++iRemainingLevel)
                                        if (iLevel == iRemainingLevel)
                                            ada[iParIndex + iLevel][iParIndex + iRemainingLevel] = priorvariance * 2;
                                        else
                                        {
                                            ada[iParIndex + iLevel][iParIndex + iRemainingLevel] = priorvariance;
                                            ada[iParIndex + iRemainingLevel][iParIndex + iLevel]
                                                = ada[iParIndex + iLevel][iParIndex + iRemainingLevel];
                                        }
                                iParIndex += iFullLevelCount - 1;
                                break;
                            }
                    }
            }

            return ada;
        }

        public static double[][] Dummy(
            double priorvariance,
            int[] variablegroupsizes)
        {
            // Group sizes {3, 1} give a 4x4 matrix: a 3x3 block with 2v/v, then a single v.
            int varcount = variablegroupsizes.Sum();
            var covariances = CollectionExtensions.AllocateMatrix<double>(varcount);

            int varindex = 0;
            for (int i = 0; i < variablegroupsizes.Length; i++)
            {
                // Only groups larger than one get the coupled block; any other size writes one
                // diagonal entry and advances by one.
                if (variablegroupsizes[i] > 1)
                {
                    for (int j = 0; j < variablegroupsizes[i]; j++)
                        for (int k = j; k < variablegroupsizes[i]; k++)
                            if (j == k)
                                covariances[varindex + j][varindex + k] = priorvariance * 2;
                            else
                            {
                                covariances[varindex + j][varindex + k] = priorvariance;
                                covariances[varindex + k][varindex + j] = covariances[varindex + j][varindex + k];
                            }

                    varindex += variablegroupsizes[i];
                }
                else
                {
                    covariances[varindex][varindex] = priorvariance;
                    varindex++;
                }
            }

            return covariances;
        }

        public static double[][] MaxDiff(
            double priorvariance,
            int varcount)
        {
            var covariances = CollectionExtensions.AllocateMatrix<double>(varcount);
            // Every entry starts at priorvariance and the diagonal is then doubled; 3 items with v
            // = 1 give 2 on the diagonal and 1 elsewhere.
            covariances.Initialize(priorvariance);
            for (int i = 0; i < varcount; i++)
                covariances[i][i] *= 2;
            return covariances;
        }
    }
}
