/*
 * Binds a CBC exercise's settings to a tabbed settings form and runs a design test from it. The
 * load handler copies Exercise values into the controls tab by tab. Paired converters turn combo
 * indexes and radio buttons into enum values and back. The tab-change handler checks the
 * partial-profile attribute range before the user may leave and sets the help topic for the active
 * tab. Two shared flags change handler behaviour during programmatic updates: m_bIgnoreEvents
 * skips the tab-change range check, and m_bManualComboSet skips the response-type image and label
 * logic. The test-design handler chains license, verification, save and design-file checks, then
 * feeds the design file into a test whose report is shown in a report window.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BRASATEC.Forms.Controls;
using ActiproSoftware.SyntaxEditor;
using BRASATEC.Data.CBC;
using Exception = System.Exception;
using FarPoint.Excel;
using FarPoint.Win.Spread;
using Math = System.Math;

namespace BRASATEC.ZaldeVia
{
    public partial class frmCBC : BRASATECMemoryForm, IProhibitionsUIUser
    {
        /// <summary>
        /// Any failed gate returns with at most a warning, in this order: license, Verify(),
        /// Save(), design file exists, design file is not a demo preview. Only after all of them
        /// pass does the settings dialog open. The test is built and run only if that dialog
        /// returns OK.
        /// </summary>
        private void cmdTestDesign_Click(object sender, EventArgs e)
        {
            // #LICENSING
            if (!CGlobalVariables.Singleton.LicenseManager.IsCbcLicensed)
            {
                // The feature name is inserted into the shared "not allowed in demo" format
                // string.
                string strMessage = string.Format(GlobalStrings.STR_FEATURE_NOT_ALLOWED_IN_DEMO, "Test Design");
                MessageBox.Show(strMessage, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (!Verify())
            {
                return;
            }

            Save();   // in case they change something about the design

            // The path is the study folder, a backslash, the study name and the exercise's design
            // suffix. For a path P and name N it is P\N followed by the suffix, so the file is
            // looked up beside the study.
            string strDesignFilename = CGlobalVariables.Singleton.Study.Path + @"\" + CGlobalVariables.Singleton.Study.Name + Exercise.DesignFileNameSuffix;
            if (!File.Exists(strDesignFilename))
            {
                MessageBox.Show("Test Design is not available because a design file does not exist." + "\n\nPlease Generate a design first.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // This one instance is used twice: for the demo-preview check here, and later to read
            // the file, which supplies the version, task and concept counts.
            CCBCDesignFile cbcDesignFile = new CCBCDesignFile();
            if (cbcDesignFile.IsDemoPreviewDesignFile(strDesignFilename))
            {
                MessageBox.Show("Test Design is not available because the design file is a demo design file." + "Please Generate a new design first.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            using (dlgCbcTestDesign formSettings = new dlgCbcTestDesign())
            {
                formSettings.AttLabels = Exercise.AttManager.GetAttLabels();
                // The dialog works on a clone. Exercise.TestDesignSettings is replaced only in the
                // OK branch below, so Cancel leaves the stored settings as they were.
                formSettings.Settings = Exercise.TestDesignSettings.Clone();
                formSettings.NoneOption = NoneOptionSelected();
                if (formSettings.ShowDialog(this) == DialogResult.OK)
                {
                    Exercise.TestDesignSettings = formSettings.Settings;

                    CQuestionManager questionManager = (CQuestionManager) CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");

                    // The design file is read only after OK. NumVersions, NumTasks,
                    // NumConceptsPerTask and the per-version task blocks used below all come from
                    // this read.
                    cbcDesignFile.ReadDesignFile(strDesignFilename);
                    CCBCTestDesign cbcTestDesign = new CCBCTestDesign();
                    // Reset comes before attribute info is added, so the test object starts empty
                    // before it is filled from the attribute manager.
                    cbcTestDesign.Reset();
                    Exercise.AttManager.PopulateAttInfoUser(cbcTestDesign);

                    CCBCDesignParams cbcDesignParams = Exercise.CBCDesignParams;

                    // Size values come from the design file, while the generation method and seed
                    // come from the exercise's design parameters. The last argument passes whether
                    // the design file was imported.
                    cbcTestDesign.SetDesignParameters(
                        cbcDesignFile.NumVersions,
                        cbcDesignFile.NumTasks,
                        cbcDesignFile.NumConceptsPerTask,
                        cbcDesignParams.TaskGenerationMethod,
                        cbcDesignParams.DesignSeed,
                        cbcDesignFile.IsImported());

                    cbcTestDesign.SetShowJointFrequencies(Exercise.TestDesignSettings.TwoWayFrequencies);
                    if (Exercise.TestDesignSettings.AdvancedTest)
                    {
                        // Computed utility is tested only when the exercise's response type is
                        // constant sum. For the other response types this argument is false.
                        bool bTestComputedUtility = Exercise.ResponseType == ECbcResponseType.Enum.CONSTANT_SUM;
                        cbcTestDesign.ShowAdvancedTest(
                            true,
                            Exercise.TestDesignSettings.NumResps,
                            Exercise.NoneOption,
                            Exercise.TestDesignSettings.PercentNone,
                            bTestComputedUtility);
                        // Effects are set only in the advanced-test branch, using the attribute
                        // count and the effects chosen in the settings dialog.
                        cbcTestDesign.SetEffects(Exercise.AttManager.Count, Exercise.TestDesignSettings.Effects);
                    }
                    // Versions are copied in index order from 0 to NumVersions - 1. Each one's
                    // task block is fetched into a fresh array and handed to AddVersion.
                    for (int i = 0; i < cbcDesignFile.NumVersions; i++)
                    {
                        int[] blkTasks;
                        cbcDesignFile.GetVersion(i, out blkTasks);
                        cbcTestDesign.AddVersion(ref blkTasks);
                    }

                    // The progress dialog is given the test design as its User and shown modally.
                    // Its CancelClicked and Error flags afterwards decide which report text is
                    // shown.
                    dlgComProgress formProgress = new dlgComProgress();
                    formProgress.User = cbcTestDesign;
                    formProgress.ShowDialog();

                    string strDesignReport;
                    // Cancel is checked before Error, so if both flags are set the cancel message
                    // is reported.
                    if (formProgress.CancelClicked)
                    {
                        strDesignReport = "Testing the design has been canceled.";
                    }
                    else if (formProgress.Error)
                    {
                        strDesignReport = "An error occurred while testing the design.";
                    }
                    else
                    {
                        strDesignReport = cbcTestDesign.Report;

                        // Warnings are read and shown only on the success path. An empty string
                        // means there are no warnings and no message box appears.
                        string strWarning = cbcTestDesign.Warnings;
                        if (strWarning != "")
                        {
                            MessageBox.Show("The design has the following warning(s):" + "\n\n" + strWarning, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }

                    // The report window opens in every outcome, including cancel and error with
                    // their one-line text. It is owned by the application's main form, not by this
                    // form.
                    ReportForm formDesignTestReport = new ReportForm();
                    formDesignTestReport.HelpContextId = "HID_WEB_CBC_DESIGNS_6";
                    formDesignTestReport.Report = strDesignReport;
                    formDesignTestReport.Text = Exercise.Name + " - CBC Test Design Report";
                    formDesignTestReport.ShowDialog(CGlobalVariables.Singleton.FrmApp);
                }
            }
        }

        /// <summary>
        /// Copies every Exercise value into its control. Each combo gets its items before its
        /// SelectedIndex is set, because setting an index beyond the item count throws.
        /// Dependent-control handlers are called directly after their source values are in place.
        /// The design and task-label sections run with m_bIgnoreEvents set; the flag is cleared
        /// before the final refresh calls, so the tab handler invoked at the end does its
        /// partial-profile check.
        /// </summary>
        private void frmCBC_Load(object sender, EventArgs e)
        {
            // load caption
            Text = "CBC Exercise Settings - " + Exercise.Name;

            // activate the tab corresponding with the saved open tab
            tabSettings.SelectedTab = tabSettings.TabPages[DefaultTab];

            // Load Text tab
            ctlHeader1.FormattedText = Exercise.CBCTaskTemplate.Header1;
            ctlHeader2.FormattedText = Exercise.CBCTaskTemplate.Header2;
            ctlFooter.FormattedText = Exercise.CBCTaskTemplate.Footer;

            // Load Attributes tab
            ctlAttributes.ExerciseKey = Exercise.ExerciseKey;
            ctlAttributes.AttributeManager = Exercise.AttManager;
            ctlAttributes.AttributesUIUser = Exercise;
            ctlAttributes.CondRelUIUser = Exercise;
            ctlAttributes.ProhibitionsUIUser = this;
            ctlAttributes.AllowLevelRanking = false;
            ctlAttributes.Initialize();

            // Load Format tab

            // Part A
            ResponseTypeToControl(Exercise.ResponseType);

            ctlBestLabel.FormattedText = Exercise.CBCTaskTemplate.BestLabel;
            ctlWorstLabel.FormattedText = Exercise.CBCTaskTemplate.WorstLabel;

            bestRowBackgroundColor.Color = Exercise.CBCTaskTemplate.BestBackgroundColor;
            worstRowBackgroundColor.Color = Exercise.CBCTaskTemplate.WorstBackgroundColor;
            chkGraphicsBestWorst.Checked = Exercise.CBCTaskTemplate.BestWorstGraphicChecked ? true : false;

            txtConstSumTotal.Text = Exercise.ConstSumTotal;

            ((System.Windows.Forms.Control)txtConstSumInputLabel).Text = GlobalMethods.MultiToSingleLine(Exercise.ConstSumInputLabel);
            // Index 0 means LEFT and 1 means RIGHT. Any other stored position leaves the combo's
            // selection unchanged.
            switch (Exercise.ConstSumInputLabelPosition)
            {
                case EInputLabelPosition.Enum.LEFT:
                    cboConstSumInputLabelPosition.SelectedIndex = 0;
                    break;
                case EInputLabelPosition.Enum.RIGHT:
                    cboConstSumInputLabelPosition.SelectedIndex = 1;
                    break;
                default:
                    break;
            }

            chkConstSumAllowDecimals.Checked = Exercise.ConstSumAllowDecimals;
            chkConstSumRequireSubResponse.Checked = Exercise.ConstSumRequireSubResponse;
            chkConstSumIncludeTotal.Checked = Exercise.ConstSumIncludeTotal;

            // The alignment combo uses index 0 for DEFAULT, 1 for LEFT, 2 for CENTER and 3 for
            // RIGHT. The task alignment combo below uses the same order, and unmatched values
            // leave the selection as it is.
            switch (Exercise.ConstSumTotalAlignment)
            {
                case EAlign.Enum.LEFT:
                    cboConstSumTotalAlignment.SelectedIndex = 1;
                    break;
                case EAlign.Enum.CENTER:
                    cboConstSumTotalAlignment.SelectedIndex = 2;
                    break;
                case EAlign.Enum.RIGHT:
                    cboConstSumTotalAlignment.SelectedIndex = 3;
                    break;
                case EAlign.Enum.DEFAULT:
                    cboConstSumTotalAlignment.SelectedIndex = 0;
                    break;
                default:
                    break;
            }

            ((System.Windows.Forms.Control)txtConstSumTotalLabel).Text = GlobalMethods.MultiToSingleLine(Exercise.ConstSumTotalLabel);
            switch (Exercise.ConstSumTotalLabelPosition)
            {
                case EInputLabelPosition.Enum.LEFT:
                    cboConstSumTotalLabelPosition.SelectedIndex = 0;
                    break;
                case EInputLabelPosition.Enum.RIGHT:
                    cboConstSumTotalLabelPosition.SelectedIndex = 1;
                    break;
                default:
                    break;
            }

            // AllowEmpty is set before Text on each of the five width, padding and border
            // controls. The columns-per-task control below gets no such setting.
            ctlQuestWidth.AllowEmpty = true;
            ctlQuestWidth.Text = Exercise.QuestWidth;
            ctlTaskWidth.AllowEmpty = true;
            ctlTaskWidth.Text = Exercise.TaskWidth;
            ctlCellPadding.AllowEmpty = true;
            ctlCellPadding.Text = Exercise.CellPadding;
            ctlLevelBorder.AllowEmpty = true;
            ctlLevelBorder.Text = Exercise.LevelBorder;
            ctlConceptBorder.AllowEmpty = true;
            ctlConceptBorder.Text = Exercise.ConceptBorder;
            ctlColsPerTask.Text = Exercise.ColumnsPerTask;
            switch (Exercise.TaskAlignment)
            {
                case EAlign.Enum.LEFT:
                    cboTaskAlign.SelectedIndex = 1;
                    break;
                case EAlign.Enum.CENTER:
                    cboTaskAlign.SelectedIndex = 2;
                    break;
                case EAlign.Enum.RIGHT:
                    cboTaskAlign.SelectedIndex = 3;
                    break;
                case EAlign.Enum.DEFAULT:
                    cboTaskAlign.SelectedIndex = 0;
                    break;
                default:
                    break;
            }

            chkConceptSpacing.Checked = Exercise.ConceptSpacing;
            txtConceptSpacingValue.Text = Exercise.ConceptSpacingValue;
            chkRowSpacing.Checked = Exercise.RowSpacing;
            txtRowSpacingValue.Text = Exercise.RowSpacingValue;

            // The handlers are called with null sender and args to bring the dependent value
            // fields in line with the checkboxes just loaded. These handlers must therefore not
            // use their parameters.
            chkConceptSpacing_CheckedChanged(null, null);
            chkRowSpacing_CheckedChanged(null, null);

            // Part B
            ctrlColor1.Caption = "Alternating Concept Color 1";
            ctrlColor1.Color = Exercise.Color1;
            ctrlColor2.Caption = "Alternating Concept Color 2";
            ctrlColor2.Color = Exercise.Color2;

            ctlLevelText.FormattedText = Exercise.CBCTaskTemplate.LevelText;

            ctlAttLabels.FormattedText = Exercise.CBCTaskTemplate.AttLabels;
            chkIncludeAttLabels.Checked = Exercise.CBCTaskTemplate.IncludeAttLabels;
            ctlAttLabelWidth.AllowEmpty = true;
            ctlAttLabelWidth.Text = Exercise.CBCTaskTemplate.AttLabelWidth;
            // Called after both the checkbox and the width text are set, so the refresh sees the
            // loaded values.
            RefreshIncludeAttLabels();

            cboDisplayType.Items.Add("Standard CBC Display");
            cboDisplayType.Items.Add("Shelf-Facing Display");
            // The two display items must exist before this call sets SelectedIndex 0 or 1.
            // ControlToUseShelfFacing relies on this same order.
            UseShelfFacingToControl(Exercise.UseDifferentialShelfFacing);
            RefreshDisplayTypeControls();

            cboNoneOption.Items.Add("Do Not Include");
            cboNoneOption.Items.Add("Traditional");
            cboNoneOption.Items.Add("Dual-Response");
            // m_bManualComboSet is true only around this call. While it is set,
            // optResponseType_Click skips its image-panel and label logic.
            m_bManualComboSet = true;
            NoneOptionToControl(Exercise.NoneOption);
            m_bManualComboSet = false;
            RefreshNoneOptionControls();

            chkEnforceNoOverlap.Checked = Exercise.EnforceNoOverlap;

            // Load Design tab
            m_bIgnoreEvents = true;
            // When the exercise has neither random nor fixed choice tasks, the fields default to
            // 12 random and 2 fixed tasks. Otherwise the stored counts are shown.
            if ((Exercise.GetNumChoiceTasks(EQuestionType.Enum.CBC_RANDOM_TASK, null) == 0)
                && (Exercise.GetNumChoiceTasks(EQuestionType.Enum.CBC_FIXED_TASK, null) == 0))
            {
                // defaults to 12 random tasks and 2 fixed tasks
                ctlNumRTasks.Text = "12";
                ctlNumFTasks.Text = "2";
            }
            else
            {
                ctlNumRTasks.Text = Exercise.GetNumChoiceTasks(EQuestionType.Enum.CBC_RANDOM_TASK, null).ToString();
                ctlNumFTasks.Text = Exercise.GetNumChoiceTasks(EQuestionType.Enum.CBC_FIXED_TASK, null).ToString();
            }
            ctlConceptsPerTask.Text = Exercise.ConceptsPerTask.ToString();

            cboDesignMethod.Items.Add("Complete Enumeration");
            cboDesignMethod.Items.Add("Shortcut");
            cboDesignMethod.Items.Add("Random");
            cboDesignMethod.Items.Add("Balanced Overlap");
            // The item order must match the indexes returned by
            // ETaskGenerationMethod.EnumToOption, because the enum is turned straight into an
            // index.
            cboDesignMethod.SelectedIndex = ETaskGenerationMethod.EnumToOption(Exercise.TaskGenerationMethod);

            ctlNumDesigns.Text = Exercise.NumDesigns.ToString();
            ctlDesignSeed.Text = Exercise.DesignSeed.ToString();

            DesignTypeToControl(Exercise.DesignType);
            chkAlignAtts.Checked = Exercise.AlternativeSpecificAlign;
            // Partial-profile attribute indexes are stored 0-based and shown 1-based. A stored
            // first index of 0 shows as "1", and the tab handler subtracts 1 again when it reads
            // them back.
            ctlRotateStart.Text = (Exercise.PartialProfileFirstAtt + 1).ToString();
            ctlRotateEnd.Text = (Exercise.PartialProfileLastAtt + 1).ToString();
            ctlNumAtts.Text = Exercise.PartialProfileNumAtts.ToString();
            RefreshDesignTypeControls();

            // The advanced design frame is shown only when the license reports CBC ADM.
            fraAdvancedDesignSettings.Visible = CGlobalVariables.Singleton.LicenseManager.IsCbcAdm;

            ctlRandAtts.RandType = Exercise.RandomizeAttributes;
            // The same 0-based to 1-based shift applies here: a stored last random attribute of 4
            // appears as 5.
            ctlRandAtts.FirstRandomAtt = Exercise.FirstRandomAttribute + 1;
            ctlRandAtts.LastRandomAtt = Exercise.LastRandomAttribute + 1;

            cboConceptSort.Items.Add("None");
            cboConceptSort.Items.Add("Randomized level order");
            cboConceptSort.Items.Add("Natural level order");
            ConceptSortToControl(Exercise.ConceptSort);
            RefreshConceptSortControls();

            // Task labels
            chkShowConceptLabels.Checked = Exercise.CBCTaskTemplate.ShowConceptLabelsChecked;
            chkRepeatConceptLabels.Checked = Exercise.CBCTaskTemplate.RepeatConceptLabels;
            PopulateConceptLabelsDgv();
            ctlFormatConceptLabel.FormattedText = Exercise.CBCTaskTemplate.ConceptLabelsFormatting;
            ctlTopCornerLabel.FormattedText = Exercise.CBCTaskTemplate.TopCornerLabel;
            ctlBottomCornerLabel.FormattedText = Exercise.CBCTaskTemplate.BottomCornerLabel;

            // The bottom corner label is hidden for best-worst, matching what
            // optResponseType_Click does for that response type.
            if (optBestWorst.Checked)
            {
                ctlBottomCornerLabel.Visible = false;
            }
            chkShowConceptLabels_CheckedChanged(null, null);

            // Cleared before the refresh calls below, so tabSettings_SelectedIndexChanged runs its
            // full logic and sets HelpContextId for the initially selected tab.
            m_bIgnoreEvents = false;

            ToggleAdvancedSettings(m_bShowAdvanced);
            RefreshEnforceNoOverlapControls();
            tabSettings_SelectedIndexChanged(tabSettings, EventArgs.Empty);
        }

        /// <summary>
        /// Rebuilds the concept-label grid as a single row with one column per label. The column
        /// count is the smaller of the stored label count and the concepts per task, plus one when
        /// the Traditional none option is selected. For example, 3 concepts with Traditional and 5
        /// stored labels gives 4 columns, while 3 concepts with 2 stored labels gives 2.
        /// Int32.Parse throws if the concepts-per-task text is not an integer.
        /// </summary>
        private void PopulateConceptLabelsDgv()
        {
            // Rows and columns are both cleared, so repeated calls start from an empty grid
            // instead of adding to the old columns.
            dgvConceptLabels.Rows.Clear();
            dgvConceptLabels.Columns.Clear();

            int iNumberOfConceptLabels = Math.Min(Exercise.CBCTaskTemplate.ConceptLabels.Count, Int32.Parse(ctlConceptsPerTask.Text) + (ControlToNoneOption() == ENoneAlternative.Enum.TRADITIONAL ? 1 : 0));
            for (var iColumnCounter = 0; iColumnCounter < iNumberOfConceptLabels; iColumnCounter++)
            {
                dgvConceptLabels.Columns.Add("Concept" + (iColumnCounter + 1), "Concept " + (iColumnCounter + 1));
                dgvConceptLabels.Columns[iColumnCounter].SortMode = DataGridViewColumnSortMode.NotSortable;

                // Every column gets the same fill weight of 1, so when the grid fills its width
                // the columns share it equally.
                dgvConceptLabels.Columns[iColumnCounter].FillWeight = 1;
            }

            // The single row is added only after all columns exist, so it has one cell for each
            // column filled below.
            dgvConceptLabels.Rows.Add();
            for (var iColumnCounter = 0; iColumnCounter < iNumberOfConceptLabels; iColumnCounter++)
            {
                dgvConceptLabels.Rows[0].Cells[iColumnCounter].Value = Exercise.CBCTaskTemplate.ConceptLabels[iColumnCounter];
            }
        }

        /// <summary>
        /// The three design-type radios all just refresh the dependent controls. In WinForms
        /// CheckedChanged fires for the button that is unchecked as well as the one that is
        /// checked, so one switch can run the refresh twice.
        /// </summary>
        private void optAltDesign_CheckedChanged(object sender, EventArgs e)
        {
            RefreshDesignTypeControls();
        }

        private void optPartDesign_CheckedChanged(object sender, EventArgs e)
        {
            RefreshDesignTypeControls();
        }

        private void optTradDesign_CheckedChanged(object sender, EventArgs e)
        {
            RefreshDesignTypeControls();
        }

        /// <summary>
        /// When not ignoring events and partial profile is selected, the rotate range is checked
        /// before the new tab is accepted. A valid range is pushed to the attributes control as
        /// 0-based indexes. An invalid range forces the Design tab (index 3) back and returns
        /// early.
        /// </summary>
        private void tabSettings_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!m_bIgnoreEvents)
            {
                if (optPartDesign.Checked)
                {
                    if (VerifyPartialProfileParams())
                    {
                        // The text boxes are 1-based, so 1 is subtracted: entries 2 and 4 become
                        // indexes 1 and 3. Convert.ToInt32 runs only after
                        // VerifyPartialProfileParams has returned true.
                        ctlAttributes.CBCPartialProfileStartIdx = Convert.ToInt32(ctlRotateStart.Text) - 1;
                        ctlAttributes.CBCPartialProfileEndIdx = Convert.ToInt32(ctlRotateEnd.Text) - 1;
                    }
                    else
                    {
                        // The call via SelectedIndex=3 recursively calls
                        // this function but return before fall-through.
                        m_bIgnoreEvents = true;
                        tabSettings.SelectedIndex = 3; // design tab
                        m_bIgnoreEvents = false;
                        return;
                    }
                }
            }
            // Maps tab indexes to help topics: 0 question text, 1 attributes, 2 response type, 3
            // design, 4 format, 5 task labels, 6 skip logic. These indexes must follow the tab
            // page order. Any other index leaves HelpContextId unchanged.
            switch (tabSettings.SelectedIndex)
            {
                case 0:
                    HelpContextId = m_strQuestionTextTabHelpId;
                    break;
                case 1:
                    HelpContextId = m_strAttributesTabHelpId;
                    break;
                case 5:
                    HelpContextId = m_strTaskLabelsTabHelpId;
                    break;
                case 2:
                    // The response type tab is refreshed on entry, before its help id is set.
                    RefreshResponseType();
                    HelpContextId = m_strResponseTypeTabHelpId;
                    break;
                case 4:
                    HelpContextId = m_strFormatTabHelpId;
                    break;
                case 3:
                    HelpContextId = m_strDesignTabHelpId;
                    // Entering the design tab refreshes the enforce-no-overlap controls. The same
                    // call is made at the end of form load.
                    RefreshEnforceNoOverlapControls();
                    break;
                case 6:
                    HelpContextId = m_strSkipLogicTabHelpId;
                    break;
            }
        }

        /// <summary>
        /// The graphics button is usable only while the graphics checkbox is ticked.
        /// </summary>
        private void chkGraphicsBestWorst_CheckedChanged(object sender, EventArgs e)
        {
            cmdGraphicsBestWorst.Enabled = chkGraphicsBestWorst.Checked;
        }

        /// <summary>
        /// One handler serves all three response radios, and each radio's Tag must hold the
        /// MultiPanelPage to show. When m_bManualComboSet is clear, the label defaults are reset
        /// first, and then the selected response type picks the example image and may override
        /// those defaults.
        /// </summary>
        private void optResponseType_Click(object sender, EventArgs e)
        {
            responseTypeMultiPanel.SelectedPage = (MultiPanelPage)((RadioButton)sender).Tag;

            // Don't base the images page on the right-hand panel selection,
            // but when the user manually selects via mouse do it.
            if (!m_bManualComboSet)
            {
                // These defaults come first so that switching away from best-worst shows the
                // bottom corner label again and ties the width fields back to the include-labels
                // checkbox.
                ctlBottomCornerLabel.Visible = true;
                ctlAttLabelWidth.Enabled = chkIncludeAttLabels.Checked;
                lblAttLabelWidth.Enabled = chkIncludeAttLabels.Checked;

                switch (ControlToResponseType())
                {
                    case ECbcResponseType.Enum.CONSTANT_SUM:
                        multiPanelImages.SelectedPage = fraConstantSumImage;
                        // Constant sum with the dual-response none option only raises a warning.
                        // Neither setting is changed.
                        if (ControlToNoneOption() == ENoneAlternative.Enum.DUAL_RESPONSE)
                        {
                            MessageBox.Show(@"The ""Dual-Response None Option"" is not compatible with the ""Constant Sum / Allocation"" response type.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        break;
                    case ECbcResponseType.Enum.BEST_WORST:
                        multiPanelImages.SelectedPage = fraBestWorstImage;
                        ctlBottomCornerLabel.Visible = false;
                        ctlAttLabelWidth.Enabled = true;
                        lblAttLabelWidth.Enabled = true;
                        break;
                    case ECbcResponseType.Enum.DISCRETE_CHOICE:
                        multiPanelImages.SelectedPage = fraDiscreteChoiceImage;
                        break;
                }
            }
        }

        /// <summary>
        /// The dialog is seeded from the task template, and all six values are written back to the
        /// template only on OK. Cancel discards the edits. The values go directly to the exercise,
        /// not to controls on this form.
        /// </summary>
        private void cmdGraphicsBestWorst_Click(object sender, EventArgs e)
        {
            using (var graphicalDialog = new BestWorstGraphicalSelectForm())
            {
                graphicalDialog.txtGraphicalCheckboxWorstChecked.Text = Exercise.CBCTaskTemplate.WorstChecked;
                graphicalDialog.txtGraphicalCheckboxWorst.Text = Exercise.CBCTaskTemplate.WorstUnchecked;
                graphicalDialog.txtGraphicalCheckboxBestChecked.Text = Exercise.CBCTaskTemplate.BestChecked;
                graphicalDialog.txtGraphicalCheckboxBest.Text = Exercise.CBCTaskTemplate.BestUnchecked;

                graphicalDialog.ctlGraphicHeight.Text = Exercise.CBCTaskTemplate.BestWorstGraphicHeight;
                graphicalDialog.ctlGraphicWidth.Text = Exercise.CBCTaskTemplate.BestWorstGraphicWidth;

                DialogResult dr = graphicalDialog.ShowDialog();
                if (dr == DialogResult.OK)
                {
                    Exercise.CBCTaskTemplate.BestChecked = graphicalDialog.txtGraphicalCheckboxBestChecked.Text;
                    Exercise.CBCTaskTemplate.BestUnchecked = graphicalDialog.txtGraphicalCheckboxBest.Text;
                    Exercise.CBCTaskTemplate.WorstChecked = graphicalDialog.txtGraphicalCheckboxWorstChecked.Text;
                    Exercise.CBCTaskTemplate.WorstUnchecked = graphicalDialog.txtGraphicalCheckboxWorst.Text;

                    Exercise.CBCTaskTemplate.BestWorstGraphicHeight = graphicalDialog.ctlGraphicHeight.Text;
                    Exercise.CBCTaskTemplate.BestWorstGraphicWidth = graphicalDialog.ctlGraphicWidth.Text;
                }
            }
        }

        /// <summary>
        /// The single-line label is expanded for editing, and the result is collapsed back to one
        /// line only on OK. Cancel leaves the text box unchanged.
        /// </summary>
        private void cmdEditConstSumInputLabel_Click(object sender, EventArgs e)
        {
            using (SyntaxEditorForm formHtml = new SyntaxEditorForm())
            {
                formHtml.Previewable = false;

                formHtml.EditText = GlobalMethods.SingleToMultiLine(((System.Windows.Forms.Control)this.txtConstSumInputLabel).Text);
                formHtml.Language = CGlobalVariables.Singleton.HtmlLanguage;
                if (formHtml.ShowDialog() == DialogResult.OK)
                {
                    // Force input labels to be single-lined
                    ((System.Windows.Forms.Control)txtConstSumInputLabel).Text = GlobalMethods.MultiToSingleLine(formHtml.EditText);
                }
            }
        }

        /// <summary>
        /// Works the same way as the input label editor, for the total label.
        /// </summary>
        private void cmdEditConstSumTotalLabel_Click(object sender, EventArgs e)
        {
            using (SyntaxEditorForm formHtml = new SyntaxEditorForm())
            {
                formHtml.Previewable = false;

                formHtml.EditText = GlobalMethods.SingleToMultiLine(((System.Windows.Forms.Control)this.txtConstSumTotalLabel).Text);
                formHtml.Language = CGlobalVariables.Singleton.HtmlLanguage;
                if (formHtml.ShowDialog() == DialogResult.OK)
                {
                    // Force total labels to be single-lined
                    ((System.Windows.Forms.Control)txtConstSumTotalLabel).Text = GlobalMethods.MultiToSingleLine(formHtml.EditText);
                }
            }
        }

        /// <summary>
        /// AllowDecimals is taken from the checkbox on the form rather than the saved exercise, so
        /// an unsaved tick is reflected. An indeterminate state counts as false. The other three
        /// values are read from and written to the exercise only on OK.
        /// </summary>
        private void cmdResponseTypeAdvancedConstantSumSettings_Click(object sender, EventArgs e)
        {
            using (dlgCbcConstantSumAdvancedSettings frmDialog = new dlgCbcConstantSumAdvancedSettings())
            {
                frmDialog.AllowDecimals = chkConstSumAllowDecimals.CheckState == CheckState.Checked;

                frmDialog.ErrorOver = Exercise.ConstSumErrorOver;
                frmDialog.ErrorUnder = Exercise.ConstSumErrorUnder;
                frmDialog.InputBoxWidth = Exercise.ConstSumInputBoxWidth;

                DialogResult dr = frmDialog.ShowDialog();
                if (dr == DialogResult.OK)
                {
                    Exercise.ConstSumErrorOver = frmDialog.ErrorOver;
                    Exercise.ConstSumErrorUnder = frmDialog.ErrorUnder;
                    Exercise.ConstSumInputBoxWidth = frmDialog.InputBoxWidth;
                }
            }
        }

        /// <summary>
        /// All eight total-related label, text and combo controls follow the include-total
        /// checkbox.
        /// </summary>
        private void chkConstSumIncludeTotal_CheckedChanged(object sender, EventArgs e)
        {
            lblConstSumTotalLabel.Enabled = chkConstSumIncludeTotal.Checked;
            ((System.Windows.Forms.Control)txtConstSumTotalLabel).Enabled = chkConstSumIncludeTotal.Checked;
            cmdEditConstSumTotalLabel.Enabled = chkConstSumIncludeTotal.Checked;
            lblConstSumTotalAlignment.Enabled = chkConstSumIncludeTotal.Checked;
            cboConstSumTotalAlignment.Enabled = chkConstSumIncludeTotal.Checked;
            lblConstSumTotalLabelPositionBefore.Enabled = chkConstSumIncludeTotal.Checked;
            cboConstSumTotalLabelPosition.Enabled = chkConstSumIncludeTotal.Checked;
            lblConstSumTotalLabelPositionAfter.Enabled = chkConstSumIncludeTotal.Checked;
        }

        /// <summary>
        /// Shows the topic for the current HelpContextId, which the tab handler keeps in step with
        /// the active tab. Setting Handled stops further processing of the help request.
        /// </summary>
        private void frmCBC_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            Program.ShowHelpTopic(this, HelpContextId);
            hlpevent.Handled = true;
        }

        /// <summary>
        /// Index 1 gives SORT_RANDOM and index 2 gives SORT_FIXED. Index 0, no selection (-1) and
        /// any other index all give SORT_NONE.
        /// </summary>
        private EConceptSortType.Enum ControlToConceptSort()
        {
            EConceptSortType.Enum enumConceptSort = EConceptSortType.Enum.SORT_NONE;

            switch (cboConceptSort.SelectedIndex)
            {
                case 0:
                    enumConceptSort = EConceptSortType.Enum.SORT_NONE;
                    break;
                case 1:
                    enumConceptSort = EConceptSortType.Enum.SORT_RANDOM;
                    break;
                case 2:
                    enumConceptSort = EConceptSortType.Enum.SORT_FIXED;
                    break;
            }

            return enumConceptSort;
        }

        /// <summary>
        /// This is the inverse of ControlToConceptSort. An enum value outside the three listed
        /// leaves the selection as it is.
        /// </summary>
        private void ConceptSortToControl(EConceptSortType.Enum enumConceptSort)
        {
            switch (enumConceptSort)
            {
                case EConceptSortType.Enum.SORT_NONE:
                    cboConceptSort.SelectedIndex = 0;
                    break;
                case EConceptSortType.Enum.SORT_RANDOM:
                    cboConceptSort.SelectedIndex = 1;
                    break;
                case EConceptSortType.Enum.SORT_FIXED:
                    cboConceptSort.SelectedIndex = 2;
                    break;
            }
        }

        /// <summary>
        /// The radios are checked in the order traditional, alternative-specific, partial profile.
        /// If none is checked, the result is TRADITIONAL.
        /// </summary>
        private ECbcDesignType.Enum ControlToDesignType()
        {
            ECbcDesignType.Enum enumDesignType = ECbcDesignType.Enum.TRADITIONAL;

            if (optTradDesign.Checked)
            {
                enumDesignType = ECbcDesignType.Enum.TRADITIONAL;
            }
            else if (optAltDesign.Checked)
            {
                enumDesignType = ECbcDesignType.Enum.ALT_SPECIFIC;
            }
            else if (optPartDesign.Checked)
            {
                enumDesignType = ECbcDesignType.Enum.PARTIAL_PROFILE;
            }
            return enumDesignType;
        }

        private void DesignTypeToControl(ECbcDesignType.Enum enumDesignType)
        {
            switch (enumDesignType)
            {
                case ECbcDesignType.Enum.ALT_SPECIFIC:
                    optAltDesign.Checked = true;
                    break;
                case ECbcDesignType.Enum.PARTIAL_PROFILE:
                    optPartDesign.Checked = true;
                    break;
                case ECbcDesignType.Enum.TRADITIONAL:
                    optTradDesign.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// Indexes 0 to 2 map to do-not-include, traditional and dual-response. No selection gives
        /// UNDEFINED, unlike the concept sort converter, which falls back to a real value.
        /// </summary>
        private ENoneAlternative.Enum ControlToNoneOption()
        {
            ENoneAlternative.Enum enumNoneOption = ENoneAlternative.Enum.UNDEFINED;

            switch (cboNoneOption.SelectedIndex)
            {
                case 0:
                    {
                        enumNoneOption = ENoneAlternative.Enum.DO_NOT_INCLUDE;
                        break;
                    }
                case 1:
                    {
                        enumNoneOption = ENoneAlternative.Enum.TRADITIONAL;
                        break;
                    }
                case 2:
                    {
                        enumNoneOption = ENoneAlternative.Enum.DUAL_RESPONSE;
                        break;
                    }
            }
            return enumNoneOption;
        }

        /// <summary>
        /// UNDEFINED and any other unlisted value leave the combo selection unchanged.
        /// </summary>
        private void NoneOptionToControl(ENoneAlternative.Enum enumNoneOption)
        {
            switch (enumNoneOption)
            {
                case ENoneAlternative.Enum.DO_NOT_INCLUDE:
                    cboNoneOption.SelectedIndex = 0;
                    break;
                case ENoneAlternative.Enum.TRADITIONAL:
                    cboNoneOption.SelectedIndex = 1;
                    break;
                case ENoneAlternative.Enum.DUAL_RESPONSE:
                    cboNoneOption.SelectedIndex = 2;
                    break;
            }
        }

        /// <summary>
        /// Returns UNDEFINED when none of the three response radios is checked.
        /// </summary>
        private ECbcResponseType.Enum ControlToResponseType()
        {
            if (optDiscreteChoice.Checked)
            {
                return ECbcResponseType.Enum.DISCRETE_CHOICE;
            }
            else if (optConstantSum.Checked)
            {
                return ECbcResponseType.Enum.CONSTANT_SUM;
            }
            else if (optBestWorst.Checked)
            {
                return ECbcResponseType.Enum.BEST_WORST;
            }
            else return ECbcResponseType.Enum.UNDEFINED;
        }

        /// <summary>
        /// An unlisted response type leaves all three radios as they are.
        /// </summary>
        private void ResponseTypeToControl(ECbcResponseType.Enum enumResponseType)
        {
            switch (enumResponseType)
            {
                case ECbcResponseType.Enum.DISCRETE_CHOICE:
                    optDiscreteChoice.Checked = true;
                    break;
                case ECbcResponseType.Enum.CONSTANT_SUM:
                    optConstantSum.Checked = true;
                    break;
                case ECbcResponseType.Enum.BEST_WORST:
                    optBestWorst.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// Index 0, the standard display, gives false. Every other index, including -1 for no
        /// selection, gives true.
        /// </summary>
        private bool ControlToUseShelfFacing()
        {
            return cboDisplayType.SelectedIndex == 0 ? false : true;
        }

        /// <summary>
        /// True selects the shelf-facing item at index 1, and false selects the standard item at
        /// index 0.
        /// </summary>
        private void UseShelfFacingToControl(bool bUseShelfFacing)
        {
            cboDisplayType.SelectedIndex = bUseShelfFacing ? 1 : 0;
        }
    }
}
