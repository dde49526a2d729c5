using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.Analysis.MaxDiff
{
    /// <summary>
    /// Codes MaxDiff respondents as choice tasks for logit: a best answer is a choice among the
    /// items of the set (item rows +1 on the item's parameter), a worst answer a choice among the
    /// remaining items with the rows negated. With an anchor the anchor is an alternative whose
    /// row is all zero: "none important" makes it best of the set, "all important" worst of the
    /// set, "some important" puts it below the best and above the worst item, and each direct
    /// anchor answer is a choice between the item and the anchor.
    /// </summary>
    public class Build
    {
        private int iNumItems;
        private int iNumParameters;
        private AnchorMethod eAnchor;
        private MaxDiffIncludedResponses eIncluded;

        private int iRespondents;
        private int iBestAnswers;
        private int iWorstAnswers;
        private int iDirectAnchorAnswers;
        private Dictionary<DualAnchorResponse, int> dicIndirectAnchorAnswers = new Dictionary<DualAnchorResponse, int>();

        private Build()
        {
        }

        public static Build Create(int numitems, AnchorMethod anchor, MaxDiffIncludedResponses included)
        {
            return new Build
            {
                iNumItems = numitems,
                iNumParameters = ConstraintCoder.ParameterCount(numitems, anchor),
                eAnchor = anchor,
                eIncluded = included
            };
        }

        public int NumParameters
        {
            get { return iNumParameters; }
        }

        public BuildRespondent Code(Respondent resp)
        {
            List<BuildRespondent.Task> lstTasks = new List<BuildRespondent.Task>();
            bool bIndirect = eAnchor == AnchorMethod.Indirect || eAnchor == AnchorMethod.DirectOrIndirect;
            bool bDirect = eAnchor == AnchorMethod.Direct || eAnchor == AnchorMethod.DirectOrIndirect;
            bool bBest = eIncluded != MaxDiffIncludedResponses.Worst;
            bool bWorst = eIncluded != MaxDiffIncludedResponses.Best;

            foreach (Task t in resp.Tasks ?? new Task[0])
            {
                int[] aiItems = t.Items ?? new int[0];
                bool bHasBest = bBest && t.Best >= 0 && aiItems.Contains(t.Best);
                bool bHasWorst = bWorst && t.Worst >= 0 && aiItems.Contains(t.Worst) && t.Worst != t.Best;

                if (bHasBest)
                    iBestAnswers++;
                if (bHasWorst)
                    iWorstAnswers++;

                if (bHasBest)
                    lstTasks.Add(CodeChoice(aiItems, 1.0, false, t.Best));
                if (bHasWorst)
                    lstTasks.Add(CodeChoice(bHasBest ? aiItems.Where(i => i != t.Best).ToArray() : aiItems, -1.0, false, t.Worst));

                if (bIndirect)
                {
                    int iCount;
                    dicIndirectAnchorAnswers.TryGetValue(t.AnchorResponse, out iCount);
                    dicIndirectAnchorAnswers[t.AnchorResponse] = iCount + 1;
                    switch (t.AnchorResponse)
                    {
                        case DualAnchorResponse.NoneOfTheseWereImportant:
                            lstTasks.Add(CodeChoice(aiItems, 1.0, true, -1));
                            break;
                        case DualAnchorResponse.AllOfTheseWereImportant:
                            lstTasks.Add(CodeChoice(aiItems, -1.0, true, -1));
                            break;
                        case DualAnchorResponse.SomeOfTheseWereImportant:
                            if (t.Best >= 0)
                                lstTasks.Add(CodeChoice(new[] { t.Best }, 1.0, true, t.Best));
                            if (t.Worst >= 0)
                                lstTasks.Add(CodeChoice(new[] { t.Worst }, 1.0, true, -1));
                            break;
                    }
                }
            }

            if (bDirect && resp.ItemAnchorResponses != null)
            {
                for (int i = 0; i < resp.ItemAnchorResponses.Length && i < iNumItems; i++)
                {
                    if (resp.ItemAnchorResponses[i] != BinaryAnchorResponse.Empty)
                        iDirectAnchorAnswers++;
                    if (resp.ItemAnchorResponses[i] == BinaryAnchorResponse.Include)
                        lstTasks.Add(CodeChoice(new[] { i }, 1.0, true, i));
                    else if (resp.ItemAnchorResponses[i] == BinaryAnchorResponse.NotInclude)
                        lstTasks.Add(CodeChoice(new[] { i }, 1.0, true, -1));
                }
            }

            iRespondents++;
            return new BuildRespondent
            {
                ID = resp.ID,
                Weight = resp.Weight,
                Demographics = resp.Demographics,
                Tasks = lstTasks.ToArray()
            };
        }

        /// <summary>
        /// Writes what the respondents coded so far contributed, on a new "Build Report" tab:
        /// counts of respondents, best and worst answers, and anchor answers by kind (labelled
        /// from anchortext).
        /// </summary>
        public void GetBuildReport(IReportGrid grid, IDictionary<DualAnchorResponse, string> anchortext)
        {
            grid.AddTab("Build Report");
            WriteRow(grid, "Items", iNumItems);
            WriteRow(grid, "Anchoring", eAnchor);
            WriteRow(grid, "Responses included", eIncluded);
            WriteRow(grid, "Parameters", iNumParameters);
            grid.LineFeed(1);
            WriteRow(grid, "Respondents", iRespondents);
            WriteRow(grid, "Best answers", iBestAnswers);
            WriteRow(grid, "Worst answers", iWorstAnswers);
            if (eAnchor == AnchorMethod.Direct || eAnchor == AnchorMethod.DirectOrIndirect)
                WriteRow(grid, "Direct anchor answers", iDirectAnchorAnswers);
            if (eAnchor == AnchorMethod.Indirect || eAnchor == AnchorMethod.DirectOrIndirect)
                foreach (KeyValuePair<DualAnchorResponse, int> kv in dicIndirectAnchorAnswers.OrderBy(k => k.Key))
                {
                    string strLabel;
                    if (anchortext == null || !anchortext.TryGetValue(kv.Key, out strLabel))
                        strLabel = kv.Key.ToString();
                    WriteRow(grid, "Anchor answer: " + strLabel, kv.Value);
                }
        }

        private static void WriteRow(IReportGrid grid, string strLabel, object value)
        {
            grid.Write(strLabel, StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.AutoFitWidth);
            grid.Write(value, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.AutoFitWidth);
            grid.LineFeed(1);
        }

        /// <summary>
        /// One choice among the items (rows dSign on the item's parameter) and, with bAnchor, the
        /// anchor as a last alternative (row of zeros). iChosen is the chosen item, -1 the anchor.
        /// </summary>
        private BuildRespondent.Task CodeChoice(int[] aiItems, double dSign, bool bAnchor, int iChosen)
        {
            int iRows = aiItems.Length + (bAnchor ? 1 : 0);
            double[][] x = CollectionExtensions.AllocateMatrix<double>(iRows, iNumParameters);
            double[] y = new double[iRows];
            for (int r = 0; r < aiItems.Length; r++)
            {
                int p = ConstraintCoder.ParameterIndex(aiItems[r], iNumItems, eAnchor);
                if (p >= 0)
                    x[r][p] = dSign;
                if (aiItems[r] == iChosen)
                    y[r] = 1.0;
            }
            if (bAnchor && iChosen < 0)
                y[iRows - 1] = 1.0;

            return new BuildRespondent.Task { Type = TaskType.Standard, X = x, Y = y };
        }
    }
}
