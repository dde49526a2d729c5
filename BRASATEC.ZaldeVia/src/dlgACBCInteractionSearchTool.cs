using BRASATEC.Analysis.ACBC;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The ACBC interaction search: the respondents are prepared as for the ACBC build, then every
    /// attribute pair is tried as an interaction in an aggregate logit against the main effects.
    /// </summary>
    public class dlgACBCInteractionSearchTool : dlgInteractionSearchTool
    {
        public dlgACBCInteractionSearchTool()
        {
            Text = "ACBC Interaction Search Tool";
        }

        public CAcbcExercise Exercise { get; set; }

        public CAcbcExerciseAna ExerciseAna { get; set; }

        protected override void RunSearch()
        {
            Exercise.Analysis = ExerciseAna;
            CAcbcBuild oBuild = new CAcbcBuild();
            oBuild.Build(EAnalysisSettings.Enum.ACBC_INTERACTION_SEARCH, Exercise, ExerciseAna, null, AnalysisDlg);

            // No individual utilities: every model is estimated from the respondents' tasks.
            InteractionSearch.Search(oBuild.Respondents, oBuild.SearchAttributeTable, oBuild.SearchOmittedLevels,
                                     oBuild.SearchSummedAttribute, null, Confidence, this);
        }
    }
}
