/*
 * Maps attribute levels and pairwise attribute interactions to positions in one flat parameter
 * vector. The vector holds each attribute's main-effect parameters in attribute order, followed by
 * an interaction block for every listed pair, ordered by first attribute and then second. An
 * effects-coded attribute takes one parameter per level, a linear or linear-nonzero one takes a
 * single parameter, and any other coding takes none. SetAttributeInfo must be called first. It
 * resets the caches of starting offsets, which GetIndex and GetInteractionIndex then fill on
 * demand, with -1 meaning not yet computed.
 */
using CoLegacyFileLib;

namespace BRASATEC.ZaldeVia
{
    public class CUtilityIndexHelper
    {
        int m_lNumAttributes;
        int[] m_alNumLevels;
        int[] m_alInteractions;
        ENUM_LEGACY_FILE_ATT_CODING[] m_aenumAttCodings;

        /// <summary>
        /// Cached starting offsets: one per attribute for main effects, and one per ordered
        /// attribute pair for interaction blocks.
        /// </summary>
        int[] m_alAttIndices;
        int m_lInteractionStartingIdx;
        int[,] m_aalInteractionAttIndices;

        /// <summary>
        /// The arrays are kept by reference rather than copied. alInteractions is read as
        /// consecutive pairs of attribute indices.
        /// </summary>
        public void SetAttributeInfo(int lNumAttributes, int[] alNumLevels, ENUM_LEGACY_FILE_ATT_CODING[] aenumAttCodings, int[] alInteractions)
        {
            m_lNumAttributes = lNumAttributes;
            m_alNumLevels = alNumLevels;
            m_alInteractions = alInteractions;
            m_aenumAttCodings = aenumAttCodings;

            m_alAttIndices = new int[m_lNumAttributes];
            m_aalInteractionAttIndices = new int[m_lNumAttributes, m_lNumAttributes];
            for (int lAtt1 = 0; lAtt1 <= (m_lNumAttributes - 1); lAtt1++)
            {
                m_alAttIndices[lAtt1] = -1;
                for (int lAtt2 = 0; lAtt2 <= (m_lNumAttributes - 1); lAtt2++)
                {
                    m_aalInteractionAttIndices[lAtt1, lAtt2] = -1;
                }
            }

            // Interactions start right after all main effects. With codings effects (3 levels),
            // linear and effects (2 levels), the counts are 3, 1 and 2, so the first interaction
            // parameter is at 6.
            m_lInteractionStartingIdx = 0;
            for (int lAtt = 0; lAtt <= (m_lNumAttributes - 1); lAtt++)
            {
                m_lInteractionStartingIdx += GetNumParameters(lAtt);
            }
        }

        /// <summary>
        /// In the same example, attribute 1 starts at 3 and attribute 2 at 4, so attribute 2 level
        /// 1 is index 5. A linear attribute returns its single index whatever the level, and an
        /// attribute with any other coding returns -1.
        /// </summary>
        public int GetIndex(int lAttIdx, int lLevIdx)
        {
            if (m_alAttIndices[lAttIdx] == -1)
            {
                m_alAttIndices[lAttIdx] = 0;
                for (int i = 0; i <= (lAttIdx - 1); i++)
                {
                    m_alAttIndices[lAttIdx] += GetNumParameters(i);
                }
            }

            if (m_aenumAttCodings[lAttIdx] == ENUM_LEGACY_FILE_ATT_CODING.enumEFFECTS)
            {
                return m_alAttIndices[lAttIdx] + lLevIdx;
            }
            else if (m_aenumAttCodings[lAttIdx] == ENUM_LEGACY_FILE_ATT_CODING.enumLINEAR ||
                    m_aenumAttCodings[lAttIdx] == ENUM_LEGACY_FILE_ATT_CODING.enumLINEAR_NONZERO)
            {
                return m_alAttIndices[lAttIdx];
            }

            return -1;
        }

        public double GetInteractionIndex(int lAttIdx1, int lLevIdx1, int lAttIdx2, int lLevIdx2)
        {
            int lInteractionStartingIdx = 0;

            // Pairs are normalised so the lower attribute comes first; the cache and the row-major
            // level layout below depend on that order.
            if (lAttIdx1 > lAttIdx2)
            {
                return GetInteractionIndex(lAttIdx2, lLevIdx2, lAttIdx1, lLevIdx1);
            }

            // The offset adds the blocks of every listed pair whose first attribute is lower, then
            // the blocks of pairs (lAttIdx1, j) with j below lAttIdx2. Example with pairs {0,2}
            // and {1,2} listed: pair (0,2) starts at 6 and occupies 3×2 = 6 slots, so pair (1,2)
            // starts at 12.
            if (m_aalInteractionAttIndices[lAttIdx1, lAttIdx2] == -1)
            {
                lInteractionStartingIdx = m_lInteractionStartingIdx;
                for (int i = 0; i <= (lAttIdx1 - 1); i++)
                {
                    for (int j = i + 1; j <= (m_lNumAttributes - 1); j++)
                    {
                        if (DoesInteractionExist(i, j))
                        {
                            lInteractionStartingIdx += GetNumInteractionParameters(i, j);
                        }
                    }
                }
                for (int j = lAttIdx1 + 1; j <= (lAttIdx2 - 1); j++)
                {
                    if (DoesInteractionExist(lAttIdx1, j))
                    {
                        lInteractionStartingIdx += GetNumInteractionParameters(lAttIdx1, j);
                    }
                }
                m_aalInteractionAttIndices[lAttIdx1, lAttIdx2] = lInteractionStartingIdx;
            }

            // Within a block, a single-parameter attribute adds no level offset. For two
            // multi-parameter attributes, levels are laid out row-major; for example, pair (0,2)
            // with levels 2 and 1 gives 6 + 2×2 + 1 = 11.
            if (GetNumParameters(lAttIdx1) == 1 && GetNumParameters(lAttIdx2) == 1)
            {
                return m_aalInteractionAttIndices[lAttIdx1, lAttIdx2];
            }
            else if (GetNumParameters(lAttIdx1) == 1)
            {
                return m_aalInteractionAttIndices[lAttIdx1, lAttIdx2] + lLevIdx2;
            }
            else if (GetNumParameters(lAttIdx2) == 1)
            {
                return m_aalInteractionAttIndices[lAttIdx1, lAttIdx2] + lLevIdx1;
            }
            else
            {
                return m_aalInteractionAttIndices[lAttIdx1, lAttIdx2] + (lLevIdx1 * GetNumParameters(lAttIdx2)) + lLevIdx2;
            }
        }

        /// <summary>
        /// Matches a pair in either order. The array is scanned two entries at a time, so it must
        /// hold an even number of entries.
        /// </summary>
        private bool DoesInteractionExist(int lAttIdx1, int lAttIdx2)
        {
            for (int i = m_alInteractions.GetLowerBound(0); i <= m_alInteractions.GetUpperBound(0); i += 2)
            {
                if (m_alInteractions[i] == lAttIdx1 && m_alInteractions[i + 1] == lAttIdx2)
                {
                    return true;
                }
                else if (m_alInteractions[i] == lAttIdx2 && m_alInteractions[i + 1] == lAttIdx1)
                {
                    return true;
                }
            }

            return false;
        }

        private int GetNumInteractionParameters(int lAttIdx1, int lAttIdx2)
        {
            return GetNumParameters(lAttIdx1) * GetNumParameters(lAttIdx2);
        }

        /// <summary>
        /// An unrecognised coding yields 0, so such an attribute occupies no slots in main effects
        /// or interactions.
        /// </summary>
        private int GetNumParameters(int lAttIdx)
        {
            if (m_aenumAttCodings[lAttIdx] == ENUM_LEGACY_FILE_ATT_CODING.enumEFFECTS)
            {
                return m_alNumLevels[lAttIdx];
            }
            else if (m_aenumAttCodings[lAttIdx] == ENUM_LEGACY_FILE_ATT_CODING.enumLINEAR ||
                     m_aenumAttCodings[lAttIdx] == ENUM_LEGACY_FILE_ATT_CODING.enumLINEAR_NONZERO)
            {
                return 1;
            }

            return 0;
        }

    }
}
