/*
 * Builds the CVA settings dialog entirely in code, with Attributes, Design and Format tabs.
 * `Exercise` must be set before the form is shown, because `OnLoad` reads from it to fill the
 * controls. `Save` copies the controls back into the exercise, and the dialog closes on OK only
 * when the exercise accepts the new design settings. Every design button calls `Save` first, so
 * generating, testing, importing and exporting always use what is on screen. These all work on one
 * design file, whose path is taken from the current study each time it is used. The form also acts
 * as the prohibitions UI user for the attributes control, passing its questions on to the
 * exercise.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The settings of a CVA exercise: its attributes and levels (each change is asked of and made
    /// by the exercise), its design settings and its task template's settings, which OK keeps in
    /// the exercise. The Design tab generates the design (the demo writes a demo/preview design of
    /// one version), tests it, and imports or exports it as a .csv file; each first keeps the
    /// screen's settings in the exercise.
    /// </summary>
    public class frmCVA : Form, IProhibitionsUIUser
    {
        /// <summary>
        /// All controls are created in the constructor and kept for `OnLoad` and `Save`.
        /// </summary>
        private readonly TabControl tabSettings;
        private readonly Attributes ctlAttributes;
        private readonly NumericUpDown nudNumTasks;
        private readonly ComboBox cboTaskType;
        private readonly NumericUpDown nudNumVersions;
        private readonly NumericUpDown nudDesignSeed;
        private readonly CheckBox chkThrowOutObviousTasks;
        private readonly CheckBox chkShowAdvanced;
        private readonly Label lblTaskPoolMultiplier;
        private readonly NumericUpDown nudTaskPoolMultiplier;
        private readonly Label lblVersionPoolMultiplier;
        private readonly NumericUpDown nudVersionPoolMultiplier;
        private readonly PropertyGrid pgTaskTemplate;
        /// <summary>
        /// This is the working copy shown in the Format tab's property grid. It is cloned again on
        /// `Save`, so the grid and the exercise never share one object.
        /// </summary>
        private CCVATaskTemplate m_oTaskTemplate;

        public frmCVA()
        {
            tabSettings = new TabControl { Dock = DockStyle.Fill };
            ctlAttributes = new Attributes { Location = new Point(0, 2) };
            var tabAttributes = new TabPage("Attributes");
            tabAttributes.Controls.Add(ctlAttributes);

            var tabDesign = new TabPage("Design");
            // Each field's row number sets its height as 12 + 30 × row. Row 1 holds the task type
            // box, and rows 4 and 5 are left for the two check boxes.
            nudNumTasks = AddNumber(tabDesign, "Number of Tasks", 0, 1, 999, out _);
            cboTaskType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(240, 42), Width = 200 };
            cboTaskType.Items.AddRange(new object[] { "Pairwise Comparison Tasks", "Single Concept Tasks" });
            tabDesign.Controls.Add(new Label { Text = "Task Type", AutoSize = true, Location = new Point(12, 45) });
            tabDesign.Controls.Add(cboTaskType);
            nudNumVersions = AddNumber(tabDesign, "Number of Questionnaire Versions", 2, 1, 999, out _);
            nudDesignSeed = AddNumber(tabDesign, "Design Seed", 3, 1, 999999999, out _);
            chkThrowOutObviousTasks = new CheckBox { Text = "Throw Out Obvious Tasks", AutoSize = true, Location = new Point(12, 144) };
            chkShowAdvanced = new CheckBox { Text = "Show Advanced Settings", AutoSize = true, Location = new Point(12, 174) };
            tabDesign.Controls.AddRange(new Control[] { chkThrowOutObviousTasks, chkShowAdvanced });
            nudTaskPoolMultiplier = AddNumber(tabDesign, "Task Pool Multiplier", 6, 1, 999, out lblTaskPoolMultiplier);
            nudVersionPoolMultiplier = AddNumber(tabDesign, "Version Pool Multiplier", 7, 1, 999, out lblVersionPoolMultiplier);
            var cmdGenerateDesign = new Button { Text = "Generate Design", Location = new Point(12, 300), Size = new Size(130, 25) };
            var cmdTestDesign = new Button { Text = "Test Design", Location = new Point(150, 300), Size = new Size(130, 25) };
            var cmdImportDesign = new Button { Text = "Import Design...", Location = new Point(288, 300), Size = new Size(130, 25) };
            var cmdExportDesign = new Button { Text = "Export Design...", Location = new Point(426, 300), Size = new Size(130, 25) };
            tabDesign.Controls.AddRange(new Control[] { cmdGenerateDesign, cmdTestDesign, cmdImportDesign, cmdExportDesign });

            var tabFormat = new TabPage("Format");
            pgTaskTemplate = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };
            tabFormat.Controls.Add(pgTaskTemplate);
            tabSettings.TabPages.AddRange(new[] { tabAttributes, tabDesign, tabFormat });

            var pnlButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            // Cancel closes the form through its `DialogResult` without saving. OK has no
            // `DialogResult` of its own, so it closes the form only when `Save` succeeds.
            var cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var cmdOK = new Button { Text = "OK" };
            pnlButtons.Controls.AddRange(new Control[] { cmdCancel, cmdOK });
            Controls.Add(tabSettings);
            Controls.Add(pnlButtons);

            ClientSize = new Size(780, 560);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;

            chkShowAdvanced.CheckedChanged += (sender, e) => ShowAdvanced();
            cmdGenerateDesign.Click += cmdGenerateDesign_Click;
            cmdTestDesign.Click += cmdTestDesign_Click;
            cmdImportDesign.Click += cmdImportDesign_Click;
            cmdExportDesign.Click += cmdExportDesign_Click;
            cmdOK.Click += (sender, e) =>
            {
                if (Save())
                {
                    DialogResult = DialogResult.OK;
                }
            };
        }

        /// <summary>
        /// The exercise edited; its attributes are changed at once, its settings on OK.
        /// </summary>
        public CCvaExercise Exercise { get; set; }

        #region IProhibitionsUIUser

        /// <summary>
        /// These answers configure the attributes control's prohibitions UI: no advanced tab, a
        /// null levels tab, and no prohibiting of all levels. The concept limit comes from the
        /// exercise.
        /// </summary>
        public bool AdvancedTab => false;

        public bool AllowProhibitAllLevels => false;

        public bool NullLevelsTab => true;

        public string PairsTabHelpId => Exercise.HelpId;

        public int MaxConceptsPerTask => Exercise.NumConcepts;

        /// <summary>
        /// Called before a prohibitions change that could invalidate the design file; the exercise
        /// decides whether to allow it.
        /// </summary>
        public bool AllowProhibitionsInvalidateDesignFile()
        {
            return Exercise.AllowInvalidateDesignFile();
        }

        #endregion

        /// <summary>
        /// This is evaluated on every access, so it follows the study's current path and name. The
        /// name plus the exercise's suffix is placed inside the study's folder.
        /// </summary>
        private string DesignFile => CGlobalVariables.Singleton.Study.Path + "\\" + CGlobalVariables.Singleton.Study.Name + Exercise.DesignFileNameSuffix;

        /// <summary>
        /// Shows the exercise. The number of tasks is the number of the exercise's questions.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // `Exercise` is dereferenced throughout this method, so it must already be set.
            Text = "CVA Exercise Settings - " + Exercise.Name;
            ctlAttributes.ExerciseKey = Exercise.ExerciseKey;
            ctlAttributes.AttributeManager = Exercise.AttManager;
            ctlAttributes.AttributesUIUser = Exercise;
            ctlAttributes.CondRelUIUser = Exercise;
            ctlAttributes.ProhibitionsUIUser = this;
            ctlAttributes.AllowLevelRanking = true;
            // `Initialize` is called only after the key, the manager and all UI users have been
            // assigned.
            ctlAttributes.Initialize();

            CCVADesignParams oParams = Exercise.DesignParams;
            CQuestionManager oQuestionManager = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
            // The task count is the number of questions named with the exercise's name and an
            // underscore. It is kept at 1 or more because a value below the field's minimum can't
            // be assigned.
            nudNumTasks.Value = Math.Max(1, oQuestionManager.GetNumQuestionsWithPrefix(Exercise.Name + "_"));
            // Any task type other than single concept is shown as pairwise.
            cboTaskType.SelectedIndex = oParams.TaskType == ECvaWebTaskType.Enum.SINGLE ? 1 : 0;
            nudNumVersions.Value = Math.Max(1, oParams.NumVersions);
            nudDesignSeed.Value = Math.Max(1, oParams.DesignSeed);
            chkThrowOutObviousTasks.Checked = oParams.ThrowOutObviousTasks;
            nudTaskPoolMultiplier.Value = Math.Max(1, oParams.TaskPoolMultiplier);
            nudVersionPoolMultiplier.Value = Math.Max(1, oParams.VersionPoolMultiplier);
            chkShowAdvanced.Checked = oParams.ShowAdvanced;
            // Called directly because setting `Checked` to the value it already has raises no
            // `CheckedChanged`, and the fields' visibility must still match.
            ShowAdvanced();

            // Because the grid edits a clone, Cancel discards any Format tab changes.
            m_oTaskTemplate = Exercise.TaskTemplate.Clone();
            pgTaskTemplate.SelectedObject = m_oTaskTemplate;
            base.OnLoad(e);
        }

        /// <summary>
        /// Keeps the screen's settings in the exercise. Changed design settings need the exercise's
        /// consent (an existing design file is then deleted) and get a new design id; the exercise's
        /// questions follow the number of tasks.
        /// </summary>
        private bool Save()
        {
            // Working on a clone leaves `Exercise.DesignParams` untouched for the comparison
            // below, and untouched if the exercise refuses the change.
            CCVADesignParams oParams = Exercise.DesignParams.Clone();
            oParams.NumTasks = (int)nudNumTasks.Value;
            oParams.TaskType = cboTaskType.SelectedIndex == 1 ? ECvaWebTaskType.Enum.SINGLE : ECvaWebTaskType.Enum.PAIRWISE;
            oParams.NumVersions = (int)nudNumVersions.Value;
            oParams.DesignSeed = (int)nudDesignSeed.Value;
            oParams.ThrowOutObviousTasks = chkThrowOutObviousTasks.Checked;
            oParams.TaskPoolMultiplier = (int)nudTaskPoolMultiplier.Value;
            oParams.VersionPoolMultiplier = (int)nudVersionPoolMultiplier.Value;
            // A refusal returns false, which keeps the dialog open or stops the calling button.
            if (!Exercise.AllowSetDesignParams(oParams))
            {
                return false;
            }
            // The questions are brought in line with the number of tasks on every save, whether or
            // not the design settings changed.
            Exercise.SetQuestions(oParams.NumTasks, -1);
            // A new design id is issued only when some design setting differs. `ShowAdvanced` is
            // set after this comparison, so toggling it alone never counts as a change.
            if (!Exercise.DesignParams.Equals(oParams))
            {
                oParams.NewDesignID();
                Exercise.DesignParams = oParams;
            }
            Exercise.DesignParams.ShowAdvanced = chkShowAdvanced.Checked;
            // The exercise gets its own copy, while the form keeps editing `m_oTaskTemplate`, so
            // repeated saves from the design buttons stay independent.
            Exercise.TaskTemplate = m_oTaskTemplate.Clone();
            return true;
        }

        #region Button Handlers

        /// <summary>
        /// Writes the design file of the exercise's settings: the CVA designer's versions, or in the
        /// demo a demo/preview design of one version.
        /// </summary>
        private void cmdGenerateDesign_Click(object sender, EventArgs e)
        {
            // If `Save` is refused, no design is written.
            if (!Save())
            {
                return;
            }
            try
            {
                Cursor = Cursors.WaitCursor;
                // With a CVA licence, the designer builds the versions. Otherwise, a preview
                // design sized to the number of tasks is written.
                if (CGlobalVariables.Singleton.LicenseManager.IsCvaLicensed)
                {
                    new CCVADesignFile().WriteDesignFile(DesignFile, new CCVADesigner(Exercise), Exercise);
                }
                else
                {
                    new CCVADesignFile().WritePreviewDesignFile(DesignFile, Exercise, Exercise.DesignParams.NumTasks);
                }
                // The cursor is reset in both the success and failure paths before any message is
                // shown.
                Cursor = Cursors.Default;
                MessageBox.Show(this, "The design was generated and saved to\n\n" + DesignFile, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                Cursor = Cursors.Default;
                MessageBox.Show(this, "The design could not be generated.\n\n" + ex.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Tests the design file's versions and shows the report (and any warnings first).
        /// </summary>
        private void cmdTestDesign_Click(object sender, EventArgs e)
        {
            // Testing needs an existing design file; `DesignFileExists` tells the user when there
            // is none.
            if (!Save() || !DesignFileExists("Test Design"))
            {
                return;
            }
            try
            {
                CCVADesignFile oDesignFile = new CCVADesignFile();
                oDesignFile.ReadDesignFile(DesignFile);
                CCVATestDesign oTestDesign = new CCVATestDesign();
                // The tester is reset, then given the attribute information and design settings,
                // before any version is added. Whether the design was imported is passed along
                // with the settings.
                oTestDesign.Reset();
                Exercise.AttManager.PopulateAttInfoUser(oTestDesign);
                oTestDesign.SetDesignParameters(Exercise.DesignParams, oDesignFile.IsImported());
                for (int lVersion = 0; lVersion < oDesignFile.NumVersions; lVersion++)
                {
                    int[] alVersion = null;
                    // `GetVersion` fills the array through `ref`, starting from null for each
                    // version.
                    oDesignFile.GetVersion(lVersion, ref alVersion);
                    oTestDesign.AddVersion(ref alVersion);
                }
                // The progress dialog runs the test. If it is cancelled or fails, no report is
                // shown.
                using (dlgComProgress formProgress = new dlgComProgress { Text = "Testing Design", User = oTestDesign })
                {
                    formProgress.ShowDialog(this);
                    if (formProgress.CancelClicked || formProgress.Error)
                    {
                        return;
                    }
                }
                // Warnings are shown in their own message before the report.
                if (oTestDesign.Warnings != "")
                {
                    MessageBox.Show(this, "The design has the following warning(s):\n\n" + oTestDesign.Warnings, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                using (ReportForm formReport = new ReportForm { Report = oTestDesign.Report, Text = Exercise.Name + " - CVA Test Design Report" })
                {
                    formReport.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "The design could not be tested.\n\n" + ex.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Replaces the design file (the exercise asks first) with a .csv design of the exercise's
        /// settings, one row a concept, levels counted from 1.
        /// </summary>
        private void cmdImportDesign_Click(object sender, EventArgs e)
        {
            // The exercise is asked, after `Save`, before the existing design file can be
            // replaced.
            if (!Save() || !Exercise.AllowInvalidateDesignFile())
            {
                return;
            }
            using (OpenFileDialog dlgOpen = new OpenFileDialog())
            {
                dlgOpen.InitialDirectory = CGlobalVariables.Singleton.CurrentDirectory;
                dlgOpen.Title = "Import CVA Design";
                dlgOpen.Filter = FileFilters.BuildFilter(FileFilters.STR_FILE_FILTER_CSV, FileFilters.STR_FILE_FILTER_ALL);
                if (dlgOpen.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                // The chosen folder is remembered for the next file dialog.
                GlobalMethods.SaveCurDirFromPath(Path.GetDirectoryName(dlgOpen.FileName));
                // The answer tells the import whether to skip the file's first row.
                bool bIgnoreFirstRow = MessageBox.Show(this, "Does the first row of the file hold column headings?", "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
                try
                {
                    // The import reads the chosen file and writes the result to this exercise's
                    // design file. Any exception is reported instead of closing the form.
                    new CCVADesignFile().ImportDesignFile(dlgOpen.FileName, bIgnoreFirstRow, DesignFile, Exercise);
                    MessageBox.Show(this, "The design was imported successfully.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, "The following error occurred while importing the CVA design:\n\n" + ex.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Writes the existing design file out as a .csv file at a path the user picks, using the
        /// exercise's attributes.
        /// </summary>
        private void cmdExportDesign_Click(object sender, EventArgs e)
        {
            if (!Save() || !DesignFileExists("Export Design"))
            {
                return;
            }
            // The suggested file is the exercise's name followed by "_Design.csv" in the current
            // directory. It is split into folder and name for the dialog.
            string strInitial = FileMethods.BuildFilename(EPath.Enum.CUR_DIR, true, Exercise.Name, "_Design", ".csv");
            using (SaveFileDialog dlgSave = new SaveFileDialog())
            {
                dlgSave.FileName = Path.GetFileName(strInitial);
                dlgSave.InitialDirectory = Path.GetDirectoryName(strInitial);
                dlgSave.Title = "Export CVA Design";
                dlgSave.Filter = FileFilters.STR_FILE_FILTER_CSV;
                if (dlgSave.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                GlobalMethods.SaveCurDirFromPath(Path.GetDirectoryName(dlgSave.FileName));
                try
                {
                    new CCVADesignFile().ExportDesignFile(DesignFile, dlgSave.FileName, Exercise.AttManager);
                    MessageBox.Show(this, "The design was exported successfully.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, "The following error occurred while exporting the design file:\n\n" + ex.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// When there is no file, the warning names the command the user tried, and the caller
        /// stops.
        /// </summary>
        private bool DesignFileExists(string strCommand)
        {
            if (File.Exists(DesignFile))
            {
                return true;
            }
            MessageBox.Show(this, strCommand + " is not available because a design file does not exist.\n\nPlease Generate a design first.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        /// <summary>
        /// Only visibility changes; the hidden multiplier values are still saved by `Save`.
        /// </summary>
        private void ShowAdvanced()
        {
            lblTaskPoolMultiplier.Visible = nudTaskPoolMultiplier.Visible = chkShowAdvanced.Checked;
            lblVersionPoolMultiplier.Visible = nudVersionPoolMultiplier.Visible = chkShowAdvanced.Checked;
        }

        /// <summary>
        /// Adds a labelled number field on row lRow of the page.
        /// </summary>
        private static NumericUpDown AddNumber(TabPage tabPage, string strLabel, int lRow, int lMin, int lMax, out Label lblNumber)
        {
            // Rows are 30 pixels apart. The label sits 3 pixels lower than its box so their text
            // lines up.
            var nudNumber = new NumericUpDown { Minimum = lMin, Maximum = lMax, Location = new Point(240, 12 + lRow * 30), Width = 120 };
            lblNumber = new Label { Text = strLabel, AutoSize = true, Location = new Point(12, 15 + lRow * 30) };
            tabPage.Controls.Add(lblNumber);
            tabPage.Controls.Add(nudNumber);
            return nudNumber;
        }

        #endregion
    }
}
