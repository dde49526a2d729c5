/*
 * Builds the settings tree of a MaxDiff analysis form for one of four analysis kinds: HB, counts,
 * logit or latent class. Init stores the form and kind, resolves the exercise analysis and its
 * exercise, then calls the Add…Node methods in a fixed order. Each of those methods returns at
 * once unless the kind enables it. Otherwise it creates an editor control on its own panel and
 * wires the node's Verify, Save, Reset and NavigationUpdate handlers. Editors load from
 * m_oExerciseAna, and Save handlers write back to it; some also replace study-wide state such as
 * the filter manager and the respondent table's segment variables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Linq;

using BRASATEC.Forms.Controls;
using BRASATEC.ZaldeVia.Data;
using BRASATEC.Analysis.CBC;
using BRASATEC.Data.HB;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// 
    ///     Used by AnalysisSettingsForm
    /// 
    /// </summary>

    public class MaxDiffAnaFormMgr:IAnaFormMgr
    {
        //Forms
        public AnalysisSettingsForm Form { get; set; }

        /// <summary>
        /// Editor controls, one per node. Each stays null unless its node is built for the current
        /// kind, so its handlers only run when the control exists.
        /// </summary>
        private AnchoredScaling m_oAnchoredScaling = null;
        /// <summary>
        /// Null for the counts and logit kinds, where no numbering node is built;
        /// NumberingMethodToNumberingField checks for that case.
        /// </summary>
        private RespondentNumberingMethod m_oRespNumMethod = null;
        private RespondentFilterControl m_oRespFilterCtrl = null;
        /// <summary>
        /// Unlike the other editors, this is created unconditionally in Init, even for the HB kind,
        /// where no weights node is added.
        /// </summary>
        private Forms.Controls.RespondentWeighting m_oWeightingCtrl = null;
        private CheckListBoxCtrl m_oSetsToIncludeCtrl = null;
        private MaxDiffConstraints m_oConstraints = null;

        private Forms.Controls.MiniAlphaMatrixView m_oMatrixView = null;

        private MaxDiffLogitSettingsView m_oLogitSettingsView = null;
        private MaxDiffLatentClassSettings m_oLClassSettings = null;
        private MaxDiffSettings m_oScoresSettings = null;

        /// <summary>
        /// Analysis kind passed to Init. Every Enable… flag and every kind-specific Add…Node method
        /// reads it.
        /// </summary>
        private EAnalysisSettings.Enum EnumSettings { get; set; }

        /// <summary>
        /// Built in Init over the HB covariate alpha matrix info; the Advanced node uses it to
        /// rebuild the covariate list from the respondent columns.
        /// </summary>
        CHBCovariateHelper m_oHbCovariateHelper;

        //Actual exercise and analysis info
        CMaxDiffExercise m_oExercise;
        /// <summary>
        /// Analysis settings being edited. Editors are initialised from it and Save/Reset handlers
        /// write into it.
        /// </summary>
        CMaxDiffExerciseAna m_oExerciseAna;

        /// <summary>
        /// Status texts shown on the respondent Id node for the two built-in numbering methods.
        /// </summary>
        private const string strInternalNum = "Internal Interview Numbers";
        private const string strSequentialNum = "Sequential Assigned Numbers";

        /// <summary>
        /// Weights apply to counts, logit and latent class, but not to HB.
        /// </summary>
        private bool EnableWeights
        {
            get
            {
                return EnumSettings == EAnalysisSettings.Enum.MAXDIFF_COUNTS ||
                       EnumSettings == EAnalysisSettings.Enum.MAXDIFF_LOGIT ||
                       EnumSettings == EAnalysisSettings.Enum.MAXDIFF_LATENTCLASS;
            }
        }

        /// <summary>
        /// True for all four MaxDiff kinds; any other kind gets no sets node.
        /// </summary>
        private bool EnableSetsToInclude
        {
            get
            {
                return EnumSettings == EAnalysisSettings.Enum.MAXDIFF_HB ||
                       EnumSettings == EAnalysisSettings.Enum.MAXDIFF_COUNTS ||
                       EnumSettings == EAnalysisSettings.Enum.MAXDIFF_LOGIT ||
                       EnumSettings == EAnalysisSettings.Enum.MAXDIFF_LATENTCLASS;
            }
        }

        /// <summary>
        /// Only the HB kind gets the scores/HB settings node.
        /// </summary>
        private bool EnableScoresSettings
        {
            get
            {
                return EnumSettings == EAnalysisSettings.Enum.MAXDIFF_HB;
            }
        }

        /// <summary>
        /// A respondent numbering choice is offered only for HB and latent class.
        /// </summary>
        private bool EnableRespondentNumbering
        {
            get
            {
                return EnumSettings == EAnalysisSettings.Enum.MAXDIFF_HB ||
                       EnumSettings == EAnalysisSettings.Enum.MAXDIFF_LATENTCLASS;
            }
        }

        /// <summary>
        /// Constraints apply to every kind except counts.
        /// </summary>
        private bool EnableConstraints
        {
            get
            {
                return EnumSettings == EAnalysisSettings.Enum.MAXDIFF_HB ||
                       EnumSettings == EAnalysisSettings.Enum.MAXDIFF_LOGIT ||
                       EnumSettings == EAnalysisSettings.Enum.MAXDIFF_LATENTCLASS;
            }
        }

        /// <summary>
        /// True for all four MaxDiff kinds, like EnableSetsToInclude.
        /// </summary>
        private bool EnableRespondentFilter
        {
            get
            {
                return EnumSettings == EAnalysisSettings.Enum.MAXDIFF_HB ||
                       EnumSettings == EAnalysisSettings.Enum.MAXDIFF_COUNTS ||
                       EnumSettings == EAnalysisSettings.Enum.MAXDIFF_LOGIT ||
                       EnumSettings == EAnalysisSettings.Enum.MAXDIFF_LATENTCLASS;
            }
        }

        /// <summary>
        /// Anchored scaling applies to HB, logit and latent class, not counts.
        /// </summary>
        private bool EnableAnchoredScaling
        {
            get
            {
                return EnumSettings == EAnalysisSettings.Enum.MAXDIFF_HB ||
                       EnumSettings == EAnalysisSettings.Enum.MAXDIFF_LOGIT ||
                       EnumSettings == EAnalysisSettings.Enum.MAXDIFF_LATENTCLASS;
            }
        }

        /// <summary>
        /// Form and EnumSettings must be set first, because SetFormText and every Enable… flag read
        /// them.
        /// </summary>
        public void Init(AnalysisSettingsForm oForm, EAnalysisSettings.Enum oEnumSettings)
        {
            Form = oForm;
            EnumSettings = oEnumSettings;

            // This cast sits outside the try block. If the form's analysis is not a MaxDiff
            // analysis, the exception reaches the caller instead of the warning box.
            m_oExerciseAna = (CMaxDiffExerciseAna)Form.ExerciseAna;
            // Exercise definition is looked up in the study's MaxDiff manager by the id stored on
            // the analysis.
            m_oExercise = CGlobalVariables.Singleton.Study.MaxDiffManager.ExerciseById(m_oExerciseAna.ExerciseId);
            m_oHbCovariateHelper = new CHBCovariateHelper(m_oExerciseAna.HBSettings.CovariatesSettings.AlphaMatrixInfo);

            SetFormText();

            // Any exception while building nodes is shown as a warning with its message; nodes
            // added before the failure stay in the tree.
            try
            {
                RespondentsDataTable oRespDataTable = RespondentsDataTable.ActiveRespondentsDataTable;
                // Prepends a synthetic Int64 column named sys_SequentialRespNum to the real schema
                // columns. Numbering, weighting and covariate editors then list it alongside them;
                // for example, schema [sys_RespNum, Q1] becomes [sys_SequentialRespNum,
                // sys_RespNum, Q1]. Because of this the list is never empty.
                List<DataColumn> oDataColumns = new DataColumn[]{ 
                    new DataColumn("sys_SequentialRespNum", typeof(System.Int64)) }.Concat(oRespDataTable.Schema.Columns.Cast<DataColumn>()).ToList();
                // Column info keyed by column name, built over the extended column list; the
                // weighting node looks names up in it.
                Dictionary<string, CDataInfo> oDataInfo = oRespDataTable.GetDataInfo(null, oDataColumns);

                // Created before the node builders, because AddRespondentWeightingNode adds this
                // existing instance to its panel.
                m_oWeightingCtrl = new BRASATEC.Forms.Controls.RespondentWeighting();

                // Numbering is built before weighting so that NumberingMethodToNumberingField can
                // use the numbering control when the weighting node resolves the respondent-number
                // column.
                AddRespondentNumberingNode(oDataColumns);
                AddRespondentFilterNode();
                AddRespondentWeightingNode(oDataColumns, oDataInfo);
                AddSetsToIncludeNode();
                // A true result means the exercise has no parent list. Init then stops silently:
                // later nodes are not built and no initial node is selected.
                if (AddConstraintsNode())
                    return;
                AddAnchoredScalingNode();
                AddLogitSettingsNode();
                AddLClassSettingsNode();
                AddHBAdvancedNode(oDataColumns, oDataInfo);
                AddScoresSettingsNode();

                // Selects the first node, then calls Tree_BeforeSelect by hand with synthetic
                // arguments so the first node is verified and its status refreshed. The Cancel
                // result of these arguments is never read.
                Form.Tree.SelectedNode = Form.Tree.Nodes[0];
                Tree_BeforeSelect(Form.Tree, new TreeViewCancelEventArgs(Form.Tree.SelectedNode, false, TreeViewAction.Unknown));
            }
            catch (Exception ex)
            { 
                // The form is the owner of the warning box, so it stays in front of the settings
                // dialog.
                MessageBox.Show(Form, ex.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Adds the "Respondent Id" node for HB and latent class. It loads the control's method and
        /// variable from the analysis, and SaveRespNum maps them back to a column name.
        /// </summary>
        private void AddRespondentNumberingNode(IEnumerable<DataColumn> oDataColumns)
        {
            if (!EnableRespondentNumbering)
                return;

            NavigationTreeNode oRespNumNode = Form.Tree.AddNode("Respondent Id", "Respondent Id", "");

            MultiPanelPage oRespNumPanel = new MultiPanelPage();
            m_oRespNumMethod = new RespondentNumberingMethod();

            // Every column except the two built-in numbering columns becomes an "other" choice,
            // because those two are selected through the INTERNAL and SEQUENTIAL methods instead.
            m_oRespNumMethod.OtherItems.AddRange(
                    oDataColumns.Where(c => c.ColumnName != "sys_RespNum" && c.ColumnName != "sys_SequentialRespNum")
                                .Select(c => c.ColumnName).ToArray());

            // Restores the saved variable only when one is stored; otherwise the control keeps its
            // default selection.
            if (!String.IsNullOrEmpty(m_oExerciseAna.RespNumVar))
                m_oRespNumMethod.SelectedItem = m_oExerciseAna.RespNumVar;

            // A saved OTHER method is re-derived from the stored variable name. For example,
            // RespNumVar "sys_SequentialRespNum" shows as SEQUENTIAL and "Q7" shows as OTHER; a
            // saved INTERNAL or SEQUENTIAL method is used as is.
            m_oRespNumMethod.NumberingMethod = m_oExerciseAna.RespNumbering == ERespondentNumbering.Enum.OTHER ? 
                                               NumberingFieldToNumberingMethod(m_oExerciseAna.RespNumVar) : m_oExerciseAna.RespNumbering;

            oRespNumPanel.Controls.Add(m_oRespNumMethod);
            Form.Panel.Controls.Add(oRespNumPanel);

            oRespNumNode.Panel = oRespNumPanel;
            oRespNumNode.Verify += new TreeViewCancelEventHandler(VerifyRespNum);
            oRespNumNode.Reset = new Action(ResetRespNum);
            oRespNumNode.Save += SaveRespNum;
            oRespNumNode.NavigationUpdate = new Action<NavigationTreeNode>(RespNumNavUpdate);
            // Help id depends on the analysis kind, through GetHelpId.
            oRespNumNode.PropertyBag.Add("helpid", GetHelpId());

            // Fired only after the NavigationUpdate handler above has been assigned, so that
            // handler is in place when it runs.
            oRespNumNode.FireNavigationUpdate();
        }

        /// <summary>
        /// 
        ///     Save the respondent numbering settings to the exercise analysis
        ///     
        /// </summary>
        public void SaveRespNum(object obj, EventArgs args)
        {
            // RespNumVar is computed from the method before RespNumbering is stored. The OTHER
            // branch reads SelectedItem, so this relies on VerifyRespNum having rejected OTHER
            // without a selection.
            m_oExerciseAna.RespNumVar = NumberingMethodToNumberingField(m_oRespNumMethod.NumberingMethod);
            m_oExerciseAna.RespNumbering = m_oRespNumMethod.NumberingMethod;
        }

        private void VerifyRespNum(object sender, TreeViewCancelEventArgs e)
        {
            // SelectedIndex -1 means no column is chosen in the "other" list. Only the OTHER
            // method needs a column.
            if (m_oRespNumMethod.NumberingMethod == ERespondentNumbering.Enum.OTHER && m_oRespNumMethod.SelectedIndex == -1)
            {
                MessageBox.Show("Please select a respondent numbering method.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
            }
        }

        private void ResetRespNum()
        {
            // Restoring defaults only switches back to INTERNAL; any "other" column selection
            // stays in the control.
            m_oRespNumMethod.NumberingMethod = ERespondentNumbering.Enum.INTERNAL;
        }

        private void RespNumNavUpdate(NavigationTreeNode node)
        {
            node.Status = NumberingMethodToStatus(m_oRespNumMethod.NumberingMethod);
        }

        /// <summary>
        /// Maps a method to the node's status text. OTHER shows the chosen column name, or "None
        /// selected" when nothing is picked.
        /// </summary>
        private string NumberingMethodToStatus(ERespondentNumbering.Enum eEnum)
        {
            switch (eEnum)
            {
                case ERespondentNumbering.Enum.INTERNAL:
                    return strInternalNum;

                case ERespondentNumbering.Enum.SEQUENTIAL:
                    return strSequentialNum;

                case ERespondentNumbering.Enum.OTHER:
                    return m_oRespNumMethod.SelectedItem != null ? m_oRespNumMethod.SelectedItem.ToString() : "None selected";

                case ERespondentNumbering.Enum.UNDEFINED:
                default:
                    return "";
            }
        }

        /// <summary>
        /// Convert a variable name (database column name) into a respondent numbering methodenumeration value.
        /// </summary>
        private ERespondentNumbering.Enum NumberingFieldToNumberingMethod(string str)
        {
            // Inverse of NumberingMethodToNumberingField. Any name other than the two built-in
            // columns maps to OTHER.
            switch (str)
            {
                case "sys_RespNum": return ERespondentNumbering.Enum.INTERNAL;
                case "sys_SequentialRespNum": return ERespondentNumbering.Enum.SEQUENTIAL;
                default: return ERespondentNumbering.Enum.OTHER;
            }
        }

        /// <summary>
        /// Convert a respondent numbering method enumeration value into a variable name (database column name).
        /// </summary>
        private string NumberingMethodToNumberingField(ERespondentNumbering.Enum eEnum)
        {
            // Maps a method to the column that holds respondent numbers.
            switch (eEnum)
            {
                case ERespondentNumbering.Enum.INTERNAL:
                    return "sys_RespNum";

                case ERespondentNumbering.Enum.SEQUENTIAL:
                    return "sys_SequentialRespNum";

                case ERespondentNumbering.Enum.OTHER:
                    // When no numbering node exists (counts and logit kinds), this falls back to
                    // the stored variable, and to sys_RespNum when none is stored.
                    if (m_oRespNumMethod == null)
                        return !String.IsNullOrEmpty(m_oExerciseAna.RespNumVar) ? m_oExerciseAna.RespNumVar : "sys_RespNum";
                    return m_oRespNumMethod.SelectedItem.ToString();

                case ERespondentNumbering.Enum.UNDEFINED:
                default:
                    // UNDEFINED yields a name that the weighting node's oDataInfo lookup cannot
                    // find, so no respondent-number column is passed on.
                    return "";
            }
        }
        
        /// <summary>
        /// Adds the "Respondent Filter" node for all four kinds. The control edits the analysis
        /// filter list against the study's filter manager.
        /// </summary>
        private void AddRespondentFilterNode()
        {
            if (!EnableRespondentFilter)
                return;

            NavigationTreeNode oRespFilterNode = Form.Tree.AddNode("Respondent Filter", "Respondent Filter", "");

            MultiPanelPage oRespFilterPanel = new MultiPanelPage() { Dock = DockStyle.Fill };
            // RespFilter and FilterManager must be assigned before LoadControl, which fills the
            // control from them.
            m_oRespFilterCtrl = new RespondentFilterControl() { 
                RespFilter = m_oExerciseAna.RespFilter,
                FilterManager = CGlobalVariables.Singleton.Study.FilterManager, 
                Dock = DockStyle.Fill
            };
            m_oRespFilterCtrl.LoadControl();

            oRespFilterPanel.Controls.Add(m_oRespFilterCtrl);
            Form.Panel.Controls.Add(oRespFilterPanel);

            oRespFilterNode.Panel = oRespFilterPanel;
            oRespFilterNode.Verify += new TreeViewCancelEventHandler(VerifyRespFilter);
            oRespFilterNode.Save += SaveRespFilter;
            oRespFilterNode.Reset = new Action(ResetRespFilter);
            oRespFilterNode.NavigationUpdate = new Action<NavigationTreeNode>(RespFilterNavUpdate);
            oRespFilterNode.PropertyBag.Add("helpid", GetHelpId());

            oRespFilterNode.FireNavigationUpdate();
        }

        private void VerifyRespFilter(object sender, EventArgs e)
        {
            // Verify never cancels navigation. It only commits the control's pending edits into
            // its RespFilter, so the status and SaveRespFilter see them.
            m_oRespFilterCtrl.Save();
        }

        private void SaveRespFilter(object sender, EventArgs args)
        {
            // Writes the filter list to the analysis. It also replaces the study-wide filter
            // manager with the control's, so the change reaches beyond this analysis.
            m_oExerciseAna.RespFilter = m_oRespFilterCtrl.RespFilter;
            CGlobalVariables.Singleton.Study.FilterManager = m_oRespFilterCtrl.FilterManager;
        }
        
        private void ResetRespFilter()
        {
            // Empties the control's filter list and reloads the control, so the status becomes
            // "Include All Respondents".
            m_oRespFilterCtrl.RespFilter.Clear();
            m_oRespFilterCtrl.LoadControl();
        }

        private void RespFilterNavUpdate(NavigationTreeNode node)
        {
            // A non-empty filter list shows "Filtered"; an empty one shows "Include All
            // Respondents".
            node.Status = m_oRespFilterCtrl.RespFilter.Count > 0 ? "Filtered" : "Include All Respondents";
        }

        /// <summary>
        /// Adds the "Weights" node for counts, logit and latent class. It resolves the saved weight
        /// column and respondent-number column before initialising the shared weighting control.
        /// </summary>
        private void AddRespondentWeightingNode(List<DataColumn> oDataColumns, Dictionary<string, CDataInfo> oDataInfo)
        {
            if (!EnableWeights)
                return;

            NavigationTreeNode oRespWeightingNode = Form.Tree.AddNode("Weights", "Weights", "");

            BRASATEC.Forms.Controls.MultiPanelPage oWeightingPanel = new BRASATEC.Forms.Controls.MultiPanelPage();
            oWeightingPanel.Controls.Add(m_oWeightingCtrl);
            Form.Panel.Controls.Add(oWeightingPanel);

            oRespWeightingNode.Panel = oWeightingPanel;
            oRespWeightingNode.Verify += new TreeViewCancelEventHandler(VerifyWeights);
            oRespWeightingNode.Save += new EventHandler(SaveWeights);
            oRespWeightingNode.Reset = new Action(ResetWeight);
            oRespWeightingNode.NavigationUpdate = new Action<NavigationTreeNode>(RespWeightNavUpdate);
            oRespWeightingNode.PropertyBag.Add("helpid", GetHelpId());

            DataColumn oWeightField = null;
            DataColumn oRespNumColumn = null;
            // oDataColumns always contains at least the prepended sequential column, so this
            // branch always runs when called from Init.
            if (oDataColumns.Count > 0)
            {
                // A saved weight name that is not a known column leaves oWeightField null, which
                // the status shows as "Equal".
                if (oDataInfo.ContainsKey(m_oExerciseAna.WeightField))
                    oWeightField = oDataInfo[m_oExerciseAna.WeightField].DBInfo;
                // The respondent-number column comes from the saved numbering method. For kinds
                // without a numbering node, NumberingMethodToNumberingField falls back to the
                // stored RespNumVar.
                if (oDataInfo.ContainsKey(NumberingMethodToNumberingField(m_oExerciseAna.RespNumbering)))
                    oRespNumColumn = oDataInfo[NumberingMethodToNumberingField(m_oExerciseAna.RespNumbering)].DBInfo;
            }

            m_oWeightingCtrl.Initialize(oRespNumColumn, oWeightField, oDataColumns, oDataInfo);

            oRespWeightingNode.FireNavigationUpdate();
        }

        private void RespWeightNavUpdate(NavigationTreeNode node)
        {
            // No weight column means equal weights; otherwise the status shows the column's name.
            node.Status = m_oWeightingCtrl.WeightField == null ? "Equal" : m_oWeightingCtrl.WeightField.ColumnName;
        }

        private void ResetWeight()
        {
            // Reset clears the weight column, which the status and SaveWeights treat as equal
            // weighting.
            m_oWeightingCtrl.WeightField = null;
        }

        private void VerifyWeights(object sender, TreeViewCancelEventArgs e)
        {
            // The weighting control reports problems itself, with the form as owner; a false
            // result blocks navigation.
            e.Cancel = !m_oWeightingCtrl.Verify(Form);
        }

        private void SaveWeights(object obj, EventArgs e)
        {
            // An equal-weights choice is stored as an empty field name.
            m_oExerciseAna.WeightField = m_oWeightingCtrl.WeightField == null ? "" : m_oWeightingCtrl.WeightField.ColumnName;
            // A segment variable comes back from the control only in some cases. When present, it
            // is registered in the active respondent table.
            CSegmentVariable oVar = m_oWeightingCtrl.SegmentVariable;

            if (oVar != null)
            {
                RespondentsDataTable oRespDataTable = RespondentsDataTable.ActiveRespondentsDataTable;
                CFilterManager oFilterManager = CGlobalVariables.Singleton.Study.FilterManager;

                var segVars = oRespDataTable.SegmentVariables.ToList();
                bool bCreate = true;

                // Existing segment variables are matched by name. A match is updated in place;
                // otherwise a new variable and its filters are created.
                var foundVar = segVars.Find(s => s.Name == oVar.Name);

                if (foundVar != null)
                {
                    bCreate = false;
                }

                // Creation or update happens between BeginTransaction and Commit. Failures are
                // read afterwards from HasError/LastError and shown as a warning, not thrown.
                oRespDataTable.BeginTransaction();

                if (bCreate)
                {
                    // Name manager comes from the event manager's listeners; it produces the
                    // filter names used for the new categories.
                    CNameManager oNameManager = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");

                    string strMangledName = "", strFilterName = "";
                    BRASATEC.Forms.Controls.RespondentWeighting.ComboBoxDataColumn oChosenCategory = m_oWeightingCtrl.ChosenCategory;
                    List<CExportSymbol.SValueLabel> oValueLabels = oChosenCategory.ValueLabels;
                    // For each category index i, the category's key becomes a mangled filter name.
                    // A matching filter "<column> = <value>" is added using the i-th value label
                    // of the chosen column. For example, column Region with label {2, "West"}
                    // gives filter expression "Region = 2", labelled "West".
                    for (int i=0;i<oVar.Categories.Count;i++)
                    {
                        // AddMangle fills strFilterName through the ref parameter; the same two
                        // strings are reused on each pass.
                        oNameManager.AddMangle(oVar.Categories[i].Key, ENameType.Enum.FILTER, ref strMangledName, ref strFilterName);

                        // Entries are replaced rather than edited in place, so the category points
                        // at the new filter name while keeping its value.
                        oVar.Categories[i] = new KeyValuePair<string, ValueType>(strFilterName, oVar.Categories[i].Value);

                        oFilterManager.Filters.Add( new CFilter( strFilterName,
                                                                String.Format("{0} = {1}", oChosenCategory.Column.ColumnName, oValueLabels[i].Value),
                                                                oValueLabels[i].Label));
                    }

                    // The variable is added only after all of its categories have been renamed to
                    // filter names.
                    oRespDataTable.AddSegmentVariable(oVar);
                }                
                else
                    oRespDataTable.UpdateSegmentVariable(foundVar, oVar);

                oRespDataTable.Commit();

                if (oRespDataTable.HasError)
                {
                    MessageBox.Show(oRespDataTable.LastError, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Adds the "Sets to Include" node for all four kinds. It lists one item per exercise
        /// question and stores checked zero-based indices in the analysis.
        /// </summary>
        private void AddSetsToIncludeNode()
        {
            if (!EnableSetsToInclude)
                return;

            NavigationTreeNode oSetsToIncludeNode = Form.Tree.AddNode("Sets to Include", "Sets to Include", "");

            BRASATEC.Forms.Controls.MultiPanelPage oSetsToIncludePanel = new BRASATEC.Forms.Controls.MultiPanelPage();
            m_oSetsToIncludeCtrl = new CheckListBoxCtrl() { Dock = DockStyle.Fill };
            // Set count is the number of questions whose names start with "<exercise name>_". For
            // example, exercise "MD" with three such questions gives items MD_1, MD_2 and MD_3.
            int iNumQuestions = ((CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager")).GetNumQuestionsWithPrefix(m_oExercise.Name + "_");
            List<string> strlItems = new List<string>();

            for (int i = 1; i <= iNumQuestions; i++)
                strlItems.Add(m_oExercise.Name + "_" + i);

            m_oSetsToIncludeCtrl.Items = strlItems;
            // Checked indices are zero-based, so index 0 is "<name>_1"; ResetSetsToInclude fills
            // them as 0..numSets-1.
            m_oSetsToIncludeCtrl.CheckedItemIdxs = m_oExerciseAna.SetsIncluded;
            m_oSetsToIncludeCtrl.Instructions = "Place a check in the box next to any set to include it in analysis.";
            m_oSetsToIncludeCtrl.Text = "Sets to Include";
            m_oSetsToIncludeCtrl.Initialize();

            oSetsToIncludeNode.Save += new EventHandler(SaveSetsToInclude);
            oSetsToIncludeNode.Verify += new TreeViewCancelEventHandler(VerifySetsToInclude);
            oSetsToIncludeNode.Reset = new Action(ResetSetsToInclude);
            oSetsToIncludeNode.PropertyBag.Add("helpid", GetHelpId());
            oSetsToIncludeNode.NavigationUpdate = new Action<NavigationTreeNode>(SetsToIncludeNavUpdate);

            oSetsToIncludePanel.Controls.Add(m_oSetsToIncludeCtrl);
            Form.Panel.Controls.Add(oSetsToIncludePanel);

            oSetsToIncludeNode.Panel = oSetsToIncludePanel;

            oSetsToIncludeNode.FireNavigationUpdate();
        }

        private void SaveSetsToInclude(object obj, EventArgs args)
        {
            // Indices are sorted ascending before being stored, so the analysis always receives
            // them in set order.
            m_oSetsToIncludeCtrl.CheckedItemIdxs.Sort(ESortOrder.Enum.ASCENDING);
            m_oExerciseAna.SetsIncluded = m_oSetsToIncludeCtrl.CheckedItemIdxs;
        }

        private void VerifySetsToInclude(object obj, TreeViewCancelEventArgs args)
        {
            // With nothing checked, the node cannot be left or saved.
            if (m_oSetsToIncludeCtrl.CheckedItemIdxs.Count == 0)
            {
                MessageBox.Show(
                    "At least one set must be checked to proceed with analysis.",
                    "BRASATEC Web", 
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Warning);
                args.Cancel = true;
            }
        }

        private void SetsToIncludeNavUpdate(NavigationTreeNode node)
        {
            // Status compares the checked count with the set count from the MaxDiff manager. For
            // example, with 12 sets: 12 checked gives "All Sets Included", 5 gives "Some Sets
            // Included" and 0 gives "No Sets Included".
            int numSets = ((CMaxDiffManager)CGlobalVariables.Singleton.EventManager.GetListener("CMaxDiffManager")).GetNumSetsById(m_oExercise.ExerciseId);

            node.Status = m_oSetsToIncludeCtrl.CheckedItemIdxs.Count == numSets ? "All Sets Included" :
                          (m_oSetsToIncludeCtrl.CheckedItemIdxs.Count == 0 ? "No Sets Included" : "Some Sets Included");
        }

        private void ResetSetsToInclude()
        {
            // Reset checks every set, indices 0..numSets-1, then re-initialises the control so the
            // check boxes reflect the new list.
            int numSets = ((CMaxDiffManager)CGlobalVariables.Singleton.EventManager.GetListener("CMaxDiffManager")).GetNumSetsById(m_oExercise.ExerciseId);
            
            m_oSetsToIncludeCtrl.CheckedItemIdxs = new CLongArray();
            for (int i = 0; i < numSets; i++)
                m_oSetsToIncludeCtrl.CheckedItemIdxs.Add(i);
            m_oSetsToIncludeCtrl.Initialize();
        }

        /// <summary>
        /// 
        ///     Add Constraints Node
        /// 
        /// </summary>
        private bool AddConstraintsNode()
        {
            if (!EnableConstraints) 
                return false;

            NavigationTreeNode oConstraintsNode = Form.Tree.AddNode("Constraints", "Constraints", "");       

            MultiPanelPage oConstraintsPanel = new MultiPanelPage() { Dock = DockStyle.Fill };

            // The parent list of the exercise's list supplies the items the constraints refer to.
            CPredefinedList oParentList = ((CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager"))
                                                .GetParentListByName(m_oExercise.ListName);
            if (oParentList == null)
            {
                MessageBox.Show("This exercise does not have a valid list (or parent list) associated with it at this time.  Please associate a valid list with this exercise and then try to edit constraints again.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return true;
            }

            // The control edits the result of Clone() rather than the analysis' constraint array;
            // SaveConstraints copies the edited array back.
            m_oConstraints = new MaxDiffConstraints()
            {
                Constraints = m_oExerciseAna.ScoresSettings.Constraints.Clone(),
                ItemsList = oParentList,
                Dock = DockStyle.Fill,
                ShowScaleConstraints = EnumSettings == EAnalysisSettings.Enum.MAXDIFF_LATENTCLASS,
                UseScaleConstraints = m_oExerciseAna.LatentClassSettings.UseScaleConstraints.Value
            };

            oConstraintsPanel.Controls.Add(m_oConstraints);
            Form.Panel.Controls.Add(oConstraintsPanel);

            oConstraintsNode.Verify += new TreeViewCancelEventHandler(VerifyConstraints);
            oConstraintsNode.Save += new EventHandler(SaveConstraints);
            oConstraintsNode.Reset = new Action(ResetConstraints);
            oConstraintsNode.NavigationUpdate = new Action<NavigationTreeNode>(ConstraintsNavUpdate);
            oConstraintsNode.PropertyBag.Add("helpid", GetHelpId());

            oConstraintsNode.Panel = oConstraintsPanel;
            oConstraintsNode.Status = "No Constraints";
            oConstraintsNode.FireNavigationUpdate();

            return false;
        }

        /// <summary>
        /// No checks are made here, so this node never cancels navigation.
        /// </summary>
        private void VerifyConstraints(object obj, EventArgs args)
        {
        }

        private void SaveConstraints(object obj, EventArgs args)
        {
            // Constraints are always written back. The scale flag is written only for latent
            // class, the one kind that shows it.
            m_oExerciseAna.ScoresSettings.Constraints = m_oConstraints.Constraints;
            if (EnumSettings == EAnalysisSettings.Enum.MAXDIFF_LATENTCLASS)
                m_oExerciseAna.LatentClassSettings.UseScaleConstraints.Value = m_oConstraints.UseScaleConstraints;
        }

        private void ResetConstraints()
        {
            // Reset empties the constraint list and clears the scale flag, then lets the control
            // refresh itself.
            m_oConstraints.Constraints = new CTupleArray();
            m_oConstraints.UseScaleConstraints = false;
            m_oConstraints.Reset();
        }

        private void ConstraintsNavUpdate(NavigationTreeNode node)
        {
            // Any constraint, or the scale flag, marks the node "Modified".
            node.Status = (m_oConstraints.Constraints.Count > 0 || m_oConstraints.UseScaleConstraints) ? "Modified" : "Default";
        }

        /// <summary>
        /// Adds the "Anchored Scaling" node for HB, logit and latent class. It edits whether direct
        /// and indirect anchoring are used, plus the direct threshold logic grid.
        /// </summary>
        private void AddAnchoredScalingNode()
        {
            if (!EnableAnchoredScaling)
                return;

            NavigationTreeNode oAnchoredScalingNode = Form.Tree.AddNode("Anchored Scaling", "Anchored Scaling", "");

            CMaxDiffExerciseAna oMdAna = Form.ExerciseAna as CMaxDiffExerciseAna;

            BRASATEC.Forms.Controls.MultiPanelPage oAnchoredScalingPanel = new BRASATEC.Forms.Controls.MultiPanelPage() { Dock = DockStyle.Fill };
            // Nested initialisers set properties on the control's existing check boxes. Indirect
            // scaling can be checked only when the exercise uses it, and it starts checked only if
            // the analysis also asked for it.
            m_oAnchoredScaling = new AnchoredScaling(oMdAna)
            {
                Dock = DockStyle.Fill,
                chkUseDirectInAnalysis = { Checked = m_oExerciseAna.UseDirectLogicInAnalysis },
                chkUseIndirectInAnalysis =
                {
                    Enabled = m_oExercise.UseIndirectScaling, //If created with 'Use indirect' selected on BRASATECDesign, checkbox is active to use indirect in analysis.
                    Checked = (m_oExercise.UseIndirectScaling && m_oExerciseAna.UseIndirectInAnalysis)
                }
            };
            m_oAnchoredScaling.SetLogic(m_oExerciseAna.DirectLogic);
            // Setting Checked in code does not raise Click, so the click handler is run once by
            // hand to bring the control in line with the initial direct state.
            m_oAnchoredScaling.chkUseDirectInAnalysis_Click(null, EventArgs.Empty);

            // Uses a fixed help id rather than GetHelpId, so every kind shows the same help for
            // this node.
            oAnchoredScalingNode.PropertyBag.Add("helpid", "Anchored_MaxDiff");
            oAnchoredScalingNode.Verify += new TreeViewCancelEventHandler(VerifyAnchoredScaling);
            oAnchoredScalingNode.Save += new EventHandler(SaveAnchoredScaling);
            oAnchoredScalingNode.NavigationUpdate = new Action<NavigationTreeNode>(AnchoredScalingNavUpdate);
            oAnchoredScalingNode.Reset = new Action(ResetAnchoredScaling);

            oAnchoredScalingPanel.Controls.Add(m_oAnchoredScaling);
            Form.Panel.Controls.Add(oAnchoredScalingPanel);

            oAnchoredScalingNode.Panel = oAnchoredScalingPanel;

            oAnchoredScalingNode.FireNavigationUpdate();
        }

        /// <summary>
        /// Pressed the Restore Defaults button (we need to set the values of the bottom left corner of the Logic grid to the
        /// default values)
        /// </summary>
        private void ResetAnchoredScaling()
        {
            // Indirect falls back to the exercise's own setting and direct is switched off; the
            // click handler then runs so the grid follows the new state.
            m_oAnchoredScaling.chkUseIndirectInAnalysis.Checked = m_oExercise.UseIndirectScaling;
            m_oAnchoredScaling.chkUseDirectInAnalysis.Checked = false;
            m_oAnchoredScaling.chkUseDirectInAnalysis_Click(null, new EventArgs());
        }

        private void AnchoredScalingNavUpdate(NavigationTreeNode node)
        {
            // Both boxes give "Using Indirect and Direct", one gives "Using Direct" or "Using
            // Indirect", and neither gives "None".
            node.Status = (m_oAnchoredScaling.chkUseDirectInAnalysis.Checked &&
                            m_oAnchoredScaling.chkUseIndirectInAnalysis.Checked) ? "Using Indirect and Direct" :
                          (m_oAnchoredScaling.chkUseDirectInAnalysis.Checked ? "Using Direct" :
                          (m_oAnchoredScaling.chkUseIndirectInAnalysis.Checked ? "Using Indirect" :
                          "None"));
        }

        private void SaveAnchoredScaling(object obj, EventArgs args)
        {
            m_oExerciseAna.UseDirectLogicInAnalysis = m_oAnchoredScaling.chkUseDirectInAnalysis.Checked;
            m_oExerciseAna.UseIndirectInAnalysis = m_oAnchoredScaling.chkUseIndirectInAnalysis.Checked;

            // Logic grid is saved even when direct anchoring is off.
            m_oExerciseAna.DirectLogic = m_oAnchoredScaling.GetLogic();
        }

        private void VerifyAnchoredScaling(object obj, TreeViewCancelEventArgs args)
        {
            if (m_oAnchoredScaling.chkUseDirectInAnalysis.Checked)
            {
                // All() is also true for an empty grid, so no entries counts as no logic defined,
                // the same as all-empty entries.
                bool noDirectLogicDefined = m_oAnchoredScaling.GetLogic().All(v => v == "");

                if (noDirectLogicDefined &&
                    MessageBox.Show(
                        "Warning: No threshold logic has been specified.  An anchor cannot be established unless MaxDiff items are above or below a defined threshold of utility for respondents.  For example, if answering a 4 or 5 on a 5-point scale from a question named Q5 means that Item8 exceeds the anchor threshold, then the logic Q5>3 should be supplied in the grid for Item8.",
                        "BRASATEC Web",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning) == DialogResult.OK)
                { 
                    // Once the warning is acknowledged, navigation is cancelled. With direct
                    // anchoring checked, the node cannot be left until some threshold logic is
                    // entered.
                    args.Cancel = true;
                }
            }
        }

        /// <summary>
        /// 
        ///     Add Advanced Node (HB covariates)
        ///     
        /// </summary>
        private void AddHBAdvancedNode(List<DataColumn> oDataColumns, Dictionary<string, CDataInfo> oDataInfo)
        {
            // Adds the HB-only "Advanced" node, which edits covariates in the analysis' alpha
            // matrix info.
            if (EnumSettings != EAnalysisSettings.Enum.MAXDIFF_HB) 
                return;

            NavigationTreeNode oHBAdvancedNode = Form.Tree.AddNode("Advanced", "Advanced", "");

            BRASATEC.Forms.Controls.MultiPanelPage oMatrixPanel = new BRASATEC.Forms.Controls.MultiPanelPage() { Dock = DockStyle.Fill };
            m_oMatrixView = new BRASATEC.Forms.Controls.MiniAlphaMatrixView() { Dock = DockStyle.Fill };

            // Covariates are rebuilt from the respondent columns only when none are stored, so a
            // saved covariate setup is kept.
            if (m_oExerciseAna.HBSettings.CovariatesSettings.AlphaMatrixInfo.XmlCovariates.Length == 0)
            {
                m_oHbCovariateHelper.RefreshCovariates(oDataColumns, oDataInfo);
            }

            m_oMatrixView.Initialize(m_oExerciseAna.HBSettings.CovariatesSettings.AlphaMatrixInfo);
            m_oMatrixView.AllowCovariateColumnSorting = false;  //don't allow users to do this in maxdiff, because we have a flag on the first 3 columns which absolutely depends on the first order of the columns.

            oHBAdvancedNode.PropertyBag.Add("helpid", "HID_WEB_MaxDiffScores");

            // The handler captures the same column list and column info used in Init, so a refresh
            // rebuilds from the data loaded when the form opened.
            m_oMatrixView.RefreshCovariates += delegate (object sender1, EventArgs e1)
            {
                m_oHbCovariateHelper.RefreshCovariates(oDataColumns, oDataInfo);
            };

            m_oMatrixView.AlphaMatrixTypeChanged += delegate(object sender, EventArgs args)
            {
                // NONE and REPPRICE close the covariate section; only ALPHAMATRIX opens it. Any
                // other type leaves the section as it is.
                switch (m_oExerciseAna.HBSettings.CovariatesSettings.AlphaMatrixInfo.XmlType)
                {
                    case AlphaMatrixType.NONE:
                        m_oMatrixView.CovariatesClosed = true;
                        break;

                    case AlphaMatrixType.REPPRICE:
                        m_oMatrixView.CovariatesClosed = true;
                        break;

                    case AlphaMatrixType.ALPHAMATRIX:
                        m_oMatrixView.CovariatesClosed = false;
                        break;
                }
            };

            // Category, label and type editing are turned off before the first display refresh, so
            // the view draws in its final mode.
            m_oMatrixView.EnableCategoryEditing = false;
            m_oMatrixView.EnableLabelEditing = false;
            m_oMatrixView.EnableTypeEditing = false;
            m_oMatrixView.RefreshDisplay();

            oMatrixPanel.Controls.Add(m_oMatrixView);

            oHBAdvancedNode.Save += new EventHandler(SaveHBSettings);
            oHBAdvancedNode.Verify += new TreeViewCancelEventHandler(VerifyHBSettings);
            oHBAdvancedNode.Reset = new Action(ResetHBSettings);
            oHBAdvancedNode.NavigationUpdate = new Action<NavigationTreeNode>(HBSettingsNavUpdate);

            Form.Panel.Controls.Add(oMatrixPanel);

            oHBAdvancedNode.Panel = oMatrixPanel;

            oHBAdvancedNode.FireNavigationUpdate();
        }

        /// <summary>
        /// Nothing is copied here. The status reads the alpha matrix info straight from the
        /// analysis, the same object given to the matrix view.
        /// </summary>
        private void SaveHBSettings(object obj, EventArgs args)
        {
        }

        /// <summary>
        /// No checks are made here, so the Advanced node never cancels navigation.
        /// </summary>
        private void VerifyHBSettings(object obj, EventArgs args)
        {
        }

        private void ResetHBSettings()
        {
            // Restoring defaults resets the matrix to type NONE, which the status reports as not
            // using covariates.
            m_oMatrixView.RestoreDefaults(AlphaMatrixType.NONE);
        }

        private void HBSettingsNavUpdate(NavigationTreeNode node)
        {
            // "Using Covariates" needs both the ALPHAMATRIX type and at least one covariate whose
            // Include flag is true.
            node.Status = m_oExerciseAna.HBSettings.CovariatesSettings.AlphaMatrixInfo.XmlType != AlphaMatrixType.ALPHAMATRIX || !m_oExerciseAna.HBSettings.CovariatesSettings.AlphaMatrixInfo.XmlCovariates.Any(x=>x.Include == true)
                ? "Not Using Covariates"
                : "Using Covariates";
        }

        /// <summary>
        /// Adds the logit "Settings" node. The view edits the analysis' logit settings plus the
        /// covariance-matrix display flag.
        /// </summary>
        private void AddLogitSettingsNode()
        {
            if (EnumSettings != EAnalysisSettings.Enum.MAXDIFF_LOGIT) return;

            NavigationTreeNode oLogitSettingsNode = Form.Tree.AddNode("Settings", "Settings", "");

            BRASATEC.Forms.Controls.MultiPanelPage oLogitSettingsPanel = new BRASATEC.Forms.Controls.MultiPanelPage();
            m_oLogitSettingsView = new MaxDiffLogitSettingsView { Dock = DockStyle.Fill };
            m_oLogitSettingsView.Initialize(m_oExerciseAna.LogitSettings, m_oExercise); 
            m_oLogitSettingsView.chkDisplayCovarianceMatrix.Checked = m_oExerciseAna.ShowCovarianceMatrix;


            oLogitSettingsNode.Save += new EventHandler(SaveLogitSettings);
            oLogitSettingsNode.Verify += new TreeViewCancelEventHandler(VerifyLogitSettings);
            oLogitSettingsNode.Reset = new Action(ResetLogitSettings);
            oLogitSettingsNode.NavigationUpdate = new Action<NavigationTreeNode>(LogitSettingsNavUpdate);

            oLogitSettingsPanel.Controls.Add(m_oLogitSettingsView);
            Form.Panel.Controls.Add(oLogitSettingsPanel);

            oLogitSettingsNode.Panel = oLogitSettingsPanel;
            oLogitSettingsNode.PropertyBag.Add("helpid", "MaxDiff_Logit_Settings");
            oLogitSettingsNode.FireNavigationUpdate();
        }

        private void SaveLogitSettings(object obj, EventArgs args)
        {
            m_oLogitSettingsView.Save(m_oExerciseAna.LogitSettings);
            m_oExerciseAna.ShowCovarianceMatrix = m_oLogitSettingsView.chkDisplayCovarianceMatrix.Checked;
        }

        private void VerifyLogitSettings(object obj, TreeViewCancelEventArgs args)
        {
            string strMsg = "";
            if (!m_oLogitSettingsView.Verify(ref strMsg))
            {
                MessageBox.Show(strMsg, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                args.Cancel = true;
            }
        }

        private void ResetLogitSettings()
        {
            // Reset reloads the view from a fresh LogitProjectSettings. The analysis itself
            // changes only when the node is saved.
            m_oLogitSettingsView.Initialize(new LogitProjectSettings(), m_oExercise);
        }

        private void LogitSettingsNavUpdate(NavigationTreeNode node)
        {
            // Status is computed by saving the view into a throwaway settings object and testing
            // it against defaults. It therefore reflects unsaved edits without touching the
            // analysis.
            LogitProjectSettings oSettings = new LogitProjectSettings();
            m_oLogitSettingsView.Save(oSettings);
            node.Status = (oSettings.IsDefault()) ? "Default" : "Modified";
        }


        /// <summary>
        /// Adds the latent class "Settings" node, initialised from the analysis' latent class
        /// settings.
        /// </summary>
        private void AddLClassSettingsNode()
        {
            if (EnumSettings != EAnalysisSettings.Enum.MAXDIFF_LATENTCLASS) return;

            NavigationTreeNode oLClassSettingsNode = Form.Tree.AddNode("Settings", "Settings", "");

            BRASATEC.Forms.Controls.MultiPanelPage oLClassSettingsPanel = new BRASATEC.Forms.Controls.MultiPanelPage();
            m_oLClassSettings = new MaxDiffLatentClassSettings { Dock = DockStyle.Fill };
            oLClassSettingsPanel.Controls.Add(m_oLClassSettings);

            m_oLClassSettings.Initialize(m_oExerciseAna.LatentClassSettings, m_oExercise);

            oLClassSettingsNode.Save += new EventHandler(SaveLatentClassSettings);
            oLClassSettingsNode.Verify += new TreeViewCancelEventHandler(VerifyLatentClassSettings);
            oLClassSettingsNode.Reset = new Action(ResetLatentClassSettings);
            oLClassSettingsNode.NavigationUpdate = new Action<NavigationTreeNode>(LatentClassSettingsNavUpdate);

            Form.Panel.Controls.Add(oLClassSettingsPanel);

            oLClassSettingsNode.Panel = oLClassSettingsPanel;
            oLClassSettingsNode.PropertyBag.Add("helpid", "MaxDiff_LC_Settings");
            oLClassSettingsNode.FireNavigationUpdate();
        }

        private void SaveLatentClassSettings(object obj, EventArgs args)
        {
            // Save takes no target; the control was initialised with the analysis' latent class
            // settings in AddLClassSettingsNode.
            m_oLClassSettings.Save();
        }

        private void VerifyLatentClassSettings(object obj, TreeViewCancelEventArgs args)
        {
            string strMsg = "";
            if (!m_oLClassSettings.Verify(ref strMsg))
            {
                MessageBox.Show(strMsg, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                args.Cancel = true;
            }
        }

        private void ResetLatentClassSettings()
        {
            // Unlike the logit reset, this also resets the analysis' latent class settings
            // immediately, not just the control.
            m_oLClassSettings.RestoreDefaults();
            m_oExerciseAna.LatentClassSettings.ResetToDefault();
        }

        private void LatentClassSettingsNavUpdate(NavigationTreeNode node)
        {
            // Status reads the analysis settings rather than the control, so it shows the saved or
            // reset state, not unsaved edits.
            node.Status = (m_oExerciseAna.LatentClassSettings.IsDefault()) ? "Default" : "Modified";
        }

        /// <summary>
        /// Adds the HB "Settings" node. One control edits both the scores settings and the HB
        /// settings object.
        /// </summary>
        private void AddScoresSettingsNode()
        {
            if (!EnableScoresSettings) return;

            NavigationTreeNode oScoresSettingsNode = Form.Tree.AddNode("Settings", "Settings", "");

            BRASATEC.Forms.Controls.MultiPanelPage oScoresSettingsPanel = new BRASATEC.Forms.Controls.MultiPanelPage { Width = 450 };
            // HBSettings is assigned before Initialize, so the control already holds it when it
            // loads the scores settings.
            m_oScoresSettings = new MaxDiffSettings { Dock = DockStyle.Fill, HBSettings = m_oExerciseAna.HBSettings };
            m_oScoresSettings.Initialize(m_oExerciseAna.ScoresSettings, m_oExercise);

            oScoresSettingsPanel.Controls.Add(m_oScoresSettings);

            oScoresSettingsNode.Save += new EventHandler(SaveScoresSettings);
            oScoresSettingsNode.Verify += new TreeViewCancelEventHandler(VerifyScoresSettings);
            oScoresSettingsNode.Reset = new Action(ResetScoresSettings);
            oScoresSettingsNode.NavigationUpdate = new Action<NavigationTreeNode>(ScoresSettingsNavUpdate);

            Form.Panel.Controls.Add(oScoresSettingsPanel);

            oScoresSettingsNode.Panel = oScoresSettingsPanel;
            oScoresSettingsNode.PropertyBag.Add("helpid", "HID_WEB_MaxDiffScores");
            oScoresSettingsNode.FireNavigationUpdate();
        }

        private void SaveScoresSettings(object obj, EventArgs args)
        {
            m_oScoresSettings.Save(m_oExerciseAna.ScoresSettings);
            // The analysis' HB settings are replaced by the control's HBSettings object after the
            // scores settings are written.
            m_oExerciseAna.HBSettings = m_oScoresSettings.HBSettings; 
        }

        private void VerifyScoresSettings(object obj, TreeViewCancelEventArgs args)
        {
            string strMsg = "";
            if (!m_oScoresSettings.Verify(ref strMsg))
            {
                MessageBox.Show(strMsg, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                args.Cancel = true;
            }
        }

        private void ResetScoresSettings()
        {
            // Reset changes the analysis directly, both scores defaults and HB estimation
            // defaults, then reloads the control from it.
            m_oExerciseAna.ScoresSettings.RestoreDefaults();
            m_oExerciseAna.HBSettings.ResetEstimationToDefault(); 
            m_oScoresSettings.Initialize(m_oExerciseAna.ScoresSettings, m_oExercise);
        }

        private void ScoresSettingsNavUpdate(NavigationTreeNode node)
        {
            // Status reads the analysis' scores settings, so unsaved edits in the control do not
            // change it.
            node.Status = (m_oExerciseAna.ScoresSettings.IsDefaults()) ? "Default" : "Modified";
        }

        /// <summary>
        /// A help ID for the current form based on the analysis settings being edited
        /// </summary>
        private string GetHelpId()
        {
            // Kinds other than the four MaxDiff kinds leave the help id empty.
            string strHelpId = "";

            switch (EnumSettings)
            {
                case EAnalysisSettings.Enum.MAXDIFF_HB:
                    strHelpId = "HID_WEB_MaxDiffScores";
                    break;
                case EAnalysisSettings.Enum.MAXDIFF_COUNTS:
                    strHelpId = "HID_WEB_MaxDiff_Counting";
                    break;
                case EAnalysisSettings.Enum.MAXDIFF_LOGIT:
                    strHelpId = "MaxDiff_Logit_Settings";
                    break;
                case EAnalysisSettings.Enum.MAXDIFF_LATENTCLASS:
                    strHelpId = "MaxDiff_LC_Settings";
                    break;
            }

            return strHelpId;
        }

        /// <summary>
        /// A form title based on the analysis settings being edited
        /// </summary>
        public void SetFormText()
        {
            // Kinds other than the four MaxDiff kinds leave the form title unchanged.
            switch (EnumSettings)
            {
                case EAnalysisSettings.Enum.MAXDIFF_HB:
                    Form.Text = "MaxDiff Scores / HB Analysis";
                    break;
                case EAnalysisSettings.Enum.MAXDIFF_COUNTS:
                    Form.Text = "MaxDiff Counts Analysis";
                    break;
                case EAnalysisSettings.Enum.MAXDIFF_LOGIT:
                    Form.Text = "MaxDiff Logit Analysis";
                    break;
                case EAnalysisSettings.Enum.MAXDIFF_LATENTCLASS:
                    Form.Text = "MaxDiff Latent Class Analysis";
                    break;
            }
        }

        /// <summary>
        /// Triggers Node.VerifyFunc()
        /// </summary>
        private void Tree_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // Only when the current node passes verification is the selected node's status
            // refreshed; otherwise the selection change is cancelled. In Init this runs once by
            // hand for the first node.
            if (Form.Tree.VerifySelectedNode())
            {
                if (Form.Tree.SelectedNavigationNode != null)
                    Form.Tree.SelectedNavigationNode.FireNavigationUpdate();
            }
            else
                e.Cancel = true;
        }
    }
}
