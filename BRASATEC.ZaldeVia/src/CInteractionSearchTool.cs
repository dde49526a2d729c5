/*
 * Opens the interaction search tool for an exercise after checking the exercise with the custom
 * analysis settings that match its type. It passes the results of Clone, for both the exercise and
 * any analysis settings, to a CBC or ACBC dialog and starts it from the analysis dialog.
 */
using System;



namespace BRASATEC.ZaldeVia
{
    public class CInteractionSearchTool : IAnalyzer
    {
        #region IAnalyzer Members

        public void ComputeClicked(IExercise oExercise, IExerciseAna oExerciseAna, dlgAnalysis oAnalysisDlg)
        {
            string strMsg = "";
            // ACBC exercises are checked with ACBC_CUSTOM and every other type with CBC_CUSTOM; a
            // failed check throws with the message it returned.
            if (oExercise.VerifyForAnalysis((oExercise.AnalysisType == EExerciseType.Enum.ACBC) ? EAnalysisSettings.Enum.ACBC_CUSTOM : EAnalysisSettings.Enum.CBC_CUSTOM, oExerciseAna, ref strMsg) == false)
            {
                throw new Exception(strMsg);
            }
            IExercise oCloneExercise = (IExercise)oExercise.Clone();
            IExerciseAna clonedExerciseAna = null;
            // When no analysis settings are given, the dialog gets null for ExerciseAna.
            if (oExerciseAna != null)
            {
                clonedExerciseAna = oExerciseAna.Clone();
            }

            switch (oCloneExercise.AnalysisType)
            {
                case EExerciseType.Enum.CBC:
                    dlgCBCInteractionSearchTool dlgCBCInteractionSearchTool = new dlgCBCInteractionSearchTool();
                    dlgCBCInteractionSearchTool.Exercise = (CCbcExercise)oCloneExercise;
                    dlgCBCInteractionSearchTool.ExerciseAna = (CCbcExerciseAna)clonedExerciseAna;
                    dlgCBCInteractionSearchTool.BeginInteractionSearchTool(oAnalysisDlg);
                    break;
                case EExerciseType.Enum.ACBC:
                    dlgACBCInteractionSearchTool dlgACBCInteractionSearchTool = new dlgACBCInteractionSearchTool();
                    dlgACBCInteractionSearchTool.Exercise = (CAcbcExercise)oCloneExercise;
                    dlgACBCInteractionSearchTool.ExerciseAna = (CAcbcExerciseAna)clonedExerciseAna;
                    dlgACBCInteractionSearchTool.BeginInteractionSearchTool(oAnalysisDlg);
                    break;
                // For any type other than CBC or ACBC, no dialog opens and the method returns
                // without doing anything.
                default: break;
            }

        }

        #endregion
    }
}
