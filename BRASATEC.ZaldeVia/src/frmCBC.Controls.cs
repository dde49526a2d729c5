/*
 * The CBC exercise editor's part that declares its controls, builds the form with change events
 * held off, and answers the prohibitions control's questions about what CBC designs allow. OK and
 * Generate Design follow the same order: Verify the screen, Save it into Exercise, then act,
 * because the design generator reads its parameters from Exercise rather than from the controls.
 * Generating a design and accepting a prohibitions change both work on one design file beside the
 * study, named from the study's path and name plus the exercise's suffix. Two flags,
 * m_bIgnoreEvents and m_bManualComboSet, stop change handlers from rebuilding parts of the screen
 * while it is being filled in code.
 */
using System;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The CBC exercise screen's control fields (created by InitializeComponent in
    /// frmCBC.Designer.cs), its constructor, the exercise it edits, the answers it gives the
    /// prohibitions control, and the handlers of its design fields.
    /// </summary>
    public partial class frmCBC
    {
        #region Controls

        /// <summary>
        /// Holds components created with a container, such as the tooltip; Dispose releases them.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip ToolTipMain;
        private System.Windows.Forms.Button cmdEditConstSumInputLabel;
        private System.Windows.Forms.Button cmdEditConstSumTotalLabel;
        private System.Windows.Forms.Button cmdRename;
        private System.Windows.Forms.Button cmdAdvanced;
        private System.Windows.Forms.Button cmdPreview;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Label lblNote;
        private System.Windows.Forms.TabPage _tabSettings_Tab6;
        private BRASATEC.Forms.Controls.MultiPanel multiPanelImages;
        private BRASATEC.Forms.Controls.MultiPanelPage fraDiscreteChoiceImage;
        private System.Windows.Forms.PictureBox pictureBox1;
        private BRASATEC.Forms.Controls.MultiPanelPage fraBestWorstImage;
        private System.Windows.Forms.PictureBox pictureBox2;
        private BRASATEC.Forms.Controls.MultiPanelPage fraConstantSumImage;
        private System.Windows.Forms.PictureBox pictureBox3;
        private BRASATEC.Forms.Controls.MultiPanel responseTypeMultiPanel;
        private BRASATEC.Forms.Controls.MultiPanelPage panelConstantSumSettings;
        private System.Windows.Forms.GroupBox groupBox_ConstantSumOptions;
        private System.Windows.Forms.ComboBox cboConstSumTotalLabelPosition;
        private System.Windows.Forms.ComboBox cboConstSumTotalAlignment;
        private System.Windows.Forms.CheckBox chkConstSumIncludeTotal;
        private System.Windows.Forms.CheckBox chkConstSumRequireSubResponse;
        private System.Windows.Forms.CheckBox chkConstSumAllowDecimals;
        private System.Windows.Forms.ComboBox cboConstSumInputLabelPosition;
        private System.Windows.Forms.Button cmdAdvancedConstSumTotal;
        private ActiproSoftware.SyntaxEditor.SyntaxEditor txtConstSumTotalLabel;
        private ScriptTextBox txtConstSumTotal;
        private ActiproSoftware.SyntaxEditor.SyntaxEditor txtConstSumInputLabel;
        private System.Windows.Forms.Label lblConstSumTotalLabelPositionAfter;
        private System.Windows.Forms.Label lblConstSumTotalLabelPositionBefore;
        private System.Windows.Forms.Label lblConstSumTotalAlignment;
        private System.Windows.Forms.Label lblConstSumTotalLabel;
        private System.Windows.Forms.Label lblConstSumLabelPositionPost;
        private System.Windows.Forms.Label lblConstSumLabelPositionPre;
        private System.Windows.Forms.Label lblConstSumInputLabel;
        private System.Windows.Forms.Label lblConstSumTotal;
        private BRASATEC.Forms.Controls.MultiPanelPage panelEmpty;
        private BRASATEC.Forms.Controls.MultiPanelPage panelBestWorstSettings;
        private System.Windows.Forms.GroupBox groupBox_BestWorstOptions;
        private System.Windows.Forms.CheckBox chkGraphicsBestWorst;
        private System.Windows.Forms.Button cmdGraphicsBestWorst;
        private ColorPicker worstRowBackgroundColor;
        private FormattedTextEditor ctlBestLabel;
        private FormattedTextEditor ctlWorstLabel;
        private ColorPicker bestRowBackgroundColor;
        private System.Windows.Forms.GroupBox fraResponseTypes;
        private System.Windows.Forms.RadioButton optBestWorst;
        private System.Windows.Forms.RadioButton optConstantSum;
        private System.Windows.Forms.RadioButton optDiscreteChoice;
        private System.Windows.Forms.TabPage _tabSettings_Tab5;
        private System.Windows.Forms.Label lblSkipLogic;
        private System.Windows.Forms.TabPage _tabSettings_Tab4;
        private System.Windows.Forms.GroupBox groupAdvancedDesignSettings;
        private System.Windows.Forms.Label lblEnforceNoOverlapNote;
        private System.Windows.Forms.CheckBox chkEnforceNoOverlap;
        private System.Windows.Forms.ComboBox cboConceptSort;
        private System.Windows.Forms.Button cmdConceptSortSettings;
        private System.Windows.Forms.Label lblConceptSorting;
        private System.Windows.Forms.Label lblRandomizeAtts;
        private RandAtts ctlRandAtts;
        private System.Windows.Forms.ComboBox cboDesignMethod;
        private NumericTextBox ctlNumDesigns;
        private NumericTextBox ctlDesignSeed;
        private System.Windows.Forms.Label lblDesignSeed;
        private System.Windows.Forms.Label lblDesignMethod;
        private System.Windows.Forms.Label lblNumDesigns;
        private System.Windows.Forms.Button cmdGenerateDesign;
        private System.Windows.Forms.Button cmdTestDesign;
        private System.Windows.Forms.Button cmdImportExportDesign;
        private System.Windows.Forms.GroupBox fraDesignSettingsHelp;
        private System.Windows.Forms.Label lblDesignHelp;
        private System.Windows.Forms.GroupBox fraExperimentalDesign;
        private System.Windows.Forms.Button cmdToggleAdvanced;
        private System.Windows.Forms.Label lblNoneOption;
        private System.Windows.Forms.Button cmdNoneOptionSettings;
        private System.Windows.Forms.ComboBox cboNoneOption;
        private System.Windows.Forms.Button cmdFixedSettings;
        private NumericTextBox ctlNumRTasks;
        private NumericTextBox ctlNumFTasks;
        private NumericTextBox ctlConceptsPerTask;
        private System.Windows.Forms.Label lblNumRTasks;
        private System.Windows.Forms.Label lblNumFTasks;
        private System.Windows.Forms.Label lblConceptsPerTask;
        private System.Windows.Forms.Label lblConceptsPerTaskNote;
        private System.Windows.Forms.GroupBox fraAdvancedDesignSettings;
        private NumericTextBox ctlNumAtts;
        private System.Windows.Forms.Label lblNumAtts;
        private System.Windows.Forms.RadioButton optAltDesign;
        private System.Windows.Forms.RadioButton optPartDesign;
        private System.Windows.Forms.RadioButton optTradDesign;
        private NumericTextBox ctlRotateStart;
        private NumericTextBox ctlRotateEnd;
        private System.Windows.Forms.Label lblRotateStart;
        private System.Windows.Forms.Label lblRotateEnd;
        private System.Windows.Forms.Label lblOutsideRangeAttDescription;
        private System.Windows.Forms.CheckBox chkAlignAtts;
        private System.Windows.Forms.TabPage _tabSettings_Tab3;
        private System.Windows.Forms.GroupBox fraFormat;
        private System.Windows.Forms.Label lblAttributeLabels;
        private System.Windows.Forms.Label lblLevelText;
        private System.Windows.Forms.Label lblRowSpacingValue;
        private NumericTextBox txtRowSpacingValue;
        private System.Windows.Forms.CheckBox chkRowSpacing;
        private System.Windows.Forms.Label lblConceptSpacingValue;
        private NumericTextBox txtConceptSpacingValue;
        private NumericTextBox ctlConceptBorder;
        private System.Windows.Forms.Label lblConceptBorder;
        private System.Windows.Forms.ComboBox cboTaskAlign;
        private System.Windows.Forms.CheckBox chkConceptSpacing;
        private System.Windows.Forms.CheckBox chkIncludeAttLabels;
        private NumericTextBox ctlCellPadding;
        private NumericTextBox ctlLevelBorder;
        private NumericTextBox ctlTaskWidth;
        private TextFormatEditor ctlAttLabels;
        private TextFormatEditor ctlLevelText;
        private NumericTextBox ctlColsPerTask;
        private NumericTextBox ctlAttLabelWidth;
        private NumericTextBox ctlQuestWidth;
        private ColorPicker ctrlColor1;
        private ColorPicker ctrlColor2;
        private System.Windows.Forms.Label lblLevelBorder;
        private System.Windows.Forms.Label lblCellPadding;
        private System.Windows.Forms.Label lblTaskWidth;
        private System.Windows.Forms.Label lblTaskAlign;
        private System.Windows.Forms.Label lblColsPerTask;
        private System.Windows.Forms.Label lblAttLabelWidth;
        private System.Windows.Forms.Label lblQuestWidth;
        private System.Windows.Forms.GroupBox fraDisplayType;
        private System.Windows.Forms.ComboBox cboDisplayType;
        private System.Windows.Forms.Button cmdDisplayTypeSettings;
        private System.Windows.Forms.TabPage _tabSettings_Tab2;
        private Attributes ctlAttributes;
        private System.Windows.Forms.TabPage _tabSettings_Tab1;
        private FormattedTextEditor ctlHeader2;
        private FormattedTextEditor ctlFooter;
        private FormattedTextEditor ctlHeader1;
        private System.Windows.Forms.TabControl tabSettings;
        private System.Windows.Forms.TabPage _tab_settings_7;
        private System.Windows.Forms.CheckBox chkRepeatConceptLabels;
        private System.Windows.Forms.DataGridView dgvConceptLabels;
        private System.Windows.Forms.CheckBox chkShowConceptLabels;
        private System.Windows.Forms.Button cmdEditTableRow;
        private TextFormatEditor ctlFormatConceptLabel;
        private FormattedTextEditor ctlBottomCornerLabel;
        private FormattedTextEditor ctlTopCornerLabel;

        #endregion

        #region Private variables

        /// <summary>
        /// Help topic IDs for the tabs. The prohibitions ID is passed to the prohibitions control
        /// through PairsTabHelpId.
        /// </summary>
        private const string m_strQuestionTextTabHelpId = "HID_WEB_CBC_QUESTION_TEXT";
        private const string m_strAttributesTabHelpId = "HID_WEB_CBC_ATTRIBUTES";
        private const string m_strResponseTypeTabHelpId = "HID_WEB_CBC_RESPONSE_TYPE";
        private const string m_strDesignTabHelpId = "HID_WEB_CBC_DESIGNS";
        private const string m_strFormatTabHelpId = "HID_WEB_CBC_FORMAT";
        private const string m_strTaskLabelsTabHelpId = "HID_WEB_CBC_TASK_LABELS";
        private const string m_strSkipLogicTabHelpId = "HID_WEB_CBC_SKIP_LOGIC";
        private const string m_strProhibitionsHelpId = "HID_WEB_CBC_PROHIBITIONS";

        /// <summary>
        /// Shown in the design help label whenever no setting with its own description has focus;
        /// resetHelpText puts it back.
        /// </summary>
        private const string m_strDesignHelpDefault = "Select a setting to see a description of it here.";

        /// <summary>
        /// True while the form fills its controls, so their change events do not act.
        /// </summary>
        private bool m_bIgnoreEvents;

        /// <summary>
        /// True while the None option combo is set in code.
        /// </summary>
        private bool m_bManualComboSet;

        /// <summary>
        /// Whether the advanced design settings are shown; they are shown when the form opens.
        /// </summary>
        private bool m_bShowAdvanced = true;

        #endregion

        #region Constructor

        public frmCBC()
        {
            // InitializeComponent sets the controls' first values and wires their handlers, so
            // events are held off until it returns. Otherwise handlers such as
            // ctlConceptsPerTask_Change would rebuild the screen from a half-built form.
            m_bIgnoreEvents = true;
            InitializeComponent();
            ClientSize = ClientSize; // Mono framed the form without the caption that Text adds after ControlBox = false
            m_bIgnoreEvents = false;
        }

        protected override void Dispose(bool disposing)
        {
            // components is null when no component needed a container, so it is checked before
            // disposing.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The exercise edited; OK saves the screen into it.
        /// </summary>
        public CCbcExercise Exercise { get; set; }

        /// <summary>
        /// The tab shown when the form opens.
        /// </summary>
        public int DefaultTab { get; set; }

        /// <summary>
        /// Where new choice-task questions are put in the questionnaire (-1: after the exercise's
        /// other questions).
        /// </summary>
        public int PreferredQIdx { get; set; } = -1;

        /// <summary>
        /// The help topic of the tab shown.
        /// </summary>
        public string HelpContextId { get; set; }

        #endregion

        #region IProhibitionsUIUser

        /// <summary>
        /// CBC designs take prohibitions across attributes (the advanced tab) and null levels.
        /// </summary>
        public bool AdvancedTab
        {
            get { return true; }
        }

        /// <summary>
        /// Every level of an attribute may not be prohibited: a concept could not be built.
        /// </summary>
        public bool AllowProhibitAllLevels
        {
            get { return false; }
        }

        /// <summary>
        /// CBC designs accept null-level prohibitions, so the prohibitions control shows its null
        /// levels tab.
        /// </summary>
        public bool NullLevelsTab
        {
            get { return true; }
        }

        public string PairsTabHelpId
        {
            get { return m_strProhibitionsHelpId; }
        }

        /// <summary>
        /// The concepts per task as entered on the Design tab.
        /// </summary>
        public int MaxConceptsPerTask
        {
            // Read from the Design tab's control, not from Exercise, so the prohibitions control
            // sees an edited value before it is saved.
            get { return ctlConceptsPerTask.TextAsLong; }
        }

        /// <summary>
        /// A change of prohibitions makes an existing design file out of date: the user is asked
        /// first, and a yes deletes the file, so a new design must be generated.
        /// </summary>
        public bool AllowProhibitionsInvalidateDesignFile()
        {
            // The path is the study folder, a backslash, the study name and the exercise's suffix.
            // For a study named Test in C:\Surveys this is C:\Surveys\Test followed by the suffix,
            // the same path cmdGenerateDesign_Click writes to.
            string strDesignFile = CGlobalVariables.Singleton.Study.Path + "\\" + CGlobalVariables.Singleton.Study.Name + Exercise.DesignFileNameSuffix;
            // With no design file there is nothing to invalidate, so the change is allowed without
            // asking.
            if (!System.IO.File.Exists(strDesignFile))
            {
                return true;
            }
            // Any answer other than Yes, including closing the box, refuses the change and leaves
            // the file in place.
            if (MessageBox.Show(this, "Changing the prohibitions will invalidate the current CBC design file.  If you are currently fielding your survey or have already collected data using this design, we recommend that you NOT make this change.\n\nWould you like to continue and delete the CBC design file?",
                    "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                return false;
            }
            // The file is deleted first, and then the exercise's design parameters take a new
            // design ID.
            System.IO.File.Delete(strDesignFile);
            Exercise.CBCDesignParams.NewDesignID();
            return true;
        }

        #endregion

        #region Button Handlers

        /// <summary>
        /// OK saves the screen into the exercise when it verifies.
        /// </summary>
        private void cmdOK_Click(object sender, EventArgs e)
        {
            // A failed verification returns without setting DialogResult, so the form stays open
            // with the user's edits.
            if (!Verify())
            {
                return;
            }
            Save();
            // Setting DialogResult closes the modal form. This happens only after Save has written
            // the screen into Exercise.
            DialogResult = DialogResult.OK;
        }

        private void cmdToggleAdvanced_Click(object sender, EventArgs e)
        {
            // The flag starts true, so the first click hides the advanced group and relabels the
            // button "Show Advanced Settings", and the next click shows it again.
            m_bShowAdvanced = !m_bShowAdvanced;
            ToggleAdvancedSettings(m_bShowAdvanced);
        }

        /// <summary>
        /// Generates the random tasks' design from the screen's settings: the screen is verified
        /// and saved, the exercise's questions are verified (the user may go on past warnings), the
        /// CBC designer builds the versions while the progress window shows, and the design file is
        /// written. Generating is not part of the demo.
        /// </summary>
        private void cmdGenerateDesign_Click(object sender, EventArgs e)
        {
            // The license is checked before anything else, so an unlicensed user gets the demo
            // message and the screen is neither verified nor saved.
            if (!CGlobalVariables.Singleton.LicenseManager.IsCbcLicensed)
            {
                MessageBox.Show(string.Format(GlobalStrings.STR_FEATURE_NOT_ALLOWED_IN_DEMO, "Generate Design"), "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (!Verify())
            {
                return;
            }
            // Save must come before the designer is set up, because seed, number of versions,
            // concepts per task, design type and generation method are read back from Exercise,
            // not from the controls.
            Save();
            // Passing true lets the study check show its messages to the user. A false result
            // stops here, after the screen has already been saved into Exercise.
            if (!StudyVerifyCanGenerate(true))
            {
                return;
            }

            string strDesignFile = CGlobalVariables.Singleton.Study.Path + "\\" + CGlobalVariables.Singleton.Study.Name + Exercise.DesignFileNameSuffix;
            CAttributeManager oAttMgr = Exercise.AttManager;
            try
            {
                CCBCDesigner oDesigner = new CCBCDesigner();
                // The designer first learns the attributes and levels from the attribute manager,
                // and then receives the parameters, prohibitions and null-level rules below before
                // it runs.
                oAttMgr.PopulateAttInfoUser(oDesigner);
                oDesigner.SetDesignParameters(Exercise.DesignSeed, Exercise.NumDesigns, ctlNumRTasks.TextAsLong, Exercise.ConceptsPerTask,
                    Exercise.DesignType, Exercise.TaskGenerationMethod);
                // Partial-profile range and count are passed only for that design type. Other
                // types never receive them.
                if (Exercise.DesignType == ECbcDesignType.Enum.PARTIAL_PROFILE)
                {
                    oDesigner.SetPartialProfileParameters(Exercise.PartialProfileFirstAtt, Exercise.PartialProfileLastAtt, Exercise.PartialProfileNumAtts);
                }
                // Only Complete Enumeration and Shortcut count as pairwise methods here.
                bool bPairwiseMethod = Exercise.TaskGenerationMethod == ETaskGenerationMethod.Enum.COMPLETE_ENUMERATION
                    || Exercise.TaskGenerationMethod == ETaskGenerationMethod.Enum.SHORTCUT;
                // The designer gets 0 only when the method is one of those two, at least one
                // prohibition exists and Enforce No Overlap is set; in every other case it gets
                // -1. For example, a Random method with prohibitions and the box checked still
                // passes -1.
                oDesigner.SetNoOverlapAttribute(bPairwiseMethod && oAttMgr.ProhibitionManager.Count > 0 && Exercise.EnforceNoOverlap ? 0 : -1);
                foreach (CProhibition oProhibition in oAttMgr.ProhibitionManager)
                {
                    // AddProhibition takes an int array by ref, so each prohibition's values are
                    // first put into a local array.
                    int[] alProhibition = oProhibition.ToLongArray().ToArray();
                    oDesigner.AddProhibition(oProhibition.GetNumAtts(), oProhibition.GetNumConcepts(), ref alProhibition);
                }
                // Null-level prohibitions are added only when the prohibitions use null levels,
                // with the minimum and maximum taken from the prohibition manager.
                if (oAttMgr.ProhibitionManager.UseNullLevels)
                {
                    int[] alNullAttLevs = oAttMgr.GetNullAttLevs().ToArray();
                    oDesigner.AddNullLevelProhibitions(oAttMgr.ProhibitionManager.MinNullLevels, oAttMgr.ProhibitionManager.MaxNullLevels, ref alNullAttLevs);
                }

                // The progress window runs the designer it is given as User while showing modally.
                // The using block disposes it on every path, including the early return.
                using (dlgComProgress formProgress = new dlgComProgress { Text = "Generating Design" })
                {
                    formProgress.User = oDesigner;
                    formProgress.ShowDialog(this);
                    // A cancelled or failed run returns before the write below, so an existing
                    // design file is left as it was.
                    if (formProgress.CancelClicked || formProgress.Error)
                    {
                        return;
                    }
                }

                // The file is written only after a finished run, and it takes the exercise as well
                // as the designer's output.
                new CCBCDesignFile().WriteDesignFile(strDesignFile, oDesigner, Exercise);
                MessageBox.Show(this, "The design was generated and saved to\n\n" + strDesignFile, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                // Any exception from setting up, running or writing the design ends here, shown
                // with its message. The form stays open.
                MessageBox.Show(this, "The design could not be generated.\n\n" + ex.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// The import/export button offers the two design file commands.
        /// </summary>
        private void cmdImportExportDesign_Click(object sender, EventArgs e)
        {
            // A new menu is built on every click, so each one has to be disposed once it closes.
            var mnuDesign = new ContextMenuStrip();
            mnuDesign.Items.Add("Import Design from .csv File...", null, (o, args) => Import());
            mnuDesign.Items.Add("Export Design to .csv File...", null, (o, args) => Export());
            // The dispose is posted with BeginInvoke rather than done inside Closed, so the menu
            // is not disposed while it is still raising its own events, such as the chosen item's
            // click.
            mnuDesign.Closed += (o, args) => BeginInvoke((Action)mnuDesign.Dispose);
            // Opens under the button, aligned with its left edge.
            mnuDesign.Show(cmdImportExportDesign, 0, cmdImportExportDesign.Height);
        }

        #endregion

        #region Control Handlers

        private void cboConceptSort_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshConceptSortControls();
        }

        /// <summary>
        /// Whether no overlap can be enforced depends on the generation method, as the pairwise
        /// test in cmdGenerateDesign_Click shows, so its controls are refreshed whenever the method
        /// changes.
        /// </summary>
        private void cboDesignMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshEnforceNoOverlapControls();
        }

        private void cboDisplayType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skipped while the form is being filled, so the display-type controls are not
            // refreshed from a half-set screen.
            if (!m_bIgnoreEvents)
            {
                RefreshDisplayTypeControls();
            }
        }

        private void cboNoneOption_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The None option controls are always refreshed. The concept label grid is rebuilt
            // only for a user's choice, not while code sets the combo under m_bManualComboSet.
            RefreshNoneOptionControls();
            if (!m_bManualComboSet)
            {
                PopulateConceptLabelsDgv();
            }
        }

        private void chkConceptSpacing_CheckedChanged(object sender, EventArgs e)
        {
            // The spacing value and its label can be used only while concept spacing is checked;
            // row spacing below follows the same rule.
            txtConceptSpacingValue.Enabled = chkConceptSpacing.Checked;
            lblConceptSpacingValue.Enabled = chkConceptSpacing.Checked;
        }

        private void chkRowSpacing_CheckedChanged(object sender, EventArgs e)
        {
            txtRowSpacingValue.Enabled = chkRowSpacing.Checked;
            lblRowSpacingValue.Enabled = chkRowSpacing.Checked;
        }

        /// <summary>
        /// Handled on CheckStateChanged, so every check state change refreshes the attribute label
        /// controls.
        /// </summary>
        private void chkIncludeAttLabels_CheckStateChanged(object sender, EventArgs e)
        {
            RefreshIncludeAttLabels();
        }

        /// <summary>
        /// The concept label controls are used only while concept labels are shown.
        /// </summary>
        private void chkShowConceptLabels_CheckedChanged(object sender, EventArgs e)
        {
            // The controls are enabled only when the check box is both checked and enabled. A
            // checked box that is disabled still turns them off.
            bool bShow = chkShowConceptLabels.Checked && chkShowConceptLabels.Enabled;
            dgvConceptLabels.Enabled = bShow;
            cmdEditTableRow.Enabled = bShow;
            ctlFormatConceptLabel.Enabled = bShow;
            chkRepeatConceptLabels.Enabled = bShow;
            ctlTopCornerLabel.Enabled = bShow;
            ctlBottomCornerLabel.Enabled = bShow;
        }

        /// <summary>
        /// A change of concepts per task changes the concept label columns and the concepts the
        /// prohibitions may cover.
        /// </summary>
        private void ctlConceptsPerTask_Change(object sender, EventArgs e)
        {
            // During filling the grid and no-overlap controls are left alone. Otherwise a new
            // concepts-per-task value rebuilds the concept label grid and refreshes Enforce No
            // Overlap.
            if (!m_bIgnoreEvents)
            {
                PopulateConceptLabelsDgv();
                RefreshEnforceNoOverlapControls();
            }
        }

        #endregion

        #region Design Help Texts

        private void cboConceptSort_Enter(object sender, EventArgs e)
        {
            lblDesignHelp.Text = "Concept sorting orders the concepts within each task by the levels of one attribute, either in a randomized or in the natural level order.";
        }

        private void cboDesignMethod_Enter(object sender, EventArgs e)
        {
            lblDesignHelp.Text = "The method used to generate the random tasks.  Complete Enumeration and Shortcut produce designs with little or no level overlap within a task; Random and Balanced Overlap allow some overlap, which helps to estimate interactions.";
        }

        private void cboNoneOption_Enter(object sender, EventArgs e)
        {
            lblDesignHelp.Text = "A None option lets respondents choose none of the concepts, either as an extra concept (Traditional) or as a follow-up question (Dual-Response).";
        }

        private void ctlConceptsPerTask_Enter(object sender, EventArgs e)
        {
            lblDesignHelp.Text = "The number of product concepts shown in each choice task, not counting the None option.";
        }

        private void ctlDesignSeed_Enter(object sender, EventArgs e)
        {
            lblDesignHelp.Text = "The random seed used to generate the design.  The same seed and settings give the same design.";
        }

        private void ctlNumDesigns_Enter(object sender, EventArgs e)
        {
            lblDesignHelp.Text = "The number of design versions generated for the random tasks.  Respondents are assigned to the versions in turn.";
        }

        private void ctlNumFTasks_Enter(object sender, EventArgs e)
        {
            lblDesignHelp.Text = "The number of fixed tasks, whose concepts are the same for every respondent.";
        }

        private void ctlNumRTasks_Enter(object sender, EventArgs e)
        {
            lblDesignHelp.Text = "The number of random tasks, whose concepts come from the design versions.";
        }

        private void ctlRandAtts_Enter(object sender, EventArgs e)
        {
            lblDesignHelp.Text = "Randomizing the attribute order shows the attributes in a different order to each respondent, within the range of attributes given.";
        }

        private void optADM_Enter(object sender, EventArgs e)
        {
            lblDesignHelp.Text = "Alternative-specific designs show attributes that apply only to some concepts; partial-profile designs show only some of the attributes in each task.";
        }

        /// <summary>
        /// A shared handler that puts the default text back in the design help label when a setting
        /// without its own description is entered.
        /// </summary>
        private void resetHelpText(object sender, EventArgs e)
        {
            lblDesignHelp.Text = m_strDesignHelpDefault;
        }

        #endregion

        #region Private Methods

        private void ToggleAdvancedSettings(bool bShow)
        {
            // Only the advanced group's visibility and the button caption change. The settings
            // inside keep their values while hidden.
            groupAdvancedDesignSettings.Visible = bShow;
            cmdToggleAdvanced.Text = bShow ? "Hide Advanced Settings" : "Show Advanced Settings";
        }

        /// <summary>
        /// The partial-profile range (shown 1-based) must lie within the attributes, start before
        /// it ends, and the attributes per concept must fit the attributes there are.
        /// </summary>
        private bool VerifyPartialProfileParams()
        {
            // Each upper bound is at least 1, so the ranges stay valid even when the exercise has
            // no attributes.
            int lNumAtts = Exercise.AttManager.Count;
            if (!ctlRotateStart.VerifyBetween(lblRotateStart.Text, 1, Math.Max(lNumAtts, 1)))
            {
                return false;
            }
            // The end may not be less than the start. For example, with 6 attributes and a start
            // of 2, the end must be from 2 to 6.
            if (!ctlRotateEnd.VerifyBetween(lblRotateEnd.Text, ctlRotateStart.TextAsLong, Math.Max(lNumAtts, 1)))
            {
                return false;
            }
            // The attributes per concept must be from 1 to the number of attributes, checked
            // against the whole attribute count rather than the start-to-end range.
            return ctlNumAtts.VerifyBetween(lblNumAtts.Text, 1, Math.Max(lNumAtts, 1));
        }

        #endregion
    }
}
