using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The CBC exercise screen's checks of the design fields (the field's own limits, set by its
    /// MaxLength), the check that asks before a changed design makes the design file out of date,
    /// and the Rename and Preview buttons.
    /// </summary>
    public partial class frmCBC
    {
        #region Design Checks

        private bool VerifyNumRTasks()
        {
            return ctlNumRTasks.VerifyBetween(lblNumRTasks.Text, 0, 999);
        }

        private bool VerifyNumFTasks()
        {
            return ctlNumFTasks.VerifyBetween(lblNumFTasks.Text, 0, 999);
        }

        private bool VerifyConceptsPerTask()
        {
            return ctlConceptsPerTask.VerifyBetween(lblConceptsPerTask.Text, 1, 999);
        }

        private bool VerifyNumDesigns()
        {
            return ctlNumDesigns.VerifyBetween(lblNumDesigns.Text, 1, 999);
        }

        private bool VerifyDesignSeed()
        {
            return ctlDesignSeed.VerifyBetween(lblDesignSeed.Text, 1, 999999999);
        }

        /// <summary>
        /// The random tasks' design depends on the number of random tasks, the concepts per task,
        /// the generation method, the versions, the seed and the design type (with its partial
        /// profile range). When one of them differs from the exercise's, the exercise asks before
        /// its design files are deleted; a no keeps the screen open.
        /// </summary>
        private bool VerifyInvalidateDesignFile()
        {
            ECbcDesignType.Enum designType = ControlToDesignType();
            bool bChanged = ctlNumRTasks.TextAsLong != Exercise.GetNumChoiceTasks(EQuestionType.Enum.CBC_RANDOM_TASK, null)
                || ctlConceptsPerTask.TextAsLong != Exercise.ConceptsPerTask
                || ETaskGenerationMethod.OptionToEnum(cboDesignMethod.SelectedIndex) != Exercise.TaskGenerationMethod
                || ctlNumDesigns.TextAsLong != Exercise.NumDesigns
                || ctlDesignSeed.TextAsLong != Exercise.DesignSeed
                || designType != Exercise.DesignType
                || (designType == ECbcDesignType.Enum.PARTIAL_PROFILE
                    && (ctlRotateStart.TextAsLong - 1 != Exercise.PartialProfileFirstAtt
                        || ctlRotateEnd.TextAsLong - 1 != Exercise.PartialProfileLastAtt
                        || ctlNumAtts.TextAsLong != Exercise.PartialProfileNumAtts));
            return !bChanged || Exercise.AllowInvalidateDesignFile();
        }

        #endregion

        #region Rename and Preview

        /// <summary>
        /// Asks for a new exercise name. The listeners check it first (a refused name is reported
        /// and nothing changes); then the rename goes out as a question rename, which renames the
        /// exercise, its task questions and its design files.
        /// </summary>
        private void cmdRename_Click(object sender, EventArgs e)
        {
            string strNewName;
            if (!GlobalMethods.RenameQuestion(Exercise.Name, "Rename Exercise", this, out strNewName))
            {
                return;
            }
            Text = "CBC Exercise Settings - " + Exercise.Name;
        }

        /// <summary>
        /// Shows the exercise's first task as respondents see it: the screen is verified and
        /// saved, and a preview study is built from clones of the exercise and its questions.
        /// </summary>
        private void cmdPreview_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Verify())
                {
                    return;
                }
                Save();

                CStudy study = (CStudy)CGlobalVariables.Singleton.EventManager.GetListener("CStudy");
                CQuestionManager questionManager = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
                CStudy previewStudy = study.GetPreviewClone();
                previewStudy.Name = study.Name;
                previewStudy.CBCManager.Add(Exercise.Clone());
                string strFirstTask = "";
                int idx = questionManager.GetNextQuestionWithPrefix(Exercise.Name + "_", -1);
                while (idx != -1)
                {
                    IQuestion question = questionManager[idx];
                    if (strFirstTask == "")
                    {
                        strFirstTask = question.Name;
                    }
                    previewStudy.QuestionManager.Add(question.Clone());
                    idx = questionManager.GetNextQuestionWithPrefix(Exercise.Name + "_", idx);
                }
                previewStudy.PreparePreviewStudy(study);

                CVerifyResultCollection verifyResults;
                if (!previewStudy.StudyVerify(out verifyResults))
                {
                    return;
                }
                if (verifyResults.ErrorCount > 0)
                {
                    previewStudy.ShowVerifyForm(verifyResults, false, false, null, null);
                    return;
                }

                new CPreviewManager().PreviewStudy(previewStudy, EPreviewType.Enum.QUESTION, 1, strFirstTask, 0);
            }
            catch (Exception ex)
            {
                MessageBox.Show("The following preview error occurred:\n\n" + ex.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        #endregion

        #region Settings Dialogs

        /// <summary>
        /// Picks the attribute the concepts are sorted by; the exercise takes it on OK. Verify
        /// asks for one whenever sorting is on.
        /// </summary>
        private void cmdConceptSortSettings_Click(object sender, EventArgs e)
        {
            using (var dlgSort = new dlgCbcConceptSortSettings())
            {
                dlgSort.AttLabels = Exercise.AttManager.GetAttLabels();
                dlgSort.SortAttribute = Exercise.ConceptSortAttribute;
                if (dlgSort.ShowDialog(this) == DialogResult.OK)
                {
                    Exercise.ConceptSortAttribute = dlgSort.SortAttribute;
                }
            }
        }


        /// <summary>
        /// Edits the texts of the none option chosen on the screen; the exercise takes them on
        /// OK. Verify asks for the traditional text when that option is used.
        /// </summary>
        private void cmdNoneOptionSettings_Click(object sender, EventArgs e)
        {
            using (var dlgNone = new dlgCbcNoneOptionSettings())
            {
                dlgNone.NoneOption = ControlToNoneOption();
                dlgNone.ShelfFacing = ControlToUseShelfFacing();
                dlgNone.TradText = Exercise.NoneOptTradText;
                dlgNone.TradAlign = Exercise.NoneOptTradAlign;
                dlgNone.TradPosition = Exercise.DSFNoneOptTradPosition;
                dlgNone.DualText = Exercise.NoneOptDualText.Clone();
                dlgNone.DualYesText = Exercise.NoneOptDualYesText;
                dlgNone.DualNoText = Exercise.NoneOptDualNoText;
                dlgNone.DualErrorString = Exercise.NoneOptDualErrorString;
                if (dlgNone.ShowDialog(this) == DialogResult.OK)
                {
                    Exercise.NoneOptTradText = dlgNone.TradText;
                    Exercise.NoneOptTradAlign = dlgNone.TradAlign;
                    Exercise.DSFNoneOptTradPosition = dlgNone.TradPosition;
                    Exercise.NoneOptDualText = dlgNone.DualText;
                    Exercise.NoneOptDualYesText = dlgNone.DualYesText;
                    Exercise.NoneOptDualNoText = dlgNone.DualNoText;
                    Exercise.NoneOptDualErrorString = dlgNone.DualErrorString;
                }
            }
        }

        #endregion
    }
}
