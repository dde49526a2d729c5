using System;
using System.Collections.Generic;
using System.Linq;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Makes CVA tasks at random for a demo/preview design: each concept gets one level of every
    /// attribute (level numbers are 0-based), and a task is drawn again while it breaks a
    /// prohibition, has too few or too many null levels in a concept, shows two equal concepts, or
    /// (when asked) is obvious: one concept is at least as good on every attribute with an a
    /// priori order and equal on the others.
    /// </summary>
    public class CCVADesignerPreview : IAttInfoUser
    {
        private const int MaxDraws = 10000;

        private readonly Random m_oRandom;
        private int[] m_alNumLevs = new int[0];
        private string[] m_astrAttLabels = new string[0];
        private EAprioriRanking.Enum[] m_aenumRankings = new EAprioriRanking.Enum[0];
        private readonly List<int[][]> m_oProhibitions = new List<int[][]>();
        private int[] m_alNullLevs = new int[0];
        private int m_lMinNullLevels;
        private int m_lMaxNullLevels = int.MaxValue;

        public CCVADesignerPreview()
            : this(new Random())
        {
        }

        protected CCVADesignerPreview(Random oRandom)
        {
            m_oRandom = oRandom;
        }

        public void SetAttributeInfo(ref int[] alNumLevs, EAprioriRanking.Enum[] aenumAPrioriRanking)
        {
            m_alNumLevs = (int[])alNumLevs.Clone();
            m_aenumRankings = (EAprioriRanking.Enum[])aenumAPrioriRanking.Clone();
        }

        /// <summary>The attribute labels name the attributes when no valid task can be drawn.</summary>
        public void SetAttributeLabels(ref string[] astrLabels)
        {
            m_astrAttLabels = (string[])astrLabels.Clone();
        }

        /// <summary>Level texts play no part in drawing tasks; the level counts come from SetAttributeInfo.</summary>
        public void SetLevelLabels(int lAtt, ref string[] astrLevelText)
        {
            m_alNumLevs[lAtt] = astrLevelText.Length;
        }

        /// <summary>
        /// Prohibits levels shown together: alConceptLevs holds (attribute, level) pairs, 0-based,
        /// lNumAtts pairs a concept for lNumConcepts concepts. One concept: these levels may not be
        /// in one concept; several: the task's concepts may not show them side by side.
        /// </summary>
        public void AddProhibition(int lNumAtts, int lNumConcepts, ref int[] alConceptLevs)
        {
            var aalConcepts = new int[lNumConcepts][];
            for (int c = 0; c < lNumConcepts; c++)
            {
                aalConcepts[c] = alConceptLevs.Skip(c * lNumAtts * 2).Take(lNumAtts * 2).ToArray();
            }
            m_oProhibitions.Add(aalConcepts);
        }

        /// <summary>
        /// The null levels, as (attribute, level) pairs 0-based, and how many of them a concept
        /// must show at least and at most.
        /// </summary>
        public void AddNullLevelProhibitions(int lMinAllowed, int lMaxAllowed, ref int[] alAttLevs)
        {
            m_lMinNullLevels = lMinAllowed;
            m_lMaxNullLevels = lMaxAllowed;
            m_alNullLevs = (int[])alAttLevs.Clone();
        }

        /// <summary>
        /// Draws one task: alDesign gets, concept by concept, the level number of each attribute.
        /// </summary>
        public void CreateTask(ECvaWebTaskType.Enum enumTaskType, bool bThrowOutObviousTasks, ref int[] alDesign)
        {
            int lConcepts = enumTaskType == ECvaWebTaskType.Enum.SINGLE ? 1 : 2;
            int lAtts = m_alNumLevs.Length;
            for (int lDraw = 0; lDraw < MaxDraws; lDraw++)
            {
                var alTask = new int[lConcepts * lAtts];
                for (int i = 0; i < alTask.Length; i++)
                {
                    alTask[i] = m_oRandom.Next(m_alNumLevs[i % lAtts]);
                }
                if (IsValid(alTask, lConcepts, lAtts) && !(bThrowOutObviousTasks && lConcepts == 2 && IsObvious(alTask, lAtts)))
                {
                    alDesign = alTask;
                    return;
                }
            }
            throw new Exception("No CVA task of the attributes " + string.Join(", ", m_astrAttLabels) + " satisfies the prohibitions and null level settings.");
        }

        private bool IsValid(int[] alTask, int lConcepts, int lAtts)
        {
            for (int c = 0; c < lConcepts; c++)
            {
                int lNulls = 0;
                for (int i = 0; i < m_alNullLevs.Length; i += 2)
                {
                    if (alTask[c * lAtts + m_alNullLevs[i]] == m_alNullLevs[i + 1])
                    {
                        lNulls++;
                    }
                }
                if (m_alNullLevs.Length > 0 && (lNulls < m_lMinNullLevels || lNulls > m_lMaxNullLevels))
                {
                    return false;
                }
            }
            if (lConcepts == 2 && Enumerable.Range(0, lAtts).All(a => alTask[a] == alTask[lAtts + a]))
            {
                return false;
            }
            foreach (int[][] aalProhibition in m_oProhibitions)
            {
                if (aalProhibition.Length == 1)
                {
                    for (int c = 0; c < lConcepts; c++)
                    {
                        if (Shows(alTask, c, lAtts, aalProhibition[0]))
                        {
                            return false;
                        }
                    }
                }
                else if (aalProhibition.Length == lConcepts
                         && (Enumerable.Range(0, lConcepts).All(c => Shows(alTask, c, lAtts, aalProhibition[c]))
                             || Enumerable.Range(0, lConcepts).All(c => Shows(alTask, lConcepts - 1 - c, lAtts, aalProhibition[c]))))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool Shows(int[] alTask, int lConcept, int lAtts, int[] alAttLevs)
        {
            for (int i = 0; i < alAttLevs.Length; i += 2)
            {
                if (alTask[lConcept * lAtts + alAttLevs[i]] != alAttLevs[i + 1])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when one concept is at least as good as the other on every ranked attribute and
        /// equal on every unranked one. Best to worst means a lower level number is better.
        /// </summary>
        private bool IsObvious(int[] alTask, int lAtts)
        {
            bool bFirstNotWorse = true;
            bool bSecondNotWorse = true;
            for (int a = 0; a < lAtts; a++)
            {
                int lFirst = alTask[a];
                int lSecond = alTask[lAtts + a];
                switch (m_aenumRankings[a])
                {
                    case EAprioriRanking.Enum.BEST_TO_WORST:
                        bFirstNotWorse &= lFirst <= lSecond;
                        bSecondNotWorse &= lSecond <= lFirst;
                        break;
                    case EAprioriRanking.Enum.WORST_TO_BEST:
                        bFirstNotWorse &= lFirst >= lSecond;
                        bSecondNotWorse &= lSecond >= lFirst;
                        break;
                    default:
                        if (lFirst != lSecond)
                        {
                            return false;
                        }
                        break;
                }
            }
            return bFirstNotWorse || bSecondNotWorse;
        }
    }
}
