using System.Collections.Generic;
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
                    lstTasks.Add(CodeChoice(aiItems, 1.0, false, t.Best));
                if (bHasWorst)
                    lstTasks.Add(CodeChoice(bHasBest ? aiItems.Where(i => i != t.Best).ToArray() : aiItems, -1.0, false, t.Worst));

                if (bIndirect)
                {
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
                    if (resp.ItemAnchorResponses[i] == BinaryAnchorResponse.Include)
                        lstTasks.Add(CodeChoice(new[] { i }, 1.0, true, i));
                    else if (resp.ItemAnchorResponses[i] == BinaryAnchorResponse.NotInclude)
                        lstTasks.Add(CodeChoice(new[] { i }, 1.0, true, -1));
                }
            }

            return new BuildRespondent
            {
                ID = resp.ID,
                Weight = resp.Weight,
                Demographics = resp.Demographics,
                Tasks = lstTasks.ToArray()
            };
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
