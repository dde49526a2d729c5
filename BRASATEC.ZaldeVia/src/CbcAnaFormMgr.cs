/*
 * Builds the page tree of the CBC analysis settings dialog. Init uses the analysis kind to decide
 * which pages exist. Each page puts a control on the form's panel and attaches Verify, Save, Reset
 * and NavigationUpdate callbacks to its tree node. Controls load from the exercise analysis
 * settings and the active respondents table. Save handlers write values back to those settings,
 * though some pages have an empty Save or none. Status text is recomputed through
 * FireNavigationUpdate, and a failed check shows a warning and sets Cancel so the user stays on
 * the page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Enumerable = System.Linq.Enumerable;
using BRASATEC.Application;
using BRASATEC.Analysis.CBC;
using CoCBCHBEngineLib;
using CoLegacyFileLib;
using BRASATEC.Data;
using BRASATEC.Data.CBC;
using BRASATEC.Data.Conjoint;
using BRASATEC.Data.HB;
using BRASATEC.Forms;
using BRASATEC.Forms.Controls;
using BRASATEC.Forms.Controls.CBC;
using BRASATEC.ZaldeVia.Data;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// One instance serves one dialog. Page control fields stay null for pages the chosen kind does
    /// not add, so code shared between pages must check the analysis kind before touching another
    /// page's control, as VerifyAttInfo does before calling VerifyConstraints.
    /// </summary>
    public class CbcAnaFormMgr : IAnaFormMgr
    {
        public AnalysisSettingsForm Form { get; set; }
        /// <summary>
        /// Analysis kind given to Init. The Enable properties, GetHelpId, SetFormText and every Add
        /// method switch on it to decide which pages and options exist.
        /// </summary>
        private EAnalysisSettings.Enum m_enumSettings;

        /// <summary>
        /// Base exercise looked up by the analysis's ExerciseId. Its Name selects the task list,
        /// and its ResponseType turns the best-worst and constant-sum options on.
        /// </summary>
        private CCbcExercise Exercise { get; set; }

        /// <summary>
        /// Settings being edited. This is the form's ExerciseAna cast to the CBC type, and the cast
        /// happens before the try block in Init, so a different type there throws out of Init.
        /// </summary>
        private CCbcExerciseAna ExerciseAna { get; set; }

        /// <summary>
        /// Created in Init before any page is added, unlike the other page controls, and shown only
        /// on the Weights page when weights are enabled.
        /// </summary>
        private RespondentWeighting m_oWeightingCtrl;
        private CBCCountsAdvanced m_oCountsAdvanced;
        private CBCCountsSettings m_oCountsSettings;

        private ListView m_olvTaskFilter;
        private RespondentNumberingMethod m_oRespNumMethod;
        private RespondentFilterControl m_oRespFilterCtrl;
        private AttributeView m_oAttView;
        private CheckBox m_oUseConstraints;
        private CheckBox m_oUseScaleConstraints;
        private ConstraintView m_oConstraintView;
        private LogitSettingsView m_oLogitSettingsView;
        private LatentClassSettings m_oLClassSettings;
        private LatentClassAdvancedSettings m_oLClassAdvSettings;
        private HBEstimationSettings m_oHBEstimationSettings;
        private HBCovariatesSettings m_oHBAdvancedSettings;
        private ISTSettings m_oISTSettings;

        /// <summary>
        /// Wraps the AlphaMatrixInfo of the HB covariate settings. It is rebuilt whenever those
        /// settings are reset, so it works on the object the settings hold at that time.
        /// </summary>
        private CHBCovariateHelper m_oHbCovariateHelper;


        /// <summary>
        /// The respondent table's columns with an extra sys_SequentialRespNum column of type long
        /// placed first, so sequential numbering can be offered and looked up like a stored field.
        /// </summary>
        private List<DataColumn> m_oDataColumns;

        /// <summary>
        /// Field information keyed by column name, built from m_oDataColumns. The weighting page
        /// looks up the saved weight and numbering fields here, and a missing key leaves that field
        /// unset.
        /// </summary>
        private Dictionary<string, CDataInfo> m_oDataInfo;
       
       
        
        /// <summary>
        /// Display labels used as the Respondent Id node status for the two built-in numbering
        /// methods. The stored values are the sys_ column names instead.
        /// </summary>
        private const string strInternalNum = "Internal Interview Numbers";
        private const string strSequentialNum = "Sequential Assigned Numbers";

        /// <summary>
        /// The Respondent Id page exists only for latent class and HB.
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
        /// The Attribute Coding page exists for logit, latent class, HB and the interaction search.
        /// Counts has none.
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
                    case EAnalysisSettings.Enum.CBC_INTERACTION_SEARCH:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// The Constraints page exists for logit, latent class and HB but not for the interaction
        /// search, so m_oUseConstraints stays null in that mode.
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
        /// The Weights page exists for counts, logit and latent class. HB and the interaction
        /// search have no such page.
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
        /// Stores the form and analysis kind and resolves both exercise objects. It then calls
        /// every Add method in a fixed order, which is the order the nodes are added. Add methods
        /// that do not apply to the kind add nothing.
        /// </summary>
        public void Init( AnalysisSettingsForm oForm, EAnalysisSettings.Enum enumSettings )
        {
            Form = oForm;
            m_enumSettings = enumSettings;
            Exercise = CGlobalVariables.Singleton.Study.CBCManager.ExerciseById(Form.ExerciseAna.ExerciseId);
            ExerciseAna = (CCbcExerciseAna) Form.ExerciseAna;

            // Built before the try block and before any page is added. It dereferences
            // HBSettings.CovariatesSettings.AlphaMatrixInfo, so HBSettings must be non-null for
            // every analysis kind, not just HB.
            m_oHbCovariateHelper = new CHBCovariateHelper( ExerciseAna.HBSettings.CovariatesSettings.AlphaMatrixInfo );

            // The title is set outside the try block, so it appears even when loading the pages
            // fails.
            SetFormText();

            try 
            {
                // Everything that reads respondent data sits inside the try block. An exception
                // stops further pages from being added and is shown as a warning, leaving the form
                // with only the pages added so far.
                var respDataContext = RespondentsDataTable.ActiveRespondentsDataTable;
                // The sequential-number column is prepended so the numbering page can offer it and
                // GetDataInfo returns an entry for it as well.
                m_oDataColumns = new DataColumn[] { new DataColumn("sys_SequentialRespNum",typeof(long)) }
                    .Concat(respDataContext.Schema.Columns.Cast<DataColumn>()).ToList();

                m_oDataInfo = respDataContext.GetDataInfo(null, m_oDataColumns);

                // Created here rather than in its Add method. Dock Fill makes it fill the Weights
                // page.
                m_oWeightingCtrl = new RespondentWeighting() { Dock = DockStyle.Fill };
                AddRespondentNumberingNode();
                AddRespondentFilterNode();
                AddRespondentWeightingNode();
                AddISTSettingsNode();
                AddTaskFilterNode();
                AddAttributeInfoNode();
                AddConstraintsCBCNode();
                AddLogitSettingsNode();
                AddLClassSettingsNode();
                AddHBSettingsNode();
                AddCountsSettingsNode();
                
                // Selects the first node and runs the same verify-and-update step as a user
                // selection, so its status is current when the dialog opens. Nodes[0] needs at
                // least one page; Respondent Filter and Tasks are added for every kind.
                Form.Tree.SelectedNode = Form.Tree.Nodes[0];
                Tree_BeforeSelect(Form.Tree, new TreeViewCancelEventArgs(Form.Tree.SelectedNode, false, TreeViewAction.Unknown));
            }
            catch( Exception ex )
            {
                MessageBox.Show( Form, ex.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning );
            }
        }

        /// <summary>
        /// Adds the Search Settings page for the interaction search only, loading the hbu file path
        /// and the confidence interval from the analysis settings.
        /// </summary>
        private void AddISTSettingsNode()
        {
            if (m_enumSettings == EAnalysisSettings.Enum.CBC_INTERACTION_SEARCH)
            {
                NavigationTreeNode oNode = Form.Tree.AddNode("Search Settings", "Search Settings", "", -1, null, -1, null);
                var oPage = new MultiPanelPage {Dock = DockStyle.Fill};

                m_oISTSettings = new ISTSettings
                {
                    HbuFile = ExerciseAna.HbuFile,
                    ConfidenceInterval = ExerciseAna.ConfidenceInterval,
                    Dock = DockStyle.Fill
                };

                oPage.Controls.Add(m_oISTSettings);
               
                Form.Panel.Controls.Add(oPage);
                oNode.Panel = oPage;
               
                // Verify and Save are attached with +=, while Reset and NavigationUpdate are
                // assigned and so replace any earlier delegate. The helpid entry names the help
                // topic for this analysis kind.
                oNode.Verify += VerifyIST;
                oNode.Reset = ResetIST;
                oNode.Save += SaveIST;
                oNode.NavigationUpdate = ISTNavUpdate;
                oNode.PropertyBag.Add("helpid", GetHelpId());

                // Sets the node status from the freshly loaded values right away.
                oNode.FireNavigationUpdate();
            }
        }

        // save the entry to the data context
        public void SaveIST(object obj, EventArgs args)
        {
            // Copies both values back as they are, with no check. Leaving the page has already run
            // VerifyIST.
            ExerciseAna.ConfidenceInterval = m_oISTSettings.ConfidenceInterval;
            ExerciseAna.HbuFile = m_oISTSettings.HbuFile;
       }

        // verify the contents of the node
        private void VerifyIST(object sender, TreeViewCancelEventArgs e)
        {
            // An empty path means no file and skips the check. Any other path must end in .hbu,
            // compared case-insensitively, so "Data.HBU" passes. A wrong extension only shows a
            // warning and leaves e.Cancel unset, so the user can still leave the page.
            if (m_oISTSettings.HbuFile != "")
            {
                try
                {
                    if (System.IO.Path.GetExtension(m_oISTSettings.HbuFile).ToLower() != ".hbu")
                    {
                        MessageBox.Show("Only .hbu files are allowed for individual-level utility files.", "BRASATEC Web",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning);
                    }
                }
                catch (Exception ex)
                {
                    // GetExtension can throw for a malformed path. The message is shown instead of
                    // letting the exception escape verification.
                    MessageBox.Show(ex.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        // reset node values to defaults
        private void ResetIST()
        {
            // These two values are exactly what ISTNavUpdate treats as default, so the status
            // reads Default after a reset.
            m_oISTSettings.ConfidenceInterval = .05; 
            m_oISTSettings.HbuFile = "";
        }

        // update status on the navigation node
        private void ISTNavUpdate(NavigationTreeNode node)
        {
            // An exact comparison with 0.05 matches because ResetIST assigns the same literal. Any
            // other interval, or any non-empty path, gives Modified.
            node.Status = m_oISTSettings.ConfidenceInterval == 0.05 && m_oISTSettings.HbuFile == "" ?
                                            "Default" : "Modified";
        }

        /// <summary>
        /// Adds the Respondent Id page for latent class and HB. The saved NumberingField chooses
        /// between internal, sequential or another column.
        /// </summary>
        private void AddRespondentNumberingNode()
        {
            if (EnableRespondentId)
            {
                NavigationTreeNode oNode = Form.Tree.AddNode("Respondent Id", "Respondent Id", "", -1, null, -1, null); 
                var oPage = new MultiPanelPage();

                m_oRespNumMethod = new RespondentNumberingMethod();
                // The saved field decides the method: "sys_RespNum" is internal,
                // "sys_SequentialRespNum" is sequential, and any other text, even an empty one,
                // becomes OTHER.
                m_oRespNumMethod.NumberingMethod = NumberingFieldToNumberingMethod(ExerciseAna.NumberingField);
                // The list of other columns leaves out both built-in numbering columns, since
                // those are chosen through the method itself.
                m_oRespNumMethod.OtherItems.AddRange(m_oDataColumns.Where(c => c.ColumnName != "sys_RespNum" && 
                          c.ColumnName != "sys_SequentialRespNum").Select(c => c.ColumnName).ToArray());
                m_oRespNumMethod.SelectedItem = ExerciseAna.NumberingField;

                oPage.Controls.Add(m_oRespNumMethod);
                Form.Panel.Controls.Add(oPage);
                oNode.Panel = oPage;

                oNode.Verify += VerifyRespNum;
                oNode.Reset = ResetRespNum;
                oNode.Save += SaveRespNum;
                oNode.NavigationUpdate = RespNumNavUpdate;
                oNode.PropertyBag.Add("helpid", GetHelpId());
                
                oNode.FireNavigationUpdate();
            }
        }

        // save the entry to the data context
        public void SaveRespNum(object obj, EventArgs args)
        {
            // Passing true returns the column name, not the display label. For OTHER it returns
            // the selected column name, so saving relies on VerifyRespNum having rejected an empty
            // selection.
            ExerciseAna.NumberingField = 
                NumberingMethodToNumberingField(m_oRespNumMethod.NumberingMethod, true);
        }

        // verify the contents of the node
        private void VerifyRespNum(object sender, TreeViewCancelEventArgs e)
        {
            // OTHER with nothing selected would leave no column to save, so navigation is
            // cancelled.
            if ( m_oRespNumMethod.NumberingMethod == ERespondentNumbering.Enum.OTHER &&
                 m_oRespNumMethod.SelectedIndex == -1)
            {
                MessageBox.Show( "Please select a respondent numbering method.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning );
                e.Cancel = true;
            }
        }

        // reset node values to defaults
        private void ResetRespNum()
        {
            // Only the method is reset. The selected other column is left as it is.
            m_oRespNumMethod.NumberingMethod = ERespondentNumbering.Enum.INTERNAL;
        }

        // update status on the navigation node
        private void RespNumNavUpdate( NavigationTreeNode node )
        {
            // Passing false returns the display label, so INTERNAL shows "Internal Interview
            // Numbers" while OTHER shows the chosen column name.
            node.Status = NumberingMethodToNumberingField(m_oRespNumMethod.NumberingMethod, false);
        }

        // helper functions
        private ERespondentNumbering.Enum NumberingFieldToNumberingMethod(String str)
        {
            // Matches the two built-in column names exactly and case-sensitively. Anything else,
            // including "sys_respnum", maps to OTHER.
            switch (str)
            {
                case "sys_RespNum":
                        return ERespondentNumbering.Enum.INTERNAL;
                
                case "sys_SequentialRespNum":
                        return ERespondentNumbering.Enum.SEQUENTIAL;
                default:
                        return ERespondentNumbering.Enum.OTHER;
            }
        }

        /// <summary>
        /// Inverse of NumberingFieldToNumberingMethod. For the built-in methods, getDBValue picks
        /// between the stored column name and the status label. OTHER calls SelectedItem.ToString()
        /// on the numbering control, so that control must exist and hold a selection. UNDEFINED and
        /// any unlisted value give an empty string.
        /// </summary>
        private string NumberingMethodToNumberingField( ERespondentNumbering.Enum eEnum, bool getDBValue=false )
        {
            switch ( eEnum )
            {
                case ERespondentNumbering.Enum.INTERNAL:
                    return getDBValue ? "sys_RespNum" : strInternalNum;
                case ERespondentNumbering.Enum.SEQUENTIAL:
                    return getDBValue ? "sys_SequentialRespNum" : strSequentialNum;
                case ERespondentNumbering.Enum.OTHER:
                    return m_oRespNumMethod.SelectedItem.ToString();
                case ERespondentNumbering.Enum.UNDEFINED:
                default:
                    return "";
            }
        }
        // end helper functions

        private void AddRespondentFilterNode()
        {
            // The Respondent Filter page is added for every analysis kind.
            NavigationTreeNode oNode = Form.Tree.AddNode("Respondent Filter", "Respondent Filter", "", -1, null, -1, null); 
            var oPage = new MultiPanelPage() { Dock = DockStyle.Fill };

            m_oRespFilterCtrl = new RespondentFilterControl()
            {
               RespFilter = ExerciseAna.Filters,
               FilterManager = CGlobalVariables.Singleton.Study.FilterManager,               
               Dock = DockStyle.Fill
            };
            
            // Called once the initializer has assigned RespFilter and FilterManager.
            // ResetRespFilter calls it again after clearing the filters.
            m_oRespFilterCtrl.LoadControl();

            oPage.Controls.Add(m_oRespFilterCtrl);
            Form.Panel.Controls.Add(oPage);
            oNode.Panel = oPage;

            oNode.Verify += VerifyRespFilter;
            oNode.Save += SaveRespFilter;
            oNode.Reset = ResetRespFilter;
            oNode.NavigationUpdate = RespFilterNavUpdate;
            oNode.PropertyBag.Add("helpid", GetHelpId());

            oNode.FireNavigationUpdate();
        }

        // verify the contents of the node
        private void VerifyRespFilter(object sender, EventArgs e)
        {
            // Need to save from control to properly verify the contents.
            m_oRespFilterCtrl.Save();
        }

        // save the entry to the data context
        private void SaveRespFilter(object sender, EventArgs args)
        {
            // Stores the control's filter list and rebuilds TasksNotIncluded from the unchecked
            // rows of the control's list view. SaveTaskFilter writes the same property from the
            // Tasks page, so whichever Save runs later decides the stored list.
            ExerciseAna.Filters = m_oRespFilterCtrl.RespFilter;
            ExerciseAna.TasksNotIncluded = m_oRespFilterCtrl.lvRespFilter.Items.Cast<ListViewItem>()
                .Where(l => !l.Checked).Select(l => l.Name).ToList(); 

            // The control's filter manager replaces the study-wide one, so filters changed on this
            // page apply to the whole study.
            CGlobalVariables.Singleton.Study.FilterManager = m_oRespFilterCtrl.FilterManager;
        }

        // reset node values to defaults
        private void ResetRespFilter()
        {
            // Clears the filter list in place, then reloads the control so it shows the empty
            // list.
            m_oRespFilterCtrl.RespFilter.Clear();
            m_oRespFilterCtrl.LoadControl();
        }

        // update status on the navigation node
        private void RespFilterNavUpdate( NavigationTreeNode node )
        {
            // A single filter is enough to show Filtered.
            node.Status = m_oRespFilterCtrl.RespFilter.Count > 0 ?
                                            "Filtered" : "Include All Respondents";
        }
        
        private void AddRespondentWeightingNode()
        {
            // Adds the Weights page for counts, logit and latent class, using the control created
            // in Init.
            if (EnableWeights)
            {
                NavigationTreeNode oNode = Form.Tree.AddNode("Weights", "Weights", "", -1, null, -1, null);
                var oPage = new MultiPanelPage();
                // The page takes the panel's size before the docked control is added, so the
                // control's anchored grid keeps its place inside it.
                Form.Panel.Controls.Add(oPage);
                oPage.Controls.Add(m_oWeightingCtrl);
                oNode.Panel = oPage;

                oNode.Verify += VerifyWeights;
                oNode.Save += SaveWeights;
                oNode.Reset = ResetWeight;
                oNode.NavigationUpdate = RespWeightNavUpdate;
                oNode.PropertyBag.Add("helpid", GetHelpId());

                // Both columns start as null, meaning none. Only keys present in m_oDataInfo
                // replace them, so a saved field name with no matching column leaves the control
                // without that column.
                DataColumn wtFieldCol = null;
                DataColumn respNumCol = null;
                if (m_oDataColumns.Count > 0)
                {
                    if (m_oDataInfo.ContainsKey(ExerciseAna.WeightField))
                    {
                        wtFieldCol = m_oDataInfo[ExerciseAna.WeightField].DBInfo;
                    }

                    if (m_oDataInfo.ContainsKey(ExerciseAna.NumberingField))
                    {
                        respNumCol = m_oDataInfo[ExerciseAna.NumberingField].DBInfo;
                    }
                }

                m_oWeightingCtrl.Initialize( respNumCol, wtFieldCol, m_oDataColumns, m_oDataInfo );

                oNode.FireNavigationUpdate();
            }
        }

        // update status on the navigation node
        private void RespWeightNavUpdate( NavigationTreeNode node )
        {
            // With no weight column the status is Equal; otherwise it is the column name, so a
            // column "wt" shows "wt".
            node.Status = m_oWeightingCtrl.WeightField == null ? "Equal" : m_oWeightingCtrl.WeightField.ColumnName;
        }

        // reset node values to defaults
        private void ResetWeight()
        {
            // Null is what RespWeightNavUpdate shows as Equal and what SaveWeights stores as an
            // empty field name.
            m_oWeightingCtrl.WeightField = null;
        }
        
        private void VerifyWeights(object sender, TreeViewCancelEventArgs e)
        {
            // Navigation is cancelled whenever the control's own Verify returns false.
            e.Cancel = !m_oWeightingCtrl.Verify(Form);
           
        }

        // save the entry to the data context
        private void SaveWeights(object obj, EventArgs e)
        {
            // When no weight column is chosen, an empty field name is saved.
            ExerciseAna.WeightField = m_oWeightingCtrl.WeightField == null ? "" : m_oWeightingCtrl.WeightField.ColumnName;
            // A segment variable is present only when the control supplies one. It is then written
            // into the active respondents table, either as a new variable or as an update to an
            // existing one.
            CSegmentVariable oVar = m_oWeightingCtrl.SegmentVariable;
            if (oVar != null)
            {
                CFilterManager oMgr = CGlobalVariables.Singleton.Study.FilterManager;
                var s = RespondentsDataTable.ActiveRespondentsDataTable;
                var oList = s.SegmentVariables.ToList();
                Boolean bAdd = true;

                // Matching is by exact Name. An existing variable of that name is updated rather
                // than added, and no new filters are created for it.
                CSegmentVariable seg = oList.Find(delegate(CSegmentVariable s1) { return (s1.Name == oVar.Name); });

                if( seg != null )
                    bAdd = false;

                // The add or update runs between BeginTransaction and Commit. A failure is then
                // read from HasError and LastError and shown as a warning.
                s.BeginTransaction();

                if( bAdd )
                {
                    // The name manager is fetched from the event manager by its listener name.
                    // Each category key is passed through its AddMangle, and the returned name is
                    // used.
                    CNameManager duplicateNames = (CNameManager) CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
                    string sOldName = "";
                    string sNewName = "";

                    var col = m_oWeightingCtrl.ChosenCategory;
                    var labels = col.ValueLabels;
                    // Categories and the chosen column's ValueLabels are walked with the same
                    // index, so both must be in the same order and labels needs at least as many
                    // entries as there are categories. Each category key is replaced by the name
                    // AddMangle returns, and a filter with that name is added using the expression
                    // column = value. For example, a column "Region" with label value 2 gives
                    // "Region = 2".
                    for (int i = 0; i < oVar.Categories.Count; i++)
                    {
                        duplicateNames.AddMangle(oVar.Categories[i].Key, ENameType.Enum.FILTER, ref sOldName, ref sNewName);
                        oVar.Categories[i] = new KeyValuePair<string, ValueType>(sNewName, oVar.Categories[i].Value);
                        oMgr.Filters.Add(new CFilter(sNewName, string.Format("{0} = {1}", col.Column.ColumnName, labels[i].Value), labels[i].Label));
                    }


                    // Added after the loop, so the stored variable carries the renamed category
                    // keys that match the new filter names.
                    s.AddSegmentVariable(oVar);
                }
                else
                {
                    s.UpdateSegmentVariable(seg, oVar);
                }
                s.Commit();
                if( s.HasError )
                    MessageBox.Show(s.LastError, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Adds the Tasks page for every analysis kind, with one checkable row per CBC question of
        /// this exercise.
        /// </summary>
        private void AddTaskFilterNode()
        {
            NavigationTreeNode oNode = Form.Tree.AddNode("Tasks", "Tasks", "", -1, null, -1, null);
            var oPage = new MultiPanelPage();
            
         
            m_olvTaskFilter = new ListView
            {
                CheckBoxes = true
            };
            m_olvTaskFilter.Columns.AddRange(new ColumnHeader[] 
                { 
                    new ColumnHeader() { Text = "CBC Tasks", Width = 480}
                });
            // Dock Fill makes the list fill the page, whatever Location and Size are set below.
            m_olvTaskFilter.Dock = DockStyle.Fill;
            m_olvTaskFilter.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            m_olvTaskFilter.HideSelection = false;
            m_olvTaskFilter.Location = new System.Drawing.Point(0, 0);
            m_olvTaskFilter.Name = "lvTaskFilter";
            m_olvTaskFilter.Size = new System.Drawing.Size(514, 480);
            m_olvTaskFilter.TabIndex = 0;
            m_olvTaskFilter.UseCompatibleStateImageBehavior = false;
            m_olvTaskFilter.View = View.Details;

            oPage.Controls.Add(m_olvTaskFilter);

            oNode.Verify += VerifyTaskFilter;
            oNode.Save += SaveTaskFilter;
            Form.Panel.Controls.Add(oPage);
            oNode.Panel = oPage;

            oNode.Reset = ResetTaskFilter;
            oNode.NavigationUpdate = TaskFilterNavUpdate;
            oNode.PropertyBag.Add("helpid", GetHelpId());
            var questionManager = CGlobalVariables.Singleton.Study.QuestionManager;
            // The exclusion list is compared case-insensitively, so a stored "EX1_RANDOM1" still
            // unchecks the task "Ex1_Random1".
            var oSelectedTasks = new HashSet<string>(ExerciseAna.TasksNotIncluded, StringComparer.OrdinalIgnoreCase);
            // Lists only questions of a CBC type whose name starts with the exercise name plus an
            // underscore. For an exercise "Ex1", "Ex1_Random1" is listed but "Ex10_Random1" is
            // not. A row starts checked unless its name is in TasksNotIncluded.
            m_olvTaskFilter.Items.AddRange(
                questionManager.Where(q => CCBCManager.IsCBC(q.QuestionType) && q.Name.StartsWith(Exercise.Name + "_"))
                    .Select(q => new ListViewItem {Name = q.Name, Text = q.Name, Checked = !oSelectedTasks.Contains(q.Name)})
                    .ToArray());
            oNode.FireNavigationUpdate();
        }

        //save the entry to the context
        private void SaveTaskFilter(object obj, EventArgs args)
        {
            // Unchecked rows become the exclusion list, taken by item Name, which is the question
            // name.
            ExerciseAna.TasksNotIncluded = m_olvTaskFilter.Items.Cast<ListViewItem>().Where(l => !l.Checked).
                Select(l => l.Name).ToList();
        }

        // update status on the navigation node
        private void TaskFilterNavUpdate( NavigationTreeNode node )
        {
            // Counts checked rows whose text contains "_Random" or "_Fixed". A row containing both
            // counts only as random, and a checked row containing neither counts toward nothing.
            Int32 iNumRandom = 0;
            Int32 iNumFixed = 0;

            foreach (ListViewItem oItem in m_olvTaskFilter.Items)
                if (oItem.Checked)
                {
                    if (oItem.Text.Contains("_Random"))
                        iNumRandom++;
                    else if (oItem.Text.Contains("_Fixed"))
                        iNumFixed++;
                }

            // All needs the counted rows to equal the total row count. With 12 rows, 10 random and
            // 2 fixed all checked, the status is "All", and so is an empty list (0 = 0). With 3
            // random and 1 fixed checked it is "3 Random - 1 Fixed", with only 2 fixed it is "2
            // Fixed", and with no counted rows it is "None".
            if (iNumRandom + iNumFixed == m_olvTaskFilter.Items.Count)
                node.Status = "All";
            else if (iNumRandom == 0 && iNumFixed == 0)
                node.Status = "None";
            else 
            {
                node.Status = "";
                string sSeperator = "";

                if (iNumRandom > 0)
                {
                    node.Status += String.Format("{0} {1}", iNumRandom, "Random");
                    // The separator is set only after a random part, so a status with fixed tasks
                    // alone has no leading dash.
                    sSeperator = " - ";
                }

                if (iNumFixed > 0)
                    node.Status += String.Format("{0}{1} {2}", sSeperator, iNumFixed, "Fixed");
            }

        }

        // reset node values to defaults
        private void ResetTaskFilter()
        {
            foreach (ListViewItem oItem in m_olvTaskFilter.Items)
            {
                // Reset includes exactly the rows whose text contains "_Random"; all others are
                // unchecked.
                oItem.Checked = oItem.Text.Contains("_Random");
            }
        }

        // verify the contents of the node
        private void VerifyTaskFilter(object sender, TreeViewCancelEventArgs e)
        {
            // At least one row of any kind must be checked to leave the page.
            if (m_olvTaskFilter.CheckedItems.Count == 0)
            {
                MessageBox.Show("At least one task must be included.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Adds the Attribute Coding page for logit, latent class, HB and the interaction search.
        /// </summary>
        private void AddAttributeInfoNode()
        {
            if (EnableAttributes)
            {
                var oNode = Form.Tree.AddNode("Attribute Coding", "Attribute Coding", "", -1, null, -1, null);
                var oPage = new MultiPanelPage();

                m_oAttView = new AttributeView() {Dock = DockStyle.Fill};
                m_oAttView.Initialize(ExerciseAna.AttributeInfo, new List<ToolStripItem>(), null);
                m_oAttView.ShowRankOrders = false;
                // Rank orders are hidden for every kind. Interactions are hidden for the
                // interaction search, whose status then always ends in Main-Effects.
                m_oAttView.ShowInteractions = m_enumSettings != EAnalysisSettings.Enum.CBC_INTERACTION_SEARCH;
                oPage.Controls.Add(m_oAttView);
                Form.Panel.Controls.Add(oPage);
                oNode.Panel = oPage;

                oNode.Verify += VerifyAttInfo;
                oNode.Save += SaveAttInfo;
                oNode.Reset = ResetAttInfo;
                oNode.NavigationUpdate = AttInfoNavUpdate;
                oNode.PropertyBag.Add("helpid", GetHelpId());

                oNode.FireNavigationUpdate();
            }
        }

        private void SaveAttInfo(object obj, EventArgs args)
        {

        }

        // update status on the navigation node
        private void AttInfoNavUpdate(NavigationTreeNode node)
        {
            // Coding shows Custom when any attribute is not part-worth coded or has a non-zero
            // rank order, and Part-Worth otherwise. The second part shows Main-Effects when there
            // are no interactions or they are hidden; otherwise it shows the count, with an s for
            // more than one. For example, 2 interactions give "Part-Worth, 2 Interactions".
            var attInfo = ExerciseAna.AttributeInfo;
       
            node.Status = attInfo.Attributes.Any(a => a.CodingMethod != AttributeCodingMethod.PARTWORTH || a.RankOrder != 0)
                ? "Custom"
                : "Part-Worth";
            node.Status += ", " + (attInfo.InteractionCount == 0 || !m_oAttView.ShowInteractions ? "Main-Effects" : String.Format("{0} Interaction{1}", attInfo.InteractionCount, attInfo.InteractionCount > 1 ? "s" : ""));

        }

        // reset node values to defaults
        private void ResetAttInfo()
        {
            // recreate attribute table...
            var projectAna = (CCBCManager)CGlobalVariables.Singleton.EventManager.GetListener("CCBCManager");
            // Rebuilds the attribute table from the base exercise, fetched through the manager
            // registered under "CCBCManager". It then reloads the view and sets ShowRankOrders
            // again after Initialize.
            var projectBase = projectAna.ExerciseById(ExerciseAna.ExerciseId);
            ExerciseAna.InitializeAttributeInfo(projectBase);
           
            m_oAttView.Initialize(ExerciseAna.AttributeInfo, new List<ToolStripItem>(), (o, e) => { });
            m_oAttView.ShowRankOrders = false;
        }

        // verify the contents of the node
        private void VerifyAttInfo(object sender, TreeViewCancelEventArgs e)
        {
            // Errors in the attribute settings cancel first. Only if they pass is the all-excluded
            // rule checked, which requires at least one attribute coded as something other than
            // EXCLUDED. The constraint check follows in every mode except the interaction search,
            // which has no Constraints page and leaves m_oUseConstraints null.
            e.Cancel = !VerifyErrorQueries(ExerciseAna.AttributeInfo);

            if (!e.Cancel)
            {
                if (ExerciseAna.AttributeInfo.Attributes.All(a => a.CodingMethod == AttributeCodingMethod.EXCLUDED))
                {
                    MessageBox.Show("All attributes cannot be marked as excluded.", "BRASATEC Web", MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    e.Cancel = true;
                }
            }

            // verify constrain against the formated constraints
            if (m_enumSettings != EAnalysisSettings.Enum.CBC_INTERACTION_SEARCH)
                VerifyConstraints(sender, e);
        }

        /// <summary>
        /// Adds the Constraints page for logit, latent class and HB. It has a Use Constraints check
        /// box docked at the top and the constraint view filling the rest; latent class also gets a
        /// common-scale check box at the bottom.
        /// </summary>
        private void AddConstraintsCBCNode()
        {

            if (EnableContraints)
            {
                NavigationTreeNode oNode = Form.Tree.AddNode("Constraints", "Constraints", "", -1, null, -1, null);
                var oPage = new MultiPanelPage();
                m_oUseConstraints = new CheckBox()
                {
                    Text = "Use Constraints",
                    Name = "chkUseConstraints",
                    Dock = DockStyle.Top
                };

                m_oUseConstraints.CheckedChanged += chkNoContraints_CheckedChanged;
                oPage.Controls.Add(m_oUseConstraints);
                // Top padding of the check box height plus 5 pixels keeps the view's content clear
                // of the box docked above it.
                m_oConstraintView = new ConstraintView()
                {
                    Padding = new Padding(0, m_oUseConstraints.Height + 5, 0, 0),
                    Dock = DockStyle.Fill
                };

                oPage.Controls.Add(m_oConstraintView);

                if (m_enumSettings == EAnalysisSettings.Enum.CBC_LATENTCLASS)
                {
                    m_oUseScaleConstraints = new CheckBox()
                    {
                        Text = "Constrain groups to a common scale",
                        Name = "chkUseScaleConstraints",
                        Dock = DockStyle.Bottom
                    };

                    oPage.Controls.Add(m_oUseScaleConstraints);
                }

                Form.Panel.Controls.Add(oPage);
                oNode.Panel = oPage;

                oNode.Verify += VerifyConstraints;
                oNode.Save += SaveConstraints;
                oNode.Reset = ResetConstraints;
                oNode.NavigationUpdate = ConstraintsNavUpdate;
                oNode.PropertyBag.Add("helpid", GetHelpId()); 

                // The CheckedChanged handler is already attached, so this assignment updates the
                // view and status whenever it changes the value. The explicit call below covers
                // the case where Checked stays false and no event fires.
                m_oUseConstraints.Checked = ExerciseAna.Constraints.Enabled;

                // Only latent class has the scale box. Every use of m_oUseScaleConstraints sits
                // behind this same check, since the field is null for other kinds.
                if (m_enumSettings == EAnalysisSettings.Enum.CBC_LATENTCLASS)
                    m_oUseScaleConstraints.Checked = (Boolean)ExerciseAna.LatentClassSettings.UseScaleConstraints;

                m_oConstraintView.Initialize(ExerciseAna.AttributeInfo, ExerciseAna.Constraints);

                chkNoContraints_CheckedChanged(m_oUseConstraints, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Enables the constraint view only while constraints are used, and refreshes the status at
        /// once. It finds the node by the key "Constraints", so the node must already be in the
        /// tree; AddConstraintsCBCNode adds it before the handler first runs.
        /// </summary>
        private void chkNoContraints_CheckedChanged(object sender, EventArgs e)
        {
            m_oConstraintView.Enabled = m_oUseConstraints.Checked;

            ConstraintsNavUpdate((NavigationTreeNode)Form.Tree.Nodes.Find("Constraints", false)[0]);
        }

        // save the entry to the data context
        private void SaveConstraints(object obj, EventArgs args)
        {
            // Saves only the enabled flag and, for latent class, the scale flag; this method does
            // not copy the constraint list.
            ExerciseAna.Constraints.Enabled = m_oUseConstraints.Checked;

            if (m_enumSettings == EAnalysisSettings.Enum.CBC_LATENTCLASS)
                ExerciseAna.LatentClassSettings.UseScaleConstraints.Value = m_oUseScaleConstraints.Checked;
        }

        private void ConstraintsNavUpdate( NavigationTreeNode node )
        {
            // Modified when latent class uses the common scale, or when constraints are on and at
            // least one is defined. Checking the box with an empty list still shows Default.
            node.Status = (m_enumSettings == EAnalysisSettings.Enum.CBC_LATENTCLASS && m_oUseScaleConstraints.Checked) || 
                (m_oUseConstraints.Checked && ExerciseAna.Constraints.ConstraintCount > 0) ? "Modified" : "Default";
        }

        // reset node values to defaults
        private void ResetConstraints()
        {
            // Reloads the view from the current Constraints object, then unchecks the boxes. If
            // the main box was checked, unchecking it disables the view through the CheckedChanged
            // handler.
            m_oConstraintView.Initialize(ExerciseAna.AttributeInfo, ExerciseAna.Constraints);

            if (m_enumSettings == EAnalysisSettings.Enum.CBC_LATENTCLASS)
                m_oUseScaleConstraints.Checked = false;

            m_oUseConstraints.Checked = false;
        }

        /// <summary>
        /// Runs only while constraints are used. After the general error queries pass, each
        /// constraint's attribute must have the coding its type needs: PARTWORTH for part-worth
        /// constraints, LINEAR for linear-zero and two-linear ones. The first mismatch shows a
        /// message numbering the constraint from one (index 0 is "Constraint 1") and ends the loop.
        /// </summary>
        private void VerifyConstraints(object sender, TreeViewCancelEventArgs e)
        {
            if( m_oUseConstraints.Checked ) {
                var attInfo = ExerciseAna.AttributeInfo;

                if (!VerifyErrorQueries(ExerciseAna.Constraints))
                    e.Cancel = true;
                // If e.Cancel is already set on entry, for example by VerifyAttInfo, the whole
                // per-constraint loop is skipped.
                if(!e.Cancel) {

                    for(var i = 0; i < ExerciseAna.Constraints.ConstraintCount; i++) {
                        ConstraintType type = ExerciseAna.Constraints.GetConstraintType(i);
                        Int32 iAttr = 0, iLvl = 0, iHelper = 0;
                        Int32 iAttr1 = 0;
                        ConstraintComparator value = ConstraintComparator.EQUALS;
                        String strType = "";

                        Boolean bIncompatible = false;

                        switch (type) {
                            case ConstraintType.PARTWORTH:
                                ExerciseAna.Constraints.GetLevelConstraint(i, ref iAttr, ref iLvl, ref iHelper);
                                // Attribute indexes at or beyond the attribute count are not
                                // checked, so such a constraint never raises a mismatch.
                                if (iAttr < attInfo.AttributeCount) {
                                    bIncompatible = !(ExerciseAna.AttributeInfo.Attributes[iAttr].CodingMethod ==
                                                      AttributeCodingMethod.PARTWORTH);
                                    strType = "Part-Worth";
                                }
                                break;
                            case ConstraintType.LINEAR_ZERO:
                                ExerciseAna.Constraints.GetLinearZeroConstraint(i, ref iAttr, ref value);
                                if (iAttr < attInfo.AttributeCount) {
                                    bIncompatible = !(ExerciseAna.AttributeInfo.Attributes[iAttr].CodingMethod ==
                                                      AttributeCodingMethod.LINEAR);
                                    strType = "Linear";
                                }
                                break;
                            case ConstraintType.TWO_LINEAR:
                                // Both attributes of a two-linear constraint are checked, and each
                                // mismatch shows its own message, so one constraint can produce
                                // two messages before the loop stops.
                                ExerciseAna.Constraints.GetTwoLinearsConstraint(i, ref iAttr, ref value, ref iAttr1);
                                if (iAttr < attInfo.AttributeCount &&
                                    ExerciseAna.AttributeInfo.Attributes[iAttr].CodingMethod !=
                                    AttributeCodingMethod.LINEAR) {
                                    MessageBox.Show(
                                        String.Format(
                                            "Constraint {0} is not compatible with attribute {1}'s current coding method. Expected attribute {1}'s coding method to be {2}.",
                                            i + 1, iAttr, "Linear"),
                                        "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    e.Cancel = true;
                                }
                                if (iAttr1 < attInfo.AttributeCount &&
                                    ExerciseAna.AttributeInfo.Attributes[iAttr1].CodingMethod !=
                                    AttributeCodingMethod.LINEAR) {
                                    MessageBox.Show(
                                        String.Format(
                                            "Constraint {0} is not compatible with attribute {1}'s current coding method. Expected attribute {1}'s coding method to be {2}.",
                                            i + 1, iAttr1, "Linear"),
                                        "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    e.Cancel = true;
                                }
                                break;
                        }

                        if (bIncompatible) {
                            MessageBox.Show(
                                String.Format(
                                    "Constraint {0} is not compatible with attribute {1}'s current coding method. Expected attribute {1}'s coding method to be {2}.",
                                    i + 1, iAttr, strType), "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            e.Cancel = true;

                        }

                        if (e.Cancel)
                            break;
                    }
                    
                }
            }
        }

        /// <summary>
        /// Adds the Advanced page for logit only. Its help id is fixed rather than taken from
        /// GetHelpId.
        /// </summary>
        private void AddLogitSettingsNode()
        {
            if (m_enumSettings == EAnalysisSettings.Enum.CBC_LOGIT)
            {
                var oNode = Form.Tree.AddNode("Advanced", "Advanced", "", -1, null, -1, null);
                var oPage = new MultiPanelPage();
                // Anchored to the top left with a minimum size of 200 by 500 instead of docked, so
                // it does not stretch with the page.
                m_oLogitSettingsView = new LogitSettingsView
                {
                    Anchor = AnchorStyles.Left | AnchorStyles.Top,
                    MinimumSize = new Size(200, 500),
                }; 
                m_oLogitSettingsView.Refresh();
                oPage.Controls.Add(m_oLogitSettingsView);
                Form.Panel.Controls.Add(oPage);
                oNode.Panel = oPage;

                oNode.Verify += VerifyLogitSettings;
                oNode.Save += SaveLogitSettings;
                oNode.Reset = ResetLogitSettings;
                oNode.NavigationUpdate = LogitSettingsNavUpdate;
                oNode.PropertyBag.Add("helpid", "cbc_logit_settings");

                // Loaded from the logit settings object after the node is wired. Best-worst
                // options are enabled only for best-worst exercises.
                m_oLogitSettingsView.Initialize(ExerciseAna.LogitSettings);
                m_oLogitSettingsView.BestWorstEnabled = Exercise.ResponseType == ECbcResponseType.Enum.BEST_WORST;
               

                oNode.FireNavigationUpdate();
            }
        }

        // save the entry to the data context
        private void SaveLogitSettings(object obj, EventArgs args)
        {

        }

        // update status on the navigation node
        private void LogitSettingsNavUpdate( NavigationTreeNode node )
        {
            // The status reads IsDefault on the settings object, not on the view.
            node.Status = ExerciseAna.LogitSettings.IsDefault() ? "Default" : "Modified";
        }

        // reset node values to defaults
        private void ResetLogitSettings()
        {
            // Replaces the whole settings object with a new one and reloads the view from that new
            // instance.
            ExerciseAna.LogitSettings = new LogitProjectSettings();
            m_oLogitSettingsView.Initialize(ExerciseAna.LogitSettings);
        }

        // verify the contents of the node
        private void VerifyLogitSettings(object sender, TreeViewCancelEventArgs e)
        {
            e.Cancel = !VerifyErrorQueries(ExerciseAna.LogitSettings);
        }

        /// <summary>
        /// Latent class gets two pages, Estimation Settings and Advanced. Both work on the same
        /// LatentClassSettings object, share one Verify handler, and have no Save handler.
        /// </summary>
        private void AddLClassSettingsNode()
        {
            if (m_enumSettings == EAnalysisSettings.Enum.CBC_LATENTCLASS)
            {
                var oNode = Form.Tree.AddNode("Estimation Settings", "Estimation Settings", "", -1, null, -1, null);
                var oPage = new MultiPanelPage();

                m_oLClassSettings = new LatentClassSettings {Dock = DockStyle.Fill};

                oPage.Controls.Add(m_oLClassSettings);
                Form.Panel.Controls.Add(oPage);
                oNode.Panel = oPage;

                oNode.Verify += VerifyLatentClassSettings;
                oNode.Reset = ResetLatentClassSettings;
                oNode.NavigationUpdate = LatentClassSettingsNavUpdate;
                oNode.PropertyBag.Add("helpid", "cbc_latent_class_settings");

                m_oLClassSettings.Initialize(ExerciseAna.LatentClassSettings);

                oNode.FireNavigationUpdate();

                // advanced page
                oNode = Form.Tree.AddNode("Advanced", "Advanced", "", -1, null, -1, null);
                oPage = new MultiPanelPage();

                m_oLClassAdvSettings = new LatentClassAdvancedSettings {Dock = DockStyle.Fill};

                oPage.Controls.Add(m_oLClassAdvSettings);
                Form.Panel.Controls.Add(oPage);
                oNode.Panel = oPage;

                oNode.Verify += VerifyLatentClassSettings;
                oNode.Reset = ResetLClassAdvancedSettings;
                oNode.NavigationUpdate = LatentClassAdvancedNavUpdate;
                oNode.PropertyBag.Add("helpid", "cbc_latent_class_settings");

                m_oLClassAdvSettings.Initialize(ExerciseAna.LatentClassSettings);
                m_oLClassAdvSettings.BestWorstEnabled = Exercise.ResponseType == ECbcResponseType.Enum.BEST_WORST;
                // Task weights are offered only for constant-sum exercises, the same as on the HB
                // estimation page.
                m_oLClassAdvSettings.TaskWeightEnabled = Exercise.ResponseType == ECbcResponseType.Enum.CONSTANT_SUM;

                oNode.FireNavigationUpdate();
            }
        }

        private void ResetLClassAdvancedSettings()
        {
            // Each page resets its own part: Advanced uses ResetAdvancedToDefault and Estimation
            // Settings uses ResetToDefault. Each status reads the matching IsAdvancedDefault or
            // IsDefault.
            ExerciseAna.LatentClassSettings.ResetAdvancedToDefault();
            m_oLClassAdvSettings.Initialize(ExerciseAna.LatentClassSettings);
        }

        private void LatentClassSettingsNavUpdate(NavigationTreeNode node)
        {
            node.Status = ExerciseAna.LatentClassSettings.IsDefault() ? "Default" : "Modified";
        }

        private void LatentClassAdvancedNavUpdate(NavigationTreeNode node)
        {
            node.Status = ExerciseAna.LatentClassSettings.IsAdvancedDefault() ? "Default" : "Modified";
        }

        // reset node values to defaults
        private void ResetLatentClassSettings()
        {
            ExerciseAna.LatentClassSettings.ResetToDefault();
            m_oLClassSettings.Initialize(ExerciseAna.LatentClassSettings);
        }

        // verify the contents of the node
        private void VerifyLatentClassSettings(object sender, TreeViewCancelEventArgs e)
        {
            // Shared by both latent class pages, so an error anywhere in the latent class settings
            // keeps the user on either page.
            e.Cancel = !VerifyErrorQueries(ExerciseAna.LatentClassSettings);
        }


        /// <summary>
        /// HB gets an Estimation Settings page on HBSettings and an Advanced page covering
        /// covariates, the prior alpha and a custom prior covariance matrix.
        /// </summary>
        private void AddHBSettingsNode()
        {
            if (m_enumSettings == EAnalysisSettings.Enum.CBC_HB)
            {
                NavigationTreeNode oNode = Form.Tree.AddNode("Estimation Settings", "Estimation Settings", "", -1, null, -1, null);
                var oPage = new MultiPanelPage();

                m_oHBEstimationSettings = new HBEstimationSettings
                {
                    Dock = DockStyle.Fill,
                    AutoScroll = true
                };

                oPage.Controls.Add(m_oHBEstimationSettings);
                Form.Panel.Controls.Add(oPage);
                oNode.Panel = oPage;

                oNode.Verify += VerifyHbEstimationSettings;
                oNode.Save += SaveHbEstimationSettings;
                oNode.Reset = ResetHbEstimationSettings;
                oNode.NavigationUpdate = HbEstimationSettingsNavUpdate;
                oNode.PropertyBag.Add("helpid", "cbc_hb_estimation_settings");

                // When no covariates are stored, the helper's RefreshCovariates runs on the
                // respondent columns and data info before the estimation control is initialized.
                if( ExerciseAna.HBSettings.CovariatesSettings.AlphaMatrixInfo.XmlCovariates.Length == 0 )
                    m_oHbCovariateHelper.RefreshCovariates( m_oDataColumns, m_oDataInfo );

                m_oHBEstimationSettings.Initialize(ExerciseAna.HBSettings);
                m_oHBEstimationSettings.BestWorstEnabled = Exercise.ResponseType == ECbcResponseType.Enum.BEST_WORST;
                m_oHBEstimationSettings.TaskWeightEnabled = Exercise.ResponseType == ECbcResponseType.Enum.CONSTANT_SUM;

                oNode.FireNavigationUpdate();

                oNode = Form.Tree.AddNode( "Advanced", "Advanced", "", -1, null, -1, null ); 
                oPage = new MultiPanelPage();

                m_oHBAdvancedSettings = new HBCovariatesSettings()
                {
                    Dock = DockStyle.Fill
                };

                oPage.Controls.Add(m_oHBAdvancedSettings);
                Form.Panel.Controls.Add(oPage);
                oNode.Panel = oPage;

                oNode.Verify += VerifyHbAdvancedSettings;
                oNode.Save += SaveHbAdvancedSettings;
                oNode.Reset = ResetHbAdvancedSettings;
                oNode.NavigationUpdate = HbAdvancedSettingsNavUpdate;
                oNode.PropertyBag.Add("helpid", "cbc_hb_advanced_settings");

                m_oHBAdvancedSettings.Initialize( ExerciseAna.HBSettings, EAnalysisSettings.Enum.CBC_HB );

                // Each Closed flag is false only when its part is in use: covariates when the
                // alpha matrix comes from a loaded file, prior alpha when it comes from a loaded
                // table, and the covariance matrix when the custom matrix is on.
                m_oHBAdvancedSettings.CovariatesClosed = !(ExerciseAna.HBSettings.CovariatesSettings.AlphaMatrixInfo.XmlType == AlphaMatrixType.LOADED_FILE);
                m_oHBAdvancedSettings.PriorAlphaClosed = !(ExerciseAna.HBSettings.CovariatesSettings.AlphaMatrixInfo.XmlType == AlphaMatrixType.LOADED_TABLE);
                m_oHBAdvancedSettings.PriorCovMatrixClosed = !(Boolean)ExerciseAna.HBSettings.UseCustomPriorCovarianceMatrix;
                
                // The lambda reads m_oHbCovariateHelper when it runs, not when it is attached, so
                // after a reset it uses the newly built helper.
                m_oHBAdvancedSettings.RefreshCovariates += ( sender1, e1 ) => 
                    m_oHbCovariateHelper.RefreshCovariates( m_oDataColumns, m_oDataInfo );
 
                oNode.FireNavigationUpdate();
            }
        }

        // save the entry to the data context
        private void SaveHbAdvancedSettings(object obj, EventArgs args)
        {

        }

        // save the entry to the data context
        private void SaveHbEstimationSettings(object obj, EventArgs args)
        {

        }

        // update status on the navigation node
        private void HbEstimationSettingsNavUpdate(NavigationTreeNode node)
        {
            // Estimation status comes from HBSettings, while the Advanced status asks the
            // control's IsModified.
            node.Status = ExerciseAna.HBSettings.IsEstimationDefault() ? "Default" : "Modified";
        }

        // update status on the navigation node
        private void HbAdvancedSettingsNavUpdate(NavigationTreeNode node)
        {
            node.Status = m_oHBAdvancedSettings.IsModified() ? "Modified" : "Default";
        }

        // reset node values to defaults
        private void ResetHbEstimationSettings()
        {
            // After the reset, a new helper is built on the AlphaMatrixInfo the settings now hold,
            // so later refreshes act on that object.
            ExerciseAna.HBSettings.ResetEstimationToDefault();

            m_oHbCovariateHelper = new CHBCovariateHelper( ExerciseAna.HBSettings.CovariatesSettings.AlphaMatrixInfo );

            m_oHBEstimationSettings.Initialize(ExerciseAna.HBSettings);
        }

        private void ResetHbAdvancedSettings()
        {
            // The order matters. Covariate settings are reset and the helper rebuilt before the
            // control reloads. Covariates are refreshed only if the reset left none, and
            // RefreshDisplay then shows anything that refresh produced after Initialize ran.
            ExerciseAna.HBSettings.CovariatesSettings.Reset();
            m_oHbCovariateHelper = new CHBCovariateHelper( ExerciseAna.HBSettings.CovariatesSettings.AlphaMatrixInfo );

            ExerciseAna.HBSettings.UseCustomPriorCovarianceMatrix.Value = false;
            m_oHBAdvancedSettings.Initialize( ExerciseAna.HBSettings, EAnalysisSettings.Enum.CBC_HB );

            if (ExerciseAna.HBSettings.CovariatesSettings.AlphaMatrixInfo.XmlCovariates.Length == 0)
                m_oHbCovariateHelper.RefreshCovariates( m_oDataColumns, m_oDataInfo );

            m_oHBAdvancedSettings.RefreshDisplay();
        }

        // verify the contents of the node
        private void VerifyHbEstimationSettings(object sender, TreeViewCancelEventArgs e)
        {
            e.Cancel = !VerifyErrorQueries(ExerciseAna.HBSettings);
        }
        private void VerifyHbAdvancedSettings(object sender, TreeViewCancelEventArgs e)
        {
            // Advanced checks only the covariate settings, while the estimation page checks all of
            // HBSettings.
            e.Cancel = !VerifyErrorQueries(ExerciseAna.HBSettings.CovariatesSettings);
        }

        /// <summary>
        /// Counts gets a Banners page and an Advanced page. Both work on CountsReportSettings,
        /// neither has a Save handler, and Banners has a Verify handler that does nothing.
        /// </summary>
        private void AddCountsSettingsNode()
        {
            if (m_enumSettings == EAnalysisSettings.Enum.CBC_COUNTS)
            {
                // settings page
                NavigationTreeNode oNode = Form.Tree.AddNode("Banners", "Banners", "", -1, null, -1, null);
                var oPage = new MultiPanelPage();

                m_oCountsAdvanced = new CBCCountsAdvanced
                {
                    Dock = DockStyle.Fill
                };
                m_oCountsAdvanced.Initialize( ExerciseAna.CountsReportSettings, m_oDataInfo);

                oPage.Controls.Add(m_oCountsAdvanced);
                Form.Panel.Controls.Add(oPage);
                oNode.Panel = oPage;

                // An empty handler, so leaving the Banners page is never blocked.
                oNode.Verify += ( sender, args ) => { };
                oNode.Reset = ResetCountsAdvSettings;
                oNode.NavigationUpdate = CountsSettingsAdvNavUpdate;
                oNode.PropertyBag.Add("helpid", "cbc_counts_settings");

                oNode.FireNavigationUpdate();

                // advanced page
                oNode = Form.Tree.AddNode( "Advanced", "Advanced", "", -1, null, -1, null ); 
                oPage = new MultiPanelPage();

                m_oCountsSettings = new CBCCountsSettings()
                {
                    Dock = DockStyle.Fill
                };

                m_oCountsSettings.Initialize( ExerciseAna.CountsReportSettings );
                m_oCountsSettings.BestWorstEnabled = Exercise.ResponseType == ECbcResponseType.Enum.BEST_WORST;

                oPage.Controls.Add(m_oCountsSettings);
                Form.Panel.Controls.Add(oPage);
                oNode.Panel = oPage;

                oNode.Verify += VerifyCountsAdvSettings;
                oNode.Reset = ResetCountsSettings;
                oNode.NavigationUpdate = CountsSettingsNavUpdate;
                oNode.PropertyBag.Add("helpid", "cbc_counts_settings");

                oNode.FireNavigationUpdate();
            }
        }

        private void CountsSettingsNavUpdate(NavigationTreeNode node)
        {
            // Default requires levels 1 and 2 present, level 3 absent and, for best-worst
            // exercises only, the rankings task type; anything else is Modified. Precision is not
            // part of the test, so changing it alone leaves the status at Default.
            node.Status = !ExerciseAna.CountsReportSettings.LevelsOfAnalysis.Exists(1) ||
                          !ExerciseAna.CountsReportSettings.LevelsOfAnalysis.Exists(2) ||
                          ExerciseAna.CountsReportSettings.LevelsOfAnalysis.Exists(3) ||
                          (Exercise.ResponseType == ECbcResponseType.Enum.BEST_WORST && ExerciseAna.CountsReportSettings.BestWorstTaskType != BestWorstBuildOptions.RANKINGS)  ? "Modified" : "Default";
        }
        private void CountsSettingsAdvNavUpdate(NavigationTreeNode node)
        {
            // 0 gives "No Banners", 1 gives "1 Banner", and 4 gives "4 Banners".
            switch (ExerciseAna.CountsReportSettings.Banners.Count)
            {
                case 0:
                    node.Status = "No Banners";
                    break;
                case 1:
                    node.Status = "1 Banner";
                    break;
                default:
                    node.Status = ExerciseAna.CountsReportSettings.Banners.Count + " Banners";
                    break;
            }
        }

        /// <summary>
        /// Clears the banners in place, then reloads the control with the same data info used at
        /// start.
        /// </summary>
        private void ResetCountsAdvSettings()
        {
            ExerciseAna.CountsReportSettings.Banners.Clear();
            m_oCountsAdvanced.Initialize( ExerciseAna.CountsReportSettings, m_oDataInfo );
        }

        private void ResetCountsSettings()
        {
            // Sets the levels to exactly 1 and 2 and the precision to 3. Together with the
            // rankings task type for best-worst exercises, this meets every test in
            // CountsSettingsNavUpdate, so the status returns to Default.
            ExerciseAna.CountsReportSettings.LevelsOfAnalysis.RemoveAll();
            ExerciseAna.CountsReportSettings.LevelsOfAnalysis.Add( 1 );
            ExerciseAna.CountsReportSettings.LevelsOfAnalysis.Add( 2 );
            ExerciseAna.CountsReportSettings.Precision = 3;

            if (Exercise.ResponseType == ECbcResponseType.Enum.BEST_WORST)
                ExerciseAna.CountsReportSettings.BestWorstTaskType = BestWorstBuildOptions.RANKINGS;

            m_oCountsSettings.Initialize( ExerciseAna.CountsReportSettings );
        }

        // verify the contents of the node
        private void VerifyCountsAdvSettings(object sender, TreeViewCancelEventArgs e)
        {
            // Reads the levels from the settings object, not from the control. With no level
            // selected, the page cannot be left.
            if (ExerciseAna.CountsReportSettings.LevelsOfAnalysis.Count == 0)
            {
                MessageBox.Show("Please select at least one level of analysis.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Help id for the current analysis kind; unlisted kinds get an empty string. Pages that
        /// add their own fixed id do not call this.
        /// </summary>
        private string GetHelpId()
        {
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
                case EAnalysisSettings.Enum.CBC_INTERACTION_SEARCH:
                    sHelpId = "Interaction_Search_Tool";
                    break;
            }
            return sHelpId;
        }

        /// <summary>
        /// Sets the dialog title for each analysis kind; any other kind keeps the form's existing
        /// title.
        /// </summary>
        public void SetFormText()
        {
            switch (m_enumSettings)
            {
                case EAnalysisSettings.Enum.CBC_COUNTS:
                    Form.Text = "CBC Counts Settings";
                    break;
                case EAnalysisSettings.Enum.CBC_LOGIT:
                    Form.Text = "CBC Logit Settings";
                    break;
                case EAnalysisSettings.Enum.CBC_LATENTCLASS:
                    Form.Text = "CBC Latent Class Settings";
                    break;
                case EAnalysisSettings.Enum.CBC_HB:
                    Form.Text = "CBC/HB Settings";
                    break;
                case EAnalysisSettings.Enum.CBC_INTERACTION_SEARCH:
                    Form.Text = "CBC Interaction Search Tool Settings";
                    break;
            }

        }

        /// <summary>
        /// Collects the queries once. The first ERROR entry in list order is shown alone and the
        /// method returns false, so later errors stay unseen. Otherwise warnings are joined into
        /// one message box and information entries into a second, and true is returned, so warnings
        /// never block navigation.
        /// </summary>
        private bool VerifyErrorQueries(ISupportErrorQueries queries)
        {
            var errorQueryList = queries.QueryErrors(null).ToList();
            var errorIndex = errorQueryList.FindIndex(e => e.Type == ErrorQueryType.ERROR);
            if (errorIndex != -1)
            {
                MessageBox.Show(errorQueryList[errorIndex].Text, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            else
            {
                // Aggregate with an empty seed puts a line break before every text, so warnings
                // "A" and "B" become "\r\nA\r\nB". An empty list gives "" and no box is shown.
                var warnings = errorQueryList.Where(e => e.Type == ErrorQueryType.WARNING)
                    .Select(e => e.Text).Aggregate("", (s, s1) => s + "\r\n" + s1);
                if (warnings != "")
                {
                    MessageBox.Show(warnings, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                
                var infos = errorQueryList.Where(e => e.Type == ErrorQueryType.INFORMATION)
                    .Select(e => e.Text).Aggregate("", (s, s1) => s + "\r\n" + s1);
                if (infos != "")
                {
                    MessageBox.Show(infos, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                
                return true;
            }
        }

        /// <summary>
        /// Verifies the currently selected node through the tree and, if that passes, refreshes its
        /// status. A failed check cancels the selection change. Init calls this directly for the
        /// first node.
        /// </summary>
        private void Tree_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (Form.Tree.VerifySelectedNode())
            {
                if (Form.Tree.SelectedNavigationNode != null)
                {
                    Form.Tree.SelectedNavigationNode.FireNavigationUpdate();
                }
            }
            else
            {
                e.Cancel = true;
            }
        }
    }
}
