/*
 * A modal Windows Forms dialog edits the ACBC counts report settings held by an exercise analysis
 * object. The caller first sets ExerciseAna (and FilterManager if the filter button will be used),
 * then shows the dialog. On Load the stored values are copied into the controls: numbering radios,
 * question list, filter label, section checkboxes and the six missing-data combos. Pressing OK
 * runs Save, which copies the controls back into the same analysis object. The one change made
 * outside Save is an accepted respondent filter, which is written to the analysis object as soon
 * as the filter dialog returns OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

using BRASATEC.Forms;
using BRASATEC.Data;


namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// Modal settings dialog for the ACBC counts report; it loads its values from ExerciseAna on
	/// Load and writes them back only when OK is pressed.
	/// </summary>
	public class ACBCCountsReportSettingsForm : System.Windows.Forms.Form, IAnalysisSettingsUI
	{
		private CAcbcExercise m_oExercise;
		/// <summary>
		/// The one analysis object the dialog reads on Load and writes in Save and after an
		/// accepted filter; no separate copy of its settings is kept.
		/// </summary>
		private CAcbcExerciseAna m_oExerciseAna;

		// IAnalysisSettingsUI interface.
		System.Windows.Forms.DialogResult IAnalysisSettingsUI.DialogResult { get { return DialogResult; } }
		/// <summary>
		/// These explicit interface members forward to the Form versions, so code holding only an
		/// IAnalysisSettingsUI can still show the dialog modally and read its result.
		/// </summary>
		System.Windows.Forms.DialogResult IAnalysisSettingsUI.ShowDialog()	{ return ShowDialog(); }
		System.Windows.Forms.DialogResult IAnalysisSettingsUI.ShowDialog(System.Windows.Forms.IWin32Window owner) { return ShowDialog(owner); }
		/// <summary>
		/// The value must be a CAcbcExercise, or the cast throws.
		/// </summary>
		public IExercise Exercise { set { m_oExercise = (CAcbcExercise) value; } }
		/// <summary>
		/// Must be set to a CAcbcExerciseAna before the form loads, because Load reads its settings
		/// straight away.
		/// </summary>
		public IExerciseAna ExerciseAna { get { return m_oExerciseAna; } set { m_oExerciseAna = (CAcbcExerciseAna) value; } }
		/// <summary>
		/// Must be non-null before the Filter button is clicked, because Clone is called on it
		/// there; after an accepted filter it holds the manager the filter dialog returned.
		/// </summary>
		public CFilterManager FilterManager { get; set; }

		/// <summary>
		/// Designer container; Dispose releases it when it is not null.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupRespNumbering;
		private System.Windows.Forms.RadioButton rdInternalNumbering;
		private System.Windows.Forms.RadioButton rdOtherNumbering;
		private System.Windows.Forms.RadioButton rdSequentialNumbering;
		private System.Windows.Forms.ComboBox cbQuestions;
		private System.Windows.Forms.GroupBox groupIncludedSections;
		private System.Windows.Forms.CheckBox ckIncludeBYO;
		private System.Windows.Forms.CheckBox ckIncludeTournament;
		private System.Windows.Forms.CheckBox ckIncludeScreeners;
		private System.Windows.Forms.CheckBox ckIncludeMustHave;
		private System.Windows.Forms.GroupBox groupConstructedLists;
		private System.Windows.Forms.GroupBox groupBYO;
		private System.Windows.Forms.GroupBox groupTournament;
		private System.Windows.Forms.GroupBox groupMustHave;
		public System.Windows.Forms.Label lblByoPartiallyMissingLevs;
		public System.Windows.Forms.Label lblByoEntirelyMissingAtts;
		public System.Windows.Forms.Label lblMhUnaccEntirelyMissingAtts;
		public System.Windows.Forms.Label lblMhUnaccPartiallyMissingLevs;
		private System.Windows.Forms.ComboBox cbTournamentEntirelyMissingAtts;
		private System.Windows.Forms.ComboBox cbTournamentPartiallyMissingLevs;
		public System.Windows.Forms.Label lblTournamentEntirelyMissingAtts;
		public System.Windows.Forms.Label lblTournamentPartiallyMissingLevs;
		private System.Windows.Forms.ComboBox cbMhUnaccEntirelyMissingAtts;
		private System.Windows.Forms.ComboBox cbMhUnaccPartiallyMissingLevs;
		private System.Windows.Forms.ComboBox cbByoEntirelyMissingAtts;
		private System.Windows.Forms.ComboBox cbByoPartiallyMissingLevs;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btOK;
		private GroupBox fraRespsToInclude;
		private Button cmdRespondentFilter;
		private Label lblRespondentFilterStatus;


		/// <summary>
		/// Nothing here reads m_oExerciseAna, so ExerciseAna can be assigned at any point before
		/// the dialog is shown, as long as Load has not yet run.
		/// </summary>
		public ACBCCountsReportSettingsForm()
		{
			InitializeComponent();
			ClientSize = ClientSize; // Mono framed the form without the caption that Text adds after ControlBox = false
		}


		/// <summary>
		/// RespNumberingToUI must run before InitQuestionList, because InitQuestionList reads
		/// rdOtherNumbering.Checked to decide whether to warn and reset.
		/// </summary>
		private void ACBCCountsReportSettingsForm_Load(object sender, System.EventArgs e)
		{
			RespNumberingToUI();
			InitQuestionList();
			RefreshRespondentFilterStatus();

			// No CheckedChanged handlers are wired to these checkboxes, so copying the flags has
			// no side effects.
			ckIncludeBYO.Checked = m_oExerciseAna.AcbcCountsReportSettings.IncludeByo;
			ckIncludeMustHave.Checked = m_oExerciseAna.AcbcCountsReportSettings.IncludeMhUnacc;
			ckIncludeScreeners.Checked = m_oExerciseAna.AcbcCountsReportSettings.IncludeScreeners;
			ckIncludeTournament.Checked = m_oExerciseAna.AcbcCountsReportSettings.IncludeTournament;

			// The combo items must exist before MissingDataCodesToUI sets SelectedIndex, or that
			// assignment is out of range.
			InitMissingsZeroMissing(cbByoPartiallyMissingLevs);
			InitMissingsZeroMissing(cbByoEntirelyMissingAtts);
			InitMissingsMhUnacc(cbMhUnaccPartiallyMissingLevs);
			InitMissingsMhUnacc(cbMhUnaccEntirelyMissingAtts);
			InitMissingsZeroMissing(cbTournamentPartiallyMissingLevs);
			InitMissingsZeroMissing(cbTournamentEntirelyMissingAtts);

			MissingDataCodesToUI();
		}

		/// <summary>
		/// btOK has no DialogResult in the designer, so this handler must set it itself; as the
		/// AcceptButton, Enter also routes here.
		/// </summary>
		private void btOK_Click(System.Object sender, System.EventArgs e)
		{
			Save();
			// Setting DialogResult closes the modal dialog, so Save has to come first.
			DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		/// <summary>
		/// btCancel carries DialogResult.Cancel and is the CancelButton, so Escape or a click ends
		/// the dialog with Cancel and Save never runs.
		/// </summary>
		private void btCancel_Click(System.Object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// The filter dialog works on a registered clone of the name manager and a clone of
		/// FilterManager, so Cancel can leave the originals exactly as they were.
		/// </summary>
		private void cmdRespondentFilter_Click(object sender, System.EventArgs e)
		{
			// The listener is looked up by name and cast, which assumes the registered
			// "CNameManager" listener is a CNameManager.
			CNameManager oNameManager = (CNameManager) CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");

			// The original is unregistered so that the clone is the only "CNameManager" listener
			// while the filter dialog is open.
			oNameManager.Unregister();
			// oNameManager keeps the reference to the original so the cancel branch can register
			// it again.
			oNameManager.Clone().Register();

			RespondentFilterForm oFilterForm = new RespondentFilterForm();
			// The filter dialog edits a clone, so FilterManager is left untouched unless OK
			// replaces it.
			oFilterForm.FilterManager = FilterManager.Clone();
			// RespFilter is handed over without a Clone call here; on OK the dialog's RespFilter
			// is stored back.
			oFilterForm.RespFilter = m_oExerciseAna.RespFilter;

			oFilterForm.ShowDialog();
			if (System.Windows.Forms.DialogResult.OK == oFilterForm.DialogResult)
			{
				// On OK the clone stays registered and the cloned FilterManager replaces the old
				// one.
				FilterManager = oFilterForm.FilterManager;
				// This assignment comes before the refresh so the label reflects the new filter's
				// count.
				m_oExerciseAna.RespFilter = oFilterForm.RespFilter;
				RefreshRespondentFilterStatus();
			}
			else
			{
				// On cancel the clone is found by name and unregistered, and the original is
				// registered again.
				CGlobalVariables.Singleton.EventManager.GetListener("CNameManager").Unregister();
				oNameManager.Register();
			}
		}


		/// <summary>
		/// Switching radios fires CheckedChanged on both the one being cleared and the one being
		/// set, so UpdateQuestionListStatus can run twice; it only reads rdOtherNumbering, so the
		/// result is the same.
		/// </summary>
		private void rdInternalNumbering_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateQuestionListStatus();
		}

		private void rdSequentialNumbering_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateQuestionListStatus();
		}

		private void rdOtherNumbering_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateQuestionListStatus();
		}


		/// <summary>
		/// Item order is the index contract shared by MissingDataCodesToUI and
		/// UIToMissingDataCodes: 0 is ZERO and 1 is MISSING.
		/// </summary>
		private void InitMissingsZeroMissing(ComboBox cbMissing)
		{
			// The "0" item stands for ZERO, so a selection of index 0 is saved as ZERO.
			cbMissing.Items.Add("0");
			cbMissing.Items.Add("Missing");
		}

		/// <summary>
		/// Index 0 is UNACCEPTABLE, 1 is ACCEPTABLE and 2 is MISSING; both mapping methods depend
		/// on this order.
		/// </summary>
		private void InitMissingsMhUnacc(ComboBox cbMhUnacc)
		{
			cbMhUnacc.Items.Add("Unacceptable");
			cbMhUnacc.Items.Add("Acceptable");
			cbMhUnacc.Items.Add("Not Known (Missing)");
		}

		/// <summary>
		/// A stored code outside a combo's cases leaves that combo at -1, and UIToMissingDataCodes
		/// then leaves the setting unchanged.
		/// </summary>
		private void MissingDataCodesToUI()
		{
			CAcbcCountsReportSettings oSettings = m_oExerciseAna.AcbcCountsReportSettings;

			// Each switch turns one stored code into a combo index. For example, MISSING in
			// ByoPartiallyMissingLevs selects index 1, which shows "Missing".
			switch (oSettings.ByoPartiallyMissingLevs)
			{
                case EAcbcReportMissingCode.Enum.ZERO:
				{
					cbByoPartiallyMissingLevs.SelectedIndex = 0;
					break;
				}
                case EAcbcReportMissingCode.Enum.MISSING:
				{
					cbByoPartiallyMissingLevs.SelectedIndex = 1;
					break;
				}
			}

			switch (oSettings.ByoEntirelyMissingAtts)
			{
                case EAcbcReportMissingCode.Enum.ZERO:
				{
					cbByoEntirelyMissingAtts.SelectedIndex = 0;
					break;
				}
                case EAcbcReportMissingCode.Enum.MISSING:
				{
					cbByoEntirelyMissingAtts.SelectedIndex = 1;
					break;
				}
			}

			// The must-have combos have no ZERO case, so a stored ZERO here leaves the combo blank
			// at -1.
			switch (oSettings.MhUnaccPartiallyMissingLevs)
			{
                case EAcbcReportMissingCode.Enum.UNACCEPTABLE:
					{
						cbMhUnaccPartiallyMissingLevs.SelectedIndex = 0;
						break;
					}
				case EAcbcReportMissingCode.Enum.ACCEPTABLE:
					{
						cbMhUnaccPartiallyMissingLevs.SelectedIndex = 1;
						break;
					}
				case EAcbcReportMissingCode.Enum.MISSING:
					{
						cbMhUnaccPartiallyMissingLevs.SelectedIndex = 2;
						break;
					}
			}

			switch (oSettings.MhUnaccEntirelyMissingAtts)
			{
				case EAcbcReportMissingCode.Enum.UNACCEPTABLE:
					{
						cbMhUnaccEntirelyMissingAtts.SelectedIndex = 0;
						break;
					}
				case EAcbcReportMissingCode.Enum.ACCEPTABLE:
					{
						cbMhUnaccEntirelyMissingAtts.SelectedIndex = 1;
						break;
					}
				case EAcbcReportMissingCode.Enum.MISSING:
					{
						cbMhUnaccEntirelyMissingAtts.SelectedIndex = 2;
						break;
					}
			}

			switch (oSettings.TournamentPartiallyMissingLevs)
			{
                case EAcbcReportMissingCode.Enum.ZERO:
				{
					cbTournamentPartiallyMissingLevs.SelectedIndex = 0;
					break;
				}
                case EAcbcReportMissingCode.Enum.MISSING:
				{
					cbTournamentPartiallyMissingLevs.SelectedIndex = 1;
					break;
				}
			}

			switch (oSettings.TournamentEntirelyMissingAtts)
			{
                case EAcbcReportMissingCode.Enum.ZERO:
				{
					cbTournamentEntirelyMissingAtts.SelectedIndex = 0;
					break;
				}
                case EAcbcReportMissingCode.Enum.MISSING:
				{
					cbTournamentEntirelyMissingAtts.SelectedIndex = 1;
					break;
				}
			}
		}


		private void InitQuestionList()
		{
			// Items are added in list order, one per loop step, and the combo is not sorted, so
			// list index i is also combo index i.
			List<string> asVariables = GlobalMethods.GetAllExportSymbolNames();
			// -1 means the stored RespNumVar was not found among the exported names.
			int nCurIndex = -1;
			string sRespNumVar = m_oExerciseAna.RespNumVar;

			for (int i = 0; i < asVariables.Count; i++)
			{
				string sVar = asVariables[i];
				cbQuestions.Items.Add(sVar);
				// The match is an exact, case-sensitive string compare. If a name appears twice,
				// the later index wins because the loop keeps going.
				if (sVar == sRespNumVar)
				{
					nCurIndex = i;
				}
			}

			// A stored variable that is no longer exported is only reported when Other is the
			// active choice; otherwise the list quietly selects its first entry.
			if (nCurIndex == -1 && rdOtherNumbering.Checked)
			{
				System.Windows.Forms.MessageBox.Show("The 'Other' Respondent Numbering Variable no longer exists.  At one time a variable named '" + sRespNumVar + "' was used.  The Respondent Numbering will be reset to 'Internal Interview Numbers'.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Information);
				// Checking the radio fires its CheckedChanged handler, which disables cbQuestions.
				rdInternalNumbering.Checked = true;
			}

			if (cbQuestions.Items.Count > 0)
			{
				// Example: RespNumVar names a variable that is no longer exported and Internal is
				// checked. No message appears and index 0 is selected, so choosing Other later
				// saves the first exported name.
				cbQuestions.SelectedIndex = (nCurIndex == -1) ? 0 : nCurIndex;
			}
			else
			{
				// With no exported variables Other cannot be chosen, so UIToRespNumbering never
				// reads an empty cbQuestions.Text; any earlier Other choice has already been reset
				// just above.
				rdOtherNumbering.Enabled = false;
			}
		}

		/// <summary>
		/// On Load this replaces the designer text "All"; it runs again after an accepted filter.
		/// </summary>
		private void RefreshRespondentFilterStatus()
		{
			// An empty filter list means no filtering.
			lblRespondentFilterStatus.Text = (m_oExerciseAna.RespFilter.Count == 0) ? "All Respondents" : "Filtered";
		}

		/// <summary>
		/// Setting Checked fires CheckedChanged, which enables cbQuestions only when Other is
		/// chosen.
		/// </summary>
		private void RespNumberingToUI()
		{
            // If the stored value matches no case, no radio is checked and no handler fires.
            // UIToRespNumbering then writes nothing, so RespNumbering stays as it was.
            switch (m_oExerciseAna.RespNumbering)
			{
				case ERespondentNumbering.Enum.INTERNAL:
					rdInternalNumbering.Checked = true;
					break;
				case ERespondentNumbering.Enum.OTHER:
					rdOtherNumbering.Checked = true;
					break;
				case ERespondentNumbering.Enum.SEQUENTIAL:
					rdSequentialNumbering.Checked = true;
					break;
			}
		}

		/// <summary>
		/// Runs only from OK, so Cancel discards every edit except a filter that was accepted in
		/// the filter dialog.
		/// </summary>
		private void Save()
		{
			// Every value is written straight into m_oExerciseAna with no validation step, and
			// nothing here can cancel the close that follows in btOK_Click.
			UIToRespNumbering();
			m_oExerciseAna.AcbcCountsReportSettings.IncludeByo = ckIncludeBYO.Checked;
			m_oExerciseAna.AcbcCountsReportSettings.IncludeMhUnacc = ckIncludeMustHave.Checked;
			m_oExerciseAna.AcbcCountsReportSettings.IncludeScreeners = ckIncludeScreeners.Checked;
			m_oExerciseAna.AcbcCountsReportSettings.IncludeTournament = ckIncludeTournament.Checked;

			UIToMissingDataCodes();
		}

		private void UIToMissingDataCodes()
		{
			CAcbcCountsReportSettings oSettings = m_oExerciseAna.AcbcCountsReportSettings;
			// SelectedIndex -1 (nothing selected) matches no case and keeps the stored value.
			switch (cbByoPartiallyMissingLevs.SelectedIndex)
			{
				case 0:
                    oSettings.ByoPartiallyMissingLevs = EAcbcReportMissingCode.Enum.ZERO;
					break;
				case 1:
                    oSettings.ByoPartiallyMissingLevs = EAcbcReportMissingCode.Enum.MISSING;
					break;
			}

			switch (cbByoEntirelyMissingAtts.SelectedIndex)
			{
				case 0:
                    oSettings.ByoEntirelyMissingAtts = EAcbcReportMissingCode.Enum.ZERO;
					break;
				case 1:
                    oSettings.ByoEntirelyMissingAtts = EAcbcReportMissingCode.Enum.MISSING;
					break;
			}

			// Index 2 exists only in the three-item must-have combos. The ZERO/MISSING combos
			// never reach it because their lists hold two items.
			switch (cbMhUnaccPartiallyMissingLevs.SelectedIndex)
			{
                case 0:
                    oSettings.MhUnaccPartiallyMissingLevs = EAcbcReportMissingCode.Enum.UNACCEPTABLE;
					break;
				case 1:
                    oSettings.MhUnaccPartiallyMissingLevs = EAcbcReportMissingCode.Enum.ACCEPTABLE;
					break;
				case 2:
                    oSettings.MhUnaccPartiallyMissingLevs = EAcbcReportMissingCode.Enum.MISSING;
					break;
			}

			switch (cbMhUnaccEntirelyMissingAtts.SelectedIndex)
			{
				case 0:
                    oSettings.MhUnaccEntirelyMissingAtts = EAcbcReportMissingCode.Enum.UNACCEPTABLE;
					break;
				case 1:
                    oSettings.MhUnaccEntirelyMissingAtts = EAcbcReportMissingCode.Enum.ACCEPTABLE;
					break;
				case 2:
                    oSettings.MhUnaccEntirelyMissingAtts = EAcbcReportMissingCode.Enum.MISSING;
					break;
			}

			switch (cbTournamentPartiallyMissingLevs.SelectedIndex)
			{
				case 0:
                    oSettings.TournamentPartiallyMissingLevs = EAcbcReportMissingCode.Enum.ZERO;
					break;
				case 1:
                    oSettings.TournamentPartiallyMissingLevs = EAcbcReportMissingCode.Enum.MISSING;
					break;
			}

			switch (cbTournamentEntirelyMissingAtts.SelectedIndex)
			{
				case 0:
                    oSettings.TournamentEntirelyMissingAtts = EAcbcReportMissingCode.Enum.ZERO;
					break;
				case 1:
                    oSettings.TournamentEntirelyMissingAtts = EAcbcReportMissingCode.Enum.MISSING;
					break;
			}

		}

		private void UIToRespNumbering()
		{
			// The three radios share one group box, so at most one is checked; if none is checked,
			// no branch runs.
			if (rdInternalNumbering.Checked)
			{
                m_oExerciseAna.RespNumbering = ERespondentNumbering.Enum.INTERNAL;
			}
			else if (rdOtherNumbering.Checked)
			{
                m_oExerciseAna.RespNumbering = ERespondentNumbering.Enum.OTHER;
				// RespNumVar is written only for Other; for the other choices the previous
				// variable name is kept.
				m_oExerciseAna.RespNumVar = cbQuestions.Text;
			}
			else if (rdSequentialNumbering.Checked)
			{
                m_oExerciseAna.RespNumbering = ERespondentNumbering.Enum.SEQUENTIAL;
			}
		}

		private void UpdateQuestionListStatus()
		{
			// Runs from each radio's CheckedChanged, including the ones raised by
			// RespNumberingToUI and InitQuestionList during Load, so the combo's enabled state
			// follows the Other radio.
			cbQuestions.Enabled = rdOtherNumbering.Checked;
		}

		/// <summary>
		/// Raised when the user asks for help, such as by pressing F1, while the dialog has focus.
		/// </summary>
		private void ACBCCountsReportSettingsForm_HelpRequested(object sender, HelpEventArgs e)
		{
			Program.ShowHelpTopic(this, "HID_ACBC_COUNTS");
			// Marking the event handled stops the help request from also reaching the parent
			// window.
			e.Handled = true;
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// disposing is true only on an explicit Dispose call, the only case in which managed
			// components may be released here.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			// The base call runs in both cases, so the form's own resources are released either
			// way.
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupRespNumbering = new System.Windows.Forms.GroupBox();
			this.cbQuestions = new System.Windows.Forms.ComboBox();
			this.rdOtherNumbering = new System.Windows.Forms.RadioButton();
			this.rdSequentialNumbering = new System.Windows.Forms.RadioButton();
			this.rdInternalNumbering = new System.Windows.Forms.RadioButton();
			this.groupIncludedSections = new System.Windows.Forms.GroupBox();
			this.ckIncludeTournament = new System.Windows.Forms.CheckBox();
			this.ckIncludeScreeners = new System.Windows.Forms.CheckBox();
			this.ckIncludeMustHave = new System.Windows.Forms.CheckBox();
			this.ckIncludeBYO = new System.Windows.Forms.CheckBox();
			this.groupConstructedLists = new System.Windows.Forms.GroupBox();
			this.groupTournament = new System.Windows.Forms.GroupBox();
			this.cbTournamentEntirelyMissingAtts = new System.Windows.Forms.ComboBox();
			this.cbTournamentPartiallyMissingLevs = new System.Windows.Forms.ComboBox();
			this.lblTournamentPartiallyMissingLevs = new System.Windows.Forms.Label();
			this.lblTournamentEntirelyMissingAtts = new System.Windows.Forms.Label();
			this.groupMustHave = new System.Windows.Forms.GroupBox();
			this.cbMhUnaccEntirelyMissingAtts = new System.Windows.Forms.ComboBox();
			this.cbMhUnaccPartiallyMissingLevs = new System.Windows.Forms.ComboBox();
			this.lblMhUnaccEntirelyMissingAtts = new System.Windows.Forms.Label();
			this.lblMhUnaccPartiallyMissingLevs = new System.Windows.Forms.Label();
			this.groupBYO = new System.Windows.Forms.GroupBox();
			this.cbByoEntirelyMissingAtts = new System.Windows.Forms.ComboBox();
			this.cbByoPartiallyMissingLevs = new System.Windows.Forms.ComboBox();
			this.lblByoPartiallyMissingLevs = new System.Windows.Forms.Label();
			this.lblByoEntirelyMissingAtts = new System.Windows.Forms.Label();
			this.btCancel = new System.Windows.Forms.Button();
			this.btOK = new System.Windows.Forms.Button();
			this.fraRespsToInclude = new System.Windows.Forms.GroupBox();
			this.cmdRespondentFilter = new System.Windows.Forms.Button();
			this.lblRespondentFilterStatus = new System.Windows.Forms.Label();
			this.groupRespNumbering.SuspendLayout();
			this.groupIncludedSections.SuspendLayout();
			this.groupConstructedLists.SuspendLayout();
			this.groupTournament.SuspendLayout();
			this.groupMustHave.SuspendLayout();
			this.groupBYO.SuspendLayout();
			this.fraRespsToInclude.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupRespNumbering
			// 
			this.groupRespNumbering.Controls.Add(this.cbQuestions);
			this.groupRespNumbering.Controls.Add(this.rdOtherNumbering);
			this.groupRespNumbering.Controls.Add(this.rdSequentialNumbering);
			this.groupRespNumbering.Controls.Add(this.rdInternalNumbering);
			this.groupRespNumbering.Location = new System.Drawing.Point(12, 12);
			this.groupRespNumbering.Name = "groupRespNumbering";
			this.groupRespNumbering.Size = new System.Drawing.Size(270, 119);
			this.groupRespNumbering.TabIndex = 0;
			this.groupRespNumbering.TabStop = false;
			this.groupRespNumbering.Text = "Respondent Numbering";
			// 
			// cbQuestions
			// 
			this.cbQuestions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbQuestions.FormattingEnabled = true;
			this.cbQuestions.Location = new System.Drawing.Point(73, 74);
			this.cbQuestions.Name = "cbQuestions";
			this.cbQuestions.Size = new System.Drawing.Size(180, 21);
			this.cbQuestions.TabIndex = 3;
			// 
			// rdOtherNumbering
			// 
			this.rdOtherNumbering.AutoSize = true;
			this.rdOtherNumbering.Location = new System.Drawing.Point(16, 75);
			this.rdOtherNumbering.Name = "rdOtherNumbering";
			this.rdOtherNumbering.Size = new System.Drawing.Size(51, 17);
			this.rdOtherNumbering.TabIndex = 2;
			this.rdOtherNumbering.TabStop = true;
			this.rdOtherNumbering.Text = "Other";
			this.rdOtherNumbering.UseVisualStyleBackColor = true;
			this.rdOtherNumbering.CheckedChanged += new System.EventHandler(this.rdOtherNumbering_CheckedChanged);
			// 
			// rdSequentialNumbering
			// 
			this.rdSequentialNumbering.AutoSize = true;
			this.rdSequentialNumbering.Location = new System.Drawing.Point(16, 51);
			this.rdSequentialNumbering.Name = "rdSequentialNumbering";
			this.rdSequentialNumbering.Size = new System.Drawing.Size(173, 17);
			this.rdSequentialNumbering.TabIndex = 1;
			this.rdSequentialNumbering.TabStop = true;
			this.rdSequentialNumbering.Text = "Sequentially Assigned Numbers";
			this.rdSequentialNumbering.UseVisualStyleBackColor = true;
			this.rdSequentialNumbering.CheckedChanged += new System.EventHandler(this.rdSequentialNumbering_CheckedChanged);
			// 
			// rdInternalNumbering
			// 
			this.rdInternalNumbering.AutoSize = true;
			this.rdInternalNumbering.Location = new System.Drawing.Point(16, 28);
			this.rdInternalNumbering.Name = "rdInternalNumbering";
			this.rdInternalNumbering.Size = new System.Drawing.Size(151, 17);
			this.rdInternalNumbering.TabIndex = 0;
			this.rdInternalNumbering.TabStop = true;
			this.rdInternalNumbering.Text = "Internal Interview Numbers";
			this.rdInternalNumbering.UseVisualStyleBackColor = true;
			this.rdInternalNumbering.CheckedChanged += new System.EventHandler(this.rdInternalNumbering_CheckedChanged);
			// 
			// groupIncludedSections
			// 
			this.groupIncludedSections.Controls.Add(this.ckIncludeTournament);
			this.groupIncludedSections.Controls.Add(this.ckIncludeScreeners);
			this.groupIncludedSections.Controls.Add(this.ckIncludeMustHave);
			this.groupIncludedSections.Controls.Add(this.ckIncludeBYO);
			this.groupIncludedSections.Location = new System.Drawing.Point(295, 12);
			this.groupIncludedSections.Name = "groupIncludedSections";
			this.groupIncludedSections.Size = new System.Drawing.Size(397, 120);
			this.groupIncludedSections.TabIndex = 2;
			this.groupIncludedSections.TabStop = false;
			this.groupIncludedSections.Text = "Sections to Include";
			// 
			// ckIncludeTournament
			// 
			this.ckIncludeTournament.AutoSize = true;
			this.ckIncludeTournament.Location = new System.Drawing.Point(16, 88);
			this.ckIncludeTournament.Name = "ckIncludeTournament";
			this.ckIncludeTournament.Size = new System.Drawing.Size(163, 17);
			this.ckIncludeTournament.TabIndex = 3;
			this.ckIncludeTournament.Text = "Include Tournament Winners";
			this.ckIncludeTournament.UseVisualStyleBackColor = true;
			// 
			// ckIncludeScreeners
			// 
			this.ckIncludeScreeners.AutoSize = true;
			this.ckIncludeScreeners.Location = new System.Drawing.Point(16, 65);
			this.ckIncludeScreeners.Name = "ckIncludeScreeners";
			this.ckIncludeScreeners.Size = new System.Drawing.Size(112, 17);
			this.ckIncludeScreeners.TabIndex = 2;
			this.ckIncludeScreeners.Text = "Include Screeners";
			this.ckIncludeScreeners.UseVisualStyleBackColor = true;
			// 
			// ckIncludeMustHave
			// 
			this.ckIncludeMustHave.AutoSize = true;
			this.ckIncludeMustHave.Location = new System.Drawing.Point(16, 42);
			this.ckIncludeMustHave.Name = "ckIncludeMustHave";
			this.ckIncludeMustHave.Size = new System.Drawing.Size(217, 17);
			this.ckIncludeMustHave.TabIndex = 1;
			this.ckIncludeMustHave.Text = "Include Must Haves and Unacceptables";
			this.ckIncludeMustHave.UseVisualStyleBackColor = true;
			// 
			// ckIncludeBYO
			// 
			this.ckIncludeBYO.AutoSize = true;
			this.ckIncludeBYO.Location = new System.Drawing.Point(16, 19);
			this.ckIncludeBYO.Name = "ckIncludeBYO";
			this.ckIncludeBYO.Size = new System.Drawing.Size(86, 17);
			this.ckIncludeBYO.TabIndex = 0;
			this.ckIncludeBYO.Text = "Include BYO";
			this.ckIncludeBYO.UseVisualStyleBackColor = true;
			// 
			// groupConstructedLists
			// 
			this.groupConstructedLists.Controls.Add(this.groupTournament);
			this.groupConstructedLists.Controls.Add(this.groupMustHave);
			this.groupConstructedLists.Controls.Add(this.groupBYO);
			this.groupConstructedLists.Location = new System.Drawing.Point(295, 138);
			this.groupConstructedLists.Name = "groupConstructedLists";
			this.groupConstructedLists.Size = new System.Drawing.Size(397, 287);
			this.groupConstructedLists.TabIndex = 3;
			this.groupConstructedLists.TabStop = false;
			this.groupConstructedLists.Text = "Constructed Lists";
			// 
			// groupTournament
			// 
			this.groupTournament.Controls.Add(this.cbTournamentEntirelyMissingAtts);
			this.groupTournament.Controls.Add(this.cbTournamentPartiallyMissingLevs);
			this.groupTournament.Controls.Add(this.lblTournamentPartiallyMissingLevs);
			this.groupTournament.Controls.Add(this.lblTournamentEntirelyMissingAtts);
			this.groupTournament.Location = new System.Drawing.Point(16, 191);
			this.groupTournament.Name = "groupTournament";
			this.groupTournament.Size = new System.Drawing.Size(365, 80);
			this.groupTournament.TabIndex = 2;
			this.groupTournament.TabStop = false;
			this.groupTournament.Text = "Tournament Winners";
			// 
			// cbTournamentEntirelyMissingAtts
			// 
			this.cbTournamentEntirelyMissingAtts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbTournamentEntirelyMissingAtts.FormattingEnabled = true;
			this.cbTournamentEntirelyMissingAtts.Location = new System.Drawing.Point(193, 45);
			this.cbTournamentEntirelyMissingAtts.Name = "cbTournamentEntirelyMissingAtts";
			this.cbTournamentEntirelyMissingAtts.Size = new System.Drawing.Size(159, 21);
			this.cbTournamentEntirelyMissingAtts.TabIndex = 3;
			// 
			// cbTournamentPartiallyMissingLevs
			// 
			this.cbTournamentPartiallyMissingLevs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbTournamentPartiallyMissingLevs.FormattingEnabled = true;
			this.cbTournamentPartiallyMissingLevs.Location = new System.Drawing.Point(193, 19);
			this.cbTournamentPartiallyMissingLevs.Name = "cbTournamentPartiallyMissingLevs";
			this.cbTournamentPartiallyMissingLevs.Size = new System.Drawing.Size(159, 21);
			this.cbTournamentPartiallyMissingLevs.TabIndex = 1;
			// 
			// lblTournamentPartiallyMissingLevs
			// 
			this.lblTournamentPartiallyMissingLevs.BackColor = System.Drawing.SystemColors.Control;
			this.lblTournamentPartiallyMissingLevs.Cursor = System.Windows.Forms.Cursors.Default;
			this.lblTournamentPartiallyMissingLevs.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
			this.lblTournamentPartiallyMissingLevs.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblTournamentPartiallyMissingLevs.Location = new System.Drawing.Point(13, 23);
			this.lblTournamentPartiallyMissingLevs.Name = "lblTournamentPartiallyMissingLevs";
			this.lblTournamentPartiallyMissingLevs.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.lblTournamentPartiallyMissingLevs.Size = new System.Drawing.Size(177, 17);
			this.lblTournamentPartiallyMissingLevs.TabIndex = 0;
			this.lblTournamentPartiallyMissingLevs.Text = "Report Partially Missing Levels As";
			this.lblTournamentPartiallyMissingLevs.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblTournamentEntirelyMissingAtts
			// 
			this.lblTournamentEntirelyMissingAtts.BackColor = System.Drawing.SystemColors.Control;
			this.lblTournamentEntirelyMissingAtts.Cursor = System.Windows.Forms.Cursors.Default;
			this.lblTournamentEntirelyMissingAtts.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
			this.lblTournamentEntirelyMissingAtts.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblTournamentEntirelyMissingAtts.Location = new System.Drawing.Point(6, 49);
			this.lblTournamentEntirelyMissingAtts.Name = "lblTournamentEntirelyMissingAtts";
			this.lblTournamentEntirelyMissingAtts.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.lblTournamentEntirelyMissingAtts.Size = new System.Drawing.Size(184, 17);
			this.lblTournamentEntirelyMissingAtts.TabIndex = 2;
			this.lblTournamentEntirelyMissingAtts.Text = "Report Entirely Missing Attributes As";
			this.lblTournamentEntirelyMissingAtts.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// groupMustHave
			// 
			this.groupMustHave.Controls.Add(this.cbMhUnaccEntirelyMissingAtts);
			this.groupMustHave.Controls.Add(this.cbMhUnaccPartiallyMissingLevs);
			this.groupMustHave.Controls.Add(this.lblMhUnaccEntirelyMissingAtts);
			this.groupMustHave.Controls.Add(this.lblMhUnaccPartiallyMissingLevs);
			this.groupMustHave.Location = new System.Drawing.Point(16, 105);
			this.groupMustHave.Name = "groupMustHave";
			this.groupMustHave.Size = new System.Drawing.Size(365, 80);
			this.groupMustHave.TabIndex = 1;
			this.groupMustHave.TabStop = false;
			this.groupMustHave.Text = "Must Haves and Unacceptables";
			// 
			// cbMhUnaccEntirelyMissingAtts
			// 
			this.cbMhUnaccEntirelyMissingAtts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbMhUnaccEntirelyMissingAtts.FormattingEnabled = true;
			this.cbMhUnaccEntirelyMissingAtts.Location = new System.Drawing.Point(193, 45);
			this.cbMhUnaccEntirelyMissingAtts.Name = "cbMhUnaccEntirelyMissingAtts";
			this.cbMhUnaccEntirelyMissingAtts.Size = new System.Drawing.Size(159, 21);
			this.cbMhUnaccEntirelyMissingAtts.TabIndex = 3;
			// 
			// cbMhUnaccPartiallyMissingLevs
			// 
			this.cbMhUnaccPartiallyMissingLevs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbMhUnaccPartiallyMissingLevs.FormattingEnabled = true;
			this.cbMhUnaccPartiallyMissingLevs.Location = new System.Drawing.Point(193, 19);
			this.cbMhUnaccPartiallyMissingLevs.Name = "cbMhUnaccPartiallyMissingLevs";
			this.cbMhUnaccPartiallyMissingLevs.Size = new System.Drawing.Size(159, 21);
			this.cbMhUnaccPartiallyMissingLevs.TabIndex = 1;
			// 
			// lblMhUnaccEntirelyMissingAtts
			// 
			this.lblMhUnaccEntirelyMissingAtts.BackColor = System.Drawing.SystemColors.Control;
			this.lblMhUnaccEntirelyMissingAtts.Cursor = System.Windows.Forms.Cursors.Default;
			this.lblMhUnaccEntirelyMissingAtts.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
			this.lblMhUnaccEntirelyMissingAtts.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblMhUnaccEntirelyMissingAtts.Location = new System.Drawing.Point(13, 49);
			this.lblMhUnaccEntirelyMissingAtts.Name = "lblMhUnaccEntirelyMissingAtts";
			this.lblMhUnaccEntirelyMissingAtts.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.lblMhUnaccEntirelyMissingAtts.Size = new System.Drawing.Size(177, 17);
			this.lblMhUnaccEntirelyMissingAtts.TabIndex = 2;
			this.lblMhUnaccEntirelyMissingAtts.Text = "Treat Entirely Missing Attributes As";
			this.lblMhUnaccEntirelyMissingAtts.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblMhUnaccPartiallyMissingLevs
			// 
			this.lblMhUnaccPartiallyMissingLevs.BackColor = System.Drawing.SystemColors.Control;
			this.lblMhUnaccPartiallyMissingLevs.Cursor = System.Windows.Forms.Cursors.Default;
			this.lblMhUnaccPartiallyMissingLevs.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
			this.lblMhUnaccPartiallyMissingLevs.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblMhUnaccPartiallyMissingLevs.Location = new System.Drawing.Point(13, 23);
			this.lblMhUnaccPartiallyMissingLevs.Name = "lblMhUnaccPartiallyMissingLevs";
			this.lblMhUnaccPartiallyMissingLevs.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.lblMhUnaccPartiallyMissingLevs.Size = new System.Drawing.Size(177, 17);
			this.lblMhUnaccPartiallyMissingLevs.TabIndex = 0;
			this.lblMhUnaccPartiallyMissingLevs.Text = "Treat Partially Missing Levels As";
			this.lblMhUnaccPartiallyMissingLevs.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// groupBYO
			// 
			this.groupBYO.Controls.Add(this.cbByoEntirelyMissingAtts);
			this.groupBYO.Controls.Add(this.cbByoPartiallyMissingLevs);
			this.groupBYO.Controls.Add(this.lblByoPartiallyMissingLevs);
			this.groupBYO.Controls.Add(this.lblByoEntirelyMissingAtts);
			this.groupBYO.Location = new System.Drawing.Point(16, 19);
			this.groupBYO.Name = "groupBYO";
			this.groupBYO.Size = new System.Drawing.Size(365, 80);
			this.groupBYO.TabIndex = 0;
			this.groupBYO.TabStop = false;
			this.groupBYO.Text = "BYO";
			// 
			// cbByoEntirelyMissingAtts
			// 
			this.cbByoEntirelyMissingAtts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbByoEntirelyMissingAtts.FormattingEnabled = true;
			this.cbByoEntirelyMissingAtts.Location = new System.Drawing.Point(193, 44);
			this.cbByoEntirelyMissingAtts.Name = "cbByoEntirelyMissingAtts";
			this.cbByoEntirelyMissingAtts.Size = new System.Drawing.Size(159, 21);
			this.cbByoEntirelyMissingAtts.TabIndex = 3;
			// 
			// cbByoPartiallyMissingLevs
			// 
			this.cbByoPartiallyMissingLevs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbByoPartiallyMissingLevs.FormattingEnabled = true;
			this.cbByoPartiallyMissingLevs.Location = new System.Drawing.Point(193, 19);
			this.cbByoPartiallyMissingLevs.Name = "cbByoPartiallyMissingLevs";
			this.cbByoPartiallyMissingLevs.Size = new System.Drawing.Size(159, 21);
			this.cbByoPartiallyMissingLevs.TabIndex = 1;
			// 
			// lblByoPartiallyMissingLevs
			// 
			this.lblByoPartiallyMissingLevs.BackColor = System.Drawing.SystemColors.Control;
			this.lblByoPartiallyMissingLevs.Cursor = System.Windows.Forms.Cursors.Default;
			this.lblByoPartiallyMissingLevs.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
			this.lblByoPartiallyMissingLevs.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblByoPartiallyMissingLevs.Location = new System.Drawing.Point(13, 23);
			this.lblByoPartiallyMissingLevs.Name = "lblByoPartiallyMissingLevs";
			this.lblByoPartiallyMissingLevs.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.lblByoPartiallyMissingLevs.Size = new System.Drawing.Size(177, 17);
			this.lblByoPartiallyMissingLevs.TabIndex = 0;
			this.lblByoPartiallyMissingLevs.Text = "Report Partially Missing Levels As";
			this.lblByoPartiallyMissingLevs.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblByoEntirelyMissingAtts
			// 
			this.lblByoEntirelyMissingAtts.BackColor = System.Drawing.SystemColors.Control;
			this.lblByoEntirelyMissingAtts.Cursor = System.Windows.Forms.Cursors.Default;
			this.lblByoEntirelyMissingAtts.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
			this.lblByoEntirelyMissingAtts.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblByoEntirelyMissingAtts.Location = new System.Drawing.Point(13, 49);
			this.lblByoEntirelyMissingAtts.Name = "lblByoEntirelyMissingAtts";
			this.lblByoEntirelyMissingAtts.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.lblByoEntirelyMissingAtts.Size = new System.Drawing.Size(177, 17);
			this.lblByoEntirelyMissingAtts.TabIndex = 2;
			this.lblByoEntirelyMissingAtts.Text = "Report Entirely Missing Attributes As";
			this.lblByoEntirelyMissingAtts.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// btCancel
			// 
			this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(617, 457);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 25);
			this.btCancel.TabIndex = 6;
			this.btCancel.Text = "&Cancel";
			this.btCancel.UseVisualStyleBackColor = true;
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// btOK
			// 
			this.btOK.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btOK.Location = new System.Drawing.Point(536, 457);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(75, 25);
			this.btOK.TabIndex = 5;
			this.btOK.Text = "&OK";
			this.btOK.UseVisualStyleBackColor = true;
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// fraRespsToInclude
			// 
			this.fraRespsToInclude.Controls.Add(this.cmdRespondentFilter);
			this.fraRespsToInclude.Controls.Add(this.lblRespondentFilterStatus);
			this.fraRespsToInclude.Location = new System.Drawing.Point(12, 137);
			this.fraRespsToInclude.Name = "fraRespsToInclude";
			this.fraRespsToInclude.Size = new System.Drawing.Size(270, 81);
			this.fraRespsToInclude.TabIndex = 1;
			this.fraRespsToInclude.TabStop = false;
			this.fraRespsToInclude.Text = "Respondents to Include";
			// 
			// cmdRespondentFilter
			// 
			this.cmdRespondentFilter.BackColor = System.Drawing.SystemColors.Control;
			this.cmdRespondentFilter.Cursor = System.Windows.Forms.Cursors.Default;
			this.cmdRespondentFilter.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
			this.cmdRespondentFilter.ForeColor = System.Drawing.SystemColors.ControlText;
			this.cmdRespondentFilter.Location = new System.Drawing.Point(16, 24);
			this.cmdRespondentFilter.Name = "cmdRespondentFilter";
			this.cmdRespondentFilter.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.cmdRespondentFilter.Size = new System.Drawing.Size(89, 25);
			this.cmdRespondentFilter.TabIndex = 0;
			this.cmdRespondentFilter.Text = "Filter...";
			this.cmdRespondentFilter.UseVisualStyleBackColor = true;
			this.cmdRespondentFilter.Click += new System.EventHandler(this.cmdRespondentFilter_Click);
			// 
			// lblRespondentFilterStatus
			// 
			this.lblRespondentFilterStatus.BackColor = System.Drawing.SystemColors.Control;
			this.lblRespondentFilterStatus.Cursor = System.Windows.Forms.Cursors.Default;
			this.lblRespondentFilterStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
			this.lblRespondentFilterStatus.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblRespondentFilterStatus.Location = new System.Drawing.Point(21, 52);
			this.lblRespondentFilterStatus.Name = "lblRespondentFilterStatus";
			this.lblRespondentFilterStatus.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.lblRespondentFilterStatus.Size = new System.Drawing.Size(240, 23);
			this.lblRespondentFilterStatus.TabIndex = 1;
			this.lblRespondentFilterStatus.Text = "All";
			// 
			// ACBCCountsReportSettingsForm
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(704, 492);
			this.ControlBox = false;
			this.Controls.Add(this.fraRespsToInclude);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.groupConstructedLists);
			this.Controls.Add(this.groupIncludedSections);
			this.Controls.Add(this.groupRespNumbering);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "ACBCCountsReportSettingsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ACBC Counts Settings";
			this.Load += new System.EventHandler(this.ACBCCountsReportSettingsForm_Load);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ACBCCountsReportSettingsForm_HelpRequested);
			this.groupRespNumbering.ResumeLayout(false);
			this.groupRespNumbering.PerformLayout();
			this.groupIncludedSections.ResumeLayout(false);
			this.groupIncludedSections.PerformLayout();
			this.groupConstructedLists.ResumeLayout(false);
			this.groupTournament.ResumeLayout(false);
			this.groupMustHave.ResumeLayout(false);
			this.groupBYO.ResumeLayout(false);
			this.fraRespsToInclude.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
