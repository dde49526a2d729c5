/*
 * Runs the settings dialog for an ACBC analysis, for either the HB or the monotone regression
 * variant chosen by SettingsType. On Load the stored analysis object (ExerciseAna) is copied into
 * the tabs: respondent numbering, per-attribute coding and level values, task filter, and
 * estimation settings. Level values are committed back to the attribute's analysis member each
 * time the user leaves an attribute row or changes its coding. On OK, Verify checks every page,
 * then Save writes the rest of the UI back. Callers set Exercise, ExerciseAna, FilterManager,
 * SettingsType and DialogCaption before showing the form, and read ExerciseAna back afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using FarPoint.Win.Spread;
using FarPoint.Win.Spread.CellType;
using CoLClassEngineLib;
using BRASATEC.Analysis;
using CoUtilGraphLib;

namespace BRASATEC.ZaldeVia
{
	public partial class dlgAcbcAnaSettings
		: System.Windows.Forms.Form
        , IAnalysisSettingsUI
	{
		/// <summary>
		/// Each tab name matches a TabPage Name in the designer code, so these strings work both as
		/// switch labels in tabSettings_Selected and as keys for TabPages.RemoveByKey and
		/// TabPages[...].
		/// </summary>
		const string m_strGeneralTab = "General";
		const string m_strAttributeInfoTab = "AttributeInformation";
		const string m_strTaskFilterTab = "TaskFilter";
		const string m_strHbEstimationSettingsTab = "HbEstimationSettings";
		const string m_strAdvHbEstimationSettingsTab = "AdvHbEstimationSettings";
		const string m_strMonoRegEstimationSettingsTab = "MonoRegEstimationSettings";

		/// <summary>
		/// Help topic ids, one per tab; tabSettings_Selected copies the matching id into
		/// HelpContextId, and HelpRequestEventHandler reads it.
		/// </summary>
		const string m_strGeneralTabHelpId = "HID_WEB_ACBC_HB_1";
		const string m_strAttributeInfoTabHelpId = "HID_WEB_ACBC_HB_2";
		const string m_strTaskFilterTabHelpId = "HID_WEB_ACBC_HB_3";
		const string m_strHbEstimationSettingsTabHelpId = "HID_WEB_ACBC_HB_4";
		const string m_strAdvHbEstimationSettingsTabHelpId = "HID_WEB_ACBC_HB_5_2_2";
		const string m_strMonoRegEstimationSettingsTabHelpId = "HID_WEB_ACBC_HB_4_2";

		/// <summary>
		/// Becomes true in InitAttInfoTab only for HB analyses; when false, the interaction
		/// controls stay hidden and are neither loaded nor saved.
		/// </summary>
		bool m_bAllowInteractions = false;
		/// <summary>
		/// True only while the constructed-list controls (missing levels and the unavailable
		/// part-worth value) are visible; VisibleLevInfoCListControls sets it. UIToAttLevInfo and
		/// VerifyAttLevInfoUI read and check those controls only while it is true.
		/// </summary>
		bool m_bEditingCLevList = false;
		/// <summary>
		/// Set during InitializeComponent, Load and grid repopulation so the radio button and tab
		/// handlers return at once instead of reacting to values set in code.
		/// </summary>
		bool m_bIgnoreEvents = false;
		EAnalysisSettings.Enum m_enumSettingsType;
		/// <summary>
		/// Row r of fpAttInfo shows the attribute at list index m_oAttListIndexInRowOrder[r], and
		/// its name is m_oAttNamesInRowOrder[r]; DiscoverAttributes fills both lists together.
		/// </summary>
		CLongArray m_oAttListIndexInRowOrder = null;
		System.Collections.Generic.List<string> m_oAttNamesInRowOrder = null;
		CAcbcExerciseAna m_oExerciseAna = null;
		CAcbcExercise m_oExercise = null;
		/// <summary>
		/// Last widths of the two level-grid columns; SetMaxLevCols saves and restores them so a
		/// width the user sets survives the column count changing.
		/// </summary>
		float m_fCol1Width = 150;
		float m_fCol2Width = 150;
		//------------
		// summed price attribute info
		//------------
        int m_lSummedPricingAttListIndex = -1;
		/// <summary>
		/// Grid row of the summed price attribute, paired with its attribute list index declared
		/// above; both stay -1 when the exercise has no such attribute, and every row-specific
		/// branch compares against them.
		/// </summary>
		int m_lSummedPricingRow = -1;
		string m_strDialogCaption = "";

		public dlgAcbcAnaSettings()
		{
			// Blocks the CheckedChanged handlers from running while the designer code sets the
			// initial control values.
			m_bIgnoreEvents = true;
			InitializeComponent();
			ClientSize = ClientSize; // Mono framed the form without the caption that Text adds after ControlBox = false
			m_bIgnoreEvents = false;
		}

		public IExercise Exercise {
			// The value must be a CAcbcExercise; any other IExercise makes the cast throw
			// InvalidCastException.
			set { m_oExercise = (CAcbcExercise)value; }
		}

		public IExerciseAna ExerciseAna {
			// After a confirmed constraints edit this returns a different instance from the one
			// the caller set, so read it back after the dialog closes.
			get { return m_oExerciseAna; }
			set { m_oExerciseAna = (CAcbcExerciseAna)value; }
		}

        public CFilterManager FilterManager { get; set; }

		public string DialogCaption {
			set { m_strDialogCaption = value; }
		}

		/// <summary>
		/// Must be set before the form loads; Load uses it to remove tabs and to choose which
		/// settings to load, and Verify and Save use it to choose which settings to check and
		/// store.
		/// </summary>
		public EAnalysisSettings.Enum SettingsType {
			set { m_enumSettingsType = value; }
		}

        public string HelpContextId { get; set; }

		private void cboMonoRegMissingLevels_SelectedIndexChanged(System.Object eventSender, System.EventArgs eventArgs)
		{
			// Index 0 maps to INFERIOR, and so does no selection (-1), through the default branch
			// of ListIndexToMissingLevels. The two text boxes share one spot on the page (182,
			// 55), so exactly one of them is shown.
			if (ListIndexToMissingLevels(cboMonoRegMissingLevels.SelectedIndex) == EMissingLevels.Enum.INFERIOR) {
				lblExtrapolationPercentage.Visible = true;
				txtExtrapolationPercentage.Visible = true;
				lblMonoRegUnavailablePartWorthValue.Visible = false;
				txtMonoRegUnavailablePartWorthValue.Visible = false;
			}
			else {
				lblExtrapolationPercentage.Visible = false;
				txtExtrapolationPercentage.Visible = false;
				lblMonoRegUnavailablePartWorthValue.Visible = true;
				txtMonoRegUnavailablePartWorthValue.Visible = true;
			}
		}

		private void chkSaveRandomDraws_CheckStateChanged(System.Object eventSender, System.EventArgs eventArgs)
		{
			// The skip factor for draws only applies when draws are saved, so its label and box
			// follow the check box; Verify also checks it only in that state.
			lblSkipFactorDraws.Enabled = chkSaveRandomDraws.Checked;
			txtSkipFactorDraws.Enabled = chkSaveRandomDraws.Checked;
		}

		private void chkUseConstraints_CheckStateChanged(System.Object eventSender, System.EventArgs eventArgs)
		{
			cmdEditConstraints.Enabled = chkUseConstraints.Checked;
			lblConstraintsStatus.Enabled = chkUseConstraints.Checked;
		}

		private void chkUseInteractions_CheckStateChanged(System.Object eventSender, System.EventArgs eventArgs)
		{
			cmdEditInteractions.Enabled = chkUseInteractions.Checked;
			lblInteractionsStatus.Enabled = chkUseInteractions.Checked;
		}

		private void cmdEditConstraints_Click(System.Object eventSender, System.EventArgs eventArgs)
		{
			// The constraints dialog works on a clone of the analysis. Cancel therefore leaves
			// m_oExerciseAna untouched, and OK replaces it with the dialog's edited copy.
			dlgAttListConstraints dlg = new dlgAttListConstraints();

			dlg.AttNames = m_oAttNamesInRowOrder;
			dlg.AttListIndex = m_oAttListIndexInRowOrder;
			dlg.Exercise = m_oExercise;
			dlg.ExerciseAna = (CAcbcExerciseAna) m_oExerciseAna.Clone();

			dlg.ShowDialog(this);

			if (dlg.DialogResult == System.Windows.Forms.DialogResult.OK) {
				m_oExerciseAna = dlg.ExerciseAna;
				UpdateConstraintStatus();
			}
		}

		private void cmdEditInteractions_Click(System.Object eventSender, System.EventArgs eventArgs)
		{
			dlgInteractions dlg = new dlgInteractions();

			dlg.AttNames = m_oAttNamesInRowOrder;
			dlg.AttListIndex = m_oAttListIndexInRowOrder;
			// Only the interaction collection is handed over, and the status label is refreshed
			// whatever the dialog result.
			dlg.Interactions = m_oExerciseAna.AttListAnaManager.Interactions;

			dlg.ShowDialog(this);

			UpdateInteractionStatus();
		}

		private void cmdOK_Click(System.Object eventSender, System.EventArgs eventArgs)
		{
			// Failure returns before DialogResult is set. cmdOK has no DialogResult of its own, so
			// the form stays open on the page Verify switched to.
			if (!Verify())
				return;
			Save();
			DialogResult = System.Windows.Forms.DialogResult.OK;
		}

        private void cmdRespondentFilter_Click(object sender, EventArgs e)
        {
            // The registered name manager is swapped for a clone while the filter dialog runs. On
            // OK the clone stays registered; on cancel the code below unregisters it and registers
            // the original again, so the cancelled changes are dropped.
            CNameManager nameManager = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
            nameManager.Unregister();
            nameManager.Clone().Register();

            RespondentFilterForm dlgFilter = new RespondentFilterForm();
            // The filter dialog edits a clone of the filter manager, and the clone is adopted only
            // on OK.
            dlgFilter.FilterManager = this.FilterManager.Clone();
            dlgFilter.RespFilter = m_oExerciseAna.RespFilter;
            dlgFilter.ShowDialog();

            if (System.Windows.Forms.DialogResult.OK == dlgFilter.DialogResult)
            {
                this.FilterManager = dlgFilter.FilterManager;
                m_oExerciseAna.RespFilter = dlgFilter.RespFilter;

                RefreshRespondentFilterStatus();
            }
            else
            {
                CGlobalVariables.Singleton.EventManager.GetListener("CNameManager").Unregister();
                nameManager.Register();
            }
        }

		private void cmdDefaultAdvHbEstimationSettings_Click(System.Object eventSender, System.EventArgs eventArgs)
		{
			CAcbcHbSettings oSettings = null;
            // Only the page's controls are reset to a freshly constructed settings object; nothing
            // reaches the analysis until OK runs Save.
            if (DialogResult.Yes == MessageBox.Show("Restoring the default settings will replace your current Advanced Estimation Settings.\n\nDo you want to continue?", "Restore Defaults", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                oSettings = new CAcbcHbSettings();
                AdvHbEstimationSettingsToUI(oSettings);
            }
		}

		private void cmdDefaultHbEstimationSettings_Click(System.Object eventSender, System.EventArgs eventArgs)
		{
			CAcbcHbSettings oSettings = null;
            if (DialogResult.Yes == MessageBox.Show("Restoring the default settings will replace your current Estimation Settings.\n\nDo you want to continue?", "Restore Defaults", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                oSettings = new CAcbcHbSettings();
                
                // Resets only the basic HB page; the advanced page has its own restore button.
                HbEstimationSettingsToUI(oSettings);
            }
		}

		private void cmdDefaultMonoRegEstSettings_Click(System.Object eventSender, System.EventArgs eventArgs)
		{
			CAcbcMonoRegSettings oSettings = null;
            if (DialogResult.Yes == MessageBox.Show("Restoring the default settings will replace your current Estimation Settings.\n\nDo you want to continue?", "Restore Defaults", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                oSettings = new CAcbcMonoRegSettings();
                MonoRegEstimationSettingsToUI(oSettings);
            }
		}

		private void dlgAcbcAnaSettings_Load(object eventSender, System.EventArgs eventArgs)
		{
			m_bIgnoreEvents = true;
			this.Text = m_strDialogCaption;

			// set the context id
            this.HelpContextId = m_strGeneralTabHelpId;
            this.ctlTaskFilter.HelpContextId = m_strTaskFilterTabHelpId;

			//------------
			// remove tabs not appropriate or unimplemented
			//------------
			if (m_enumSettingsType != EAnalysisSettings.Enum.ACBC_HB) {
				// An analysis that is neither ACBC_HB nor ACBC_MONOREG loses both sets of
				// estimation tabs.
				RemoveHbTabs();
			}
			if (m_enumSettingsType != EAnalysisSettings.Enum.ACBC_MONOREG) {
				RemoveMonoRegTabs();
			}

			// Order matters here. DiscoverAttributes builds the row lists that every later step
			// reads. RespNumberingToUI must run before InitQuestionList, which checks optOther.
			// InitAttInfoTab sets m_bAllowInteractions before AttInfoTabToUI reads it.
			DiscoverAttributes();

			//------------
			// review the respondent numbering settings
			//------------
			RespNumberingToUI();

			//------------
			// init cboQuestions
			//------------
			InitQuestionList();

			//------------
			// init att info tab
			//------------
			InitAttInfoTab();
			AttInfoTabToUI();

			//------------
			// init task filter tab
			//------------
			TaskFilterToUI();

            // Both HB pages read the same AcbcHbSettings object.
            if (m_enumSettingsType == EAnalysisSettings.Enum.ACBC_HB)
            {
                HbEstimationSettingsToUI(m_oExerciseAna.AcbcHbSettings);
                AdvHbEstimationSettingsToUI(m_oExerciseAna.AcbcHbSettings);
            }

			if (m_enumSettingsType == EAnalysisSettings.Enum.ACBC_MONOREG)
			{
				cboMonoRegMissingLevels.Items.Add("Inferior to Included Levels");
				cboMonoRegMissingLevels.Items.Add("Unavailable (Zero Probability of Choice)");
				// Unlike the other numeric boxes, the unavailable part-worth value may be
				// fractional and negative.
				txtMonoRegUnavailablePartWorthValue.AllowDecimal = true;
				txtMonoRegUnavailablePartWorthValue.AllowNegative = true;
				MonoRegEstimationSettingsToUI(m_oExerciseAna.AcbcMonoRegSettings);
			}

			// Leaves the constructed-list controls hidden and m_bEditingCLevList false until a
			// later call to LevInfoToUI shows them for a constructed-list attribute.
			VisibleLevInfoCListControls(false);

			// Events are re-enabled before the first tab is selected, so tab selection from here
			// on updates the help id.
			m_bIgnoreEvents = false;

            RefreshRespondentFilterStatus();

			tabSettings.SelectTab(0);
			tabSettings.Focus();
		}

		private void optInternal_CheckedChanged(System.Object eventSender, System.EventArgs eventArgs)
		{
			if (m_bIgnoreEvents)
				return;
			// The same event also fires on the button being unchecked; only the newly checked
			// button acts, so UpdateQuestionListStatus runs once per change.
			if (optInternal.Checked) {
				UpdateQuestionListStatus();
			}
		}

		private void optOther_CheckedChanged(System.Object eventSender, System.EventArgs eventArgs)
		{
			if (m_bIgnoreEvents)
				return;
			if (optOther.Checked) {
				UpdateQuestionListStatus();
			}
		}

		private void optSequential_CheckedChanged(System.Object eventSender, System.EventArgs eventArgs)
		{
			if (m_bIgnoreEvents)
				return;
			if (optSequential.Checked) {
				UpdateQuestionListStatus();
			}
		}

		private void tabSettings_Selected(System.Object eventSender, System.Windows.Forms.TabControlEventArgs eventArgs)
		{
			if (m_bIgnoreEvents)
				return;
			// Tabs removed in Load never appear here; an unknown name leaves HelpContextId as it
			// is.
			switch (tabSettings.SelectedTab.Name) {
				case m_strGeneralTab:
					this.HelpContextId = m_strGeneralTabHelpId;
					break;
				case m_strAttributeInfoTab:
					this.HelpContextId = m_strAttributeInfoTabHelpId;
					break;
				case m_strTaskFilterTab:
					this.HelpContextId = m_strTaskFilterTabHelpId;
					break;
				case m_strHbEstimationSettingsTab:
					this.HelpContextId = m_strHbEstimationSettingsTabHelpId;
					break;
				case m_strAdvHbEstimationSettingsTab:
					this.HelpContextId = m_strAdvHbEstimationSettingsTabHelpId;
					break;
				case m_strMonoRegEstimationSettingsTab:
					this.HelpContextId = m_strMonoRegEstimationSettingsTabHelpId;
					break;
			}
		}
        void HelpRequestEventHandler(object sender, HelpEventArgs hlpevent)
        {
            // Marks the request handled so the default help processing does not also run.
            Program.ShowHelpTopic(this, this.HelpContextId);
            hlpevent.Handled = true;
        }

		private void fpAttInfo_ComboSelChange(System.Object eventSender, FarPoint.Win.Spread.EditorNotifyEventArgs eventArgs)
		{
			// The level grid still shows the layout for the row's stored coding, so it is
			// validated against that coding. On failure, the combo goes back to the stored coding
			// and focus moves to the cell to fix.
			if (!VerifyAttLevInfoUI(eventArgs.Row)) {
				int lAttListIdx = (int)m_oAttListIndexInRowOrder.GetItem(eventArgs.Row);
				CAttListMemberAna oMem = GetAttListMemberAna(lAttListIdx);
				UtilityCodingToUI(eventArgs.Row, oMem.Coding);
				fpLevInfo.Focus();
			}
			else {
				// UIToAttLevInfo reads the level values using the old coding's grid layout and
				// only then stores the new coding from the combo. LevInfoToUI then redraws the
				// grid for the new coding.
				UIToAttLevInfo(eventArgs.Row);
				LevInfoToUI(eventArgs.Row);
			}
		}

		private void fpAttInfo_LeaveCell(System.Object eventSender, FarPoint.Win.Spread.LeaveCellEventArgs eventArgs)
		{
			// Moving between columns of the same row commits nothing; only a row change commits
			// the old row and shows the new one.
			if (eventArgs.Row != eventArgs.NewRow) {
				if (!VerifyAttLevInfoUI(eventArgs.Row)) {
					fpLevInfo.Focus();
					// Cancelling keeps the attribute grid on the invalid row, so its level values
					// cannot be left unsaved.
					eventArgs.Cancel = true;
				}
				else {
					UIToAttLevInfo(eventArgs.Row);
					LevInfoToUI(eventArgs.NewRow);
				}
			}
		}

		private void fpLevInfo_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Delete outside edit mode clears the selected block. For example, selecting rows 2 to
			// 4 across both columns of a linear attribute clears only the Value cells, because the
			// Level cells are locked.
			if (fpLevInfo.EditMode == false && e.KeyCode == System.Windows.Forms.Keys.Delete) {
				bool bRows = FarPointExtensions.GetSelectedRows(fpLevInfo_Sheet1, out int lRow, out int lRowCount);
				bool bCols = FarPointExtensions.GetSelectedColumns(fpLevInfo_Sheet1, out int lCol, out int lColCount);

				if (bRows && bCols) {
					for (int r = lRow; r < lRow + lRowCount; r++) {
						for (int c = lCol; c < lCol + lColCount; c++) {
							FarPoint.Win.Spread.Cell cell = fpLevInfo_Sheet1.Cells[r, c];

							if (!cell.Locked) {
								cell.Value = "";
							}
						}
					}
					// Set only when a block was selected, so a Delete with no selection passes on
					// to the grid.
					e.Handled = true;
				}
			}
		}

		private void AdvHbEstimationSettingsToUI(CAcbcHbSettings oSettings)
		{
			txtPriorDegreesOfFreedom.TextAsLong = oSettings.PriorDegreesOfFreedom;

			// Prior variance is the only HB field here that accepts decimals; Verify checks it
			// against 0.1 to 999.
			txtPriorVariance.AllowDecimal = true;
			txtPriorVariance.TextAsDouble = oSettings.PriorVariance;

			txtRandomStartingSeed.TextAsLong = oSettings.RandomStartingSeed;

			HbGraphToUI(oSettings.GraphOption);
		}

		private void AttInfoTabToUI()
		{
			CAttListMemberAna oMem = null;

			// Each row's combo is set from the stored coding, which DiscoverAttributes guarantees
			// exists for every row.
			for (int r = 0; r < fpAttInfo_Sheet1.RowCount; r++) {
				oMem = GetAttListMemberAna((int)m_oAttListIndexInRowOrder[r]);

                UtilityCodingToUI(r, oMem.Coding);
            }

			txtUnavailablePartWorthValue.TextAsDouble = m_oExerciseAna.AttListAnaManager.UnavailPartWorthValue;
			// The level grid is drawn for the active attribute row, if there is one.
			if (fpAttInfo_Sheet1.ActiveCell != null) {
				if (fpAttInfo_Sheet1.ActiveCell.Row.Index >= 0) {
					LevInfoToUI(fpAttInfo_Sheet1.ActiveCell.Row.Index);
				}
			}

			chkUseConstraints.Checked = m_oExerciseAna.AttListAnaManager.UseConstraints;
			// Setting Checked to its current value raises no CheckStateChanged, so the handler is
			// called directly to bring the edit button and status label into line.
			chkUseConstraints_CheckStateChanged(chkUseConstraints, new System.EventArgs());
			UpdateConstraintStatus();

			if (m_bAllowInteractions) {
				chkUseInteractions.Checked = m_oExerciseAna.AttListAnaManager.UseInteractions;
				chkUseInteractions_CheckStateChanged(chkUseInteractions, new System.EventArgs());
				UpdateInteractionStatus();
			}
		}

		private void HbEstimationSettingsToUI(CAcbcHbSettings oSettings)
		{
			txtBurnInIters.TextAsLong = oSettings.NumBurnInIters;

			txtNumDraws.TextAsLong = oSettings.NumDraws;

			chkSaveRandomDraws.Checked = oSettings.SaveRandomDraws;

			txtSkipFactorDraws.TextAsLong = oSettings.SkipFactorDraws;

			// The handler is called directly so the skip-factor controls follow the check box even
			// when Checked did not change.
			m_bIgnoreEvents = false;
			chkSaveRandomDraws_CheckStateChanged(chkSaveRandomDraws, new System.EventArgs());
			m_bIgnoreEvents = true;

			txtSkipFactorLogFile.TextAsLong = oSettings.SkipFactorLogFile;

			chkOttersMethod.Checked = oSettings.OttersMethod;
		}

		private void DiscoverAttributes()
		{
			int lAttListIdx = 0;
			CAttListMemberAna oMem = null;
			CPredefinedList oList = null;
			// Attributes come from the parent list of the exercise's attribute list, in list
			// order; when that list is not found, the dialog has no attribute rows.
			CListManager oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");

			oList = oListManager.GetParentListByName(m_oExercise.AttributeListManager.AttributeListName);

			m_oAttNamesInRowOrder = new System.Collections.Generic.List<string>();
			m_oAttListIndexInRowOrder = new CLongArray();
			m_lSummedPricingRow = -1;
			m_lSummedPricingAttListIndex = -1;

			if (oList != null) {
				for (int i = 0; i < oList.Count; i++) {
					// Only entries that are attributes get a row. For example, if list entries 1
					// and 3 are not attributes, rows 0, 1 and 2 map to list indexes 0, 2 and 4.
					if (m_oExercise.AttributeListManager.IsAttribute(i)) {
						m_oAttNamesInRowOrder.Add(oList[i].Label);
						m_oAttListIndexInRowOrder.Add(i);

						if (m_oExercise.AttributeListManager.Attributes[i].AttributeType == EAttributeType.Enum.SUMMED_PRICE) {
							// If more than one attribute is a summed price, the last one found is
							// the one treated specially.
							m_lSummedPricingRow = m_oAttNamesInRowOrder.Count - 1;
							m_lSummedPricingAttListIndex = i;
						}
					}
				}
			}

			for (int i = 0; i < m_oAttListIndexInRowOrder.Count; i++) {
				lAttListIdx = (int)m_oAttListIndexInRowOrder[i];
				oMem = m_oExerciseAna.AttListAnaManager.AttListMemberAna.GetByAttributeListIndex(lAttListIdx);
				// Every row gets an analysis member, because the rest of the form dereferences
				// GetAttListMemberAna without a null check. New members default to part-worth, or
				// to linear for the summed price.
				if (oMem == null) {
					oMem = new CAttListMemberAna();

					oMem.AttributeListIndex = lAttListIdx;
					oMem.Coding = EUtilityCodingMethod.Enum.PART_WORTH;

					if (lAttListIdx == m_lSummedPricingAttListIndex) {
						oMem.Coding = EUtilityCodingMethod.Enum.LINEAR;
					}

					m_oExerciseAna.AttListAnaManager.AttListMemberAna.Add(oMem);
				}
			}
		}

		private CAttListMemberAna GetAttListMemberAna(int lAttListIndex)
		{
			CAttListMemberAna oMem = m_oExerciseAna.AttListAnaManager.AttListMemberAna.GetByAttributeListIndex(lAttListIndex);
			return oMem;
		}

		/// <summary>
		/// Counts attributes that have constraints, not the constraints themselves. The summed
		/// price counts once if its price constraint is set; every other attribute counts once if
		/// it has any level constraint.
		/// </summary>
		private int GetNumConstraints()
		{
			int lAttListIdx = 0;
			CAttListMemberAna oMem = null;
			int lResult = 0;

			for (int i = 0; i < m_oAttListIndexInRowOrder.Count; i++) {
				lAttListIdx = (int)m_oAttListIndexInRowOrder[i];
				oMem = GetAttListMemberAna(lAttListIdx);

				if (lAttListIdx == m_lSummedPricingAttListIndex) {
					if (oMem.PriceConstraint != EPriceConstraint.Enum.NONE) {
						lResult += 1;
					}
				}
				else {
					if (oMem.LevelConstraints.Count > 0) {
						lResult += 1;
					}
				}
			}

			return lResult;
		}

		private void AllowEditColumn(FarPoint.Win.Spread.SheetView oSh, int iColumn, bool bAllowEdit)
		{
		}

		private void InitAttInfoTab()
		{
			fpAttInfo_Sheet1.RowCount = m_oAttNamesInRowOrder.Count;
			fpAttInfo_Sheet1.ColumnCount = 2;
			fpAttInfo.ClipboardOptions = FarPoint.Win.Spread.ClipboardOptions.NoHeaders;
			fpAttInfo.ScrollBarTrackPolicy = FarPoint.Win.Spread.ScrollBarTrackPolicy.Both;
			fpAttInfo.TextTipPolicy = FarPoint.Win.Spread.TextTipPolicy.Floating;
			fpAttInfo.TextTipDelay = 0;
			fpAttInfo.SelectionBlockOptions = FarPoint.Win.Spread.SelectionBlockOptions.None;
			fpAttInfo_Sheet1.LockBackColor = System.Drawing.SystemColors.Control;
			fpAttInfo_Sheet1.AllowTableCorner = false;

			FarPoint.Win.Spread.InputMap im = fpAttInfo.GetInputMap(FarPoint.Win.Spread.InputMapMode.WhenFocused);
			// The Return key moves to the next row, both when the grid has focus and when one of
			// its child editors has it.
			im.Put(new Keystroke(System.Windows.Forms.Keys.Return, Keys.None), FarPoint.Win.Spread.SpreadActions.MoveToNextRow);

			im = fpAttInfo.GetInputMap(FarPoint.Win.Spread.InputMapMode.WhenAncestorOfFocused);
			im.Put(new Keystroke(System.Windows.Forms.Keys.Return, Keys.None), FarPoint.Win.Spread.SpreadActions.MoveToNextRow);

			fpAttInfo_Sheet1.Columns[0].Label = "Attribute";
			fpAttInfo_Sheet1.Columns[0].Width = 150;

			for (int r = 0; r < fpAttInfo_Sheet1.RowCount; r++) {
				fpAttInfo_Sheet1.SetText(r, 0, m_oAttNamesInRowOrder[r]);
			}

			// The name column is locked and the sheet protected, so only the coding column can be
			// edited.
			fpAttInfo_Sheet1.Columns[0].Locked = true;
			fpAttInfo_Sheet1.Protect = true;

			fpAttInfo_Sheet1.Columns[1].Label = "Coding";
			fpAttInfo_Sheet1.Columns[1].Width = 150;

			ComboBoxCellType oCbo1 = new ComboBoxCellType();

			oCbo1.Items = new string[] {
				"Part-worth",
				"Linear",
				"Excluded"
			};
			// The cell value becomes the chosen item's index, which UIToUtilityCoding parses and
			// UtilityCodingToUI writes back.
			oCbo1.EditorValue = EditorValue.Index;

			fpAttInfo_Sheet1.Columns[1].CellType = oCbo1;
			if (m_lSummedPricingRow != -1) {
				ComboBoxCellType oCbo2 = new ComboBoxCellType();

				oCbo2.Items = new string[] {
					"Linear",
					"Log-Linear",
					"Piecewise",
					"Excluded"};
				oCbo2.EditorValue = EditorValue.Index;

				// The summed price row gets its own combo, so index 0 means Linear there but
				// Part-worth on every other row.
				fpAttInfo_Sheet1.Cells[m_lSummedPricingRow, 1].CellType = oCbo2;
			}

			// The level grid starts empty; LevInfoToUI sets its rows and columns for whichever
			// attribute is active.
			fpLevInfo_Sheet1.RowCount = 0;
			fpLevInfo_Sheet1.ColumnCount = 0;

			fpLevInfo.ClipboardOptions = FarPoint.Win.Spread.ClipboardOptions.NoHeaders;
			fpLevInfo.ScrollBarTrackPolicy = FarPoint.Win.Spread.ScrollBarTrackPolicy.Both;
			fpLevInfo.EditModeReplace = true;
			fpLevInfo.TextTipPolicy = FarPoint.Win.Spread.TextTipPolicy.Floating;
			fpLevInfo.TextTipDelay = 0;
			fpLevInfo_Sheet1.LockBackColor = System.Drawing.SystemColors.Control;
			fpLevInfo_Sheet1.AllowTableCorner = false;
			fpLevInfo_Sheet1.SelectionPolicy = FarPoint.Win.Spread.Model.SelectionPolicy.Range;

			im = fpLevInfo.GetInputMap(FarPoint.Win.Spread.InputMapMode.WhenFocused);
			im.Put(new Keystroke(System.Windows.Forms.Keys.Return, Keys.None), FarPoint.Win.Spread.SpreadActions.MoveToNextRow);

			im = fpLevInfo.GetInputMap(FarPoint.Win.Spread.InputMapMode.WhenAncestorOfFocused);
			im.Put(new Keystroke(System.Windows.Forms.Keys.Return, Keys.None), FarPoint.Win.Spread.SpreadActions.MoveToNextRow);


			cboMissingLevels.Items.Add("Inferior to Included Levels");
			cboMissingLevels.Items.Add("Unavailable (Zero Probability of Choice)");
			// Three choices here, while the monotone regression combo offers only the first two;
			// index 2 maps to MISSING.
			cboMissingLevels.Items.Add("Missing at Random (Imputed from Population Information)");

			txtUnavailablePartWorthValue.AllowDecimal = true;
			txtUnavailablePartWorthValue.AllowNegative = true;

			//: If it's HB ACBC, we do allow them to specify interactions
			if (m_enumSettingsType == EAnalysisSettings.Enum.ACBC_HB) {
				// Interactions are allowed only for HB analyses.
				m_bAllowInteractions = true;
			}

			if (m_bAllowInteractions == false) {
				chkUseInteractions.Visible = false;
				cmdEditInteractions.Visible = false;
				lblInteractionsStatus.Visible = false;
				// Shrinks the group box to end at the top of the hidden interaction row, so no
				// blank band is left behind.
				this.fraOtherAttSettings.ClientSize = new System.Drawing.Size(this.fraOtherAttSettings.ClientSize.Width, this.cmdEditInteractions.Top);
			}
		}

		private void InitQuestionList()
		{
			int lIdx = 0;
			List<string> oNames = GlobalMethods.GetAllExportSymbolNames();
			string stRespNumVar = m_oExerciseAna.RespNumVar;

			// Locates the stored respondent-number variable among the current export symbols by
			// exact, case-sensitive match.
			lIdx = oNames.FindIndex(x => x.Equals(stRespNumVar));

			cboQuestions.Items.AddRange(oNames.ToArray());

			// A variable that has disappeared resets the numbering to Internal, with a warning
			// that names the old variable.
			if (lIdx == -1 && optOther.Checked) {
				MessageBox.Show("The 'Other' Respondent Numbering Variable no longer exists.  At one time a variable named '" + stRespNumVar + "' was used.  The Respondent Numbering will be reset to 'Internal Interview Numbers'.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				optInternal.Checked = true;
			}

			// With no variable stored, the first symbol is preselected. With no symbols at all,
			// Other cannot be picked.
			if (cboQuestions.Items.Count > 0) {
				if (lIdx == -1) {
					cboQuestions.SelectedIndex = 0;
				}
				else {
					cboQuestions.SelectedIndex = lIdx;
				}
			}
			else {
				optOther.Enabled = false;
			}
		}

		private void HbGraphToUI(EHbGraphOption.Enum enumOption)
		{
			// Any option other than POP_AVG shows as the exponential moving average choice.
			if (enumOption == EHbGraphOption.Enum.POP_AVG) {
				optGraphPopAvg.Checked = true;
				return;
			}
			optGraphPopExpMovingAvg.Checked = true;
		}

		private void LevInfoToUI(int lAttRow)
		{
			int lAttListIdx = 0;
            CListManager oListManager = null;
			IList oList = null;
			CPredefinedList oParentList = null;
			string strListName = "";

			// The coding shown in the combo, not the stored one, decides the layout; an excluded
			// attribute shows an empty grid.
			if (UIToUtilityCoding(lAttRow) == EUtilityCodingMethod.Enum.EXCLUDED) {
				LevInfoNoUI();
				return;
			}

			lAttListIdx = (int)m_oAttListIndexInRowOrder[lAttRow];

			if (lAttRow == m_lSummedPricingRow) {
				LevInfoPriceUI(lAttListIdx);
				return;
			}

			strListName = m_oExercise.AttributeListManager.Attributes[lAttListIdx].LevelListName;
			oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
			oList = oListManager.GetListByName(strListName);

			if (oList != null) {
				oParentList = oListManager.GetParentListByName(strListName);
				if (oParentList != null) {
					// The levels always come from the parent list. A predefined level list hides
					// the missing-level controls; any other list type is treated as constructed
					// and shows them (for HB only).
					if (oList.ListType == EListType.Enum.PREDEFINED) {
						LevInfoListUI(lAttListIdx, false, oParentList);
					}
					else {
						LevInfoListUI(lAttListIdx, true, oParentList);
					}
				}
				else {
					LevInfoNoUI();
				}
			}
			else {
				LevInfoNoUI();
			}
		}

		private void LevInfoListUI(int lAttListIdx, bool bCList, CPredefinedList oPList)
		{
			bool bAllowLinear = false;
			CAttListMemberAna oMem = null;
			int i = 0;
			FarPoint.Win.Spread.Cell oCell = null;

			m_bIgnoreEvents = true;

			VisibleLevInfoCListControls(bCList);

			fpLevInfo.SuspendLayout();

			oMem = GetAttListMemberAna(lAttListIdx);

			// Only a linear attribute gets the editable Value column next to its locked level
			// labels.
			bAllowLinear = oMem.Coding == EUtilityCodingMethod.Enum.LINEAR;

			if (!bAllowLinear) {
				SetMaxLevCols(1);
				fpLevInfo_Sheet1.Columns[0].Label = "Level";
			}
			else {
				SetMaxLevCols(2);
				fpLevInfo_Sheet1.Columns[0].Label = "Level";
				fpLevInfo_Sheet1.Columns[1].Label = "Value";
				fpLevInfo_Sheet1.Columns[1].HorizontalAlignment = FarPoint.Win.Spread.CellHorizontalAlignment.Left;
				// Values are fitted to the level count: missing ones get 1-based ordinals and
				// extras are cut off. For example, 3 stored values for 5 levels become those 3
				// plus 4 and 5. This changes the member itself even if the dialog is later
				// cancelled.
				if (oMem.Values.Count < oPList.Count) {
					for (i = oMem.Values.Count; i < oPList.Count; i++) {
						oMem.Values.Add(i + 1);
					}
				}
				else if (oMem.Values.Count > oPList.Count) {
					oMem.Values.SetSize(oPList.Count);
				}
			}

			fpLevInfo_Sheet1.RowCount = (int)oPList.Count;
			for (i = 0; i < oPList.Count; i++) {
				oCell = fpLevInfo_Sheet1.Cells[i, 0];
				oCell.Locked = true;
				oCell.Value = oPList[i].Label;

				if (bAllowLinear) {
					oCell = fpLevInfo_Sheet1.Cells[i, 1];
					oCell.Locked = false;
					oCell.Value = GlobalMethods.DoubleToString(oMem.Values[i]);
				}
			}

			if (bCList) {
				// Only constructed lists load their missing-level setting into the combo.
				cboMissingLevels.SelectedIndex = MissingLevelsToListIndex(oMem.MissingLevels);
			}

			fpLevInfo.ResumeLayout();
			m_bIgnoreEvents = false;
		}

		private void LevInfoNoUI()
		{
			VisibleLevInfoCListControls(false);

			fpLevInfo_Sheet1.RowCount = 0;
			SetMaxLevCols(0);
		}

		private void LevInfoPriceUI(int lAttListIdx)
		{
			const int lPriceColumn = 0;
			CAttListMemberAna oMem = null;
			FarPoint.Win.Spread.Cell oCell = null;

			m_bIgnoreEvents = true;

			VisibleLevInfoCListControls(false);

			fpLevInfo.SuspendLayout();
			SetMaxLevCols(1);

			fpLevInfo_Sheet1.Columns[lPriceColumn].Label = "Price Values";
			fpLevInfo_Sheet1.Columns[lPriceColumn].HorizontalAlignment = FarPoint.Win.Spread.CellHorizontalAlignment.Left;
			// The price grid always has 12 editable rows, so at most 12 price points can be shown
			// and written back; rows past the stored values are blank.
			fpLevInfo_Sheet1.RowCount = 12;

			oMem = GetAttListMemberAna(lAttListIdx);

			for (int r = 0; r < fpLevInfo_Sheet1.RowCount; r++) {
				oCell = fpLevInfo_Sheet1.Cells[r, lPriceColumn];
				oCell.Locked = false;
				if (r < oMem.Values.Count) {
					oCell.Value = GlobalMethods.DoubleToString(oMem.Values[r]);
				}
				else {
					oCell.Value = "";
				}
			}

			fpLevInfo.ResumeLayout();
			m_bIgnoreEvents = false;
		}

		private EMissingLevels.Enum ListIndexToMissingLevels(int lValue)
		{
			EMissingLevels.Enum enumResult = EMissingLevels.Enum.UNDEFINED;

            // Reverse of MissingLevelsToListIndex. Any index outside 0 to 2, including -1 for no
            // selection, maps to INFERIOR.
            switch (lValue)
            {
                case 0:
                    enumResult = EMissingLevels.Enum.INFERIOR;
                    break;
                case 1:
                    enumResult = EMissingLevels.Enum.UNAVAILABLE;
                    break;
                case 2:
                    enumResult = EMissingLevels.Enum.MISSING;
                    break;
                default:
                    enumResult = EMissingLevels.Enum.INFERIOR;
                    break;
            }

            return enumResult;
		}

        private int MissingLevelsToListIndex(EMissingLevels.Enum enumValue)
		{
			int lResult = 0;

            // INFERIOR and any other value not listed map to index 0.
            switch (enumValue)
            {
                case EMissingLevels.Enum.UNAVAILABLE:
                    lResult = 1;
                    break;
                case EMissingLevels.Enum.MISSING:
                    lResult = 2;
                    break;
            }

            return lResult;
		}

		private void MonoRegEstimationSettingsToUI(CAcbcMonoRegSettings oSettings)
		{
			// Setting SelectedIndex raises cboMonoRegMissingLevels_SelectedIndexChanged, which
			// shows the field matching the chosen option.
			cboMonoRegMissingLevels.SelectedIndex = MissingLevelsToListIndex(oSettings.MissingLevels);

			txtExtrapolationPercentage.Text = oSettings.InferiorExtrapolationPct.ToString();

			txtMonoRegUnavailablePartWorthValue.TextAsDouble = oSettings.UnavailPartWorthValue;

			if (oSettings.FitCriterion == EMonoRegFitCriterion.Enum.LINEAR_THETA)
				optLinearTheta.Checked = true;
			else
				optQuadraticTheta.Checked = true;
		}

        private void RefreshRespondentFilterStatus()
        {
            // An empty filter reads as all respondents; the tooltip spells out the filter logic.
            lblRespondentFilterStatus.Text = (m_oExerciseAna.RespFilter.Count == 0) ? "All Respondents" : "Filtered";
            
            string stTooltip = FilterManager.FilterLogicToUserFriendly(m_oExerciseAna.RespFilter);
            ToolTipMain.SetToolTip(lblRespondentFilterStatus, stTooltip);
        }

		private void RemoveHbTabs()
		{
			tabSettings.TabPages.RemoveByKey(m_strHbEstimationSettingsTab);
			tabSettings.TabPages.RemoveByKey(m_strAdvHbEstimationSettingsTab);
		}

		private void RemoveMonoRegTabs()
		{
			tabSettings.TabPages.RemoveByKey(m_strMonoRegEstimationSettingsTab);
		}

		private void RespNumberingToUI()
		{
            ERespondentNumbering.Enum enumRespNumbering = m_oExerciseAna.RespNumbering;

            // Values other than the three listed leave the radio buttons as they are.
            switch (enumRespNumbering)
            {
                case ERespondentNumbering.Enum.INTERNAL:
                    optInternal.Checked = true;
                    break;
                case ERespondentNumbering.Enum.OTHER:
                    optOther.Checked = true;
                    break;
                case ERespondentNumbering.Enum.SEQUENTIAL:
                    optSequential.Checked = true;
                    break;
            }
		}

		private void RestoreLevColWidths()
		{
			if (fpLevInfo_Sheet1.ColumnCount >= 1) {
				fpLevInfo_Sheet1.Columns[0].Width = m_fCol1Width;
			}

			// The second width is touched only when exactly two columns exist, which is the most
			// this grid is given.
			if (fpLevInfo_Sheet1.ColumnCount == 2) {
				fpLevInfo_Sheet1.Columns[1].Width = m_fCol2Width;
			}
		}

		private void Save()
		{
			UIToRespNumbering();

			// Level edits reach the member only on a row change or a coding change, so the active
			// row is committed here before anything else.
			if (fpAttInfo_Sheet1.ActiveCell != null) {
                UIToAttLevInfo(fpAttInfo_Sheet1.ActiveCell.Row.Index);
			}
			
            m_oExerciseAna.AttListAnaManager.UseConstraints = chkUseConstraints.Checked;

			if (m_bAllowInteractions) {
				m_oExerciseAna.AttListAnaManager.UseInteractions = chkUseInteractions.Checked;
			}

			UIToTaskFilter();

            if (m_enumSettingsType == EAnalysisSettings.Enum.ACBC_HB)
            {
                m_oExerciseAna.AcbcHbSettings.NumBurnInIters.Value = txtBurnInIters.TextAsLong;
                m_oExerciseAna.AcbcHbSettings.NumDraws.Value = txtNumDraws.TextAsLong;
                m_oExerciseAna.AcbcHbSettings.SaveRandomDraws.Value = chkSaveRandomDraws.Checked;

                // Reads the setting assigned just above, so the skip factor is stored only when
                // draws are saved, matching the check in Verify.
                if (m_oExerciseAna.AcbcHbSettings.SaveRandomDraws)
                {
                    m_oExerciseAna.AcbcHbSettings.SkipFactorDraws.Value = txtSkipFactorDraws.TextAsLong;
                }

                m_oExerciseAna.AcbcHbSettings.SkipFactorLogFile.Value = txtSkipFactorLogFile.TextAsLong;
                m_oExerciseAna.AcbcHbSettings.OttersMethod.Value = chkOttersMethod.Checked;

                m_oExerciseAna.AcbcHbSettings.PriorDegreesOfFreedom.Value = txtPriorDegreesOfFreedom.TextAsLong;
                m_oExerciseAna.AcbcHbSettings.PriorVariance.Value = txtPriorVariance.TextAsDouble;
                m_oExerciseAna.AcbcHbSettings.RandomStartingSeed.Value = txtRandomStartingSeed.TextAsLong;

                UIToHbGraph();
            }
			else if (m_enumSettingsType == EAnalysisSettings.Enum.ACBC_MONOREG) {
				// Mono-regression settings are written straight into the analysis's own settings
				// object.
				UIToMonoRegEstimationSettings(m_oExerciseAna.AcbcMonoRegSettings);
			}
		}

		private void SaveLevColWidths()
		{
			if (fpLevInfo_Sheet1.ColumnCount >= 1) {
				m_fCol1Width = fpLevInfo_Sheet1.Columns[0].Width;
			}

			if (fpLevInfo_Sheet1.ColumnCount == 2) {
				m_fCol2Width = fpLevInfo_Sheet1.Columns[1].Width;
			}
		}

		private void SetMaxLevCols(int lMaxCols)
		{
			// Widths are captured before ColumnCount changes, because removed columns take their
			// widths with them. For example, going from linear (2 columns) to part-worth (1
			// column) keeps the first width and remembers the second for later.
			SaveLevColWidths();

			fpLevInfo_Sheet1.ColumnCount = lMaxCols;

			RestoreLevColWidths();
		}

		private void TaskFilterToUI()
		{
			CCheckTreeViewNode oNode = null;
			CCheckTreeViewNode oChildNode = null;
			ArrayList oNodes = new ArrayList();
			ArrayList oChildNodes = new ArrayList();

			oNode = new CCheckTreeViewNode();
			// The tree has three roots in a fixed order (BYO, screener, tournament), which
			// UIToTaskFilter reads back by position 0, 1 and 2.
			oNode.Name = "BYO";
			oNode.Checked = m_oExerciseAna.IncludeByo;

			for (int i = 0; i < m_oAttNamesInRowOrder.Count; i++) {
				// The summed price attribute gets no BYO child node, and UIToTaskFilter skips the
				// same row.
				if (i != m_lSummedPricingRow) {
					oChildNode = new CCheckTreeViewNode();
					oChildNode.Name = (string)m_oAttNamesInRowOrder[i];

					// Attributes listed in ByoExcludedAtts start unchecked.
					if (m_oExerciseAna.ByoExcludedAtts.Exists(m_oAttListIndexInRowOrder[i])) {
						oChildNode.Checked = false;
					}

					oChildNodes.Add(oChildNode);
				}
			}

			oNode.Children = oChildNodes;
			oNode.Expanded = true;
			oNodes.Add(oNode);

            oNode = new CCheckTreeViewNode();
            oNode.Name = "Screener Section";
			oNode.Checked = m_oExerciseAna.IncludeScreener;
			oNodes.Add(oNode);

            oNode = new CCheckTreeViewNode();
            oNode.Name = "Choice Task Tournament Section";
			oNode.Checked = m_oExerciseAna.IncludeTournament;
			oNodes.Add(oNode);

			ctlTaskFilter.SetCheckTreeViewNodes(oNodes);
		}

		private void UIToHbGraph()
		{
			if (optGraphPopAvg.Checked) {
				m_oExerciseAna.AcbcHbSettings.GraphOption = EHbGraphOption.Enum.POP_AVG;
			}
			else {
				m_oExerciseAna.AcbcHbSettings.GraphOption = EHbGraphOption.Enum.POP_EXP_MOVING_AVG;
			}
		}

		private void UIToAttLevInfo(int lAttRow)
		{
			string strCellValue = "";
			int lAttListIdx = (int)m_oAttListIndexInRowOrder.GetItem(lAttRow);
			CAttListMemberAna oMem = GetAttListMemberAna(lAttListIdx);

			if (lAttRow == m_lSummedPricingRow) {
				switch (oMem.Coding) {
					case EUtilityCodingMethod.Enum.LINEAR:
					case EUtilityCodingMethod.Enum.LOG_LINEAR:
					case EUtilityCodingMethod.Enum.PIECEWISE:
						oMem.Values.RemoveAll();
						for (int i = 0; i < fpLevInfo_Sheet1.RowCount; i++) {
							// Price values are read down column 0 until the first blank cell;
							// VerifyAttLevInfoUI has already ruled out values after a gap.
							strCellValue = FarPointExtensions.GetCellValue(fpLevInfo_Sheet1, i, 0, true);
							if (strCellValue == "")
								break;
							oMem.Values.Add(GlobalMethods.StringToDouble(strCellValue));
						}
						break;
				}
			}
			else if (oMem.Coding == EUtilityCodingMethod.Enum.LINEAR) {
				// For a linear attribute every level row is read from the Value column, so Values
				// ends up with one entry per level.
				oMem.Values.RemoveAll();
				for (int i = 0; i < fpLevInfo_Sheet1.RowCount; i++) {
					strCellValue = FarPointExtensions.GetCellValue(fpLevInfo_Sheet1, i, 1, true);
					oMem.Values.Add(GlobalMethods.StringToDouble(strCellValue));
				}
			}

			// The coding is stored only after the values are read, because the value reading above
			// depends on the old coding's grid layout.
			oMem.Coding = UIToUtilityCoding(lAttRow);

			if (m_bEditingCLevList) {
				oMem.MissingLevels = ListIndexToMissingLevels(cboMissingLevels.SelectedIndex);
				// The unavailable part-worth value lives on the manager, not the attribute, so it
				// is shared by all attributes, as the "(shared setting)" label says.
				m_oExerciseAna.AttListAnaManager.UnavailPartWorthValue = txtUnavailablePartWorthValue.TextAsDouble;
			}
		}

		private void UIToMonoRegEstimationSettings(CAcbcMonoRegSettings oSettings)
		{
			oSettings.MissingLevels = ListIndexToMissingLevels(cboMonoRegMissingLevels.SelectedIndex);

			// Only the field that belongs to the chosen option is stored; the other keeps its
			// previous value.
			switch (oSettings.MissingLevels)
			{
				case EMissingLevels.Enum.INFERIOR:
					oSettings.InferiorExtrapolationPct = txtExtrapolationPercentage.TextAsLong;
					break;
				case EMissingLevels.Enum.UNAVAILABLE:
					oSettings.UnavailPartWorthValue = txtMonoRegUnavailablePartWorthValue.TextAsDouble;
					break;
			}

			if (optLinearTheta.Checked) {
				oSettings.FitCriterion = EMonoRegFitCriterion.Enum.LINEAR_THETA;
			}
			else {
				oSettings.FitCriterion = EMonoRegFitCriterion.Enum.QUADRATIC_THETA;
			}
		}

		private void UIToRespNumbering()
		{
			if (optInternal.Checked) {
                m_oExerciseAna.RespNumbering = ERespondentNumbering.Enum.INTERNAL;
            }
			else if (optOther.Checked) {
                m_oExerciseAna.RespNumbering = ERespondentNumbering.Enum.OTHER;
				// The variable name is taken from the combo's text, so it is only stored when
				// Other is chosen.
				m_oExerciseAna.RespNumVar = cboQuestions.Text;
            }
			else if (optSequential.Checked) {
                m_oExerciseAna.RespNumbering = ERespondentNumbering.Enum.SEQUENTIAL;
            }
		}

		private void UIToTaskFilter()
		{
			int lIdx = 0;
			ArrayList oNodes = new ArrayList();
			ArrayList oChildNodes = null;

			ctlTaskFilter.GetCheckTreeViewNodes(oNodes);

			int i = 0;
			CCheckTreeViewNode oNode = (CCheckTreeViewNode)oNodes[i];
			m_oExerciseAna.IncludeByo = oNode.Checked;
			oChildNodes = oNode.Children;

			// The exclusion list is rebuilt from scratch only when the BYO node has children.
			if (oChildNodes != null) {
				m_oExerciseAna.ByoExcludedAtts.RemoveAll();
				lIdx = 0;
				for (i = 0; i < m_oAttListIndexInRowOrder.Count; i++) {
					if (i != m_lSummedPricingRow) {
						// lIdx counts child nodes separately from rows, so the k-th child matches
						// the k-th row that is not the summed price.
						oNode = (CCheckTreeViewNode)oChildNodes[lIdx];
						lIdx += 1;
						if (!oNode.Checked) {
							m_oExerciseAna.ByoExcludedAtts.Add(m_oAttListIndexInRowOrder[i]);
						}
					}
				}
			}

            i = 1;
			oNode = (CCheckTreeViewNode)oNodes[i];
			m_oExerciseAna.IncludeScreener = oNode.Checked;

            i++;
			oNode = (CCheckTreeViewNode)oNodes[i];
			m_oExerciseAna.IncludeTournament = oNode.Checked;
		}

		private EUtilityCodingMethod.Enum UIToUtilityCoding(int lAttRow)
		{
			EUtilityCodingMethod.Enum enumResult = EUtilityCodingMethod.Enum.UNDEFINED;
			int lValue = 0;

			// The coding cell holds the combo item index as text; how that index is read depends
			// on whether this is the summed price row.
			lValue = int.Parse(FarPointExtensions.GetCellValue(fpAttInfo_Sheet1, lAttRow, 1, true));

			if (lAttRow == m_lSummedPricingRow) {
				// For the summed price row: 0 is Linear, 1 Log-Linear, 2 Piecewise, 3 Excluded. An
				// index outside these returns UNDEFINED.
				switch (lValue) {
					case 0:
						enumResult = EUtilityCodingMethod.Enum.LINEAR;
						break;
					case 1:
						enumResult = EUtilityCodingMethod.Enum.LOG_LINEAR;
						break;
					case 2:
						enumResult = EUtilityCodingMethod.Enum.PIECEWISE;
						break;
					case 3:
						enumResult = EUtilityCodingMethod.Enum.EXCLUDED;
						break;
				}
			}
			else {
				// For every other row: 0 is Part-worth, 1 Linear, 2 Excluded.
				switch (lValue) {
					case 0:
						enumResult = EUtilityCodingMethod.Enum.PART_WORTH;
						break;
					case 1:
						enumResult = EUtilityCodingMethod.Enum.LINEAR;
						break;
					case 2:
						enumResult = EUtilityCodingMethod.Enum.EXCLUDED;
						break;
				}
			}

			return enumResult;
		}

		private void UpdateQuestionListStatus()
		{
			cboQuestions.Enabled = optOther.Checked;
		}

		private void UtilityCodingToUI(int lRow, EUtilityCodingMethod.Enum enumCoding)
		{
			int lIdx = 0;

            // Reverse of UIToUtilityCoding. A coding that is not valid for the row falls back to
            // index 0; for example, PART_WORTH on the summed price row shows as Linear.
            if (lRow == m_lSummedPricingRow)
            {
                lIdx = 0;
                switch (enumCoding)
                {
                    case EUtilityCodingMethod.Enum.LOG_LINEAR:
                        lIdx = 1;
                        break;
                    case EUtilityCodingMethod.Enum.PIECEWISE:
                        lIdx = 2;
                        break;
                    case EUtilityCodingMethod.Enum.EXCLUDED:
                        lIdx = 3;
                        break;
                }
            }
            else
            {
                lIdx = 0;
                switch (enumCoding)
                {
                    case EUtilityCodingMethod.Enum.LINEAR:
                        lIdx = 1;
                        break;
                    case EUtilityCodingMethod.Enum.EXCLUDED:
                        lIdx = 2;
                        break;
                }
            }

			fpAttInfo_Sheet1.Cells[lRow, 1].Value = lIdx;
		}

		private void UpdateConstraintStatus()
		{
			int lNumConstraints = GetNumConstraints();

			// Chooses the singular wording for exactly one attribute; zero and larger counts use
			// the plural.
			if (lNumConstraints == 1) {
				lblConstraintsStatus.Text = "There are constraints on 1 attribute.";
			}
			else {
				lblConstraintsStatus.Text = string.Format("There are constraints on {0} attributes.", lNumConstraints);
			}
		}

		private void UpdateInteractionStatus()
		{
			int lNumInteractions = m_oExerciseAna.AttListAnaManager.Interactions.Count;

			if (lNumInteractions == 1) {
				lblInteractionsStatus.Text = "There is 1 interaction.";
			}
			else {
				lblInteractionsStatus.Text = string.Format("There are {0} interactions.", lNumInteractions);
			}
		}

		private bool Verify()
		{
			int lIdx = 0;
			CAttListMemberAna oMem = null;

			// Checks run in order, and the first failure switches to the page that owns the field
			// and stops.
			if (fpAttInfo_Sheet1.ActiveCell != null) {
				if (!VerifyAttLevInfoUI(fpAttInfo_Sheet1.ActiveCell.Row.Index)) {
					tabSettings.SelectedTab = tabSettings.TabPages[m_strAttributeInfoTab];
					return false;
				}
			}

			if (m_bAllowInteractions && chkUseInteractions.Checked == true) {
				// A summed price coded piecewise may not be part of any interaction; the check
				// runs only while interactions are in use.
				lIdx = m_oExercise.AttributeListManager.Attributes.GetFirstIdxOfType(EAttributeType.Enum.SUMMED_PRICE);
				if (lIdx > -1) {
					oMem = GetAttListMemberAna(lIdx);
					if (oMem.Coding == EUtilityCodingMethod.Enum.PIECEWISE) {
						if (m_oExerciseAna.AttListAnaManager.Interactions.UsesAtt(lIdx)) {
							tabSettings.SelectedTab = tabSettings.TabPages[m_strAttributeInfoTab];
							cmdEditInteractions.Focus();
							MessageBox.Show("When the summed price attribute's coding is piecewise, it may not participate in an interaction.  Please review your interaction settings.", System.Windows.Forms.Application.ProductName, System.Windows.Forms.MessageBoxButtons.OK);
							return false;
						}
					}
				}
			}

            if (m_enumSettingsType == EAnalysisSettings.Enum.ACBC_HB)
            {
                // HB ranges: burn-in 0 to 999999, draws 1 to 100000, skip factor for draws 1 to
                // 100 (only when draws are saved), log skip factor 1 to 100000, prior degrees of
                // freedom 2 to 100000, prior variance 0.1 to 999, seed 0 to 32000.
                if (!txtBurnInIters.VerifyBetween(lblBurnInIters.Text, 0, 999999))
                {
                    tabSettings.SelectedTab = tabSettings.TabPages[m_strHbEstimationSettingsTab];
                    txtBurnInIters.Focus();
                    return false;
                }

                if (!txtNumDraws.VerifyBetween(lblNumDraws.Text, 1, 100000))
                {
                    tabSettings.SelectedTab = tabSettings.TabPages[m_strHbEstimationSettingsTab];
                    txtNumDraws.Focus();
                    return false;
                }

                if ((chkSaveRandomDraws.CheckState == CheckState.Checked) && !txtSkipFactorDraws.VerifyBetween(lblSkipFactorDraws.Text, 1, 100))
                {
                    tabSettings.SelectedTab = tabSettings.TabPages[m_strHbEstimationSettingsTab];
                    txtSkipFactorDraws.Focus();
                    return false;
                }

                if (!txtSkipFactorLogFile.VerifyBetween(lblSkipFactorLogFile.Text, 1, 100000))
                {
                    tabSettings.SelectedTab = tabSettings.TabPages[m_strHbEstimationSettingsTab];
                    txtSkipFactorLogFile.Focus();
                    return false;
                }

                if (!txtPriorDegreesOfFreedom.VerifyBetween(lblPriorDegreesOfFreedom.Text, 2, 100000))
                {
                    tabSettings.SelectedTab = tabSettings.TabPages[m_strAdvHbEstimationSettingsTab];
                    txtPriorDegreesOfFreedom.Focus();
                    return false;
                }

                if (!txtPriorVariance.VerifyBetween(lblPriorVariance.Text, 0.1, 999))
                {
                    tabSettings.SelectedTab = tabSettings.TabPages[m_strAdvHbEstimationSettingsTab];
                    txtPriorVariance.Focus();
                    return false;
                }

                if (!txtRandomStartingSeed.VerifyBetween(lblRandomStartingSeed.Text, 0, 32000))
                {
                    tabSettings.SelectedTab = tabSettings.TabPages[m_strAdvHbEstimationSettingsTab];
                    txtRandomStartingSeed.Focus();
                    return false;
                }
            }
			// For monotone regression, only the field visible for the chosen missing-level option
			// is checked.
			if (m_enumSettingsType == EAnalysisSettings.Enum.ACBC_MONOREG && (!VerifyMonoRegUI())) {
				tabSettings.SelectedTab = tabSettings.TabPages[m_strMonoRegEstimationSettingsTab];
				return false;
			}
			return true;
		}

		public bool VerifyAttLevInfoUI(int lAttRow)
		{
			bool bNoMore = false;
			double dPrice = 0;
			double dLastPrice = 0;
			string strValidationMessage = "";
			int lAttListIdx = (int)m_oAttListIndexInRowOrder[lAttRow];
			CAttListMemberAna oMem = GetAttListMemberAna(lAttListIdx);
			NumericValidator oValidator = new NumericValidator();

			oValidator.AllowDecimal = true;
			oValidator.AllowEmpty = false;
			oValidator.AllowNegative = true;
			oValidator.AllowScript = false;

			// The stored coding is used, not the combo, because the grid was drawn for the stored
			// coding when the row was shown.
			if (lAttRow == m_lSummedPricingRow) {
				if (oMem.Coding == EUtilityCodingMethod.Enum.LINEAR || oMem.Coding == EUtilityCodingMethod.Enum.LOG_LINEAR || oMem.Coding == EUtilityCodingMethod.Enum.PIECEWISE) {
					for (int i = 0; i < fpLevInfo_Sheet1.RowCount; i++) {
						strValidationMessage = FarPointExtensions.GetCellValue(fpLevInfo_Sheet1, i, 0, true);
						if (strValidationMessage == "") {
							// The first two price cells must be filled, because a price attribute
							// needs at least two points.
							if (i == 0 || i == 1) {
								fpLevInfo_Sheet1.SetActiveCell(i, 0);
								fpLevInfo.Focus();
								MessageBox.Show("Please enter at least two price values.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
								return false;
							}
							else {
								bNoMore = true;
							}
						}
						else if (bNoMore) {
							fpLevInfo_Sheet1.SetActiveCell(i, 0);
							fpLevInfo.Focus();
							MessageBox.Show("No empty spaces are allowed between price values.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							return false;
						}
						else {
							oValidator.Text = strValidationMessage;
							oValidator.Description = "Price Value";
							if (!oValidator.VerifyBetween(-999999999.0, 999999999.0)) {
								fpLevInfo_Sheet1.SetActiveCell(i, 0);
								fpLevInfo.Focus();
								MessageBox.Show(oValidator.LastError, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
								return false;
							}
							dPrice = GlobalMethods.StringToDouble(strValidationMessage);
							// Prices must strictly increase; 10 followed by 10 fails on the second
							// row.
							if (i > 0 && dPrice <= dLastPrice) {
								fpLevInfo_Sheet1.SetActiveCell(i, 0);
								fpLevInfo.Focus();
								MessageBox.Show("Each price value must be greater than the previous price value.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
								return false;
							}
							dLastPrice = dPrice;
						}
					}
				}
			}
			else if (oMem.Coding == EUtilityCodingMethod.Enum.LINEAR) {
				// For a linear attribute every level needs a numeric value; the validator does not
				// accept empty cells.
				for (int i = 0; i < fpLevInfo_Sheet1.RowCount; i++) {
					strValidationMessage = FarPointExtensions.GetCellValue(fpLevInfo_Sheet1, i, 1, true);
					oValidator.Text = strValidationMessage;
					oValidator.Description = "Level Value";
					if (!oValidator.VerifyBetween(-999999999.0, 999999999.0)) {
						fpLevInfo_Sheet1.SetActiveCell(i, 1);
						fpLevInfo.Focus();
						MessageBox.Show(oValidator.LastError, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
				}
			}

			if (m_bEditingCLevList) {
				oValidator.Text = txtUnavailablePartWorthValue.Text;
				oValidator.Description = lblUnavailablePartWorthValue.Text;
				// The shared unavailable part-worth value is checked only while its controls are
				// shown, within -999 to 999.
				if (!oValidator.VerifyBetween(-999, 999)) {
					txtUnavailablePartWorthValue.Focus();
					MessageBox.Show(oValidator.LastError, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return false;
				}
			}

			return true;
		}

		private bool VerifyMonoRegUI()
		{
			//There is nothing to verify for the missing levels drop-down.

			if (ListIndexToMissingLevels(cboMonoRegMissingLevels.SelectedIndex) == EMissingLevels.Enum.UNAVAILABLE) {
				// Only the field shown for the chosen option is checked: the unavailable value
				// within -999 to 999, or the extrapolation percentage within 0 to 1000.
				if (!txtMonoRegUnavailablePartWorthValue.VerifyBetween(lblMonoRegUnavailablePartWorthValue.Text, -999, 999)) {
					return false;
				}
			}

			if (ListIndexToMissingLevels(cboMonoRegMissingLevels.SelectedIndex) == EMissingLevels.Enum.INFERIOR) {
				if (!txtExtrapolationPercentage.VerifyBetween(lblExtrapolationPercentage.Text, 0, 1000)) {
					return false;
				}
			}

			return true;
		}

		private void VisibleLevInfoCListControls(bool bVisible)
		{
			//------------
			// this will ensure the controls on the form remain invisible
			// if some other condition has already hidden the controls
			//------------
			bVisible = bVisible && (m_enumSettingsType == EAnalysisSettings.Enum.ACBC_HB);

			// The flag follows the visibility, so hidden controls are neither saved nor validated.
			m_bEditingCLevList = bVisible;

			lblMissingLevels.Visible = bVisible;
			cboMissingLevels.Visible = bVisible;
			lblUnavailablePartWorthValue.Visible = bVisible;
			txtUnavailablePartWorthValue.Visible = bVisible;

			if (bVisible) {
				// When the constructed-list controls show, the level grid is cut to 257 pixels to
				// leave room for them; otherwise it matches the attribute grid's height.
				fpLevInfo.Height = 257;
			}
			else {
				fpLevInfo.Height = fpAttInfo.Height;
			}
		}

	}
}
