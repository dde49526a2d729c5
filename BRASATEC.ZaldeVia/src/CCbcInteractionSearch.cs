using System;
using System.Collections.Generic;
using System.Linq;
using BRASATEC.Analysis.ACBC;
using BRASATEC.Analysis.CBC;
using BRASATEC.Data.CBC;
using BRASATEC.Data.Conjoint;
using BRASATEC.ZaldeVia.Data;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The CBC interaction search: the respondents' tasks are read as for the CBC logit (None not
    /// estimated, best-worst tasks by their best choices), each task becomes a choice among its
    /// shown concepts, and every attribute pair is tried as an interaction in an aggregate logit
    /// against the main effects.
    /// </summary>
    public class CCbcInteractionSearch : CCbcAnalysis
    {
        private readonly IInteractionSearchProgress m_oProgress;
        private readonly double m_dConfidence;
        private List<Respondent> m_lstRespondents = new List<Respondent>();

        public CCbcInteractionSearch(IInteractionSearchProgress oProgress, double dConfidence)
        {
            m_oProgress = oProgress;
            m_dConfidence = dConfidence;
        }

        protected override string AnalysisType
        {
            get { return "interaction search"; }
        }

        protected override string EstimationType
        {
            get { return "search"; }
        }

        protected override bool IncludeWeight
        {
            get { return true; }
        }

        public override void ComputeClicked(IExercise oExercise, IExerciseAna oExerciseAna, dlgAnalysis oAnalysisDlg)
        {
            Initialize(oExercise, oExerciseAna, oAnalysisDlg);
            BestWorstBuildOptions enumBwOptions = m_oExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST
                ? BestWorstBuildOptions.ONLY_BEST : BestWorstBuildOptions.NO_BEST_WORST;

            try
            {
                m_oAnalysisDlg.ShowStatus = true;
                m_oAnalysisDlg.Status = "Verifying CBC Interaction Search Settings...";

                List<IQuestion> oConjointTasks = GetIncludedConjointTasks();
                CheckForNoTasks(oConjointTasks);
                CheckForFixedTasks(oConjointTasks);
                CCBCDesignFile oDesignFile = CheckAndLoadDesignFile(oConjointTasks);

                RespondentsDataView oData = GetDataTable(EAnalysisSettings.Enum.CBC_INTERACTION_SEARCH, oConjointTasks, oDesignFile, enumBwOptions, false, true);
                CheckAnswers(oData, oConjointTasks, enumBwOptions, false);
                List<CBCRespondent> oCbcRespondents = MakeRespondents(oConjointTasks, oData, oDesignFile, false, enumBwOptions);

                m_oAnalysisDlg.Status = "Preparing respondent data...";
                m_lstRespondents = new List<Respondent>(oCbcRespondents.Count);
                int iNumLevels = Enumerable.Range(0, m_oExerciseAna.AttributeInfo.AttributeCount).Sum(a => m_oExerciseAna.AttributeInfo.GetAttributeLevelCount(a));
                for (int i = 0; i < oCbcRespondents.Count; i++)
                {
                    double dWeight = 1.0;
                    if (m_oExerciseAna.WeightField != "")
                    {
                        // An empty weight cell gives weight 0, as in the logit.
                        dWeight = oData[i].IsEmpty(m_oExerciseAna.WeightField) ? 0 : Convert.ToDouble(oData[i][m_oExerciseAna.WeightField]);
                    }
                    Respondent oRespondent = ToChoiceRespondent(oCbcRespondents[i], dWeight, iNumLevels);
                    if (oRespondent.TaskCount > 0)
                        m_lstRespondents.Add(oRespondent);
                }
                if (m_lstRespondents.Count == 0)
                    throw new Exception("No respondents were included.  Please check your settings and/or data table.");

                // The pairs are added one at a time to the main-effects model, so the table starts
                // without the analysis's interactions.
                AttributeTable oAttTable = m_oExerciseAna.AttributeInfo.Clone();
                oAttTable.ReplaceBlankLevels();
                while (oAttTable.InteractionCount > 0)
                    oAttTable.RemoveInteraction(0);

                m_oAnalysisDlg.Status = "Searching...";
                InteractionSearch.Search(m_lstRespondents, oAttTable, new OmittedLevelOption[oAttTable.AttributeCount], -1, null, m_dConfidence, m_oProgress);
            }
            finally
            {
                m_oAnalysisDlg.ShowStatus = false;
            }
        }

        /// <summary>
        /// A CBC respondent as a choice-task respondent: concepts that show no level (the None
        /// concept) are left out, a discrete or best choice is 1 and every other concept 0,
        /// constant-sum points become shares; a task with no choice left is dropped. Every level
        /// counts as included.
        /// </summary>
        private static Respondent ToChoiceRespondent(CBCRespondent oCbcRespondent, double dWeight, int iNumLevels)
        {
            Respondent oRespondent = new Respondent
            {
                ID = oCbcRespondent.ID,
                Weight = dWeight,
                Demographics = oCbcRespondent.Demographics,
                IncludedLevels = Enumerable.Repeat(true, iNumLevels).ToArray()
            };

            foreach (ChoiceTask oTask in oCbcRespondent.Tasks)
            {
                if (oTask.Concepts == null || oTask.Responses == null)
                    continue;
                int[] aiShown = Enumerable.Range(0, oTask.NumConcepts)
                    .Where(c => Enumerable.Range(0, oTask.NumAttributes).Any(a => oTask[c, a] != 0)).ToArray();
                double[] adResponses = aiShown.Select(c => Math.Max(oTask.Responses[c], 0.0)).ToArray();
                double dSum = adResponses.Sum();
                if (dSum <= 0)
                    continue;

                Task oChoice = new Task
                {
                    Type = TaskType.Standard,
                    Concepts = new double[aiShown.Length, oTask.NumAttributes],
                    Responses = adResponses.Select(r => r / dSum).ToArray()
                };
                for (int c = 0; c < aiShown.Length; c++)
                    for (int a = 0; a < oTask.NumAttributes; a++)
                        oChoice[c, a] = oTask[aiShown[c], a];
                oRespondent.AddTask(oChoice);
            }
            return oRespondent;
        }

        public override void Dispose()
        {
            m_lstRespondents.Clear();
        }
    }
}
