/*
 * A dialog edits a ranking question in four tabs: texts, response options, ranking settings and
 * skip logic. The caller supplies the question, the list manager, and the question names and types
 * for the skip editor before showing it. The Load handler copies the question into the controls,
 * and Save copies them back into the same question object. Verify runs before every Save, whether
 * from OK, Preview or the skip editor's QueryVerify, so the question is written only after the
 * checks pass. The response option count, taken from the list or from a constructed list's parent,
 * drives the column and range checks and the count shown on the Settings tab.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using CoACBCHBEngineLib;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Edits are made in place: Save writes into RankQuest itself. A Preview or a skip-editor save
    /// therefore changes the question even if the dialog is later cancelled.
    /// </summary>
    internal class frmRANKINGForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// These indexes must match the order in which the tab pages are added to tabSettings.
        /// </summary>
        private const int m_lQuestionTextTab = 0;
        private const int m_lResponseOptionsTab = 1;
        private const int m_lSettingsTab = 2;
        private const int m_lSkipLogicTab = 3;

        /// <summary>
        /// The first three tabs share one help topic; only Skip Logic has its own.
        /// </summary>
        private const string m_strQuestionTextTabHelpId = "HID_WEB_COMPRANK";
        private const string m_strResponseOptionsTabHelpId = "HID_WEB_COMPRANK";
        private const string m_strSettingsTabHelpId = "HID_WEB_COMPRANK";
        private const string m_strSkipLogicTabHelpId = "HID_WEB_SKIPS";

        /// <summary>
        /// The question names and types are only stored here and handed to the skip editor when the
        /// dialog loads.
        /// </summary>
        private System.Collections.Generic.List<string> m_colQuestionNames;
        private System.Collections.Generic.List<EQuestionType.Enum> m_colQuestionTypes;
        /// <summary>
        /// The list manager that the response list control edits; Preview swaps it into the study
        /// for a short time.
        /// </summary>
        private CListManager m_oListManager;
        private CRankingQuestion m_oRankQuest;
        private System.Windows.Forms.ToolTip ToolTipMain;
        private SkipEditor ctrlSkipLogic;
        /// <summary>
        /// The tab pages, added to tabSettings in this order, which is the order the tab index
        /// constants rely on.
        /// </summary>
        private System.Windows.Forms.TabPage _tabSettings_Tab1;
        private System.Windows.Forms.TabPage _tabSettings_Tab2;
        private System.Windows.Forms.TabPage _tabSettings_Tab3;
        private System.Windows.Forms.TabPage _tabSettings_Tab4;
        private System.Windows.Forms.TabControl tabSettings;
        private FormattedTextEditor ctrlFooter;
        private FormattedTextEditor ctrlHeader2;
        private FormattedTextEditor ctrlHeader1;
        private FormattedTextEditor ctrlQuestion;
        private System.Windows.Forms.GroupBox fraRespOptFormat;
        private TextFormatEditor ctlRespOptFormat;
        private System.Windows.Forms.GroupBox fraRandomizeRespOpts;
        private System.Windows.Forms.Label lblRandomizationHelp;
        private QuestionListManager ctrlRespOptsList;
        private System.Windows.Forms.GroupBox fraFormat;
        private System.Windows.Forms.Label lblQuestWidth;
        private System.Windows.Forms.GroupBox fraRankingSettings;
        private System.Windows.Forms.GroupBox fraComboBoxSettings;
        private System.Windows.Forms.TextBox txtNumRespOpts;
        private System.Windows.Forms.GroupBox fraRankFormat;
        private System.Windows.Forms.RadioButton optNumericType;
        private System.Windows.Forms.CheckBox chkRequire;
        private System.Windows.Forms.GroupBox fraNumResps;
        private System.Windows.Forms.RadioButton optRankAllItems;
        private System.Windows.Forms.RadioButton optRankSomeItems;
        private System.Windows.Forms.Label lblNumRespOpts;
        private System.Windows.Forms.Label lblNumColumns;
        private System.Windows.Forms.Button cmdRename;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Button cmdPreview;
        private System.Windows.Forms.Button cmdAdvanced;
        /// <summary>
        /// The question width in pixels, read and saved as the box's text.
        /// </summary>
        private NumericTextBox ctlQuestWidth;
        private NumericTextBox txtNumColumns;
        private ActiproSoftware.SyntaxEditor.SyntaxEditor txtComboDefaultText;
        private System.Windows.Forms.Label lblComboDefaultText;
        private System.Windows.Forms.RadioButton optSelectType;
        /// <summary>
        /// The range bounds use script boxes, so they may hold expressions as well as plain
        /// numbers.
        /// </summary>
        private ScriptTextBox txtMinRankNumItems;
        private System.Windows.Forms.Label lblNoteExclusiveRespSpecifyNotRand;
        private System.Windows.Forms.CheckBox chkRandomizeRespOpts;
        private System.ComponentModel.IContainer components;
		
		private System.Windows.Forms.Label lblMaxRankNumItems;
		private System.Windows.Forms.Label lblMinRankNumItems;
        private ScriptTextBox txtMaxRankNumItems;
		private System.Windows.Forms.PictureBox picRandRespOpts;
	
		/// <summary>
		/// Must be set before the dialog loads; the Load handler passes it to the list control.
		/// </summary>
		public CListManager ListManager
		{
			get { return m_oListManager; }
			set { m_oListManager = value; }
		}

		public System.Collections.Generic.List<string> QuestionNames
		{
			set { m_colQuestionNames = value; }
		}

		public System.Collections.Generic.List<EQuestionType.Enum> QuestionTypes
		{
			set { m_colQuestionTypes = value; }
		}

		/// <summary>
		/// Must be set before showing; Load, Save and every button read it.
		/// </summary>
		public CRankingQuestion RankQuest
		{
			get { return m_oRankQuest; }
			set { m_oRankQuest = value; }
		}

        /// <summary>
        /// The help topic for the selected tab, changed on each tab switch and read when help is
        /// requested.
        /// </summary>
        public string HelpContextId { get; set; }

		private void cmdAdvanced_Click(System.Object sender, System.EventArgs e)
		{
            // The question's values are copied into the settings dialog and copied back only when
            // it closes with OK; on cancel the question is unchanged.
            using (frmAdvancedCiWSettings oAdvSettings = new frmAdvancedCiWSettings())
            {
                oAdvSettings.ErrorString = m_oRankQuest.ErrorString;
                oAdvSettings.HtmlHead = m_oRankQuest.HtmlHead;
                oAdvSettings.CallJavaScript = m_oRankQuest.CallJavaScript;
                oAdvSettings.JavaScriptCallOrder = m_oRankQuest.JavaScriptCallOrder;
                oAdvSettings.JavaScript = m_oRankQuest.JavaScript;

                if (oAdvSettings.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    m_oRankQuest.ErrorString = oAdvSettings.ErrorString;
                    m_oRankQuest.HtmlHead = oAdvSettings.HtmlHead;
                    m_oRankQuest.CallJavaScript = oAdvSettings.CallJavaScript;
                    m_oRankQuest.JavaScriptCallOrder = oAdvSettings.JavaScriptCallOrder;
                    m_oRankQuest.JavaScript = oAdvSettings.JavaScript;
                }
            }
		}

        private void cmdCancel_Click(System.Object sender, System.EventArgs e)
        {
            // The button's DialogResult is Cancel, so the caller sees Cancel. Nothing is saved
            // here, but anything saved earlier by Preview or the skip editor stays in the
            // question.
            this.Close();
        }

        /// <summary>
        /// On a failed check the dialog stays open on the tab that holds the problem.
        /// </summary>
        private void cmdOK_Click(System.Object sender, System.EventArgs e)
        {
            if (!Verify())
            {
                return;
            }
            Save();
            // DialogResult is set before Close so that the caller's ShowDialog returns OK.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void cmdPreview_Click(System.Object sender, System.EventArgs e)
        {
            try
            {

                if (!Verify())
                {
                    return;
                }

                Save();
                // Save runs first so that the clone added to the preview study carries the edits
                // made in this dialog.
                CStudy oPreviewStudy = CGlobalVariables.Singleton.Study.GetPreviewClone();
                // The question is added to the preview study as a clone, so that study does not
                // hold the dialog's own object.
                oPreviewStudy.QuestionManager.Add(m_oRankQuest.Clone());
                // The study's list manager is swapped for this dialog's one only while
                // PreparePreviewStudy runs, so the preview resolves response lists as edited here;
                // the original is put back straight after.
                CListManager oHoldListManager = CGlobalVariables.Singleton.Study.ListManager;
                CGlobalVariables.Singleton.Study.ListManager = m_oListManager;
                try
                {
                    oPreviewStudy.PreparePreviewStudy(CGlobalVariables.Singleton.Study);
                }
                finally
                {
                    CGlobalVariables.Singleton.Study.ListManager = oHoldListManager;
                }

                CVerifyResultCollection oVerifyResultCollection;

                // A false result ends the preview with no message of its own; only a result with
                // errors shows the verify form.
                if (!oPreviewStudy.StudyVerify(out oVerifyResultCollection))
                {
                    return;
                }

                // When the check finds errors they are listed and no preview is shown; with none
                // the preview runs.
                if (oVerifyResultCollection.ErrorCount > 0)
                {
                    oPreviewStudy.ShowVerifyForm(oVerifyResultCollection, false, false, null, null);
                    return;
                }

                CPreviewManager oPreviewManager = new CPreviewManager();
                oPreviewManager.PreviewStudy(oPreviewStudy, EPreviewType.Enum.QUESTION, 1, "", 0);
            }
            catch (Exception ex)
            {
                // Any exception from saving, cloning or previewing is reported here and the dialog
                // stays open.
                MessageBox.Show("The following preview error occurred:\n\n" + ex.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        private void cmdRename_Click(System.Object sender, System.EventArgs e)
        {
            // The new name is passed to the window title, the list control and the skip editor so
            // that all of them refer to the question by the same name.
            GlobalMethods.RenameQuestion(m_oRankQuest);
            this.Text = "Ranking Question - " + m_oRankQuest.Name;
            ctrlRespOptsList.QuestionName = m_oRankQuest.Name;
            ctrlSkipLogic.RenameQuestion(m_oRankQuest.Name);
        }

        private void ctrlRespOptsList_ListChange(object Sender, QuestionListManager.ListChangeEventArgs e)
        {
            EListType.Enum enumNewListType = e.enumNewListType;
            var lNewListSize = e.lNewListSize;
            string strNewListName = e.strNewListName;
            // Only the new list type is used: it switches the randomization frame between the
            // checkbox panel and the note.
            RefreshRandomization(enumNewListType);
        }

        /// <summary>
        /// The skip editor asks for the dialog to be checked and saved so that it works with the
        /// current question settings.
        /// </summary>
        private void ctrlSkipLogic_QueryVerify(object Sender, SkipEditor.QueryVerifyEventArgs e)
        {
            if (!Verify())
            {
                // e.bCancel reports the failed check back to the skip editor, which raised the
                // event.
                e.bCancel = true;
                return;
            }
            Save();
        }

        private void frmRANKINGForm_Load(object sender, System.EventArgs e)
		{
            // The default text box takes the program's HTML syntax language.
            this.txtComboDefaultText.Document.Language = (SyntaxLanguage)CGlobalVariables.Singleton.HtmlLanguage;
			this.Text = "Ranking Question - " + m_oRankQuest.Name;

            // This starts with the Question Text topic; the handler call at the end sets the topic
            // again for the selected tab.
            HelpContextId = m_strQuestionTextTabHelpId;

			ctrlHeader1.FormattedText = m_oRankQuest.Header1Text;
			ctrlHeader2.FormattedText = m_oRankQuest.Header2Text;
			ctrlQuestion.FormattedText = m_oRankQuest.QuestionText;
			ctrlFooter.FormattedText = m_oRankQuest.FooterText;
			ctrlRespOptsList.HelpContextId = m_strResponseOptionsTabHelpId;
			ctrlRespOptsList.ListManager = m_oListManager;
			ctrlRespOptsList.QuestionName = m_oRankQuest.Name;
			ctrlRespOptsList.ListSuffix = "List";
			ctrlRespOptsList.ListName = m_oRankQuest.RespOptsListName;
			// This runs after ListName is set, so it reflects the loaded list's type.
			RefreshRandomization(ctrlRespOptsList.List.ListType);
			ctlRespOptFormat.FormattedText = m_oRankQuest.RespOptFormat;
			chkRandomizeRespOpts.Checked = m_oRankQuest.RandomizeRespOpts;
			// Setting the radio buttons raises their CheckedChanged handlers, which set the combo
			// box panel's visibility and enable the range boxes.
			if (m_oRankQuest.RankType == ERankingType.Enum.COMBO)
			{
				optSelectType.Checked = true;
			}
			else
			{
				optNumericType.Checked = true;
			}
			// The column count is shown as text; Verify checks it as a number before Save reads
			// it.
			txtNumColumns.Text = System.Convert.ToString(m_oRankQuest.NumColumns);
			if (m_oRankQuest.RankAllItems)
			{
				optRankAllItems.Checked = true;
			}
			else
			{
				optRankSomeItems.Checked = true;
			}
			chkRequire.Checked = m_oRankQuest.RequireResponse;
			// The range bounds are stored as text in the question and copied without parsing.
			txtMinRankNumItems.Text = m_oRankQuest.MinRankNumItems;
			txtMaxRankNumItems.Text = m_oRankQuest.MaxRankNumItems;
            this.txtComboDefaultText.Text = m_oRankQuest.ComboDefaultText;
			ctlQuestWidth.Text = m_oRankQuest.QuestWidth;
            ctrlSkipLogic.HelpContextId = m_strSkipLogicTabHelpId;
			ctrlSkipLogic.QuestionNames = m_colQuestionNames;
			ctrlSkipLogic.QuestionTypes = m_colQuestionTypes;
			ctrlSkipLogic.Skips = m_oRankQuest.Skips;
			ctrlSkipLogic.QuestionView = m_oRankQuest.Name;
			// Initialize is called only after the names, types, skips and question view have been
			// given to the skip editor.
			ctrlSkipLogic.Initialize();
			// The handler is called directly so the help id and the option count match the tab
			// that is selected when the dialog opens.
			tabSettings_SelectedIndexChanged(this.tabSettings, new System.EventArgs());
		}

		/// <summary>
		/// Only the button being checked acts; the one being cleared raises the same event and is
		/// ignored.
		/// </summary>
		private void optNumericType_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			if (optNumericType.Checked)
			{
				// Numeric input boxes have no default text, so the combo box settings are hidden.
				fraComboBoxSettings.Visible = false;
			}
		}

		private void optRankAllItems_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			if (optRankAllItems.Checked)
			{
				// In All mode both range boxes are disabled; their text is kept and is saved only
				// in Range mode.
				txtMinRankNumItems.Enabled = false;
				txtMaxRankNumItems.Enabled = false;
			}
		}

		private void optRankSomeItems_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			if (optRankSomeItems.Checked)
			{
				txtMinRankNumItems.Enabled = true;
				txtMaxRankNumItems.Enabled = true;
			}
		}

		private void optSelectType_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			if (optSelectType.Checked)
			{
				fraComboBoxSettings.Visible = true;
			}
		}

		private void tabSettings_SelectedIndexChanged(System.Object sender, System.EventArgs e)
		{
			// The index is compared with the tab constants, so a reordered tab page would get the
			// wrong topic.
			int lIndex = tabSettings.SelectedIndex;
			if ((lIndex == m_lQuestionTextTab))
			{
                HelpContextId = m_strQuestionTextTabHelpId;
			}
			else if ((lIndex == m_lResponseOptionsTab))
			{
                HelpContextId = m_strResponseOptionsTabHelpId;
			}
			else if ((lIndex == m_lSettingsTab))
			{
				// The count is refreshed each time the Settings tab is entered, because the list
				// may have changed on the Response Options tab.
				txtNumRespOpts.Text = System.Convert.ToString(GetRespNumOpts());
                HelpContextId = m_strSettingsTabHelpId;
			}
			else if ((lIndex == m_lSkipLogicTab))
			{
                HelpContextId = m_strSkipLogicTabHelpId;
			}
		}


		private void frmRANKINGForm_HelpRequested(System.Object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
                Program.ShowHelpTopic(this, HelpContextId);
			// The request is marked handled so it is not passed on to parent controls.
			hlpevent.Handled = true;
		}

		private int GetRespNumOpts()
		{
			CPredefinedList oRespOptList = null;

			// A constructed list is counted through its parent predefined list; if no parent is
			// found the count is 0.
			if (ctrlRespOptsList.List.ListType == EListType.Enum.CONSTRUCTED)
			{
				oRespOptList = m_oListManager.GetParentListByName(ctrlRespOptsList.List.Name);
			}
			else
			{
				oRespOptList = (CPredefinedList) ctrlRespOptsList.List;
			}

			if ((oRespOptList != null))
			{
				// A constructed list whose parent has 8 items counts as 8 options.
				return oRespOptList.Count;
			}
			else
			{
				return 0;
			}
		}

		private void RefreshRandomization(EListType.Enum enumListType)
		{
			if (enumListType == EListType.Enum.PREDEFINED)
			{
				// A predefined list shows the checkbox panel; any other list type shows the note
				// instead.
				picRandRespOpts.Visible = true;
				lblRandomizationHelp.Visible = false;
			}
			else
			{
				picRandRespOpts.Visible = false;
				lblRandomizationHelp.Visible = true;
				// The note quotes the frame's caption, so it follows any change to that caption.
				lblRandomizationHelp.Text = fraRandomizeRespOpts.Text + " does not apply to constructed lists.  To randomize a constructed list, include a Randomize( ) function in the constructed list instructions.";
			}
		}

		private void Save()
		{
			m_oRankQuest.Header1Text = ctrlHeader1.FormattedText;
			m_oRankQuest.Header2Text = ctrlHeader2.FormattedText;
			m_oRankQuest.QuestionText = ctrlQuestion.FormattedText;
			m_oRankQuest.FooterText = ctrlFooter.FormattedText;
			// The list control saves before its ListName is read, so the question points at the
			// saved list.
			ctrlRespOptsList.Save();
			m_oRankQuest.RespOptsListName = ctrlRespOptsList.ListName;
			m_oRankQuest.RespOptFormat = ctlRespOptFormat.FormattedText;
			// Randomization is only stored for predefined lists, so a constructed list keeps
			// whatever value the question already had.
			if (ctrlRespOptsList.List.ListType == EListType.Enum.PREDEFINED)
			{
				m_oRankQuest.RandomizeRespOpts = chkRandomizeRespOpts.Checked;
			}
			if (optSelectType.Checked)
			{
				m_oRankQuest.RankType = ERankingType.Enum.COMBO;
			}
			else
			{
				m_oRankQuest.RankType = ERankingType.Enum.NUMERIC;
			}
			// TextAsLong is read without a check here; Verify has already confirmed that the field
			// is numeric.
			m_oRankQuest.NumColumns = txtNumColumns.TextAsLong;
			// In "All" mode the minimum and maximum strings are not written, so the question keeps
			// its earlier range values.
			if (optRankAllItems.Checked)
			{
				m_oRankQuest.RankAllItems = true;
			}
			else
			{
				m_oRankQuest.RankAllItems = false;
				m_oRankQuest.MinRankNumItems = txtMinRankNumItems.Text;
				m_oRankQuest.MaxRankNumItems = txtMaxRankNumItems.Text;
			}
			m_oRankQuest.RequireResponse = chkRequire.Checked;
			// The combo default text is saved whatever the ranking format, even while its panel is
			// hidden.
			m_oRankQuest.ComboDefaultText = this.txtComboDefaultText.Text;

			m_oRankQuest.QuestWidth = ctlQuestWidth.Text;
		}

		private bool Verify()
		{

			// Checks run in tab order, and the first failure switches to the tab holding the bad
			// field and stops, so only one problem is reported per attempt.
			if (!ctrlRespOptsList.Verify())
			{
				tabSettings.SelectedIndex = m_lResponseOptionsTab;
				return false;
			}

			// The column count is checked as a number before its range, so VerifyNumCols receives
			// a parsed value.
			if (!(txtNumColumns.VerifyIsNumeric(lblNumColumns.Text)))
			{
				tabSettings.SelectedIndex = m_lSettingsTab;
				txtNumColumns.Focus();
				return false;
			}
			if (!VerifyNumCols(txtNumColumns.TextAsLong))
			{
				tabSettings.SelectedIndex = m_lSettingsTab;
				txtNumColumns.Focus();
				return false;
			}

			if (optRankSomeItems.Checked)
			{
				// With no response options, no range can be valid, so this is checked before the
				// range bounds.
				if (GetRespNumOpts() == 0)
				{
					tabSettings.SelectedIndex = m_lSettingsTab;
					optRankSomeItems.Focus();
					MessageBox.Show(optRankSomeItems.Text + " may not be selected when there are no response options.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return false;
				}

				// Only the literal text "0" is caught here; a script expression that evaluates to
				// 0 passes this check.
				if ((chkRequire.Checked) && (txtMinRankNumItems.Text.Trim() == "0"))
				{
					tabSettings.SelectedIndex = m_lSettingsTab;
					chkRequire.Focus();
					MessageBox.Show(chkRequire.Text + " may not be checked when the minimum number of items to rank is 0.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return false;
				}

				// The minimum may be 0 and the maximum must be at least 1; both are capped by the
				// option count. With 5 options, a minimum of 0 to 5 and a maximum of 1 to 5 are
				// accepted.
				if (!(txtMinRankNumItems.VerifyBetween(lblMinRankNumItems.Text, 0, GetRespNumOpts())))
				{
					tabSettings.SelectedIndex = m_lSettingsTab;
					txtMinRankNumItems.Focus();
					return false;
				}
				if (!(txtMaxRankNumItems.VerifyBetween(lblMaxRankNumItems.Text, 1, GetRespNumOpts())))
				{
					tabSettings.SelectedIndex = m_lSettingsTab;
					txtMaxRankNumItems.Focus();
					return false;
				}
				// The maximum box may hold a script expression rather than a number, so minimum <=
				// maximum is only compared when the maximum parses as a number.
				if (GlobalMethods.IsDouble(txtMaxRankNumItems.Text, false))
				{
					// A minimum of 3 with a maximum of 2 fails; 2 with 2 passes.
					if (!(txtMinRankNumItems.VerifyLessThanOrEqual(lblMinRankNumItems.Text, GlobalMethods.StringToDouble(txtMaxRankNumItems.Text, false))))
					{
						tabSettings.SelectedIndex = m_lSettingsTab;
						txtMinRankNumItems.Focus();
						return false;
					}
				}
			}

			// Skip logic is verified last, after every field on the other tabs.
			if (!(ctrlSkipLogic.Verify()))
			{
				tabSettings.SelectedIndex = m_lSkipLogicTab;
				return false;
			}
			return true;
		}

		/// <summary>
		/// The column count must be from 1 to the number of response options; with 5 options, 6 is
		/// rejected. When the list has no options, any value passes.
		/// </summary>
		private bool VerifyNumCols(int lNumCols)
		{
			CPredefinedList oRespOptList = null;
			int lRespOptCount = 0;

			// The count is taken the same way as in GetRespNumOpts.
			if (ctrlRespOptsList.List.ListType == EListType.Enum.CONSTRUCTED)
			{
				oRespOptList = m_oListManager.GetParentListByName(ctrlRespOptsList.List.Name);
			}
			else
			{
				oRespOptList = (CPredefinedList) ctrlRespOptsList.List;
			}

			if ((oRespOptList == null))
			{
				lRespOptCount = 0;
			}
			else
			{
                lRespOptCount = oRespOptList.Count;
			}
			if ((lNumCols < 1) || (lNumCols > lRespOptCount))
			{
				if (lRespOptCount > 0)
				{
					if (lRespOptCount == 0)
					{
						MessageBox.Show("Please specify the response options.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
					else
					{
						MessageBox.Show("The value for \"" + lblNumColumns.Text + "\" must be an integer between 1 and 99 and less than or equal to the number of response options.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
				}
			}
			return true;
		}	

		public frmRANKINGForm()
		{
			// InitializeComponent only builds the controls; the question's values arrive later, in
			// the Load handler.
			this.InitializeComponent();
			this.ClientSize = this.ClientSize; // Mono framed the form without the caption that Text adds after ControlBox = false
		}

		protected override void Dispose(bool Disposing)
		{
			base.Dispose(Disposing);
		}

        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            Document oHtmlDocument = new Document();
            this.ToolTipMain = new System.Windows.Forms.ToolTip(this.components);
            this.cmdRename = new System.Windows.Forms.Button();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdPreview = new System.Windows.Forms.Button();
            this.cmdAdvanced = new System.Windows.Forms.Button();
            this.tabSettings = new System.Windows.Forms.TabControl();
            this._tabSettings_Tab1 = new System.Windows.Forms.TabPage();
            this.ctrlFooter = new BRASATEC.ZaldeVia.FormattedTextEditor();
            this.ctrlHeader2 = new BRASATEC.ZaldeVia.FormattedTextEditor();
            this.ctrlHeader1 = new BRASATEC.ZaldeVia.FormattedTextEditor();
            this.ctrlQuestion = new BRASATEC.ZaldeVia.FormattedTextEditor();
            this._tabSettings_Tab2 = new System.Windows.Forms.TabPage();
            this.fraRespOptFormat = new System.Windows.Forms.GroupBox();
            this.ctlRespOptFormat = new BRASATEC.ZaldeVia.TextFormatEditor();
            this.fraRandomizeRespOpts = new System.Windows.Forms.GroupBox();
            this.picRandRespOpts = new System.Windows.Forms.PictureBox();
            this.chkRandomizeRespOpts = new System.Windows.Forms.CheckBox();
            this.lblNoteExclusiveRespSpecifyNotRand = new System.Windows.Forms.Label();
            this.lblRandomizationHelp = new System.Windows.Forms.Label();
            this.ctrlRespOptsList = new BRASATEC.ZaldeVia.QuestionListManager();
            this._tabSettings_Tab3 = new System.Windows.Forms.TabPage();
            this.fraFormat = new System.Windows.Forms.GroupBox();
            this.ctlQuestWidth = new BRASATEC.ZaldeVia.NumericTextBox();
            this.lblQuestWidth = new System.Windows.Forms.Label();
            this.fraRankingSettings = new System.Windows.Forms.GroupBox();
            this.txtNumColumns = new BRASATEC.ZaldeVia.NumericTextBox();
            this.fraComboBoxSettings = new System.Windows.Forms.GroupBox();
            this.txtComboDefaultText = new ActiproSoftware.SyntaxEditor.SyntaxEditor();
            this.lblComboDefaultText = new System.Windows.Forms.Label();
            this.txtNumRespOpts = new System.Windows.Forms.TextBox();
            this.fraRankFormat = new System.Windows.Forms.GroupBox();
            this.optNumericType = new System.Windows.Forms.RadioButton();
            this.optSelectType = new System.Windows.Forms.RadioButton();
            this.chkRequire = new System.Windows.Forms.CheckBox();
            this.fraNumResps = new System.Windows.Forms.GroupBox();
            this.lblMaxRankNumItems = new System.Windows.Forms.Label();
            this.lblMinRankNumItems = new System.Windows.Forms.Label();
            this.txtMaxRankNumItems = new BRASATEC.ZaldeVia.ScriptTextBox();
            this.txtMinRankNumItems = new BRASATEC.ZaldeVia.ScriptTextBox();
            this.optRankAllItems = new System.Windows.Forms.RadioButton();
            this.optRankSomeItems = new System.Windows.Forms.RadioButton();
            this.lblNumRespOpts = new System.Windows.Forms.Label();
            this.lblNumColumns = new System.Windows.Forms.Label();
            this._tabSettings_Tab4 = new System.Windows.Forms.TabPage();
            this.ctrlSkipLogic = new BRASATEC.ZaldeVia.SkipEditor();
            this.tabSettings.SuspendLayout();
            this._tabSettings_Tab1.SuspendLayout();
            this._tabSettings_Tab2.SuspendLayout();
            this.fraRespOptFormat.SuspendLayout();
            this.fraRandomizeRespOpts.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picRandRespOpts)).BeginInit();
            this.picRandRespOpts.SuspendLayout();
            this._tabSettings_Tab3.SuspendLayout();
            this.fraFormat.SuspendLayout();
            this.fraRankingSettings.SuspendLayout();
            this.fraComboBoxSettings.SuspendLayout();
            this.fraRankFormat.SuspendLayout();
            this.fraNumResps.SuspendLayout();
            this._tabSettings_Tab4.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmdRename
            // 
            this.cmdRename.BackColor = System.Drawing.SystemColors.Control;
            this.cmdRename.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdRename.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdRename.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdRename.Location = new System.Drawing.Point(8, 544);
            this.cmdRename.Name = "cmdRename";
            this.cmdRename.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdRename.Size = new System.Drawing.Size(89, 25);
            this.cmdRename.TabIndex = 1;
            this.cmdRename.Text = "&Rename";
            this.cmdRename.UseVisualStyleBackColor = true;
            this.cmdRename.Click += new System.EventHandler(this.cmdRename_Click);
            // 
            // cmdOK
            // 
            this.cmdOK.BackColor = System.Drawing.SystemColors.Control;
            this.cmdOK.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdOK.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdOK.Location = new System.Drawing.Point(592, 544);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdOK.Size = new System.Drawing.Size(89, 25);
            this.cmdOK.TabIndex = 4;
            this.cmdOK.Text = "&OK";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.BackColor = System.Drawing.SystemColors.Control;
            this.cmdCancel.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdCancel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdCancel.Location = new System.Drawing.Point(696, 544);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdCancel.Size = new System.Drawing.Size(89, 25);
            this.cmdCancel.TabIndex = 5;
            this.cmdCancel.Text = "&Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdPreview
            // 
            this.cmdPreview.BackColor = System.Drawing.SystemColors.Control;
            this.cmdPreview.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdPreview.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdPreview.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdPreview.Location = new System.Drawing.Point(488, 544);
            this.cmdPreview.Name = "cmdPreview";
            this.cmdPreview.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdPreview.Size = new System.Drawing.Size(89, 25);
            this.cmdPreview.TabIndex = 3;
            this.cmdPreview.Text = "&Preview";
            this.cmdPreview.UseVisualStyleBackColor = true;
            this.cmdPreview.Click += new System.EventHandler(this.cmdPreview_Click);
            // 
            // cmdAdvanced
            // 
            this.cmdAdvanced.BackColor = System.Drawing.SystemColors.Control;
            this.cmdAdvanced.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdAdvanced.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdAdvanced.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdAdvanced.Location = new System.Drawing.Point(112, 544);
            this.cmdAdvanced.Name = "cmdAdvanced";
            this.cmdAdvanced.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdAdvanced.Size = new System.Drawing.Size(89, 25);
            this.cmdAdvanced.TabIndex = 2;
            this.cmdAdvanced.Text = "&Advanced...";
            this.cmdAdvanced.UseVisualStyleBackColor = true;
            this.cmdAdvanced.Click += new System.EventHandler(this.cmdAdvanced_Click);
            // 
            // tabSettings
            // 
            this.tabSettings.Controls.Add(this._tabSettings_Tab1);
            this.tabSettings.Controls.Add(this._tabSettings_Tab2);
            this.tabSettings.Controls.Add(this._tabSettings_Tab3);
            this.tabSettings.Controls.Add(this._tabSettings_Tab4);
            this.tabSettings.Location = new System.Drawing.Point(8, 8);
            this.tabSettings.Name = "tabSettings";
            this.tabSettings.SelectedIndex = 0;
            this.tabSettings.Size = new System.Drawing.Size(777, 529);
            this.tabSettings.TabIndex = 0;
            this.tabSettings.SelectedIndexChanged += new System.EventHandler(this.tabSettings_SelectedIndexChanged);
            // 
            // _tabSettings_Tab1
            // 
            this._tabSettings_Tab1.Controls.Add(this.ctrlFooter);
            this._tabSettings_Tab1.Controls.Add(this.ctrlHeader2);
            this._tabSettings_Tab1.Controls.Add(this.ctrlHeader1);
            this._tabSettings_Tab1.Controls.Add(this.ctrlQuestion);
            this._tabSettings_Tab1.Location = new System.Drawing.Point(4, 22);
            this._tabSettings_Tab1.Name = "_tabSettings_Tab1";
            this._tabSettings_Tab1.Size = new System.Drawing.Size(769, 503);
            this._tabSettings_Tab1.TabIndex = 0;
            this._tabSettings_Tab1.Text = "Question Text";
            // 
            // ctrlFooter
            // 
            this.ctrlFooter.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctrlFooter.Label = "Footer";
            this.ctrlFooter.Location = new System.Drawing.Point(4, 383);
            this.ctrlFooter.Name = "ctrlFooter";
            this.ctrlFooter.Size = new System.Drawing.Size(760, 105);
            this.ctrlFooter.TabIndex = 3;
            // 
            // ctrlHeader2
            // 
            this.ctrlHeader2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctrlHeader2.Label = "Header 2";
            this.ctrlHeader2.Location = new System.Drawing.Point(4, 143);
            this.ctrlHeader2.Name = "ctrlHeader2";
            this.ctrlHeader2.Size = new System.Drawing.Size(760, 105);
            this.ctrlHeader2.TabIndex = 1;
            // 
            // ctrlHeader1
            // 
            this.ctrlHeader1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctrlHeader1.Label = "Header 1";
            this.ctrlHeader1.Location = new System.Drawing.Point(4, 15);
            this.ctrlHeader1.Name = "ctrlHeader1";
            this.ctrlHeader1.Size = new System.Drawing.Size(760, 105);
            this.ctrlHeader1.TabIndex = 0;
            // 
            // ctrlQuestion
            // 
            this.ctrlQuestion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctrlQuestion.Label = "Question";
            this.ctrlQuestion.Location = new System.Drawing.Point(4, 263);
            this.ctrlQuestion.Name = "ctrlQuestion";
            this.ctrlQuestion.Size = new System.Drawing.Size(760, 105);
            this.ctrlQuestion.TabIndex = 2;
            // 
            // _tabSettings_Tab2
            // 
            this._tabSettings_Tab2.Controls.Add(this.fraRespOptFormat);
            this._tabSettings_Tab2.Controls.Add(this.fraRandomizeRespOpts);
            this._tabSettings_Tab2.Controls.Add(this.ctrlRespOptsList);
            this._tabSettings_Tab2.Location = new System.Drawing.Point(4, 22);
            this._tabSettings_Tab2.Name = "_tabSettings_Tab2";
            this._tabSettings_Tab2.Size = new System.Drawing.Size(769, 503);
            this._tabSettings_Tab2.TabIndex = 1;
            this._tabSettings_Tab2.Text = "Response Options";
            // 
            // fraRespOptFormat
            // 
            this.fraRespOptFormat.Controls.Add(this.ctlRespOptFormat);
            this.fraRespOptFormat.Location = new System.Drawing.Point(428, 115);
            this.fraRespOptFormat.Name = "fraRespOptFormat";
            this.fraRespOptFormat.Size = new System.Drawing.Size(337, 73);
            this.fraRespOptFormat.TabIndex = 1;
            this.fraRespOptFormat.TabStop = false;
            this.fraRespOptFormat.Text = "Response Option Format";
            // 
            // ctlRespOptFormat
            // 
            this.ctlRespOptFormat.AutoSize = true;
            this.ctlRespOptFormat.Location = new System.Drawing.Point(8, 20);
            this.ctlRespOptFormat.Name = "ctlRespOptFormat";
            this.ctlRespOptFormat.ShowLabel = false;
            this.ctlRespOptFormat.Size = new System.Drawing.Size(33, 33);
            this.ctlRespOptFormat.TabIndex = 0;
            // 
            // fraRandomizeRespOpts
            // 
            this.fraRandomizeRespOpts.Controls.Add(this.picRandRespOpts);
            this.fraRandomizeRespOpts.Controls.Add(this.lblRandomizationHelp);
            this.fraRandomizeRespOpts.Location = new System.Drawing.Point(428, 195);
            this.fraRandomizeRespOpts.Name = "fraRandomizeRespOpts";
            this.fraRandomizeRespOpts.Size = new System.Drawing.Size(337, 185);
            this.fraRandomizeRespOpts.TabIndex = 2;
            this.fraRandomizeRespOpts.TabStop = false;
            this.fraRandomizeRespOpts.Text = "Response Option Randomization (This Question Only)";
            // 
            // picRandRespOpts
            // 
            this.picRandRespOpts.BackColor = System.Drawing.SystemColors.Control;
            this.picRandRespOpts.Controls.Add(this.chkRandomizeRespOpts);
            this.picRandRespOpts.Controls.Add(this.lblNoteExclusiveRespSpecifyNotRand);
            this.picRandRespOpts.Cursor = System.Windows.Forms.Cursors.Default;
            this.picRandRespOpts.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.picRandRespOpts.Location = new System.Drawing.Point(16, 24);
            this.picRandRespOpts.Name = "picRandRespOpts";
            this.picRandRespOpts.Size = new System.Drawing.Size(305, 145);
            this.picRandRespOpts.TabIndex = 26;
            this.picRandRespOpts.TabStop = false;
            // 
            // chkRandomizeRespOpts
            // 
            this.chkRandomizeRespOpts.BackColor = System.Drawing.SystemColors.Control;
            this.chkRandomizeRespOpts.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkRandomizeRespOpts.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkRandomizeRespOpts.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkRandomizeRespOpts.Location = new System.Drawing.Point(32, 16);
            this.chkRandomizeRespOpts.Name = "chkRandomizeRespOpts";
            this.chkRandomizeRespOpts.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.chkRandomizeRespOpts.Size = new System.Drawing.Size(225, 17);
            this.chkRandomizeRespOpts.TabIndex = 27;
            this.chkRandomizeRespOpts.Text = "Randomize Response Options";
            this.chkRandomizeRespOpts.UseVisualStyleBackColor = true;
            // 
            // lblNoteExclusiveRespSpecifyNotRand
            // 
            this.lblNoteExclusiveRespSpecifyNotRand.BackColor = System.Drawing.SystemColors.Control;
            this.lblNoteExclusiveRespSpecifyNotRand.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblNoteExclusiveRespSpecifyNotRand.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNoteExclusiveRespSpecifyNotRand.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblNoteExclusiveRespSpecifyNotRand.Location = new System.Drawing.Point(32, 56);
            this.lblNoteExclusiveRespSpecifyNotRand.Name = "lblNoteExclusiveRespSpecifyNotRand";
            this.lblNoteExclusiveRespSpecifyNotRand.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblNoteExclusiveRespSpecifyNotRand.Size = new System.Drawing.Size(249, 41);
            this.lblNoteExclusiveRespSpecifyNotRand.TabIndex = 28;
            this.lblNoteExclusiveRespSpecifyNotRand.Text = "NOTE: \"Respondent Specify\" and \"Exclusive\" response options at the bottom of the l" +
    "ist will not be randomized.";
            // 
            // lblRandomizationHelp
            // 
            this.lblRandomizationHelp.BackColor = System.Drawing.SystemColors.Control;
            this.lblRandomizationHelp.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblRandomizationHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRandomizationHelp.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblRandomizationHelp.Location = new System.Drawing.Point(16, 32);
            this.lblRandomizationHelp.Name = "lblRandomizationHelp";
            this.lblRandomizationHelp.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblRandomizationHelp.Size = new System.Drawing.Size(305, 137);
            this.lblRandomizationHelp.TabIndex = 0;
            this.lblRandomizationHelp.Text = "Randomization Helper Notes...";
            // 
            // ctrlRespOptsList
            // 
            this.ctrlRespOptsList.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctrlRespOptsList.HelpContextId = null;
            this.ctrlRespOptsList.Location = new System.Drawing.Point(4, 11);
            this.ctrlRespOptsList.Name = "ctrlRespOptsList";
            this.ctrlRespOptsList.Size = new System.Drawing.Size(409, 481);
            this.ctrlRespOptsList.TabIndex = 0;
            this.ctrlRespOptsList.ListChange += new BRASATEC.ZaldeVia.QuestionListManager.ListChangeHandler(this.ctrlRespOptsList_ListChange);
            // 
            // _tabSettings_Tab3
            // 
            this._tabSettings_Tab3.Controls.Add(this.fraFormat);
            this._tabSettings_Tab3.Controls.Add(this.fraRankingSettings);
            this._tabSettings_Tab3.Location = new System.Drawing.Point(4, 22);
            this._tabSettings_Tab3.Name = "_tabSettings_Tab3";
            this._tabSettings_Tab3.Size = new System.Drawing.Size(769, 503);
            this._tabSettings_Tab3.TabIndex = 2;
            this._tabSettings_Tab3.Text = "Settings";
            // 
            // fraFormat
            // 
            this.fraFormat.Controls.Add(this.ctlQuestWidth);
            this.fraFormat.Controls.Add(this.lblQuestWidth);
            this.fraFormat.Location = new System.Drawing.Point(3, 255);
            this.fraFormat.Name = "fraFormat";
            this.fraFormat.Size = new System.Drawing.Size(466, 65);
            this.fraFormat.TabIndex = 1;
            this.fraFormat.TabStop = false;
            this.fraFormat.Text = "Format";
            // 
            // ctlQuestWidth
            // 
            this.ctlQuestWidth.Location = new System.Drawing.Point(136, 26);
            this.ctlQuestWidth.MaxLength = 4;
            this.ctlQuestWidth.Name = "ctlQuestWidth";
            this.ctlQuestWidth.Size = new System.Drawing.Size(41, 20);
            this.ctlQuestWidth.TabIndex = 1;
            this.ctlQuestWidth.Text = "0";
            // 
            // lblQuestWidth
            // 
            this.lblQuestWidth.BackColor = System.Drawing.SystemColors.Control;
            this.lblQuestWidth.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblQuestWidth.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblQuestWidth.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblQuestWidth.Location = new System.Drawing.Point(8, 27);
            this.lblQuestWidth.Name = "lblQuestWidth";
            this.lblQuestWidth.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblQuestWidth.Size = new System.Drawing.Size(121, 17);
            this.lblQuestWidth.TabIndex = 0;
            this.lblQuestWidth.Text = "Question Width (pixels)";
            this.lblQuestWidth.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // fraRankingSettings
            // 
            this.fraRankingSettings.Controls.Add(this.txtNumColumns);
            this.fraRankingSettings.Controls.Add(this.fraComboBoxSettings);
            this.fraRankingSettings.Controls.Add(this.txtNumRespOpts);
            this.fraRankingSettings.Controls.Add(this.fraRankFormat);
            this.fraRankingSettings.Controls.Add(this.chkRequire);
            this.fraRankingSettings.Controls.Add(this.fraNumResps);
            this.fraRankingSettings.Controls.Add(this.lblNumRespOpts);
            this.fraRankingSettings.Controls.Add(this.lblNumColumns);
            this.fraRankingSettings.Location = new System.Drawing.Point(3, 13);
            this.fraRankingSettings.Name = "fraRankingSettings";
            this.fraRankingSettings.Size = new System.Drawing.Size(466, 236);
            this.fraRankingSettings.TabIndex = 0;
            this.fraRankingSettings.TabStop = false;
            this.fraRankingSettings.Text = "Ranking Settings";
            // 
            // txtNumColumns
            // 
            this.txtNumColumns.Location = new System.Drawing.Point(128, 154);
            this.txtNumColumns.MaxLength = 2;
            this.txtNumColumns.Name = "txtNumColumns";
            this.txtNumColumns.Size = new System.Drawing.Size(33, 20);
            this.txtNumColumns.TabIndex = 6;
            this.txtNumColumns.Text = "0";
            // 
            // fraComboBoxSettings
            // 
            this.fraComboBoxSettings.Controls.Add(this.txtComboDefaultText);
            this.fraComboBoxSettings.Controls.Add(this.lblComboDefaultText);
            this.fraComboBoxSettings.Location = new System.Drawing.Point(202, 16);
            this.fraComboBoxSettings.Name = "fraComboBoxSettings";
            this.fraComboBoxSettings.Size = new System.Drawing.Size(252, 81);
            this.fraComboBoxSettings.TabIndex = 1;
            this.fraComboBoxSettings.TabStop = false;
            this.fraComboBoxSettings.Text = "Combo Box Settings";
            // 
            // txtComboDefaultText
            // 
            this.txtComboDefaultText.AcceptsTab = false;
            this.txtComboDefaultText.BracketHighlightingInclusive = true;
            this.txtComboDefaultText.BracketHighlightingVisible = true;
            oHtmlDocument.Multiline = false;
            this.txtComboDefaultText.Document = oHtmlDocument;
            this.txtComboDefaultText.HideSelection = true;
            this.txtComboDefaultText.IndicatorMarginVisible = false;
            this.txtComboDefaultText.Location = new System.Drawing.Point(8, 40);
            this.txtComboDefaultText.Name = "txtComboDefaultText";
            this.txtComboDefaultText.ScrollBarType = ActiproSoftware.SyntaxEditor.ScrollBarType.Both;
            this.txtComboDefaultText.SelectionMarginWidth = 5;
            this.txtComboDefaultText.Size = new System.Drawing.Size(223, 22);
            this.txtComboDefaultText.SplitType = ActiproSoftware.SyntaxEditor.SyntaxEditorSplitType.None;
            this.txtComboDefaultText.TabIndex = 1;
            // 
            // lblComboDefaultText
            // 
            this.lblComboDefaultText.BackColor = System.Drawing.SystemColors.Control;
            this.lblComboDefaultText.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblComboDefaultText.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblComboDefaultText.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblComboDefaultText.Location = new System.Drawing.Point(8, 24);
            this.lblComboDefaultText.Name = "lblComboDefaultText";
            this.lblComboDefaultText.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblComboDefaultText.Size = new System.Drawing.Size(169, 17);
            this.lblComboDefaultText.TabIndex = 0;
            this.lblComboDefaultText.Text = "Default Text";
            // 
            // txtNumRespOpts
            // 
            this.txtNumRespOpts.AcceptsReturn = true;
            this.txtNumRespOpts.BackColor = System.Drawing.SystemColors.Menu;
            this.txtNumRespOpts.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.txtNumRespOpts.Enabled = false;
            this.txtNumRespOpts.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtNumRespOpts.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtNumRespOpts.Location = new System.Drawing.Point(128, 128);
            this.txtNumRespOpts.MaxLength = 0;
            this.txtNumRespOpts.Name = "txtNumRespOpts";
            this.txtNumRespOpts.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtNumRespOpts.Size = new System.Drawing.Size(33, 20);
            this.txtNumRespOpts.TabIndex = 4;
            // 
            // fraRankFormat
            // 
            this.fraRankFormat.Controls.Add(this.optNumericType);
            this.fraRankFormat.Controls.Add(this.optSelectType);
            this.fraRankFormat.Location = new System.Drawing.Point(8, 16);
            this.fraRankFormat.Name = "fraRankFormat";
            this.fraRankFormat.Size = new System.Drawing.Size(185, 81);
            this.fraRankFormat.TabIndex = 0;
            this.fraRankFormat.TabStop = false;
            this.fraRankFormat.Text = "Ranking Format";
            // 
            // optNumericType
            // 
            this.optNumericType.BackColor = System.Drawing.SystemColors.Control;
            this.optNumericType.Cursor = System.Windows.Forms.Cursors.Default;
            this.optNumericType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.optNumericType.ForeColor = System.Drawing.SystemColors.ControlText;
            this.optNumericType.Location = new System.Drawing.Point(16, 22);
            this.optNumericType.Name = "optNumericType";
            this.optNumericType.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.optNumericType.Size = new System.Drawing.Size(137, 17);
            this.optNumericType.TabIndex = 0;
            this.optNumericType.Text = "Numeric Input Boxes";
            this.optNumericType.UseVisualStyleBackColor = true;
            this.optNumericType.CheckedChanged += new System.EventHandler(this.optNumericType_CheckedChanged);
            // 
            // optSelectType
            // 
            this.optSelectType.BackColor = System.Drawing.SystemColors.Control;
            this.optSelectType.Checked = true;
            this.optSelectType.Cursor = System.Windows.Forms.Cursors.Default;
            this.optSelectType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.optSelectType.ForeColor = System.Drawing.SystemColors.ControlText;
            this.optSelectType.Location = new System.Drawing.Point(16, 45);
            this.optSelectType.Name = "optSelectType";
            this.optSelectType.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.optSelectType.Size = new System.Drawing.Size(105, 17);
            this.optSelectType.TabIndex = 1;
            this.optSelectType.TabStop = true;
            this.optSelectType.Text = "Combo Boxes";
            this.optSelectType.UseVisualStyleBackColor = true;
            this.optSelectType.CheckedChanged += new System.EventHandler(this.optSelectType_CheckedChanged);
            // 
            // chkRequire
            // 
            this.chkRequire.BackColor = System.Drawing.SystemColors.Control;
            this.chkRequire.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkRequire.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkRequire.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkRequire.Location = new System.Drawing.Point(16, 104);
            this.chkRequire.Name = "chkRequire";
            this.chkRequire.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.chkRequire.Size = new System.Drawing.Size(177, 17);
            this.chkRequire.TabIndex = 2;
            this.chkRequire.Text = "Require Response to Question";
            this.chkRequire.UseVisualStyleBackColor = true;
            // 
            // fraNumResps
            // 
            this.fraNumResps.Controls.Add(this.lblMaxRankNumItems);
            this.fraNumResps.Controls.Add(this.lblMinRankNumItems);
            this.fraNumResps.Controls.Add(this.txtMaxRankNumItems);
            this.fraNumResps.Controls.Add(this.txtMinRankNumItems);
            this.fraNumResps.Controls.Add(this.optRankAllItems);
            this.fraNumResps.Controls.Add(this.optRankSomeItems);
            this.fraNumResps.Location = new System.Drawing.Point(202, 98);
            this.fraNumResps.Name = "fraNumResps";
            this.fraNumResps.Size = new System.Drawing.Size(252, 132);
            this.fraNumResps.TabIndex = 7;
            this.fraNumResps.TabStop = false;
            this.fraNumResps.Text = "Number of Items to Rank";
            // 
            // lblMaxRankNumItems
            // 
            this.lblMaxRankNumItems.AutoSize = true;
            this.lblMaxRankNumItems.Location = new System.Drawing.Point(47, 108);
            this.lblMaxRankNumItems.Name = "lblMaxRankNumItems";
            this.lblMaxRankNumItems.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblMaxRankNumItems.Size = new System.Drawing.Size(51, 13);
            this.lblMaxRankNumItems.TabIndex = 4;
            this.lblMaxRankNumItems.Text = "Maximum";
            // 
            // lblMinRankNumItems
            // 
            this.lblMinRankNumItems.AutoSize = true;
            this.lblMinRankNumItems.Location = new System.Drawing.Point(50, 77);
            this.lblMinRankNumItems.Name = "lblMinRankNumItems";
            this.lblMinRankNumItems.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblMinRankNumItems.Size = new System.Drawing.Size(48, 13);
            this.lblMinRankNumItems.TabIndex = 2;
            this.lblMinRankNumItems.Text = "Minimum";
            // 
            // txtMaxRankNumItems
            // 
            this.txtMaxRankNumItems.AllowDecimal = false;
            this.txtMaxRankNumItems.AllowEmpty = false;
            this.txtMaxRankNumItems.AllowNegative = true;
            this.txtMaxRankNumItems.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtMaxRankNumItems.HtmlToolbar = false;
            this.txtMaxRankNumItems.Location = new System.Drawing.Point(102, 102);
            this.txtMaxRankNumItems.Name = "txtMaxRankNumItems";
            this.txtMaxRankNumItems.Numeric = false;
            this.txtMaxRankNumItems.Size = new System.Drawing.Size(129, 25);
            this.txtMaxRankNumItems.TabIndex = 5;
            // 
            // txtMinRankNumItems
            // 
            this.txtMinRankNumItems.AllowDecimal = false;
            this.txtMinRankNumItems.AllowEmpty = false;
            this.txtMinRankNumItems.AllowNegative = true;
            this.txtMinRankNumItems.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtMinRankNumItems.HtmlToolbar = false;
            this.txtMinRankNumItems.Location = new System.Drawing.Point(102, 71);
            this.txtMinRankNumItems.Name = "txtMinRankNumItems";
            this.txtMinRankNumItems.Numeric = false;
            this.txtMinRankNumItems.Size = new System.Drawing.Size(129, 25);
            this.txtMinRankNumItems.TabIndex = 3;
            // 
            // optRankAllItems
            // 
            this.optRankAllItems.BackColor = System.Drawing.SystemColors.Control;
            this.optRankAllItems.Cursor = System.Windows.Forms.Cursors.Default;
            this.optRankAllItems.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.optRankAllItems.ForeColor = System.Drawing.SystemColors.ControlText;
            this.optRankAllItems.Location = new System.Drawing.Point(24, 24);
            this.optRankAllItems.Name = "optRankAllItems";
            this.optRankAllItems.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.optRankAllItems.Size = new System.Drawing.Size(82, 17);
            this.optRankAllItems.TabIndex = 0;
            this.optRankAllItems.TabStop = true;
            this.optRankAllItems.Text = "All";
            this.optRankAllItems.UseVisualStyleBackColor = true;
            this.optRankAllItems.CheckedChanged += new System.EventHandler(this.optRankAllItems_CheckedChanged);
            // 
            // optRankSomeItems
            // 
            this.optRankSomeItems.BackColor = System.Drawing.SystemColors.Control;
            this.optRankSomeItems.Cursor = System.Windows.Forms.Cursors.Default;
            this.optRankSomeItems.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.optRankSomeItems.ForeColor = System.Drawing.SystemColors.ControlText;
            this.optRankSomeItems.Location = new System.Drawing.Point(24, 48);
            this.optRankSomeItems.Name = "optRankSomeItems";
            this.optRankSomeItems.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.optRankSomeItems.Size = new System.Drawing.Size(153, 17);
            this.optRankSomeItems.TabIndex = 1;
            this.optRankSomeItems.TabStop = true;
            this.optRankSomeItems.Text = "Range";
            this.optRankSomeItems.UseVisualStyleBackColor = true;
            this.optRankSomeItems.CheckedChanged += new System.EventHandler(this.optRankSomeItems_CheckedChanged);
            // 
            // lblNumRespOpts
            // 
            this.lblNumRespOpts.AutoSize = true;
            this.lblNumRespOpts.BackColor = System.Drawing.SystemColors.Control;
            this.lblNumRespOpts.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblNumRespOpts.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNumRespOpts.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblNumRespOpts.Location = new System.Drawing.Point(21, 131);
            this.lblNumRespOpts.Name = "lblNumRespOpts";
            this.lblNumRespOpts.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblNumRespOpts.Size = new System.Drawing.Size(104, 13);
            this.lblNumRespOpts.TabIndex = 3;
            this.lblNumRespOpts.Text = "# Response Options";
            this.lblNumRespOpts.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblNumColumns
            // 
            this.lblNumColumns.AutoSize = true;
            this.lblNumColumns.BackColor = System.Drawing.SystemColors.Control;
            this.lblNumColumns.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblNumColumns.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNumColumns.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblNumColumns.Location = new System.Drawing.Point(26, 156);
            this.lblNumColumns.Name = "lblNumColumns";
            this.lblNumColumns.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblNumColumns.Size = new System.Drawing.Size(99, 13);
            this.lblNumColumns.TabIndex = 5;
            this.lblNumColumns.Text = "Number of Columns";
            this.lblNumColumns.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // _tabSettings_Tab4
            // 
            this._tabSettings_Tab4.Controls.Add(this.ctrlSkipLogic);
            this._tabSettings_Tab4.Location = new System.Drawing.Point(4, 22);
            this._tabSettings_Tab4.Name = "_tabSettings_Tab4";
            this._tabSettings_Tab4.Size = new System.Drawing.Size(769, 503);
            this._tabSettings_Tab4.TabIndex = 3;
            this._tabSettings_Tab4.Text = "Skip Logic";
            // 
            // ctrlSkipLogic
            // 
            this.ctrlSkipLogic.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctrlSkipLogic.HelpContextId = null;
            this.ctrlSkipLogic.Location = new System.Drawing.Point(5, 3);
            this.ctrlSkipLogic.Name = "ctrlSkipLogic";
            this.ctrlSkipLogic.Size = new System.Drawing.Size(761, 489);
            this.ctrlSkipLogic.TabIndex = 0;
            this.ctrlSkipLogic.QueryVerify += new BRASATEC.ZaldeVia.SkipEditor.QueryVerifyHandler(this.ctrlSkipLogic_QueryVerify);
            // 
            // frmRANKINGForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(795, 575);
            this.ControlBox = false;
            this.Controls.Add(this.cmdRename);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdPreview);
            this.Controls.Add(this.cmdAdvanced);
            this.Controls.Add(this.tabSettings);
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "frmRANKINGForm";
            this.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Ranking Question";
            this.Load += new System.EventHandler(this.frmRANKINGForm_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.frmRANKINGForm_HelpRequested);
            this.tabSettings.ResumeLayout(false);
            this._tabSettings_Tab1.ResumeLayout(false);
            this._tabSettings_Tab2.ResumeLayout(false);
            this.fraRespOptFormat.ResumeLayout(false);
            this.fraRespOptFormat.PerformLayout();
            this.fraRandomizeRespOpts.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picRandRespOpts)).EndInit();
            this.picRandRespOpts.ResumeLayout(false);
            this._tabSettings_Tab3.ResumeLayout(false);
            this.fraFormat.ResumeLayout(false);
            this.fraFormat.PerformLayout();
            this.fraRankingSettings.ResumeLayout(false);
            this.fraRankingSettings.PerformLayout();
            this.fraComboBoxSettings.ResumeLayout(false);
            this.fraRankFormat.ResumeLayout(false);
            this.fraNumResps.ResumeLayout(false);
            this.fraNumResps.PerformLayout();
            this._tabSettings_Tab4.ResumeLayout(false);
            this.ResumeLayout(false);

		}
	}
}
