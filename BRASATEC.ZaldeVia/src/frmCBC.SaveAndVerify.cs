/*
 * Exports and imports a CBC design as a CSV file, copies the form's control values into the
 * Exercise object, validates those values, and enables or disables controls to match the chosen
 * options. Import runs Verify, then Save, then StudyVerifyCanGenerate, and only then asks for a
 * file, so the import works from freshly stored settings. Export does not call Save and reads only
 * what Exercise already holds. Export, Import and StudyVerifyCanGenerate all locate the generated
 * design file the same way: Study.Path, a backslash, Study.Name, then
 * Exercise.DesignFileNameSuffix. The Refresh methods only change Enabled or SelectedPage on
 * controls and change no Exercise data, except RefreshDesignTypeControls, which passes the design
 * type to the attributes control.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FarPoint.Win.Spread;

using BRASATEC.Application;
using BRASATEC.Data;

namespace BRASATEC.ZaldeVia
{
    public partial class frmCBC : BRASATECMemoryForm, IProhibitionsUIUser
    {
        /// <summary>
        /// Each guard (licence, at least one export flag, a design file for random tasks, fixed
        /// tasks for fixed tasks) shows a warning and returns before any file dialog opens.
        /// Exceptions after the guards, including the read-only one thrown below, land in the
        /// catch, which restores the cursor and shows the message.
        /// </summary>
        private void Export()
        {
            // Holds the generated design file path, which is filled and checked only when random
            // tasks are exported; otherwise it stays empty when passed to ExportDesignFile.
            string mstrCBCdesignFilename = "";
            if (!CGlobalVariables.Singleton.LicenseManager.IsCbcLicensed)
            {
                MessageBox.Show(string.Format(GlobalStrings.STR_FEATURE_NOT_ALLOWED_IN_DEMO, "Export CBC Design"), "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Export never calls Save, so these flags and the managers used below come from
            // Exercise as last saved, not from the current state of the controls.
            bool bExportRandomTasks = Exercise.ExportRandomTasks;
            bool bExportFixedTasks = Exercise.ExportFixedTasks;
            if (!bExportRandomTasks && !bExportFixedTasks)
            {
                MessageBox.Show("Please check \"Export Random Tasks\" and/or \"Export Fixed Tasks\".", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                if (bExportRandomTasks)
                {
                    // The path is built by plain concatenation. For example, Path C:\Studies and
                    // Name Demo give C:\Studies\Demo followed by the exercise's suffix.
                    mstrCBCdesignFilename = CGlobalVariables.Singleton.Study.Path + "\\" + CGlobalVariables.Singleton.Study.Name + Exercise.DesignFileNameSuffix;
                    if (!System.IO.File.Exists(mstrCBCdesignFilename))
                    {
                        MessageBox.Show("Export Random Tasks is not available because a design file does not exist.\n\nPlease Generate a design or uncheck Export Random Tasks.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
                // Count of zero means there is nothing to write for fixed tasks, so the export
                // stops.
                if (bExportFixedTasks && Exercise.FixedTaskDesignManager.Count == 0)
                {
                    MessageBox.Show("Export Fixed Tasks is not available because no fixed tasks exist.\n\nPlease specify fixed tasks or uncheck Export Fixed Tasks.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // Suggests a file named from the exercise name plus "_Design" with a .csv
                // extension, in the directory given by EPath.Enum.CUR_DIR. Only its name and
                // directory parts feed the dialog.
                string strFilenameToUseAsInitial = FileMethods.BuildFilename(EPath.Enum.CUR_DIR, true, Exercise.Name, "_Design", ".csv");
                using (SaveFileDialog dlgSaveFileDialog = new SaveFileDialog())
                {
                    dlgSaveFileDialog.FileName = Path.GetFileName(strFilenameToUseAsInitial);
                    dlgSaveFileDialog.InitialDirectory = Path.GetDirectoryName(strFilenameToUseAsInitial);
                    dlgSaveFileDialog.Title = "Export CBC Design";
                    dlgSaveFileDialog.Filter = FileFilters.STR_FILE_FILTER_CSV;
                    // The dialog's own overwrite prompt is off because the code below asks its own
                    // question, checks for read-only, and deletes the file.
                    dlgSaveFileDialog.OverwritePrompt = false;
                    if (dlgSaveFileDialog.ShowDialog(this) == DialogResult.Cancel)
                        return;
                    // The chosen folder is stored as the current directory at once, so it is kept
                    // even if the user then declines to overwrite or the export fails.
                    GlobalMethods.SaveCurDirFromPath(Path.GetDirectoryName(dlgSaveFileDialog.FileName));
                    if (System.IO.File.Exists(dlgSaveFileDialog.FileName))
                    {
                        // Answering No leaves the existing file untouched and ends the export
                        // quietly.
                        if (MessageBox.Show("The following file already exists on your computer:\n\n" + dlgSaveFileDialog.FileName + "\n\nWould you like to overwrite this file?", "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) return;
                        var oFileInfo = new FileInfo(dlgSaveFileDialog.FileName);
                        if (oFileInfo.IsReadOnly)
                        {
                            // Thrown rather than shown directly, so the catch below reports it
                            // under the export-error heading.
                            throw new System.Exception("The following file is currently a read only file:\n\n" + dlgSaveFileDialog.FileName + "\n\nPlease make the file writable, or choose another file.");
                        }
                        // The old file is deleted before ExportDesignFile runs. If that call then
                        // fails, the old file is already gone.
                        oFileInfo.Delete();
                    }
                    // The wait cursor is reset either after the using block or in the catch.
                    Cursor = Cursors.WaitCursor;
                    CCBCDesignFile oCBCDesignFile = new CCBCDesignFile();
                    // Both flags go to the exporter, together with the generated design file path,
                    // attribute manager, fixed-task manager and destination. The exporter decides
                    // which parts to write.
                    oCBCDesignFile.ExportDesignFile(bExportRandomTasks, mstrCBCdesignFilename, bExportFixedTasks, Exercise.AttManager, Exercise.FixedTaskDesignManager, dlgSaveFileDialog.FileName);
                }
                Cursor = Cursors.Default;
                MessageBox.Show("The design was exported successfully.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (System.Exception e)
            {
                Cursor = Cursors.Default;
                MessageBox.Show("The following error occurred while exporting the design file: \n\n" + e.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Verify then Save run before anything else, so the import flags, fixed-task count and
        /// design settings it reads come from the current controls. A failed Verify stops before
        /// Save writes anything.
        /// </summary>
        private void Import()
        {
            if (!CGlobalVariables.Singleton.LicenseManager.IsCbcLicensed)
            {
                MessageBox.Show(string.Format(GlobalStrings.STR_FEATURE_NOT_ALLOWED_IN_DEMO, "Import CBC Design"), "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (!Verify()) return;
            Save();
            try
            {
                // These are read after Save, so they reflect what was just stored in Exercise.
                bool bImportRandomTasks = Exercise.ImportRandomTasks;
                bool bImportFixedTasks = Exercise.ImportFixedTasks;
                if (!bImportRandomTasks && !bImportFixedTasks)
                {
                    MessageBox.Show("Please check \"Import Random Tasks\" and/or \"Import Fixed Tasks\".", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // A false result from AllowInvalidateDesignFile ends the import before any further
                // prompt or file dialog.
                if (bImportRandomTasks && !Exercise.AllowInvalidateDesignFile())
                {
                    return;
                }
                if (bImportFixedTasks)
                {
                    // Save has just passed the form's fixed-task count to this manager via
                    // SetNumConjointTasks, so this check follows that call.
                    if (Exercise.FixedTaskDesignManager.Count == 0)
                    {
                        MessageBox.Show("Import Fixed Tasks is not available because the number of fixed tasks is zero.\n\nPlease specify the number of fixed tasks (on the General tab) or uncheck Export Fixed Tasks.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    // The confirmation is skipped only when IsCompletelyUninitialized reports
                    // true. In that case there is nothing to overwrite, and the import goes ahead
                    // without asking.
                    if (!Exercise.FixedTaskDesignManager.IsCompletelyUninitialized())
                    {
                        if (MessageBox.Show("Making this change will modify your current CBC Fixed Tasks.  If you are currently fielding your survey, we recommend that you NOT make this change.  \n\nWould you like to continue and modify your current CBC Fixed Tasks?", "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                        {
                            return;
                        }
                    }
                }
                // The design-file warning in StudyVerifyCanGenerate applies only when random tasks
                // are imported. A fixed-only import skips it.
                bool bWarnCurrentDesignFile = bImportRandomTasks;
                if (!StudyVerifyCanGenerate(bWarnCurrentDesignFile)) return;
                int numRandomTasksImported = 0;
                int numFixedTasksImported = 0;
                using (OpenFileDialog dlgOpenFileDialog = new OpenFileDialog())
                {
                    dlgOpenFileDialog.InitialDirectory = CGlobalVariables.Singleton.CurrentDirectory;
                    dlgOpenFileDialog.Title = "Import CBC Design";
                    dlgOpenFileDialog.Filter = FileFilters.BuildFilter(new string[] { FileFilters.STR_FILE_FILTER_CSV, FileFilters.STR_FILE_FILTER_ALL });
                    if (dlgOpenFileDialog.ShowDialog(this) == DialogResult.Cancel) return;
                    GlobalMethods.SaveCurDirFromPath(Path.GetDirectoryName(dlgOpenFileDialog.FileName));

                    // The new design ID is assigned only after the user has picked a file, so
                    // cancelling the dialog leaves the ID unchanged.
                    if (bImportRandomTasks)
                    {
                        Exercise.CBCDesignParams.NewDesignID();
                    }
                    Cursor = Cursors.WaitCursor;
                    CCBCDesignFile oCBCDesignFile = new CCBCDesignFile();
                    // Same path formula as Export. It is the file that ImportDesignFile receives
                    // as dataFilename.
                    string dataFilename = CGlobalVariables.Singleton.Study.Path + "\\" + CGlobalVariables.Singleton.Study.Name + Exercise.DesignFileNameSuffix;
                    bool importIgnoreFirstRow = Exercise.ImportIgnoreFirstRow;
                    // The two out counts are filled by the importer and reported in the success
                    // message, e.g. "12 random tasks and 2 fixed tasks".
                    oCBCDesignFile.ImportDesignFile(dlgOpenFileDialog.FileName, importIgnoreFirstRow, bImportRandomTasks, bImportFixedTasks, dataFilename, Exercise, out numRandomTasksImported, out numFixedTasksImported);
                }
                Cursor = Cursors.Default;
                MessageBox.Show(string.Format("The design was imported successfully.  The import file included {0} random tasks and {1} fixed tasks.", numRandomTasksImported, numFixedTasksImported), "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (System.Exception e)
            {
                // Restores the cursor on failure, because the reset after the using block is
                // skipped when an exception is thrown.
                Cursor = Cursors.Default;
                MessageBox.Show("The following error occurred while importing the CBC design:\n\n" + e.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private bool NoneOptionSelected()
        {
            // True for every none-option choice except DO_NOT_INCLUDE, e.g. both TRADITIONAL and
            // DUAL_RESPONSE give true.
            return (ControlToNoneOption() != ENoneAlternative.Enum.DO_NOT_INCLUDE);
        }

        private void RefreshConceptSortControls()
        {
            // The sort settings button is usable only when a sort type other than SORT_NONE is
            // selected.
            cmdConceptSortSettings.Enabled = (ControlToConceptSort() != EConceptSortType.Enum.SORT_NONE);
        }

        private void RefreshDesignTypeControls()
        {
            // The attributes control is told the design type first, so it updates even if none of
            // the three options below is checked. In that case the other controls keep their
            // current Enabled state.
            ctlAttributes.CBCAltSpecDesign = optAltDesign.Checked;
            ctlAttributes.CBCPartialProfile = optPartDesign.Checked;
            if (optTradDesign.Checked)
            {
                // Traditional design: alignment and all partial-profile rotation controls are
                // disabled.
                chkAlignAtts.Enabled = false;
                lblRotateStart.Enabled = false;
                ctlRotateStart.Enabled = false;
                lblRotateEnd.Enabled = false;
                ctlRotateEnd.Enabled = false;
                lblOutsideRangeAttDescription.Enabled = false;
                lblNumAtts.Enabled = false;
                ctlNumAtts.Enabled = false;
            }
            else if (optAltDesign.Checked)
            {
                // Alternative-specific design: only the align-common-attributes checkbox is
                // enabled.
                chkAlignAtts.Enabled = true;
                lblRotateStart.Enabled = false;
                ctlRotateStart.Enabled = false;
                lblRotateEnd.Enabled = false;
                ctlRotateEnd.Enabled = false;
                lblOutsideRangeAttDescription.Enabled = false;
                lblNumAtts.Enabled = false;
                ctlNumAtts.Enabled = false;
            }
            else if (optPartDesign.Checked)
            {
                // Partial-profile design: alignment is off, and the rotation range and
                // number-of-attributes controls are on.
                chkAlignAtts.Enabled = false;
                lblRotateStart.Enabled = true;
                ctlRotateStart.Enabled = true;
                lblRotateEnd.Enabled = true;
                ctlRotateEnd.Enabled = true;
                lblOutsideRangeAttDescription.Enabled = true;
                lblNumAtts.Enabled = true;
                ctlNumAtts.Enabled = true;
            }
        }

        private void RefreshDisplayTypeControls()
        {
            // Shelf facing replaces the standard grid layout. Its settings button is enabled, and
            // the width, column, colour, attribute-label and concept-label controls are disabled.
            if (ControlToUseShelfFacing())
            {
                cmdDisplayTypeSettings.Enabled = true;
                chkIncludeAttLabels.Enabled = false;
                ctlAttLabels.Enabled = false;
                lblAttLabelWidth.Enabled = false;
                ctlAttLabelWidth.Enabled = false;
                lblTaskWidth.Enabled = false;
                ctlTaskWidth.Enabled = false;
                lblColsPerTask.Enabled = false;
                ctlColsPerTask.Enabled = false;
                ctrlColor1.Enabled = false;
                ctrlColor2.Enabled = false;
                chkShowConceptLabels.Enabled = false;
                cmdEditTableRow.Enabled = false;
                dgvConceptLabels.Enabled = false;
                ctlFormatConceptLabel.Enabled = false;
                chkRepeatConceptLabels.Enabled = false;
                ctlTopCornerLabel.Enabled = false;
                ctlBottomCornerLabel.Enabled = false;
            }
            else
            {
                // Standard layout reverses the shelf-facing state. The attribute-label controls
                // are not simply switched on. RefreshIncludeAttLabels runs after
                // chkIncludeAttLabels is enabled, so those controls follow its checked state.
                cmdDisplayTypeSettings.Enabled = false;
                chkIncludeAttLabels.Enabled = true;
                lblTaskWidth.Enabled = true;
                ctlTaskWidth.Enabled = true;
                lblColsPerTask.Enabled = true;
                ctlColsPerTask.Enabled = true;
                ctrlColor1.Enabled = true;
                ctrlColor2.Enabled = true;
                RefreshIncludeAttLabels();
                chkShowConceptLabels.Enabled = true;
                cmdEditTableRow.Enabled = true;
                dgvConceptLabels.Enabled = true;
                ctlFormatConceptLabel.Enabled = true;
                chkRepeatConceptLabels.Enabled = true;
                ctlTopCornerLabel.Enabled = true;
                ctlBottomCornerLabel.Enabled = true;
            }
        }

        private void RefreshEnforceNoOverlapControls()
        {
            // No-overlap enforcement is offered only for COMPLETE_ENUMERATION or SHORTCUT, and
            // only when at least one prohibition exists. For example, SHORTCUT with zero
            // prohibitions leaves both controls disabled.
            bool prohibitionsCreated = (Exercise.AttManager.ProhibitionManager.Count > 0);
            // Reads the method straight from the combo box index, so it reflects unsaved changes.
            ETaskGenerationMethod.Enum taskGenerationMethod = ETaskGenerationMethod.OptionToEnum(cboDesignMethod.SelectedIndex);
            bool enforceNoOverlapEnabled = (taskGenerationMethod == ETaskGenerationMethod.Enum.COMPLETE_ENUMERATION || taskGenerationMethod == ETaskGenerationMethod.Enum.SHORTCUT) && prohibitionsCreated;
            chkEnforceNoOverlap.Enabled = enforceNoOverlapEnabled;
            lblEnforceNoOverlapNote.Enabled = enforceNoOverlapEnabled;
        }

        private void RefreshIncludeAttLabels()
        {
            // All four attribute-label controls first follow the checkbox.
            ctlAttLabels.Enabled = chkIncludeAttLabels.Checked;
            lblAttributeLabels.Enabled = chkIncludeAttLabels.Checked;            
            ctlAttLabelWidth.Enabled = chkIncludeAttLabels.Checked;
            lblAttLabelWidth.Enabled = chkIncludeAttLabels.Checked;            
            // Best-worst then forces the label-width controls back on even when the checkbox is
            // clear. That works only because this override comes after the assignments above.
            if (ControlToResponseType() == ECbcResponseType.Enum.BEST_WORST)
            {
                ctlAttLabelWidth.Enabled = true;
                lblAttLabelWidth.Enabled = true;
            }
        }

        private void RefreshNoneOptionControls()
        {
            // Same test as NoneOptionSelected: the settings button is enabled for any none option
            // except DO_NOT_INCLUDE.
            cmdNoneOptionSettings.Enabled = ControlToNoneOption() != ENoneAlternative.Enum.DO_NOT_INCLUDE;
        }
        
        private void RefreshResponseType()
        {
            // Shows the settings panel and sample image for the checked response type. Discrete
            // choice has no extra settings, so it gets the empty panel. With none checked, the
            // pages stay as they were.
            if (optConstantSum.Checked)
            {
                responseTypeMultiPanel.SelectedPage = panelConstantSumSettings;
                multiPanelImages.SelectedPage = fraConstantSumImage;
            }
            else if (optBestWorst.Checked)
            {
                responseTypeMultiPanel.SelectedPage = panelBestWorstSettings;
                multiPanelImages.SelectedPage = fraBestWorstImage;
            }
            else if (optDiscreteChoice.Checked)
            {
                responseTypeMultiPanel.SelectedPage = panelEmpty;
                multiPanelImages.SelectedPage = fraDiscreteChoiceImage;
            }
        }

        /// <summary>
        /// Copies control values into Exercise and its task template; it does no validation, which
        /// is Verify's job. Layout fields that belong only to the standard grid (task width,
        /// columns per task, colours, attribute labels) are written only when shelf facing is off.
        /// With shelf facing on, their stored values are kept.
        /// </summary>
        private void Save()
        {
            Exercise.CBCTaskTemplate.Header1 = ctlHeader1.FormattedText;
            Exercise.CBCTaskTemplate.Header2 = ctlHeader2.FormattedText;
            Exercise.CBCTaskTemplate.Footer = ctlFooter.FormattedText;

            Exercise.ResponseType = ControlToResponseType();
            Exercise.CBCTaskTemplate.BestLabel = ctlBestLabel.FormattedText;
            Exercise.CBCTaskTemplate.BestBackgroundColor = bestRowBackgroundColor.Color;
            Exercise.CBCTaskTemplate.WorstLabel = ctlWorstLabel.FormattedText;
            Exercise.CBCTaskTemplate.WorstBackgroundColor = worstRowBackgroundColor.Color;
            Exercise.CBCTaskTemplate.BestWorstGraphicChecked = chkGraphicsBestWorst.Checked;

            Exercise.ConstSumTotal = txtConstSumTotal.Text;
            Exercise.ConstSumInputLabel = GlobalMethods.SingleToMultiLine(txtConstSumInputLabel.Text);
            // Only indexes 0 and 1 are mapped. Any other index, such as -1 with nothing selected,
            // leaves the stored position unchanged.
            switch (cboConstSumInputLabelPosition.SelectedIndex)
            {
                case 0:
                    Exercise.ConstSumInputLabelPosition = EInputLabelPosition.Enum.LEFT;
                    break;
                case 1:
                    Exercise.ConstSumInputLabelPosition = EInputLabelPosition.Enum.RIGHT;
                    break;
            }
            Exercise.ConstSumAllowDecimals = chkConstSumAllowDecimals.Checked;
            Exercise.ConstSumRequireSubResponse = chkConstSumRequireSubResponse.Checked;
            Exercise.ConstSumIncludeTotal = chkConstSumIncludeTotal.Checked;
            // Indexes 0 to 3 map to DEFAULT, LEFT, CENTER and RIGHT. Any other index keeps the
            // previous alignment.
            switch (cboConstSumTotalAlignment.SelectedIndex)
            {
                case 0:
                    Exercise.ConstSumTotalAlignment = EAlign.Enum.DEFAULT;
                    break;
                case 1:
                    Exercise.ConstSumTotalAlignment = EAlign.Enum.LEFT;
                    break;
                case 2:
                    Exercise.ConstSumTotalAlignment = EAlign.Enum.CENTER;
                    break;
                case 3:
                    Exercise.ConstSumTotalAlignment = EAlign.Enum.RIGHT;
                    break;
            }
            Exercise.ConstSumTotalLabel = GlobalMethods.SingleToMultiLine(txtConstSumTotalLabel.Text);
            switch (cboConstSumTotalLabelPosition.SelectedIndex)
            {
                case 0:
                    Exercise.ConstSumTotalLabelPosition = EInputLabelPosition.Enum.LEFT;
                    break;
                case 1:
                    Exercise.ConstSumTotalLabelPosition = EInputLabelPosition.Enum.RIGHT;
                    break;
            }

            Exercise.QuestWidth = ctlQuestWidth.Text;
            if (!ControlToUseShelfFacing())
            {
                Exercise.TaskWidth = ctlTaskWidth.Text;
            }
            Exercise.CellPadding = ctlCellPadding.Text;
            Exercise.LevelBorder = ctlLevelBorder.Text;
            Exercise.ConceptBorder = ctlConceptBorder.Text;
            if (!ControlToUseShelfFacing())
            {
                Exercise.ColumnsPerTask = ctlColsPerTask.Text;
            }
            Exercise.TaskAlignment = EAlign.LcrOptionToEnum(cboTaskAlign.SelectedIndex);
            Exercise.ConceptSpacing = chkConceptSpacing.Checked;
            Exercise.ConceptSpacingValue = txtConceptSpacingValue.Text;
            Exercise.RowSpacing = chkRowSpacing.Checked;
            Exercise.RowSpacingValue = txtRowSpacingValue.Text;
            if (!ControlToUseShelfFacing())
            {
                Exercise.Color1 = ctrlColor1.Color;
                Exercise.Color2 = ctrlColor2.Color;
            }
            Exercise.CBCTaskTemplate.LevelText = ctlLevelText.FormattedText;

            if (!ControlToUseShelfFacing())
            {
                Exercise.CBCTaskTemplate.IncludeAttLabels = chkIncludeAttLabels.Checked;
                Exercise.CBCTaskTemplate.AttLabelWidth = ctlAttLabelWidth.Text;
                Exercise.CBCTaskTemplate.AttLabels = ctlAttLabels.FormattedText;
            }
            // The shelf-facing flag is stored after the guarded writes above, which test the
            // control rather than this stored value.
            Exercise.UseDifferentialShelfFacing = ControlToUseShelfFacing();
            Exercise.NoneOption = ControlToNoneOption();
            Exercise.ResponseType = ControlToResponseType();
            // Random and fixed task counts are set through SetChoiceTasks with PreferredQIdx. The
            // fixed-task manager also receives the fixed count, concepts per task together with
            // the attribute count, and the design type.
            Exercise.SetChoiceTasks(EQuestionType.Enum.CBC_RANDOM_TASK, ctlNumRTasks.TextAsLong, PreferredQIdx);
            Exercise.SetChoiceTasks(EQuestionType.Enum.CBC_FIXED_TASK, ctlNumFTasks.TextAsLong, PreferredQIdx);
            Exercise.FixedTaskDesignManager.SetNumConjointTasks(ctlNumFTasks.TextAsLong);
            Exercise.FixedTaskDesignManager.SetNumConjointConcepts(ctlConceptsPerTask.TextAsLong, Exercise.AttManager.Count);
            Exercise.FixedTaskDesignManager.SetDesignType(ControlToDesignType());
            // The property is assigned only when the value differs, so its setter is not called
            // for an unchanged count.
            if (Exercise.ConceptsPerTask != ctlConceptsPerTask.TextAsLong)
            {
                Exercise.ConceptsPerTask = ctlConceptsPerTask.TextAsLong;
            }
            Exercise.TaskGenerationMethod = ETaskGenerationMethod.OptionToEnum(cboDesignMethod.SelectedIndex);
            Exercise.NumDesigns = ctlNumDesigns.TextAsLong;
            Exercise.DesignSeed = ctlDesignSeed.TextAsLong;
            ECbcDesignType.Enum designType = ControlToDesignType();
            if (designType != Exercise.DesignType)
            {
                Exercise.DesignType = designType;
            }
            if (designType == ECbcDesignType.Enum.ALT_SPECIFIC)
            {
                Exercise.AlternativeSpecificAlign = chkAlignAtts.Checked;
            }
            else if (designType == ECbcDesignType.Enum.PARTIAL_PROFILE)
            {
                // The form shows 1-based attribute positions and Exercise stores 0-based ones. For
                // example, rotate start 2 and end 5 are saved as 1 and 4.
                Exercise.PartialProfileFirstAtt = ctlRotateStart.TextAsLong - 1;
                Exercise.PartialProfileLastAtt = ctlRotateEnd.TextAsLong - 1;
                Exercise.PartialProfileNumAtts = ctlNumAtts.TextAsLong;
            }
            Exercise.RandomizeAttributes = ctlRandAtts.RandType;
            // The same 1-based to 0-based shift applies to the randomized attribute range.
            Exercise.FirstRandomAttribute = ctlRandAtts.FirstRandomAtt - 1;
            Exercise.LastRandomAttribute = ctlRandAtts.LastRandomAtt - 1;
            // -1 marks "no sort attribute". When a sort type is chosen, the stored attribute is
            // left as it is, and Verify rejects a sort type paired with -1.
            if (ControlToConceptSort() == EConceptSortType.Enum.SORT_NONE)
            {
                Exercise.ConceptSortAttribute = -1;
            }
            Exercise.EnforceNoOverlap = chkEnforceNoOverlap.Checked;
            Exercise.CBCTaskTemplate.ShowConceptLabelsChecked = chkShowConceptLabels.Checked;
            Exercise.CBCTaskTemplate.RepeatConceptLabels = chkRepeatConceptLabels.Checked;
            // Rebuilds the concept label list from the grid before the label formatting is stored.
            SaveConceptLabelsDgv();
            Exercise.CBCTaskTemplate.ConceptLabelsFormatting = ctlFormatConceptLabel.FormattedText;
            Exercise.CBCTaskTemplate.TopCornerLabel = ctlTopCornerLabel.FormattedText;
            Exercise.CBCTaskTemplate.BottomCornerLabel = ctlBottomCornerLabel.FormattedText;
        }

        private void SaveConceptLabelsDgv()
        {                       
            // A new list replaces the old one, so labels from removed columns do not survive.
            Exercise.CBCTaskTemplate.ConceptLabels = new System.Collections.Generic.List<string>();
            // One label per grid column, all taken from row 0. A grid with no columns produces an
            // empty list.
            for (int i = 0; i < dgvConceptLabels.ColumnCount; i++)
            {
                // A null cell value casts to a null string, and ?? turns it into an empty label
                // instead of passing null on.
                Exercise.CBCTaskTemplate.ConceptLabels.Add(GlobalMethods.SingleToMultiLine((string)dgvConceptLabels[i, 0].Value ?? ""));
            }
        }

        // Returns:
        //   false: Error validating worksheet (or user cancelled).
        //   true:  Successfully validated worksheet.
        private bool StudyVerifyCanGenerate(bool bWarnCurrentDesignFile)
        {
            // Gets the live study and question manager by listener name, then builds a preview
            // copy to verify, so the real study is not used for the check.
            CStudy study = (CStudy)CGlobalVariables.Singleton.EventManager.GetListener("CStudy");
            CQuestionManager questionManager = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
            CStudy previewStudy = study.GetPreviewClone();
            previewStudy.Name = study.Name;
            // The preview holds a clone of this exercise as it stands after Save, not the stored
            // copy in the study.
            previewStudy.CBCManager.Add(Exercise.Clone());
            string strQuestValPrefix = Exercise.Name + "_";
            // Walks the questions whose names start with the exercise name plus "_", starting from
            // -1 and stopping when -1 comes back. Each match is cloned into the preview.
            int idx = questionManager.GetNextQuestionWithPrefix(strQuestValPrefix, -1);
            while (idx != -1)
            {
                IQuestion question = questionManager[idx];
                previewStudy.QuestionManager.Add(question.Clone());
                idx = questionManager.GetNextQuestionWithPrefix(strQuestValPrefix, idx);
            }
            // With no matching questions, this returns true straight away, skipping both
            // verification and the design-file prompt below.
            if (previewStudy.QuestionManager.Count == 0)
            {
                return true;
            }
            previewStudy.PreparePreviewStudy(study);
            CVerifyResultCollection verifyResults=null;
            // A false result from StudyVerify aborts. Otherwise verifyResults has been filled by
            // the call.
            if (!previewStudy.StudyVerify(out verifyResults)) return false;
            if (verifyResults.ErrorCount > 0 || verifyResults.WarningCount > 0)
            {
                // The message counts only warnings, even when errors triggered the dialog. One
                // warning gives "There is a warning."; three give "There are 3 warnings."
                string strMessage = (verifyResults.WarningCount == 1) ? "There is a warning. " : "There are " + verifyResults.WarningCount + " warnings.";
                strMessage += "\n\nWould you like to ignore the warning" + ((verifyResults.WarningCount == 1) ? "" : "s") + " and continue to generate a design?";
                // Any answer other than Yes, including closing the form, stops generation.
                if (DialogResult.Yes != previewStudy.ShowVerifyForm(verifyResults, true, true, strMessage))
                {
                    return false;
                }
            }
            // Runs only when the caller asks for it, i.e. when random tasks are being imported.
            if (bWarnCurrentDesignFile)
            {
                string cbcDesignFilename = CGlobalVariables.Singleton.Study.Path + "\\" + CGlobalVariables.Singleton.Study.Name + Exercise.DesignFileNameSuffix;
                if (System.IO.File.Exists(cbcDesignFilename))
                {
                    CCBCDesignFile oCBCDesignFile = new CCBCDesignFile();
                    // An imported design file is deleted once the user confirms, and a new design
                    // ID is set. A generated file only needs confirmation and is left on disk
                    // here.
                    if (oCBCDesignFile.IsImportedDesignFile(cbcDesignFilename))
                    {
                        if (MessageBox.Show("The current CBC design was imported into BRASATEC Web.  Generating a new design will invalidate the CBC design file.  If you are currently fielding your survey or have already collected data using this design, we recommend that you NOT make this change.\n\nWould you like to continue and delete the CBC design file?", "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                        {
                            return false;
                        }
                        System.IO.File.Delete(cbcDesignFilename);
                        Exercise.CBCDesignParams.NewDesignID();
                    }
                    else
                    {
                        if (MessageBox.Show("It appears that a current CBC design file already exists for this exercise.\n\nWould  you like to continue and regenerate the design file?", "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        private bool Verify()
        {
            // Checks run in a fixed order and stop at the first failure. Each failure selects the
            // relevant tab (0, 3 or 4), usually focuses the offending control, and returns false.
            // Most checks read controls, but some read Exercise values that Save does not write.
            if (!ctlQuestWidth.VerifyIsNumeric(lblQuestWidth.Text))
            {
                tabSettings.SelectedIndex = 4;
                ctlQuestWidth.Focus();
                return false;
            }
            if (!ControlToUseShelfFacing())
            {
                if (!ctlTaskWidth.VerifyIsNumeric(lblTaskWidth.Text))
                {
                    tabSettings.SelectedIndex = 4;
                    ctlTaskWidth.Focus();
                    return false;
                }
            }
            else
            {
                // With shelf facing, the per-row concept counts stored in Exercise must add up to
                // the concepts-per-task field. For example, rows of 3 and 2 concepts require a
                // value of 5.
                int sumConceptsOnRow = 0;
                for (int i = 0; i <= Exercise.NumRows - 1; i++)
                {
                    sumConceptsOnRow += Exercise.GetNumConceptsPerRow(i);
                }
                if (ctlConceptsPerTask.TextAsLong != sumConceptsOnRow)
                {
                    tabSettings.SelectedIndex = 4;
                    MessageBox.Show(string.Format("The sum of the \"Number of Concepts on Row\" for each Row in the Shelf Facing Display must be equal to {0}, which is the \"Number of Concepts Per Choice Task\" (excluding the none option).", ctlConceptsPerTask.TextAsLong), "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    cmdDisplayTypeSettings.Focus();
                    return false;
                }
            }
            if (!ctlCellPadding.VerifyIsNumeric(lblCellPadding.Text))
            {
                tabSettings.SelectedIndex = 4;
                ctlCellPadding.Focus();
                return false;
            }
            if (!ctlLevelBorder.VerifyIsNumeric(lblLevelBorder.Text))
            {
                tabSettings.SelectedIndex = 4;
                ctlLevelBorder.Focus();
                return false;
            }
            ENoneAlternative.Enum noneOption = ControlToNoneOption();
            if (!ControlToUseShelfFacing())
            {
                // A traditional none option adds one column slot. With 3 concepts plus a
                // traditional none, columns per task must be between 1 and 4. An empty field skips
                // the check.
                long numConceptsPerTask = ctlConceptsPerTask.TextAsLong;
                if (noneOption == ENoneAlternative.Enum.TRADITIONAL)
                {
                    numConceptsPerTask++;
                }
                if (ctlColsPerTask.Text != "" && !ctlColsPerTask.VerifyBetween(lblColsPerTask.Text, 1, numConceptsPerTask))
                {
                    tabSettings.SelectedIndex = 4;
                    ctlColsPerTask.Focus();
                    return false;
                }
                // Label width is checked as 0 to 100 only when attribute labels are included and
                // shelf facing is off.
                if (chkIncludeAttLabels.Checked)
                {
                    if (!ctlAttLabelWidth.VerifyBetween(lblAttLabelWidth.Text, 0, 100))
                    {
                        tabSettings.SelectedIndex = 4;
                        ctlAttLabelWidth.Focus();
                        return false;
                    }
                    // Attribute labels with an alternative-specific design require common
                    // attributes to be aligned on the same row.
                    if (ControlToDesignType() == ECbcDesignType.Enum.ALT_SPECIFIC)
                    {
                        if (!chkAlignAtts.Checked)
                        {
                            tabSettings.SelectedIndex=4;
                            MessageBox.Show("The current CBC Design type is Alternative-Specific.  You cannot check the \"" + chkIncludeAttLabels.Text + "\" checkbox unless you check the Alternative-Specific setting on the Design Tab to align common attributes on the same row.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            chkIncludeAttLabels.Focus();
                            return false;
                        }
                    }
                }
            }
            // The none-option text is read from Exercise, not from a control on this form, and a
            // value of only spaces counts as missing.
            if (noneOption == ENoneAlternative.Enum.TRADITIONAL && Exercise.NoneOptTradText.Trim() == "")
            {
                tabSettings.SelectedIndex = 4;
                MessageBox.Show("'Text for None Option' is required if the 'Traditional None Option' is used.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                cmdNoneOptionSettings.Focus();
                return false;
            }
            // Dual-response none cannot be combined with constant-sum allocation.
            if (noneOption == ENoneAlternative.Enum.DUAL_RESPONSE && ControlToResponseType() == ECbcResponseType.Enum.CONSTANT_SUM)
            {
                tabSettings.SelectedIndex = 3;
                MessageBox.Show("The \"Dual-Response None Option\" is not compatible with the \"Constant Sum / Allocation\" response type.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                cboNoneOption.Focus();
                return false;
            }
            
            // Make sure the CBCNone( ) function is used when appropriate.
            if (noneOption == ENoneAlternative.Enum.TRADITIONAL &&
                ControlToUseShelfFacing() &&
                Exercise.DSFNoneOptTradPosition == ENoneOptionPositionType.Enum.CUSTOM_NONE_POSITION)
            {
                // Matches a [% ... %] block that contains cbcnone followed by empty parentheses,
                // allowing spaces, ignoring case and spanning line breaks. For example, "[%
                // CBCNone( ) %]" in the footer matches.
                System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(@"\[%.*?cbcnone\s*\(\s*\).*?%\]", System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
                // Any one of header 1, header 2 or the footer may contain the call. Only when none
                // of them does is the setting rejected.
                if (!(new string[]{ ctlHeader1.FormattedText.Text, ctlHeader2.FormattedText.Text, ctlFooter.FormattedText.Text, }).Any(re.IsMatch))
                {
                    tabSettings.SelectedIndex = 0;
                    MessageBox.Show("The BRASATEC Script function \"CBCNone( )\" is required in the question text when the Shelf-Facing Display setting \"Traditional None Option Position\" is set to \"Task's Header or Footer.\"", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }
            
            if (!VerifyNumRTasks())
            {
                tabSettings.SelectedIndex = 3;
                return false;
            }
            if (!VerifyNumFTasks())
            {
                tabSettings.SelectedIndex = 3;
                return false;
            }
            // Each count may pass its own check, but together they must give at least one task.
            // For example, 0 random and 0 fixed fails here.
            if (((ctlNumRTasks.TextAsLong + ctlNumFTasks.TextAsLong) < 1))
            {
                tabSettings.SelectedIndex = 3;
                MessageBox.Show("At least one random task or one fixed task is required.\n\nIf you wish to delete the exercise, remove one of the questions in this exercise from the question list.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (!VerifyConceptsPerTask())
            {
                tabSettings.SelectedIndex = 3;
                return false;
            }
            if (!VerifyNumDesigns())
            {
                tabSettings.SelectedIndex = 3;
                return false;
            }
            if (!VerifyDesignSeed())
            {
                tabSettings.SelectedIndex = 3;
                return false;
            }
            // Partial-profile parameters are checked only when that design type is selected.
            if (ControlToDesignType() == ECbcDesignType.Enum.PARTIAL_PROFILE && !VerifyPartialProfileParams())
            {
                tabSettings.SelectedIndex = 3;
                return false;
            }
            // The random-attribute range is checked against the current number of attributes.
            if (!ctlRandAtts.Verify(Exercise.AttManager.Count))
            {
                tabSettings.SelectedIndex = 3;
                return false;
            }
            // Pairs the control's sort type with the attribute stored in Exercise. A sort type
            // with attribute -1 is rejected.
            if ((ControlToConceptSort() != EConceptSortType.Enum.SORT_NONE && Exercise.ConceptSortAttribute == -1))
            {
                tabSettings.SelectedIndex = 3;
                MessageBox.Show("When you choose to sort concept positions, you must select an attribute to use to sort the concepts by.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                cmdConceptSortSettings.Focus();
                return false;
            }
            // Runs last and changes no tab, so every field check has already passed before it
            // runs.
            if (!VerifyInvalidateDesignFile())
            {
                return false;
            }
            return true;
        }
    }
}
