/*
 * Edits the analysis settings of one CBC exercise analysis in a dialog whose pages depend on the
 * settings kind given to the constructor. The caller sets the exercise, the exercise analysis and
 * the filter manager before showing the form, and the Load handler then queues LoadForm to run
 * afterwards. LoadForm adds one navigation node per page and gives each node a Verify check, a
 * panel, a Reset action, a status updater and a help id. Moving from a page runs its Verify
 * through BeforeSelect and can block the move. OK verifies the current page and the respondent id,
 * then Save copies the remaining control state into the exercise analysis.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using BRASATEC.Analysis.CBC;
using BRASATEC.Application;
using BRASATEC.Data.CBC;
using BRASATEC.Data.Conjoint;
using BRASATEC.Data.HB;
using BRASATEC.Forms.Controls;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    ///     This form is part of the IAnalysisSettingsUI.
    /// </summary>
    public partial class CbcAnalysisSettingsForm : BRASATECMemoryForm, IAnalysisSettingsUI
    {
        /// <summary>
        /// Set through IAnalysisSettingsUI.Exercise before loading. LoadForm reads its Name to
        /// choose the task questions and its ResponseType to turn on best-worst and task-weight
        /// options.
        /// </summary>
        private CCbcExercise m_oExercise;
        /// <summary>
        /// Fixed at construction. It decides which pages LoadForm adds, which parts Save writes,
        /// and the form title.
        /// </summary>
        private readonly EAnalysisSettings.Enum m_enumSettings;
        /// <summary>
        /// The analysis object being edited. Many page controls are initialized directly with its
        /// sub-objects, and the Reset methods modify or replace those sub-objects.
        /// </summary>
        private CCbcExerciseAna m_oExerciseAna;

        /// <summary>
        /// Only stores the settings kind. The pages are built later by LoadForm, once Exercise and
        /// ExerciseAna have been assigned.
        /// </summary>
        public CbcAnalysisSettingsForm(EAnalysisSettings.Enum enumSettings)
        {
            InitializeComponent();
            m_enumSettings = enumSettings;
        }

        /// <summary>
        /// True only for latent class and HB. This switches the Respondent Id page on, makes Save
        /// write NumberingField, and adds the extra check in cmdOk_Click.
        /// </summary>
        private bool EnableRespondentId
        {
            get
            {
                switch (m_enumSettings)
                {
                    case EAnalysisSettings.Enum.CBC_LATENTCLASS:
                    case EAnalysisSettings.Enum.CBC_HB:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// True for logit, latent class and HB, so counts analyses get no Attribute Coding page.
        /// </summary>
        private bool EnableAttributes
        {
            get
            {
                switch (m_enumSettings)
                {
                    case EAnalysisSettings.Enum.CBC_LOGIT:
                    case EAnalysisSettings.Enum.CBC_LATENTCLASS:
                    case EAnalysisSettings.Enum.CBC_HB:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// True for the same three kinds as EnableAttributes. It controls the Constraints page and
        /// whether Save writes Constraints.Enabled.
        /// </summary>
        private bool EnableContraints
        {
            get
            {
                switch (m_enumSettings)
                {
                    case EAnalysisSettings.Enum.CBC_LOGIT:
                    case EAnalysisSettings.Enum.CBC_LATENTCLASS:
                    case EAnalysisSettings.Enum.CBC_HB:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// True for counts, logit and latent class but not for HB, so an HB analysis never shows
        /// the Weights page or calls SaveWeights.
        /// </summary>
        private bool EnableWeights
        {
            get
            {
                switch (m_enumSettings)
                {
                    case EAnalysisSettings.Enum.CBC_COUNTS:
                    case EAnalysisSettings.Enum.CBC_LOGIT:
                    case EAnalysisSettings.Enum.CBC_LATENTCLASS:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Builds the navigation tree in a fixed order. That order decides which node ends up in
        /// Nodes[0] and is selected first: Respondent Id for latent class and HB, and Respondent
        /// Filter for the other kinds.
        /// </summary>
        private void LoadForm()
        {
            // The shared pages store this id as their "helpid". The kind-specific pages further
            // down store their own literal id instead.
            var sHelpId = "";
            switch (m_enumSettings)
            {
                case EAnalysisSettings.Enum.CBC_COUNTS:
                    sHelpId = "cbc_counts_settings";
                    break;
                case EAnalysisSettings.Enum.CBC_LOGIT:
                    sHelpId = "cbc_logit_settings";
                    break;
                case EAnalysisSettings.Enum.CBC_LATENTCLASS:
                    sHelpId = "cbc_latent_class_settings";
                    break;
                case EAnalysisSettings.Enum.CBC_HB:
                    sHelpId = "cbc_hb_estimation_settings";
                    break;
            }

            try
            {
                // The tree, the pages and Restore defaults stay disabled while the pages are
                // built. The finally block turns them back on, checking IsDisposed so that a
                // disposed control is not touched.
                nvSettings.Enabled = false;
                multiPanel.Enabled = false;
                cmdReset.Enabled = false;

                // The column list and the info dictionary are read once and reused by the
                // respondent id list, the weighting control and the covariate refresh. The
                // dictionary is keyed by column name.
                var lstDataCols = CGlobalVariables.Singleton.Study.AccumulatedDataManager.GetAllDataColumns();
                var dctDataInfo = CGlobalVariables.Singleton.Study.AccumulatedDataManager.GetDataInfo(null);

                #region Respondent Numbering Variable Page

                if (EnableRespondentId)
                {
                    // Setup navigation
                    var node = nvSettings.AddNode("Respondent Id", "Respondent Id");
                    // Verify runs before the user leaves the page, Reset runs from Restore
                    // defaults, and NavigationUpdate writes the status text shown for the node.
                    node.Verify += VerifyRespNum;
                    node.Panel = panelRespNum;
                    node.Reset = ResetRespNum;
                    node.NavigationUpdate = RespNumNavUpdate;
                    node.PropertyBag.Add("helpid", sHelpId);

                    // Load data columns
                    ListViewItem itmToSelect = null;
                    foreach (var col in lstDataCols)
                    {
                        // Each data column becomes one row whose key and text are the column name.
                        var oLvItem = lvRespNum.Items.Add(col.ColumnName, col.ColumnName);
                        CDataInfo info;
                        // Columns with data info and a known owner show the owner's category and
                        // the stored data type. Other columns show "Unknown" and the column's own
                        // type. Either way each row gets exactly two subitems, one per extra
                        // column.
                        if (dctDataInfo.TryGetValue(col.ColumnName, out info) && info.Owner != null)
                        {
                            oLvItem.SubItems.Add(info.Owner.Category.ToDescription());
                            oLvItem.SubItems.Add(info.DBInfo.DataTypeLabel());
                        }
                        else
                        {
                            oLvItem.SubItems.Add("Unknown");
                            oLvItem.SubItems.Add(col.DataTypeLabel());
                        }
                        // VerifyRespNum reads the DataColumn stored in Tag and hands it to the
                        // weighting control.
                        oLvItem.Tag = col;

                        // Preselects the row that matches the saved NumberingField. If no column
                        // matches, nothing is selected and VerifyRespNum will insist on a choice.
                        if (col.ColumnName == m_oExerciseAna.NumberingField)
                            itmToSelect = oLvItem;
                    }
                    // Initialize user controls
                    if (itmToSelect != null)
                    {
                        itmToSelect.Selected = true;
                        itmToSelect.EnsureVisible();
                    }
                    // Sets the node status to the preselected column name, or to empty when
                    // nothing matched.
                    node.FireNavigationUpdate();
                }

                #endregion

                #region Respondent Selection Page

                {
                    // Setup navigation
                    var node = nvSettings.AddNode("Respondent Filter", "Respondent Filter");
                    // The Respondent Filter page has no condition and is added for every settings
                    // kind.
                    node.Verify += VerifyRespFilter;
                    node.Panel = panelRespFilter;
                    node.Reset = ResetRespFilter;
                    node.NavigationUpdate = RespFilterNavUpdate;
                    node.PropertyBag.Add("helpid", sHelpId);

                    // Initialize user controls
                    ctlRespondentFilter.LoadControl();
                    // The filter control already has RespFilter from the ExerciseAna setter, so
                    // RespFilterNavUpdate can count its entries here.
                    node.FireNavigationUpdate();
                }

                #endregion

                #region Weights

                // On the Weights page both columns stay null when the study has no data columns.
                if (EnableWeights)
                {
                    // Setup navigation
                    var node = nvSettings.AddNode("Weights", "Weights", "", -1, null, -1, null);
                    node.Verify += VerifyWeights;
                    node.Panel = panelWeight;
                    node.Reset = ResetWeight;
                    node.NavigationUpdate = RespWeightNavUpdate;
                    node.PropertyBag.Add("helpid", sHelpId);

                    var oWeightCol = (DataColumn)null;
                    var oRespNumCol = (DataColumn)null;
                    if (lstDataCols.Count > 0)
                    {
                        // The numbering column comes from the saved NumberingField even for kinds
                        // that have no Respondent Id page.
                        oWeightCol = CGlobalVariables.Singleton.Study.AccumulatedDataManager.GetColumn(m_oExerciseAna.WeightField);
                        oRespNumCol = CGlobalVariables.Singleton.Study.AccumulatedDataManager.GetColumn(m_oExerciseAna.NumberingField);
                    }
                    // The weighting control receives the full column list and info dictionary so
                    // it can offer weight and segment choices.
                    ctlRespondentWeighting.Initialize(oRespNumCol, oWeightCol, lstDataCols, dctDataInfo);
                    node.FireNavigationUpdate();
                }

                #endregion

                #region Task Selection Page

                {
                    // Setup navigation
                    var node = nvSettings.AddNode("Tasks", "Tasks");
                    // On the Tasks page, every CBC question whose name begins with the exercise
                    // name is one checkable task.
                    node.Verify += VerifyTaskFilter;
                    node.Panel = panelTaskFilter;
                    node.Reset = ResetTaskFilter;
                    node.NavigationUpdate = TaskFilterNavUpdate;
                    node.PropertyBag.Add("helpid", sHelpId);

                    // Initialize the list
                    var oQM = CGlobalVariables.Singleton.Study.QuestionManager;
                    // Names in TasksNotIncluded are matched ignoring case, and a task starts
                    // checked unless it is listed. For exercise "Car" with TasksNotIncluded
                    // {"car_fixed1"}, the task "Car_Fixed1" starts unchecked and "Car_Random1"
                    // starts checked.
                    var selectedTasks = new HashSet<String>(m_oExerciseAna.TasksNotIncluded, StringComparer.OrdinalIgnoreCase);
                    lvTaskFilter.Items.AddRange(
                        oQM
                            .Where(q => CCBCManager.IsCBC(q.QuestionType) && q.Name.StartsWith(m_oExercise.Name))
                            .Select(q => new ListViewItem
                                         {
                                             Name = q.Name,
                                             Text = q.Name,
                                             Checked = ! selectedTasks.Contains(q.Name),
                                         }).ToArray());

                    // Initialize user control
                    node.FireNavigationUpdate();
                }

                #endregion

                #region Attribute Info Page

                // The Attribute Coding page edits m_oExerciseAna.AttributeInfo through the
                // attribute view.
                if (EnableAttributes)
                {
                    // Setup navigation
                    var node = nvSettings.AddNode("Attribute Coding");
                    node.Verify += VerifyAttInfo;
                    node.Panel = panelAttInfo;
                    node.Reset = ResetAttInfo;
                    node.NavigationUpdate = AttInfoNavUpdate;
                    node.PropertyBag.Add("helpid", sHelpId);

                    // Initialize the attribute grid
                    ctlAttributeView.Initialize(m_oExerciseAna.AttributeInfo);
                    // Sets the status from the current coding methods and interaction count.
                    node.FireNavigationUpdate();
                }

                #endregion

                #region Constraints Page

                // The constraints node is added before the checkbox is set, because the
                // CheckedChanged handler looks the node up by name.
                if (EnableContraints)
                {
                    // Setup navigation
                    var node = nvSettings.AddNode("Constraints");
                    node.Verify += VerifyConstraints;
                    node.Panel = panelConstraints;
                    node.Reset = ResetConstraints;
                    node.NavigationUpdate = ConstraintsNavUpdate;
                    node.PropertyBag.Add("helpid", sHelpId);

                    // Assigning Checked fires the handler only when the value changes. The
                    // explicit call further down makes sure the view's Enabled state and the node
                    // status are set in every case.
                    chkUseContraints.Checked = m_oExerciseAna.Constraints.Enabled;
                    ctlConstraintView.Initialize(m_oExerciseAna.AttributeInfo, m_oExerciseAna.Constraints);
                    chkNoContraints_CheckedChanged(chkUseContraints, EventArgs.Empty);
                }

                #endregion

                #region Logit Settings Page

                // Logit only: this page changes the form title and uses a fixed help id.
                if (m_enumSettings == EAnalysisSettings.Enum.CBC_LOGIT)
                {
                    Text = "CBC Logit Settings";

                    // Setup navigation
                    var node = nvSettings.AddNode("Advanced");
                    node.Verify += VerifyLogitSettings;
                    node.Panel = panelLogitSettings;
                    node.Reset = ResetLogitSettings;
                    node.NavigationUpdate = LogitSettingsNavUpdate;
                    node.PropertyBag.Add("helpid", "cbc_logit_settings");

                    ctlLogitSettingsView.Initialize(m_oExerciseAna.LogitSettings);
                    // Best-worst options apply only when the exercise's response type is
                    // BEST_WORST.
                    ctlLogitSettingsView.BestWorstEnabled = m_oExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST;
                    node.FireNavigationUpdate();
                }

                #endregion

                #region Latent Class Settings

                // Latent class gets two pages that edit the same LatentClassSettings object, so
                // both use the same Verify check.
                if (m_enumSettings == EAnalysisSettings.Enum.CBC_LATENTCLASS)
                {
                    Text = "CBC Latent Class Settings";

                    // Setup navigation - estimation
                    var node = nvSettings.AddNode("Estimation Settings");
                    node.Verify += VerifyLatentClassSettings;
                    node.Panel = panelLCSettings;
                    node.Reset = ResetLatentClassSettings;
                    node.NavigationUpdate = LatentClassSettingsNavUpdate;
                    node.PropertyBag.Add("helpid", "cbc_latent_class_settings");

                    ctlLatentClassSettings.Initialize(m_oExerciseAna.LatentClassSettings);
                    node.FireNavigationUpdate();

                    // Setup navigation - Advanced
                    node = nvSettings.AddNode("Advanced");
                    node.Verify += VerifyLatentClassSettings;
                    node.Panel = panelLCAdvanced;
                    node.Reset = ResetLClassAdvancedSettings;
                    node.NavigationUpdate = LatentClassAdvancedNavUpdate;
                    node.PropertyBag.Add("helpid", "cbc_latent_class_settings");

                    ctlLClassAdvancedSettings.Initialize(m_oExerciseAna.LatentClassSettings);
                    ctlLClassAdvancedSettings.BestWorstEnabled = m_oExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST;
                    // Task weighting is offered only for CONSTANT_SUM response types.
                    ctlLClassAdvancedSettings.TaskWeightEnabled = m_oExercise.ResponseType == ECbcResponseType.Enum.CONSTANT_SUM;
                    node.FireNavigationUpdate();
                }
                
                #endregion

                #region HB Settings

                // HB gets an estimation page and an advanced page over the same HBSettings object.
                if (m_enumSettings == EAnalysisSettings.Enum.CBC_HB)
                {
                    Text = "CBC/HB Settings";

                    // Setup navigation  - estimation
                    var node = nvSettings.AddNode("Estimation Settings");
                    node.Verify += VerifyHbEstimationSettings;
                    node.Panel = panelHBEstimationSettings;
                    node.Reset = ResetHbEstimationSettings;
                    node.NavigationUpdate = HbEstimationSettingsNavUpdate;
                    node.PropertyBag.Add("helpid", "cbc_hb_estimation_settings");

                    // Initialize the covariates
                    if (m_oExerciseAna.HBSettings.CovariatesSettings.AlphaMatrixInfo.XmlCovariates.Length == 0)
                        RefreshCovariates(lstDataCols, dctDataInfo);

                    // When no covariates are stored, the list is built from the data columns
                    // before the estimation control is initialized.
                    ctlHbEstimationSettings.Initialize(m_oExerciseAna.HBSettings);
                    ctlHbEstimationSettings.BestWorstEnabled = m_oExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST;
                    ctlHbEstimationSettings.TaskWeightEnabled = m_oExercise.ResponseType == ECbcResponseType.Enum.CONSTANT_SUM;
                    node.FireNavigationUpdate();

                    // Setup navigation  - advanced
                    node = nvSettings.AddNode("Advanced");
                    node.Verify += VerifyHbAdvancedSettings;
                    node.Panel = panelHBAdvancedSettings;
                    node.Reset = ResetHbAdvancedSettings;
                    node.NavigationUpdate = HbAdvancedSettingsNavUpdate;
                    node.PropertyBag.Add("helpid", "cbc_hb_advanced_settings");

                    ctlHBAdvancedSettings.Initialize(m_oExerciseAna.HBSettings);
                    // The advanced page can ask for a rebuilt covariate list. The lambda reuses
                    // the column list and dictionary captured when the form loaded.
                    ctlHBAdvancedSettings.RefreshCovariates += (sender1, e1) => RefreshCovariates(lstDataCols, dctDataInfo);
                    node.FireNavigationUpdate();
                }
                #endregion

                #region Counts Settings

                // Counts gets a Banners page and an Advanced page, both over CountsReportSettings.
                if (m_enumSettings == EAnalysisSettings.Enum.CBC_COUNTS)
                {
                    Text = "CBC Counts Settings";

                    // Setup navigation - Counts Banners
                    var node = nvSettings.AddNode("Banners");
                    // The Banners page has no Verify check, so leaving it is never blocked.
                    node.Verify += (object sender, TreeViewCancelEventArgs args) => { };
                    node.Panel = panelCountsBanners;
                    node.Reset = ResetCountsSettings;
                    node.NavigationUpdate = CountsSettingsNavUpdate;
                    node.PropertyBag.Add("helpid", "cbc_counts_settings");

                    ctlCountsBanners.Initialize(m_oExerciseAna.CountsReportSettings);
                    node.FireNavigationUpdate();

                    // Setup navigation - Advanced
                    node = nvSettings.AddNode("Advanced");
                    // The Advanced page requires at least one level of analysis.
                    node.Verify += VerifyCountsAdvSettings;
                    node.Panel = panelCountsAdvancedSettings;
                    node.Reset = ResetCountsAdvSettings;
                    node.NavigationUpdate = CountsSettingsAdvNavUpdate;
                    node.PropertyBag.Add("helpid", "cbc_counts_settings");

                    ctlCountsAdvancedSettings.Initialize(m_oExerciseAna.CountsReportSettings);
                    ctlCountsAdvancedSettings.BestWorstEnabled = m_oExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST;
                    node.FireNavigationUpdate();
                }

                #endregion

                // Selects the first page. The direct call then runs that node's Verify and
                // refreshes its status the same way a user selection would.
                nvSettings.SelectedNode = nvSettings.Nodes[0];
                nvSettings_BeforeSelect(nvSettings, new TreeViewCancelEventArgs(nvSettings.SelectedNode, false, TreeViewAction.Unknown));
            }
            catch (Exception err)
            {
                // Any failure while building is shown as a warning. The form stays open with
                // whatever pages were added before the error.
                MessageBox.Show(this, err.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                if (!multiPanel.IsDisposed)
                    multiPanel.Enabled = true;
                if (!nvSettings.IsDisposed)
                    nvSettings.Enabled = true;
                if (!cmdReset.IsDisposed)
                    cmdReset.Enabled = true;
            }
        }
        
        /// <summary>
        /// Called only from cmdOk_Click after verification. It writes the control state that is not
        /// edited in place straight into m_oExerciseAna.
        /// </summary>
        private void Save()
        {
            // Respondent Id write-back: the first selected row of lvRespNum becomes
            // NumberingField.
            if (EnableRespondentId)
            {
                // Throws if nothing is selected. Selection is enforced only by VerifyRespNum,
                // which runs when the user leaves that page or presses OK.
                m_oExerciseAna.NumberingField = lvRespNum.SelectedItems[0].Text;
            }

            // VerifyRespFilter calls ctlRespondentFilter.Save whenever the filter page is left, so
            // RespFilter holds those edits.
            m_oExerciseAna.Filters = ctlRespondentFilter.RespFilter;
            // The reverse of the loading step: every unchecked task name goes into
            // TasksNotIncluded. If "Car_Fixed1" is the only unchecked task, the list becomes
            // ["Car_Fixed1"].
            m_oExerciseAna.TasksNotIncluded = lvTaskFilter.Items.Cast<ListViewItem>().Where(l => ! l.Checked).Select(l => l.Name).ToList();
            // The checkbox is copied only when the Constraints page exists.
            if (EnableContraints)
                m_oExerciseAna.Constraints.Enabled = chkUseContraints.Checked;
            // Saves the weight field and, when the user chose one, the segment variable.
            if (EnableWeights)
                SaveWeights();
        }

        /// <summary>
        /// Rebuilds the HB covariate candidates. Only columns that have data info and a NUMERIC or
        /// INTEGER type are used, and all other columns are skipped.
        /// </summary>
        private void RefreshCovariates(IEnumerable<DataColumn> oDataColumns, Dictionary<string, CDataInfo> oDataInfo)
        {
            var aryCovariates = new List<CovariateVariableInfo>();
            foreach (var titleCol in oDataColumns)
            {
                CDataInfo info;
                if (!oDataInfo.TryGetValue(titleCol.ColumnName, out info))
                {
                    // Columns without data info cannot be typed, so they are left out.
                    continue;
                }

                // Value labels are looked up only when the info has an owner. Without labels the
                // column is treated as continuous.
                var valueLbls = info.Owner != null ? info.Owner.GetValueLabels(info.Name) : null;
                switch (info.DataType)
                {
                    case EDataType.Enum.NUMERIC:
                    case EDataType.Enum.INTEGER:
                        // A labelled column becomes categorical, and its last argument is the
                        // largest label value converted to int. Labels with values 1, 2 and 5 give
                        // 5. A column without labels becomes continuous with 0.
                        aryCovariates.Add(valueLbls != null
                                              ? new CovariateVariableInfo(false, info.Name, CovariateType.Categorical,
                                                                          valueLbls.Max(v => Convert.ToInt32(v.Value)))
                                              : new CovariateVariableInfo(false, info.Name, CovariateType.Continuous, 0));
                        break;
                }
            }

            // Replaces the whole stored covariate array, so earlier entries are not kept.
            m_oExerciseAna.HBSettings.CovariatesSettings.AlphaMatrixInfo.XmlCovariates = aryCovariates.ToArray();
        }

        #region Event Handlers

        /// <summary>
        /// BeginInvoke queues LoadForm to run after the Load handler returns, instead of building
        /// the pages inside Load.
        /// </summary>
        private void CbcLogitSettingsForm_Load(object sender, EventArgs e)
        {
            BeginInvoke(new MethodInvoker(LoadForm));
        }

        /// <summary>
        /// While BeforeSelect runs, the selected node is still the one being left. If its Verify
        /// fails, the move is cancelled. Otherwise its status is refreshed to reflect the edits.
        /// </summary>
        private void nvSettings_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (nvSettings.VerifySelectedNode())
            {
                if (nvSettings.SelectedNavigationNode != null)
                    nvSettings.SelectedNavigationNode.FireNavigationUpdate();
            }
            else
                e.Cancel = true;
        }

        /// <summary>
        /// Shows the panel stored on the new node, or panelEmpty when there is no node.
        /// </summary>
        private void nvSettings_AfterSelect(object sender, TreeViewEventArgs e)
        {
            multiPanel.SelectedPage = e.Node != null ? ((NavigationTreeNode)e.Node).Panel : panelEmpty;
        }

        /// <summary>
        /// OK handler: verifies first, then saves, then closes the dialog with OK.
        /// </summary>
        private void cmdOk_Click(object sender, EventArgs e)
        {
            // The current page and the respondent id selection are verified here. Leaving a page
            // already required passing its own Verify.
            if (!nvSettings.VerifySelectedNode())
                return;
            // The respondent id check runs again here, because the user may never have left that
            // page or may have cleared the selection with Restore defaults.
            if (EnableRespondentId)
            {
                // The node argument is null because VerifyRespNum reads only lvRespNum.
                var oArgs = new TreeViewCancelEventArgs(null, false, TreeViewAction.Unknown);
                VerifyRespNum(this, oArgs);
                if (oArgs.Cancel)
                    return;
            }
            // Saves only after every check has passed. Setting DialogResult closes the modal
            // dialog.
            Save();
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Despite its name, this handler treats a checked box as "use constraints". It enables the
        /// constraint editor to match and recomputes the Constraints node status.
        /// </summary>
        private void chkNoContraints_CheckedChanged(object sender, EventArgs e)
        {
            ctlConstraintView.Enabled = chkUseContraints.Checked;
            // Finds the node by the name given in LoadForm and takes the first match.
            ConstraintsNavUpdate((NavigationTreeNode)nvSettings.Nodes.Find("Constraints", false)[0]);
        }

        /// <summary>
        /// Restore defaults resets every top-level page and refreshes its status. No Verify runs,
        /// so invalid defaults are caught only when a page is left or OK is pressed.
        /// </summary>
        private void cmdReset_Click(object sender, EventArgs e)
        {
            foreach (NavigationTreeNode node in nvSettings.Nodes)
            {
                node.Reset();
                node.FireNavigationUpdate();
            }
        }

        /// <summary>
        /// F1 opens the help topic stored in the selected node's "helpid" entry.
        /// </summary>
        private void CbcAnalysisSettingsForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            Program.ShowHelpTopic(this, (string)nvSettings.SelectedNavigationNode.PropertyBag["helpid"]);
            hlpevent.Handled = true;
        }

        #endregion

        #region IAnalysisSettings

        /// <summary>
        /// Write-only. The cast throws InvalidCastException for any exercise that is not a
        /// CCbcExercise.
        /// </summary>
        IExercise IAnalysisSettingsUI.Exercise
        {
            set
            {
                m_oExercise = (CCbcExercise)value;
            }
        }

        /// <summary>
        /// The getter returns the edited object itself. The setter casts the value and hands its
        /// Filters to the filter control, so it must be set before LoadForm runs.
        /// </summary>
        public IExerciseAna ExerciseAna
        {
            get
            {
                return m_oExerciseAna;
            }
            set
            {
                m_oExerciseAna = (CCbcExerciseAna) value;
                ctlRespondentFilter.RespFilter = m_oExerciseAna.Filters;
            }
        }

        /// <summary>
        /// Forwards to the filter control. SaveWeights also makes this manager the study's manager
        /// for a short time.
        /// </summary>
        public CFilterManager FilterManager
        {
           get
           {
               return ctlRespondentFilter.FilterManager;
           }
           set
           {
               ctlRespondentFilter.FilterManager = value;
           }
        }

        /// <summary>
        /// Exposes the form's DialogResult through the interface.
        /// </summary>
        DialogResult IAnalysisSettingsUI.DialogResult
        {
            get { return DialogResult; }
        }

        /// <summary>
        /// Explicit interface forwards to the form's own ShowDialog.
        /// </summary>
        DialogResult IAnalysisSettingsUI.ShowDialog()
        {
            return ShowDialog();
        }

        /// <summary>
        /// Same as the parameterless overload, with an owner window.
        /// </summary>
        DialogResult IAnalysisSettingsUI.ShowDialog(IWin32Window oParent)
        {
            return ShowDialog(oParent);
        }

        #endregion

        /// <summary>
        /// Blocks leaving the page until a row is selected. On success it passes the chosen column
        /// to the weighting control, so weights and segments use the same respondent numbering.
        /// </summary>
        private void VerifyRespNum(object sender, TreeViewCancelEventArgs e)
        {
            // Only one selected item possible because of multi-select Prop selection
            if (lvRespNum.SelectedItems.Count == 0)
            {
                MessageBox.Show("Please select a respondent numbering field.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
                return;
            }

            ctlRespondentWeighting.RespNumField = (DataColumn)lvRespNum.SelectedItems[0].Tag;
        }

        /// <summary>
        /// Never cancels. It only commits the filter control's edits into its RespFilter.
        /// </summary>
        private void VerifyRespFilter(object sender, TreeViewCancelEventArgs e)
        {
            ctlRespondentFilter.Save();
        }

        /// <summary>
        /// Blocks leaving the page when every task is unchecked.
        /// </summary>
        private void VerifyTaskFilter(object sender, TreeViewCancelEventArgs e)
        {
            if (lvTaskFilter.CheckedItems.Count == 0)
            {
                MessageBox.Show("At least one task must be included.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The weighting control shows its own messages, with this form as owner, and returns false
        /// to block the move.
        /// </summary>
        private void VerifyWeights(object sender, TreeViewCancelEventArgs e)
        {
            e.Cancel = !ctlRespondentWeighting.Verify(this);
        }

        /// <summary>
        /// General error queries come first. Then an extra rule requires at least one attribute
        /// that is not Excluded.
        /// </summary>
        private void VerifyAttInfo(object sender, TreeViewCancelEventArgs e)
        {
            e.Cancel = !VerifyErrorQueries(m_oExerciseAna.AttributeInfo);
            if (! e.Cancel)
            {
                if (m_oExerciseAna.AttributeInfo.Attributes.All(a => a.CodingMethod == AttributeCodingMethod.Excluded))
                {
                    MessageBox.Show("All attributes cannot be marked as excluded.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Checks only when the user chose to use constraints. After the general error queries
        /// pass, each constraint's attribute must have the coding method that constraint type
        /// needs.
        /// </summary>
        private void VerifyConstraints(object sender, TreeViewCancelEventArgs e)
        {
            if (chkUseContraints.Checked)
            {
                var oAIF = m_oExerciseAna.AttributeInfo;
                if (VerifyErrorQueries(m_oExerciseAna.Constraints))
                {
                    // The loop stops after the first constraint that sets Cancel, so at most one
                    // constraint produces messages.
                    for (var n = 0; n < m_oExerciseAna.Constraints.ConstraintCount && !e.Cancel; n++)
                    {
                        var iAttIndx = 0;
                        var iAttIndx2 = 0;
                        var iValue = 0;
                        var iValue2 = 0;
                        // Default values that the Get*Constraint calls overwrite through ref.
                        var eComparator = ConstraintComparator.Equal;

                        var bFail = false;
                        var sExpectedAttTypeStr = "";
                        switch (m_oExerciseAna.Constraints.GetConstraintType(n))
                        {
                            case ConstraintType.LEVEL_CONSTRAINT:
                                m_oExerciseAna.Constraints.GetLevelConstraint(n, ref iAttIndx, ref iValue, ref iValue2);
                                // Level constraints need Part-Worth coding. An attribute index at
                                // or beyond AttributeCount is skipped, and bFail stays false for
                                // it.
                                if (iAttIndx < oAIF.AttributeCount)
                                {
                                    bFail = m_oExerciseAna.AttributeInfo.Attributes[iAttIndx].CodingMethod != AttributeCodingMethod.PartWorth;
                                    sExpectedAttTypeStr = "Part-Worth";
                                }
                                break;
                            case ConstraintType.LINEAR_ZERO_CONSTRAINT:
                                m_oExerciseAna.Constraints.GetLinearZeroConstraint(n, ref iAttIndx, ref eComparator);
                                // Linear-zero constraints need Linear coding. Indexes out of range
                                // are skipped the same way.
                                if (iAttIndx < oAIF.AttributeCount)
                                {
                                    bFail = m_oExerciseAna.AttributeInfo.Attributes[iAttIndx].CodingMethod != AttributeCodingMethod.Linear;
                                    sExpectedAttTypeStr = "Linear";
                                }
                                break;
                            case ConstraintType.TWO_LINEARS_CONSTRAINT:
                                m_oExerciseAna.Constraints.GetTwoLinearsConstraint(n, ref iAttIndx, ref eComparator, ref iAttIndx2);
                                // Both attributes of a two-linears constraint are checked on their
                                // own, so one constraint can show two messages. This case reports
                                // directly and does not use bFail.
                                if (iAttIndx < oAIF.AttributeCount && m_oExerciseAna.AttributeInfo.Attributes[iAttIndx].CodingMethod != AttributeCodingMethod.Linear)
                                {
                                    MessageBox.Show(string.Format("Constraint {0} is not compatible with attribute {1}'s current coding method. Expected attribute {1}'s coding method to be {2}.", n + 1, iAttIndx, "Linear"), "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    e.Cancel = true;
                                }
                                if (iAttIndx2 < oAIF.AttributeCount && m_oExerciseAna.AttributeInfo.Attributes[iAttIndx2].CodingMethod != AttributeCodingMethod.Linear)
                                {
                                    MessageBox.Show(string.Format("Constraint {0} is not compatible with attribute {1}'s current coding method. Expected attribute {1}'s coding method to be {2}.", n + 1, iAttIndx2, "Linear"), "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    e.Cancel = true;
                                }
                                break;
                        }
                        // The message numbers constraints from 1 but shows the attribute index as
                        // stored. A level constraint at position 1 on attribute 0 coded Linear
                        // reads "Constraint 2 ... attribute 0 ... Part-Worth".
                        if (bFail)
                        {
                            MessageBox.Show(string.Format("Constraint {0} is not compatible with attribute {1}'s current coding method. Expected attribute {1}'s coding method to be {2}.", n + 1, iAttIndx, sExpectedAttTypeStr), "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            e.Cancel = true;
                        }
                    }
                }
                else
                  e.Cancel = true;
            }
        }

        /// <summary>
        /// Blocks leaving the page only when the logit settings report an Error.
        /// </summary>
        private void VerifyLogitSettings(object sender, TreeViewCancelEventArgs e)
        {
            e.Cancel = !VerifyErrorQueries(m_oExerciseAna.LogitSettings);
        }

        /// <summary>
        /// An empty levels list would leave the counts report with nothing to analyse.
        /// </summary>
        private void VerifyCountsAdvSettings(object sender, TreeViewCancelEventArgs e)
        {
            if (m_oExerciseAna.CountsReportSettings.LevelsOfAnalysis.Count == 0)
            {
                MessageBox.Show("Please select at least one level of analysis.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Shared by both latent class pages.
        /// </summary>
        private void VerifyLatentClassSettings(object sender, TreeViewCancelEventArgs e)
        {
            e.Cancel = !VerifyErrorQueries(m_oExerciseAna.LatentClassSettings);
        }

        /// <summary>
        /// Both HB pages run the same check on the same HBSettings object.
        /// </summary>
        private void VerifyHbEstimationSettings(object sender, TreeViewCancelEventArgs e)
        {
            e.Cancel = !VerifyErrorQueries(m_oExerciseAna.HBSettings);
        }

        private void VerifyHbAdvancedSettings(object sender, TreeViewCancelEventArgs e)
        {
            e.Cancel = !VerifyErrorQueries(m_oExerciseAna.HBSettings);
        }
        
        /// <summary>
        /// Shows the first Error entry and returns false, which blocks the move. Otherwise it shows
        /// all warnings in one box and all log entries in another, and returns true.
        /// </summary>
        private bool VerifyErrorQueries(ISupportErrorQueries queries)
        {
            var vBaseErrors = queries.QueryErrors(null).ToList();
            var idx = vBaseErrors.FindIndex(e => e.Type == ErrorQueryType.Error);
            if (idx != -1)
            {
                MessageBox.Show(vBaseErrors[idx].Text, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // The fold starts from "" and adds "\r\n" before every entry, so the text opens with a
            // line break. Warnings "A" and "B" give "\r\nA\r\nB". With no warnings the text stays
            // "" and no box is shown.
            var log = vBaseErrors.Where(e => e.Type == ErrorQueryType.Warning).Select(e => e.Text).Aggregate("", (s, s1) => s + "\r\n" + s1);
            if (log != "")
                MessageBox.Show(log, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            log = vBaseErrors.Where(e => e.Type == ErrorQueryType.Log).Select(e => e.Text).Aggregate("", (s, s1) => s + "\r\n" + s1);
            if (log != "")
                MessageBox.Show(log, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Information);

            return true;
        }

        private void RespNumNavUpdate(NavigationTreeNode node)
        {
            // Shows the selected column name, or empty text when no row is selected.
            node.Status = lvRespNum.SelectedItems.Count == 0 ? "" : lvRespNum.SelectedItems[0].Text;
        }

        private void RespFilterNavUpdate(NavigationTreeNode node)
        {
            // Shows "Filtered" when RespFilter has at least one entry.
            node.Status = ctlRespondentFilter.RespFilter.Count > 0 ? "Filtered" : "Include All Respondents";
        }

        private void RespWeightNavUpdate(NavigationTreeNode node)
        {
            // A null weight field means all respondents weigh the same, shown as "Equal".
            node.Status = ctlRespondentWeighting.WeightField == null ? "Equal" : ctlRespondentWeighting.WeightField.ColumnName;
        }

        /// <summary>
        /// Counts the checked tasks whose names contain "_Random" or "_Fixed". Checked tasks with
        /// neither marker are not counted.
        /// </summary>
        private void TaskFilterNavUpdate(NavigationTreeNode node)
        {
            var iRandom = 0;
            var iFixed = 0;
            foreach(var oLvI in lvTaskFilter.Items.Cast<ListViewItem>())
            {
                if (oLvI.Checked)
                {
                    if (oLvI.Text.Contains("_Random"))
                        iRandom++;
                    else if (oLvI.Text.Contains("_Fixed"))
                        iFixed++;
                }
            }
            // "All" needs the counted tasks to equal the total number of items. With 3 random and
            // 1 fixed task all checked, 4 == 4 gives "All". A task with neither marker keeps this
            // from ever matching.
            if (iRandom + iFixed == lvTaskFilter.Items.Count)
            {
                node.Status = "All";
                return;
            }
            // "None" is shown even when tasks without either marker are checked.
            if (iRandom == 0 && iFixed == 0)
            {
                node.Status = "None";
                return;
            }
            // Builds text such as "2 Random - 1 Fixed". The separator is added only when both
            // counts are non-zero.
            node.Status = "";
            {
                var sSep = "";
                if (iRandom > 0)
                {
                    node.Status = node.Status + iRandom + " Random";
                    sSep = " - ";
                }
                if (iFixed > 0)
                {
                    node.Status = node.Status + sSep + iFixed + " Fixed";
                }
            }
        }

        private void AttInfoNavUpdate(NavigationTreeNode node)
        {
            var sTypeStr = "";
            var sInteractionStr = "";

            var aif = m_oExerciseAna.AttributeInfo;
            // Any attribute that is not part-worth, or whose rank order is not LowerIsBetter,
            // makes the coding "Custom".
            var isPartWorth = aif.Attributes.Any(a => a.CodingMethod != AttributeCodingMethod.PartWorth || a.RankOrder != AttributeRankOrder.LowerIsBetter);
            if (isPartWorth)
                sTypeStr = "Custom";
            else
                sTypeStr = "Part-Worth";
            if (aif.InteractionCount == 0)
                sInteractionStr = "Main-Effects";
            else
                sInteractionStr = aif.InteractionCount + " Interaction" + (aif.InteractionCount > 1 ? "s" : "");
            // For example "Part-Worth, Main-Effects" or "Custom, 2 Interactions".
            node.Status = sTypeStr + ", " + sInteractionStr;
        }

        private void ConstraintsNavUpdate(NavigationTreeNode node)
        {
            // Shows "None" when constraints are switched off, even if some are defined.
            if (chkUseContraints.Checked && m_oExerciseAna.Constraints.ConstraintCount > 0)
            {
                if (m_oExerciseAna.Constraints.ConstraintCount == 1)
                    node.Status = "1 constraint";
                else
                    node.Status = m_oExerciseAna.Constraints.ConstraintCount + " constraints";
            }
            else
                node.Status = "None";
        }

        private void LogitSettingsNavUpdate(NavigationTreeNode node)
        {
            // Compares the logit settings against their defaults.
            node.Status = m_oExerciseAna.LogitSettings.IsDefault() ? "Default" : "Modified";
        }

        private void CountsSettingsAdvNavUpdate(NavigationTreeNode node)
        {
            // "Default" means levels 1 and 2 are present and 3 is not. This is exactly the state
            // that ResetCountsAdvSettings sets up.
            node.Status =
                m_oExerciseAna.CountsReportSettings.LevelsOfAnalysis.Exists(1) &&
                m_oExerciseAna.CountsReportSettings.LevelsOfAnalysis.Exists(2) &&
                !m_oExerciseAna.CountsReportSettings.LevelsOfAnalysis.Exists(3)
                    ? "Default"
                    : "Modified";
        }

        private void CountsSettingsNavUpdate(NavigationTreeNode node)
        {
            // Shows the banner count with singular and plural wording, e.g. "No Banners", "1
            // Banner", "3 Banners".
            switch (m_oExerciseAna.CountsReportSettings.Banners.Count)
            {
                case 0:
                    node.Status = "No Banners";
                    break;
                case 1:
                    node.Status = "1 Banner";
                    break;
                default:
                    node.Status = m_oExerciseAna.CountsReportSettings.Banners.Count + " Banners";
                    break;
            }
        }

        private void LatentClassSettingsNavUpdate(NavigationTreeNode node)
        {
            // Covers only the estimation part of the latent class settings.
            node.Status = m_oExerciseAna.LatentClassSettings.IsDefault() ? "Default" : "Modified";
        }

        private void LatentClassAdvancedNavUpdate(NavigationTreeNode node)
        {
            // Covers only the advanced part of the same latent class settings object.
            node.Status = m_oExerciseAna.LatentClassSettings.IsAdvancedDefault() ? "Default" : "Modified";
        }

        private void HbEstimationSettingsNavUpdate(NavigationTreeNode node)
        {
            // Covers only the estimation part of the HB settings.
            node.Status = m_oExerciseAna.HBSettings.IsEstimationDefault() ? "Default" : "Modified";
        }

        private void HbAdvancedSettingsNavUpdate(NavigationTreeNode node)
        {
            // Covers only the advanced part of the HB settings.
            node.Status = m_oExerciseAna.HBSettings.IsAdvancedDefault() ? "Default" : "Modified";
        }

        /// <summary>
        /// Clears the selection and selects the "sys_RespNum" row if one exists. Without that row
        /// nothing stays selected, and VerifyRespNum will ask for a choice.
        /// </summary>
        private void ResetRespNum()
        {
            // BeginUpdate and EndUpdate keep the list from redrawing between the deselect and the
            // new selection.
            lvRespNum.BeginUpdate();
            if (lvRespNum.SelectedItems.Count > 0)
            {
                lvRespNum.SelectedItems[0].Selected = false;
            }

            // Ideally, the default row would be stored somewhere in the config, but I don't see an easy way to
            // retrieve that from this level without adding method/property to an interface everyone would have to implement 
            var itmDefault = lvRespNum.Items.Cast<ListViewItem>().FirstOrDefault(i => i.Text == "sys_RespNum");
            if (itmDefault != null)
                itmDefault.Selected = true;
            lvRespNum.EndUpdate();
        }

        private void ResetRespFilter()
        {
            // Empties the filter list in place and reloads the control to show it.
            ctlRespondentFilter.RespFilter.Clear();
            ctlRespondentFilter.LoadControl();
        }

        private void ResetWeight()
        {
            // A null weight field stands for equal weights, which RespWeightNavUpdate shows as
            // "Equal".
            ctlRespondentWeighting.WeightField = null;
        }

        private void ResetTaskFilter()
        {
            // The default checks exactly the tasks whose names contain "_Random".
            foreach (var oLvI in lvTaskFilter.Items.Cast<ListViewItem>())
            {
                oLvI.Checked = oLvI.Text.Contains("_Random");
            }
        }
        
        /// <summary>
        /// Rebuilds the attribute info from the exercise that CCBCManager finds by the analysis's
        /// ExerciseId, then reloads the grid.
        /// </summary>
        private void ResetAttInfo()
        {
            // generate the defaulted attribute info
            var oCbcMan = (CCBCManager)CGlobalVariables.Singleton.EventManager.GetListener("CCBCManager");
            var oExercise = oCbcMan.ExerciseById(m_oExerciseAna.ExerciseId);
            m_oExerciseAna.InitializeAttributeInfo(oExercise);
            // Initialize the attribute grid
            ctlAttributeView.Initialize(m_oExerciseAna.AttributeInfo);
        }

        private void ResetConstraints()
        {
            // Replaces the constraint set with a new ConstraintInfo. The use-constraints checkbox
            // keeps its state.
            m_oExerciseAna.Constraints = new ConstraintInfo();
            ctlConstraintView.Initialize(m_oExerciseAna.AttributeInfo, m_oExerciseAna.Constraints);
        }

        private void ResetLogitSettings()
        {
            // Replaces the logit settings with a new instance and reloads the view from it.
            m_oExerciseAna.LogitSettings = new LogitProjectSettings();
            ctlLogitSettingsView.Initialize(m_oExerciseAna.LogitSettings);
        }

        private void ResetCountsAdvSettings()
        {
            // Default analysis levels are 1 and 2 with a precision of 3.
            m_oExerciseAna.CountsReportSettings.LevelsOfAnalysis.RemoveAll();
            m_oExerciseAna.CountsReportSettings.LevelsOfAnalysis.Add(1);
            m_oExerciseAna.CountsReportSettings.LevelsOfAnalysis.Add(2);
            m_oExerciseAna.CountsReportSettings.Precision = 3;
            ctlCountsAdvancedSettings.Initialize(m_oExerciseAna.CountsReportSettings);
        }

        private void ResetCountsSettings()
        {
            // Removes all banners and reloads the banner control.
            m_oExerciseAna.CountsReportSettings.Banners.Clear();

            ctlCountsBanners.Initialize(m_oExerciseAna.CountsReportSettings);
        }

        private void ResetLatentClassSettings()
        {
            // Resets only the estimation part, leaving the advanced part of the same object as it
            // was.
            m_oExerciseAna.LatentClassSettings.ResetToDefault();
            ctlLatentClassSettings.Initialize(m_oExerciseAna.LatentClassSettings);
        }

        private void ResetLClassAdvancedSettings()
        {
            // Resets only the advanced part of the latent class settings.
            m_oExerciseAna.LatentClassSettings.ResetAdvancedToDefault();
            ctlLClassAdvancedSettings.Initialize(m_oExerciseAna.LatentClassSettings);
        }

        private void ResetHbEstimationSettings()
        {
            // Resets only the estimation part of the HB settings.
            m_oExerciseAna.HBSettings.ResetEstimationToDefault();
            ctlHbEstimationSettings.Initialize(m_oExerciseAna.HBSettings);
        }

        private void ResetHbAdvancedSettings()
        {
            // Resets only the advanced part of the HB settings.
            m_oExerciseAna.HBSettings.ResetAdvancedToDefault();
            ctlHBAdvancedSettings.Initialize(m_oExerciseAna.HBSettings);
        }

        /// <summary>
        /// Stores the weight column name, with "" for equal weights. If the user chose a segment
        /// variable, it also writes that variable and its filters to the study.
        /// </summary>
        private void SaveWeights()
        {
            // Save the weight and numbering variables to the exercise analysis
            m_oExerciseAna.WeightField = ctlRespondentWeighting.WeightField == null ? "" : ctlRespondentWeighting.WeightField.ColumnName;

            // Ensure the segment filter is saved, too.
            var oSegVar = ctlRespondentWeighting.SegmentVariable;
            // Without a segment variable only the weight field changes.
            if (null == oSegVar)
                return;

            var oFiltMan = CGlobalVariables.Singleton.Study.FilterManager;

            // Bind the DB with the local filter manager while the segment variables are updated.
            CGlobalVariables.Singleton.Study.FilterManager = FilterManager;

            var lstSegVars = CGlobalVariables.Singleton.Study.AccumulatedDataManager.GetSegmentVariables().ToList();
            var bCreateNew = true;
            // An existing segment variable with the same name decides between creating a new one
            // and updating the old one.
            var oOldVar = lstSegVars.Find(s => s.Name == oSegVar.Name);
            if (null != oOldVar)
            {
                bCreateNew = false;
            }
            
            // For a new variable, each category key is turned into a filter name through the name
            // manager. The category is renamed to that name, and a filter "column = value"
            // labelled with the matching value label is added.
            if (bCreateNew)
            {
                var oNM = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");

                var sVarName = "";
                var sFiltName = "";
                var selCategory = ctlRespondentWeighting.ChosenCategory;
                var valueLabels = selCategory.ValueLabels;

                // Define all the new filters, and replace the names in the Segment Variable
                for (var i = 0; i < oSegVar.Categories.Count; ++i)
                {
                    oNM.AddMangle(oSegVar.Categories[i].Key, ENameType.Enum.FILTER, ref sVarName, ref sFiltName);
                    oSegVar.Categories[i] = new KeyValuePair<string, ValueType>(sFiltName, oSegVar.Categories[i].Value);
                    // Categories and value labels are matched by index. For category i on column
                    // "Region" with label value 2, the filter expression is "Region = 2".
                    FilterManager.Filters.Add(new CFilter(sFiltName,
                                        string.Format("{0} = {1}", selCategory.Column.ColumnName, valueLabels[i].Value),
                                        valueLabels[i].Label));
                }

                // A new variable is passed with an empty list in the first argument.
                GlobalMethods.UpdateSegVarsToDb(this, new List<CSegmentVariable>(), new List<CSegmentVariable>() { oSegVar });
            }
            else
            {
                var addThese = new List<CSegmentVariable>();
                addThese.Add(oOldVar);
                // An existing variable is passed together with the new one, so the stored entry is
                // replaced.
                GlobalMethods.UpdateSegVarsToDb(this, addThese, new List<CSegmentVariable>() { oSegVar });
            }

            // Puts back the filter manager the study had before SaveWeights swapped it.
            CGlobalVariables.Singleton.Study.FilterManager = oFiltMan;
        }

        /// <summary>
        /// Besides the base window properties, only the filter control's layout is restored, stored
        /// under this form's memory name.
        /// </summary>
        protected override void LoadWinProperties()
        {
            base.LoadWinProperties();

            // Note: we do not save the other components of this form, since they are all very
            // dependent on the exercise being analyzed.
            ctlRespondentFilter.LoadControlProperties(MemoryFormName(), ctlRespondentFilter.Name);
        }

        protected override void SaveWinProperties()
        {
            base.SaveWinProperties();

            // Saves the filter control's layout under the same key used by LoadWinProperties.
            ctlRespondentFilter.SaveControlProperties(MemoryFormName(), ctlRespondentFilter.Name);
        }

    }
}
