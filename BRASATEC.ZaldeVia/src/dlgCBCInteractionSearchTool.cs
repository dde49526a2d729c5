namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The CBC interaction search dialog; the significance level starts at the exercise's
    /// analysis setting (the Search Settings page).
    /// </summary>
    public class dlgCBCInteractionSearchTool : dlgInteractionSearchTool
    {
        private CCbcExerciseAna m_oExerciseAna;

        public dlgCBCInteractionSearchTool()
        {
            Text = "CBC Interaction Search Tool";
        }

        public CCbcExercise Exercise { get; set; }

        public CCbcExerciseAna ExerciseAna
        {
            get { return m_oExerciseAna; }
            set
            {
                m_oExerciseAna = value;
                if (value != null)
                    Confidence = value.ConfidenceInterval;
            }
        }

        protected override void RunSearch()
        {
            using (CCbcInteractionSearch oSearch = new CCbcInteractionSearch(this, Confidence))
            {
                oSearch.ComputeClicked(Exercise, ExerciseAna, AnalysisDlg);
            }
        }
    }
}
