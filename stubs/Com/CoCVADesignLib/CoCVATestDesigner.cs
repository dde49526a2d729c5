// Stands in for the CoCVATestDesigner coclass of the CVA design COM library (CoCVADesignLib): tests
// a CVA design by counting how often each level is shown (and, on request, each pair of levels of
// two attributes), and warns about levels that are never shown or versions of the wrong length.
// A version holds, task by task and concept by concept, one level number (0-based, -1 = attribute
// not shown) an attribute.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CoCVADesignLib
{
    public class CoCVATestDesigner
    {
        private int[] m_alNumLevels = new int[0];
        private string[] m_astrAttLabels = new string[0];
        private readonly Dictionary<int, string[]> m_oLevelLabels = new Dictionary<int, string[]>();
        private readonly List<int[]> m_oVersions = new List<int[]>();
        private int m_lNumVersions;
        private int m_lNumTasks;
        private ENUM_CVA_TASK_TYPE m_enumTaskType = ENUM_CVA_TASK_TYPE.CTT_INVALID;
        private int m_lSeed;
        private bool m_bImported;
        private bool m_bShowTwoWay;

        public void SetAttributeInfo(ref int[] alNumLevels)
        {
            m_alNumLevels = (int[])(alNumLevels ?? new int[0]).Clone();
        }

        public void SetAttributeLabels(ref string[] astrLabels)
        {
            m_astrAttLabels = (string[])(astrLabels ?? new string[0]).Clone();
        }

        public void SetLevelLabels(int lAtt, ref string[] astrLevelLabels)
        {
            m_oLevelLabels[lAtt] = (string[])(astrLevelLabels ?? new string[0]).Clone();
        }

        public void SetDesignParameters(int lNumVersions, int lNumTasks, ENUM_CVA_TASK_TYPE enumTaskType, int lSeed, bool bImported)
        {
            m_lNumVersions = lNumVersions;
            m_lNumTasks = lNumTasks;
            m_enumTaskType = enumTaskType;
            m_lSeed = lSeed;
            m_bImported = bImported;
        }

        public void SetShowTwoWayFrequencies(bool bShow)
        {
            m_bShowTwoWay = bShow;
        }

        public void AddVersion(ref int[] alVersion)
        {
            m_oVersions.Add((int[])(alVersion ?? new int[0]).Clone());
        }

        /// <summary>
        /// Forgets the versions added so far; the attributes and parameters stay.
        /// </summary>
        public void Reset()
        {
            m_oVersions.Clear();
        }

        /// <summary>
        /// Counts the design and returns the report (lines end in "\n"); warnings go to
        /// bstrWarnings. Returns null when the user cancels.
        /// </summary>
        public string TestDesign(IProgressWindow oProgress, ref string bstrWarnings)
        {
            int lNumAtts = m_alNumLevels.Length;
            int lConcepts = m_enumTaskType == ENUM_CVA_TASK_TYPE.CTT_SINGLE_CONCEPT ? 1 : 2;
            int lConceptsShown = 0;
            var warnings = new StringBuilder();
            long[][] aalCounts = m_alNumLevels.Select(n => new long[n]).ToArray();
            var oPairCounts = new Dictionary<Tuple<int, int, int, int>, long>();

            for (int v = 0; v < m_oVersions.Count; v++)
            {
                if (oProgress != null)
                {
                    if (oProgress.CheckCancel())
                    {
                        return null;
                    }
                    oProgress.SetStatus("Testing version " + (v + 1), (double)v / m_oVersions.Count);
                }
                int[] alVersion = m_oVersions[v];
                if (lNumAtts == 0 || alVersion.Length % lNumAtts != 0)
                {
                    warnings.Append("Version " + (v + 1) + " does not hold a whole number of concepts.\n");
                    continue;
                }
                if (m_lNumTasks > 0 && alVersion.Length != m_lNumTasks * lConcepts * lNumAtts)
                {
                    warnings.Append("Version " + (v + 1) + " has " + alVersion.Length / lNumAtts + " concepts; " + m_lNumTasks * lConcepts + " were expected.\n");
                }
                for (int c = 0; c < alVersion.Length / lNumAtts; c++)
                {
                    lConceptsShown++;
                    for (int a = 0; a < lNumAtts; a++)
                    {
                        int lLev = alVersion[c * lNumAtts + a];
                        if (lLev >= m_alNumLevels[a])
                        {
                            warnings.Append("Version " + (v + 1) + ", concept " + (c + 1) + ": level " + (lLev + 1) + " of " + AttLabel(a) + " does not exist.\n");
                            continue;
                        }
                        if (lLev < 0)
                        {
                            continue;
                        }
                        aalCounts[a][lLev]++;
                        if (!m_bShowTwoWay)
                        {
                            continue;
                        }
                        for (int b = a + 1; b < lNumAtts; b++)
                        {
                            int lLev2 = alVersion[c * lNumAtts + b];
                            if (lLev2 >= 0 && lLev2 < m_alNumLevels[b])
                            {
                                var oKey = Tuple.Create(a, lLev, b, lLev2);
                                long lCount;
                                oPairCounts.TryGetValue(oKey, out lCount);
                                oPairCounts[oKey] = lCount + 1;
                            }
                        }
                    }
                }
            }

            var report = new StringBuilder();
            report.Append("CVA Design Test\n\n");
            report.Append("Versions: " + m_oVersions.Count + (m_lNumVersions > 0 ? " (" + m_lNumVersions + " planned)" : "") + "\n");
            report.Append("Tasks per version: " + m_lNumTasks + "\n");
            report.Append("Task type: " + (lConcepts == 1 ? "single concept" : "pairwise") + "\n");
            report.Append("Design: " + (m_bImported ? "imported" : "generated with seed " + m_lSeed) + "\n");
            report.Append("Concepts shown: " + lConceptsShown + "\n\n");
            report.Append("One-way frequencies\n");
            for (int a = 0; a < lNumAtts; a++)
            {
                report.Append("\n" + AttLabel(a) + "\n");
                for (int l = 0; l < m_alNumLevels[a]; l++)
                {
                    report.Append("\t" + LevelLabel(a, l) + "\t" + aalCounts[a][l] + "\n");
                    if (aalCounts[a][l] == 0)
                    {
                        warnings.Append(AttLabel(a) + ", " + LevelLabel(a, l) + " is never shown.\n");
                    }
                }
            }
            if (m_bShowTwoWay)
            {
                report.Append("\nTwo-way frequencies\n");
                for (int a = 0; a < lNumAtts; a++)
                {
                    for (int b = a + 1; b < lNumAtts; b++)
                    {
                        report.Append("\n" + AttLabel(a) + " x " + AttLabel(b) + "\n");
                        for (int l = 0; l < m_alNumLevels[a]; l++)
                        {
                            report.Append("\t" + LevelLabel(a, l));
                            for (int m = 0; m < m_alNumLevels[b]; m++)
                            {
                                long lCount;
                                oPairCounts.TryGetValue(Tuple.Create(a, l, b, m), out lCount);
                                report.Append("\t" + lCount);
                            }
                            report.Append("\n");
                        }
                    }
                }
            }
            if (oProgress != null)
            {
                oProgress.SetStatus("Design test finished", 1.0);
                oProgress.SetFinalReport(report.ToString());
            }
            bstrWarnings = warnings.ToString();
            return report.ToString();
        }

        private string AttLabel(int lAtt)
        {
            return lAtt < m_astrAttLabels.Length && !string.IsNullOrEmpty(m_astrAttLabels[lAtt]) ? m_astrAttLabels[lAtt] : "Attribute " + (lAtt + 1);
        }

        private string LevelLabel(int lAtt, int lLevel)
        {
            string[] astrLabels;
            return m_oLevelLabels.TryGetValue(lAtt, out astrLabels) && lLevel < astrLabels.Length && !string.IsNullOrEmpty(astrLabels[lLevel])
                ? astrLabels[lLevel] : "Level " + (lLevel + 1);
        }
    }
}
